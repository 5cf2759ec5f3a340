/*
 * Backs a labelled check box whose tri-state value is read and written through swappable GetValue
 * and SetValue delegates. By default these delegates keep the value in a private field. Setting
 * Value stores it through SetValue, raises the change for Value and calls the inherited
 * DoSomeThing.
 */
using System;
using System.Diagnostics;
using Arsenal.Core.Utils;

namespace Arsenal.Utils.EasyData
{
    public class VMEasyDataCheckBox : VMEasyDataItem
    {
        string mLabel;

        bool? mBoolean;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Func<bool?> _GetValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Action<bool?> _SetValue;

        /// <summary>
        /// The delegates are assigned before Value because the Value setter calls SetValue; setting
        /// Value here also runs DoSomeThing once during construction.
        /// </summary>
        public VMEasyDataCheckBox(string label, bool? value = false)
        {
            this.SetValue = (a) => SetCheckBoxMethod(a);
            this.GetValue = () => GetCheckBoxMethod();

            this.Label = label;
            this.Value = value;
        }
        public override string AttTypeToString { get => "VMEasyDataCheckBox"; }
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

        public bool? Value
        {
            get
            {
                return this.GetValue();
            }
            set
            {
                this.SetValue(value);
                FirePropertyChanged(nameof(Value));
                DoSomeThing();
            }
        }

        /// <summary>
        /// Replacing GetValue and SetValue lets Value read and write storage outside this object,
        /// and mBoolean is then bypassed.
        /// </summary>
        public Func<bool?> GetValue
        {
            get => _GetValue;
            set => _GetValue = value;
        }

        public Action<bool?> SetValue
        {
            get => _SetValue;
            set => _SetValue = value;
        }


        #endregion

        void SetCheckBoxMethod(bool? value)
        {
            mBoolean = value;
        }

        bool? GetCheckBoxMethod()
        {
            return mBoolean;
        }

    }
}
