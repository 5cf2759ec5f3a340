/*
 * Describes one combo box entry with an optional image, a main text and an optional sub text, each
 * setter raising its own change. At construction the entry is left aligned. An entry given a sub
 * text at construction is shown bold through the inherited TFontWeight.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Arsenal.Utils.EasyData
{
    public class VMEasyDataComboBoxItem : VMEasyDataItem
    {
        string mText;
        string mTextSub;
        BitmapImage mImage;

        public VMEasyDataComboBoxItem(BitmapImage btImage, string text, string textSub = null)
        {
            cbImage = btImage;
            cbText = text;
            cbTextSub = textSub;
            LabelTxtAlignment = TextAlignment.Left;
            if(!string.IsNullOrEmpty(cbTextSub))
            {
                TFontWeight = FontWeights.Bold;
            }
        }
        public string cbText
        {
            get => mText;
            set
            {
                mText = value;
                FirePropertyChanged(nameof(cbText));
            }
        }
        public string cbTextSub
        {
            get => mTextSub;
            set
            {
                mTextSub = value;
                FirePropertyChanged(nameof(cbTextSub));
            }
        }
        /// <summary>
        /// Computed on each read: collapsed when the sub text is null or empty, visible otherwise.
        /// </summary>
        public Visibility cbTextSubVisib => string.IsNullOrEmpty(mTextSub) ? Visibility.Collapsed : Visibility.Visible;

        public BitmapImage cbImage
        {
            get => mImage;
            set
            {
                mImage = value;
                FirePropertyChanged(nameof(cbImage));
            }
        }

    }
}
