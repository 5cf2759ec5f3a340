using System.Windows;

namespace Arsenal.Utils.EasyData
{
    /// <summary>
    /// Title row between groups of rows, with an optional line under it.
    /// </summary>
    public class VMEasyDataSubTitle : VMEasyDataItem
    {
        string mText;
        Visibility mBottonLine = Visibility.Collapsed;
        double mTFontSize = 12;
        Thickness mMargin;

        public VMEasyDataSubTitle(string text)
        {
            Text = text;
        }

        public override string AttTypeToString { get => "VMEasyDataSubTitle"; }
        public override double Height { get => 30; }

        public string Text
        {
            get => mText;
            set
            {
                mText = value;
                FirePropertyChanged(nameof(Text));
            }
        }

        public Visibility BottonLine
        {
            get => mBottonLine;
            set
            {
                mBottonLine = value;
                FirePropertyChanged(nameof(BottonLine));
            }
        }

        public double TFontSize
        {
            get => mTFontSize;
            set
            {
                mTFontSize = value;
                FirePropertyChanged(nameof(TFontSize));
            }
        }

        public Thickness Margin
        {
            get => mMargin;
            set
            {
                mMargin = value;
                FirePropertyChanged(nameof(Margin));
            }
        }
    }
}
