/*
 * Backs a labelled text value paired with a button. The text goes through replaceable GetValue and
 * SetValue delegates that by default keep it in a private field. Pressing the button through
 * icmdPressButton invokes the caller-supplied PressButtom function.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Arsenal.Core.Utils;

namespace Arsenal.Utils.EasyData
{
    public class VMEasyDataTextButton : VMEasyDataItem
    {
        string mLabel;
        string mButtomValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Func<string> _GetValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Action<string> _SetValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Func<string> _PressButtom;

        /// <summary>
        /// The delegates are installed before Value is assigned because the Value setter calls
        /// SetValue; the default value is an empty string rather than null.
        /// </summary>
        public VMEasyDataTextButton(string label, string value = "")
        {
            this.SetValue = (a) => SetTextButtonMethod(a);
            this.GetValue = () => GetTextButtonMethod();

            this.Label = label;
            this.Value = value;
        }

        public override string AttTypeToString { get => "VMEasyDataTextButton"; }
        public override double Height { get => 30; }

        //------------------------------------
        #region Data

        public string Label
        {
            get => mLabel;
            set
            {
                mLabel = value;
                FirePropertyChanged(nameof(Label));
            }
        }

        /// <summary>
        /// Unlike the check box, setting Value raises only its own change and does not call
        /// DoSomeThing.
        /// </summary>
        public string Value
        {
            get             {
                return this.GetValue();
            }
            set
            {
                this.SetValue(value);
                FirePropertyChanged(nameof(Value));
            }
        }

        public Func<string> GetValue
        {
            get => _GetValue;
            set => _GetValue = value;
        }

        public Action<string> SetValue
        {
            get => _SetValue;
            set => _SetValue = value;
        }

        /// <summary>
        /// Nothing in this class assigns PressButtom, so it must be set before the button is
        /// pressed; PressMethod discards the string it returns.
        /// </summary>
        public Func<string> PressButtom
        {
            get => _PressButtom;
            set => _PressButtom = value;
        }

        #endregion

        //---------------------------
        #region Commands

        public virtual ICommand icmdPressButton => new RelayCommand(p => PressMethod());

        #endregion

        void SetTextButtonMethod(string value)
        {
            mButtomValue = value;
        }

        string GetTextButtonMethod()
        {
            return mButtomValue;
        }

        void PressMethod() => PressButtom();
        
    }
}
