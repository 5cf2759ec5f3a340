using System;
using System.Diagnostics;

namespace Arsenal.Utils.EasyData
{
    /// <summary>
    /// Number field: the text shown is the value got through GetDValue, and typed text that parses
    /// is stored through SetDValue. Text that does not parse leaves the value as it was.
    /// </summary>
    public class VMEasyDataTextBox : VMEasyDataItem
    {
        string mLabel;
        double? mDValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Func<double?> _GetDValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Action<double?> _SetDValue;

        public VMEasyDataTextBox()
        {
            this.SetDValue = (a) => mDValue = a;
            this.GetDValue = () => mDValue;
        }

        public VMEasyDataTextBox(string label, string value) : this()
        {
            this.Label = label;
            this.Value = value;
        }

        public override string AttTypeToString { get => "VMEasyDataTextBox"; }
        public override double Height { get => 30; }

        public string Label
        {
            get => mLabel;
            set
            {
                mLabel = value;
                FirePropertyChanged(nameof(Label));
            }
        }

        public virtual string Value
        {
            get => GetDValue()?.ToString();
            set
            {
                if (double.TryParse(value, out double val))
                    SetDValue(val);
                FirePropertyChanged(nameof(Value));
                DoSomeThing();
            }
        }

        public Func<double?> GetDValue
        {
            get => _GetDValue;
            set => _GetDValue = value;
        }

        public Action<double?> SetDValue
        {
            get => _SetDValue;
            set => _SetDValue = value;
        }
    }
}
