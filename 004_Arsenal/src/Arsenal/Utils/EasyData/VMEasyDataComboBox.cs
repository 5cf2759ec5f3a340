/*
 * Backs a labelled combo box whose options, selected index and text each go through a pair of
 * replaceable get and set delegates, installed by default over private fields. All three
 * constructors end in ProcessOptions, which installs the delegates before assigning Label, Options
 * and SelIndex, since those setters call them. Options come from an enum's value descriptions,
 * plain strings or ready-made items, and FillSource rebuilds them from an enum later. SelIndex and
 * Text are stored separately: setting one never updates the other, and only setting Text calls the
 * inherited DoSomeThing.
 */
using Arsenal.Core.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Arsenal.Utils.EasyData
{
    public class VMEasyDataComboBox : VMEasyDataItem
    {
        string mLabel;
        VMEasyDataComboBoxItem mValText;
        int mValIndice;
        List<VMEasyDataComboBoxItem> mValSources;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Func<string> _GetTextValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Action<string> _SetTextValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Func<int> _GetValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Action<int> _SetValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Func<List<VMEasyDataComboBoxItem>> _GetSource;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Action<List<VMEasyDataComboBoxItem>> _SetSource;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _isEditable = false;

        /// <summary>
        /// Lists the enum's values in declaration order and shows each one through GetDescription.
        /// With removeLast the final value is dropped, so values A, B, C give options for A and B
        /// only.
        /// </summary>
        public VMEasyDataComboBox(string label, Type enumType, int selIndex = -1, bool removeLast = false)
        {
            var lstEnum = new List<object>(Enum.GetValues(enumType).Cast<object>());

            if (removeLast)
            {
                lstEnum.Remove(lstEnum.Last());
            }

            var lstStringEnum = lstEnum.Select(x => ((Enum)x).GetDescription()).ToList();
            List<VMEasyDataComboBoxItem> options = new List<VMEasyDataComboBoxItem>();
            lstStringEnum.ForEach(c => options.Add(new VMEasyDataComboBoxItem(null, c,null)));

            ProcessOptions(label, options, selIndex);
        }

        /// <summary>
        /// A null list yields an empty option list rather than a null one.
        /// </summary>
        public VMEasyDataComboBox(string label, List<string> options = null, int selIndex = -1)
        {
            List<VMEasyDataComboBoxItem> o = new List<VMEasyDataComboBoxItem>();
            options?.ForEach(c => o.Add(new VMEasyDataComboBoxItem(null,c, null)));
            ProcessOptions(label, o, selIndex);
        }

        public VMEasyDataComboBox(string label, List<VMEasyDataComboBoxItem> options = null, int selIndex = -1)
        {            
            ProcessOptions(label, options, selIndex);
        }

        /// <summary>
        /// Order matters here: the delegates must exist before the property assignments below,
        /// which all go through them.
        /// </summary>
        private void ProcessOptions(string label, List<VMEasyDataComboBoxItem> options, int selIndex)
        {
            this.SetTextValue = (a) => SetTextComboBoxMethod(a);
            this.GetTextValue = () => GetTextComboBoxMethod();

            this.SetValue = (a) => SetComboBoxMethod(a);
            this.GetValue = () => GetComboBoxMethod();

            this.SetSource = (a) => SetSourceMethod(a);
            this.GetSource = () => GetSourceMethod();

            this.Label = label;
            this.Options = options;
            this.SelIndex = selIndex;
        }

        /// <summary>
        /// Replaces Options with one item per value of enum T and sets SelIndex to the position
        /// whose name matches initial. Example: values X, Y, Z with initial Y give SelIndex 1; with
        /// no match SelIndex keeps its previous value.
        /// </summary>
        public void FillSource<T>(T initial)
        {
            int index = 0;
            Options = new List<VMEasyDataComboBoxItem>();
            foreach (T enumValue in Enum.GetValues(typeof(T)))
            {
                Options.Add(new VMEasyDataComboBoxItem(null, (enumValue as Enum).GetDescription(), null));
                if (initial.ToString() == enumValue.ToString())
                    SelIndex = index;
                index += 1;
            }
        }

        public override string AttTypeToString { get => "VMEasyDataComboBox"; }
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

        public List<VMEasyDataComboBoxItem> Options
        {
            get => GetSource();
            set
            {
                SetSource(value);
                FirePropertyChanged(nameof(Options));
            }
        }

        /// <summary>
        /// The constructors pass -1 when no selection index is given.
        /// </summary>
        public int SelIndex
        {
            get => this.GetValue();
            set
            {
                this.SetValue(value);
                FirePropertyChanged(nameof(SelIndex));
            }
        }

        public string Text
        {
            get
            {
                // Null until Text has been set once.
                return this.GetTextValue();
            }
            set
            {
                this.SetTextValue(value);
                FirePropertyChanged(nameof(Text));
                DoSomeThing();
            }
        }

        public Func<string> GetTextValue
        {
            get => _GetTextValue;
            set => _GetTextValue = value;
        }

        public Action<string> SetTextValue
        {
            get => _SetTextValue;
            set => _SetTextValue = value;
        }

        public Func<int> GetValue
        {
            get => _GetValue;
            set => _GetValue = value;
        }

        public Action<int> SetValue
        {
            get => _SetValue;
            set => _SetValue = value;
        }

        /// <summary>
        /// Replacing GetSource and SetSource makes both Options and the text lookup in
        /// SetTextComboBoxMethod use the external list.
        /// </summary>
        public Func<List<VMEasyDataComboBoxItem>> GetSource
        {
            get => _GetSource;
            set => _GetSource = value;
        }

        public Action<List<VMEasyDataComboBoxItem>> SetSource
        {
            get => _SetSource;
            set => _SetSource = value;
        }

        public bool IsEditable
        {
            get => _isEditable;
            set => _isEditable = value;
        }

        #endregion

        /// <summary>
        /// Reuses the listed option whose cbText equals the value, so Text refers to that item;
        /// text not in the list, such as typed text in an editable box, is wrapped in a new item
        /// without image or sub text.
        /// </summary>
        void SetTextComboBoxMethod(string value)
        {
            VMEasyDataComboBoxItem match = Options.FirstOrDefault(c=>c.cbText == value);
            if(match != null)
            {
                mValText = match;
            }
            else
            {
                mValText = new VMEasyDataComboBoxItem(null, value);
            }
        }

        string GetTextComboBoxMethod()
        {
            return mValText?.cbText;
        }

        void SetComboBoxMethod(int value)
        {
            mValIndice = value;
        }

        int GetComboBoxMethod()
        {
            return mValIndice;
        }

        void SetSourceMethod(List<VMEasyDataComboBoxItem> value)
        {
            mValSources = value;
        }

        List<VMEasyDataComboBoxItem> GetSourceMethod()
        {
            return mValSources;
        }
    }
}
