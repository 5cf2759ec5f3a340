/*
 * View model for a color attribute editor, where the color is kept as text holding the ACI index
 * and the color method name joined by CONST_PATTERN. Reads and writes go through the GetValue and
 * SetValue delegates, which default to a private field but can be swapped by the creator, as
 * MDCadStyleAtt does to bind them to its own Value. The icmdSetColor command opens the AutoCAD
 * color dialog and stores the choice through CadColor, whose setter formats it back into Value.
 */
using Arsenal.Core.Utils;
using ArsenalCoreACAD.Utils;
using System;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Media;
using Color = Autodesk.AutoCAD.Colors.Color;


namespace ArsenalCoreACAD.CadProperties
{
    public class VMCadStyleAttColor : Arsenal.Utils.EasyData.VMEasyDataItem
    {
        const string CONST_PATTERN = CmdCADStyleAttTypeGroup.AttSplit;
        /// <summary>
        /// The delegates are set here, before any object initializer runs, so an initializer that
        /// assigns GetValue or SetValue replaces the private field storage.
        /// </summary>
        public VMCadStyleAttColor(string label)
        {
            Label = label;
            SetValue = SetValueMethod;
            GetValue = GetValueMethod;
        }

        /// <summary>
        /// CadColor's setter already raises the change for Value; ColorBrush and ColorName are
        /// computed from Value, so they are raised here too.
        /// </summary>
        void SetColorMethod()
        {
            Autodesk.AutoCAD.Windows.ColorDialog colorDialog = new Autodesk.AutoCAD.Windows.ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                CadColor = colorDialog.Color;
                FirePropertyChanged(nameof(ColorBrush));
                FirePropertyChanged(nameof(ColorName));
            }
        }
        #region Escenciais
        public string Value
        {
            get
            {
                return GetValue();
            }
            set
            {
                SetValue(value);
                FirePropertyChanged(nameof(Value));
                DoSomeThing();
            }
        }
        /// <summary>
        /// Creates a new brush from the color's ARGB value on each read.
        /// </summary>
        public System.Windows.Media.Brush ColorBrush
        {
            get
            {
                return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(CadColor.ColorValue.A, CadColor.ColorValue.R, CadColor.ColorValue.G, CadColor.ColorValue.B));
            }
        }
        public string ColorName
        {
            get
            {
                return CadColor.ColorNameForDisplay;
            }
        }
        /// <summary>
        /// Value must hold two parts: a number for Convert.ToInt16 and a ColorMethod name for
        /// Enum.Parse. For example, index 1 with method ByAci is written as 1, CONST_PATTERN,
        /// ByAci, and read back as the same pair.
        /// </summary>
        public Color CadColor
        {
            get
            {
                string[] lstVal = Value.Split(new string[] { CONST_PATTERN }, StringSplitOptions.None);
                short index = Convert.ToInt16(lstVal[0]); // index color
                return Color.FromColorIndex((Autodesk.AutoCAD.Colors.ColorMethod)Enum.Parse(typeof(Autodesk.AutoCAD.Colors.ColorMethod), lstVal[1]), index);
            }
            set
            {
                Value = value.ColorIndex.ToString() + CONST_PATTERN + value.ColorMethod.ToString();
            }
        }
        #endregion
        #region Override Element
        public override string AttTypeToString
        {
            get
            {
                return "AcvtivX.COLOR";
            }
        }
        public override double Height
        {
            get
            {
                return 30;
            }
        }
        string _label;
        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
                FirePropertyChanged(nameof(Label));
            }
        }
        Func<string> _getValue;
        public Func<string> GetValue
        {
            get
            {
                return _getValue;
            }
            set
            {
                _getValue = value;
            }
        }
        Action<string> _setValue;
        public Action<string> SetValue
        {
            get
            {
                return _setValue;
            }
            set
            {
                _setValue = value;
            }
        }
        #endregion
        #region Command
        /// <summary>
        /// Returns a new RelayCommand on every read, and each one calls SetColorMethod.
        /// </summary>
        public virtual ICommand icmdSetColor
        {
            get
            {
                return new RelayCommand(SetColorCommand);
            }
        }
        #endregion

        private void SetValueMethod(string color)
        {
            _value = color;
        }

        private string GetValueMethod()
        {
            return _value;
        }

        private void SetColorCommand(object parameter)
        {
            SetColorMethod();
        }

        string _value;
    }
}
