using System;
using System.Windows;
using Arsenal.Core.Utils;

namespace Arsenal.Utils.EasyData
{
    /// <summary>
    /// Base of every EasyData row shown by VWEasyDataDlg: type name and height for the view, label
    /// alignment and weight, enabled flag, and DoSomeThing, which tells the host that the row was
    /// edited, clicked or applied.
    /// </summary>
    public class VMEasyDataItem : NotifyPropertyChangedBase
    {
        bool mIsEnabled = true;
        TextAlignment mLabelTxtAlignment = TextAlignment.Left;
        FontWeight mTFontWeight = FontWeights.Normal;

        public virtual string AttTypeToString { get => "VMEasyDataItem"; }
        public virtual double Height { get => 30; }

        /// <summary>
        /// Raised by DoSomeThing.
        /// </summary>
        public event EventHandler SomeThingDone;

        public void DoSomeThing()
        {
            SomeThingDone?.Invoke(this, EventArgs.Empty);
        }

        public bool IsEnabled
        {
            get => mIsEnabled;
            set
            {
                mIsEnabled = value;
                FirePropertyChanged(nameof(IsEnabled));
            }
        }

        public TextAlignment LabelTxtAlignment
        {
            get => mLabelTxtAlignment;
            set
            {
                mLabelTxtAlignment = value;
                FirePropertyChanged(nameof(LabelTxtAlignment));
            }
        }

        public FontWeight TFontWeight
        {
            get => mTFontWeight;
            set
            {
                mTFontWeight = value;
                FirePropertyChanged(nameof(TFontWeight));
            }
        }
    }
}
