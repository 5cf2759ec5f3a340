/*
 * Exposes one drawing style (stroke, fill, opacities, line mode, font and text size) to an editing
 * view, backed by a list of selected curves. Every getter reads the style of the first curve in
 * LstObj, while every setter pushes the value to each element of LstObjExtended, raises change
 * notifications and marks that first style as changed. LstObjExtended adds the current slide's
 * objects that are being drawn or edited, so edits also reach items that are not in the selection.
 * The two color commands open a dialog through ChangeFillColor and feed the chosen color into the
 * FillColor or StrokeColor setter. dLeft and dTop are static, so all instances share them.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using Zennetro.Model;
using Arsenal.Core.Utils;
using Zennetro.Service;
using System.Linq;

namespace Zennetro.ViewModel
{
    /// <summary>
    /// 绘图能力样式类.在Pannel上绘制线条和文字轮廓时要使用的默认样式,或当前选中的所有curve元素的列表
    /// </summary>
    public class VMDrawingStyle : NotifyPropertyChangedBase
    {
        #region ************************    视图绑定属性    ************************
        /// <summary>
        /// Static, so every instance reads and writes the same position, but the change
        /// notification is raised only on the instance whose setter was called.
        /// </summary>
        private static double _left = 0;
        private static double _top = 0;
        private bool _updateDefaultStyle = false;
        private List<VMCanvasCurve> _lstObj;

        /// <summary>
        /// Wraps the single style in a new curve with a null parent, so that Model and all getters,
        /// which read the first list element, have one to read.
        /// </summary>
        public VMDrawingStyle(MDDrawingStyle model)
        {
            LstObj = new List<VMCanvasCurve>();
            LstObj.Add(new VMCanvasCurve(new MDCanvasCurve() { Style = model }, null));
        }

        /// <summary>
        /// The caller's list is kept by reference, not copied, so adding the default style from
        /// local settings also changes the caller's list. An empty list gets nothing added, and any
        /// getter then throws from First().
        /// </summary>
        public VMDrawingStyle(List<VMCanvasCurve> lstObj)
        {
            LstObj = lstObj;
            if (lstObj.Count > 0 && lstObj.First().IsContext)
            {
                LstObj.Add(new VMCanvasCurve(new MDCanvasCurve() { Style = Controller.SettingsLocal.DefaultStyle }, null));
            }
        }

        /// <summary>
        /// 改变填充色或描边色
        /// </summary>
        /// <param name="IsFillColor"></param>
        public void ChangeFillColor(bool IsFillColor)
        {
            // The WinForms dialog is seeded with the style's saved custom colors. On OK, its ARGB
            // channels become a WPF Color, which goes to the fill or stroke setter, and the
            // possibly edited custom colors are written back. On cancel nothing changes.
            var colorDialog = new System.Windows.Forms.ColorDialog();
            colorDialog.CustomColors = Model.CustomColors;
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (IsFillColor)
                {
                    FillColor = Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                }
                else
                {
                    StrokeColor = Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                }
                Model.CustomColors = colorDialog.CustomColors;
            }
        }

        /// <summary>
        /// 更新默认样式
        /// </summary>
        public bool UpdateDefaultStyle
        {
            get { return _updateDefaultStyle; }
            set { _updateDefaultStyle = value; }
        }

        /// <summary>
        /// 当前选中的curve元素列表
        /// </summary>
        public List<VMCanvasCurve> LstObj
        {
            get { return _lstObj; }
            set { _lstObj = value; }
        }

        /// <summary>
        /// 当前选中的列表，用于绑定到编辑界面，在LstObj的基础上加入正在绘制或编辑的元素，
        /// 非背景图片元素以承载它的curve加入，并返回扩充后的列表
        /// </summary>
        public List<VMCanvasCurve> LstObjExtended
        {
            get
            {
                // A copy, so adding the drawn or edited extras never alters LstObj itself.
                List<VMCanvasCurve> lstExtended = new List<VMCanvasCurve>(LstObj.ToArray());
                // Skips objects already in LstObj, so nothing is added twice, and objects that are
                // neither being drawn nor edited. A curve is added as it is. A non-background
                // image gets a fresh image-type curve whose ImgHosting points at it, so the
                // curve's setters can reach the image. Background images and all other object
                // types are left out. New wrappers are built on every read, so each setter call
                // creates its own.
                foreach (var e in Controller._vmSlide.LstCanvasObj)
                {
                    if (e.IsBeingDrawed || e.IsEditMode)
                    {
                        if (!LstObj.Contains(e))
                        {
                            if (e is VMCanvasCurve)
                            {
                                lstExtended.Add(e as VMCanvasCurve);
                                continue;
                            }
                            else if (e is VMCanvasImage)
                            {
                                VMCanvasImage img = e as VMCanvasImage;
                                if (!img.IsBackgroundImg)
                                {
                                    VMCanvasCurve crv = new VMCanvasCurve(new MDCanvasCurve(e.ParentSlide.MdSlide, CanvasType.Image), e.ParentSlide);
                                    crv.ImgHosting = img;
                                    lstExtended.Add(crv);
                                }
                                continue;
                            }
                        }
                    }
                }
                return lstExtended;
            }
        }
        /// <summary>
        /// 当前绘制样式绑定到编辑界面的model,取自列表中第一个元素的样式
        /// </summary>
        public MDDrawingStyle Model
        {
            get
            {
                // Uses LstObj rather than the extended list, so the panel always shows the first
                // selected curve's values, and only that style receives WasChanged.
                return LstObj.First().Model.Style;
            }
        }

        public double dLeft
        {
            get { return _left; }
            set { _left = value; FirePropertyChanged(NPChanged_Arg.dLeft); }
        }

        public double dTop
        {
            get { return _top; }
            set { _top = value; FirePropertyChanged(NPChanged_Arg.dTop); }
        }

        /// <summary>
        /// 描边是否显示
        /// </summary>
        public virtual bool ShowStroke
        {
            get
            {
                return Model.ShowStroke;
            }
            set
            {
                // Notifies StrokeColor and StrokeColorCode as well, because the StrokeColor getter
                // switches on ShowStroke.
                LstObjExtended.ForEach(e => e.ShowStroke = value);
                FirePropertyChanged(NPChanged_Arg.ShowStrokeColor);
                FirePropertyChanged(NPChanged_Arg.StrokeColorCode);
                FirePropertyChanged(NPChanged_Arg.StrokeColor);
                Model.WasChanged = true;
            }
        }

        /// <summary>
        /// 设置描边颜色字符串
        /// </summary>
        public string StrokeColorCode
        {
            get { return Model.StrokeColorCode; }
            set
            {
                // A bad stroke code is caught below, as the fill code is. Only a solid brush is
                // applied; gradients and other brush types are ignored.
                try
                {
                    if (new BrushConverter().ConvertFromString(value) is SolidColorBrush mcolor)
                    {
                        LstObjExtended.ForEach(e => e.StrokeColor = mcolor);
                        Model.WasChanged = true;
                    }
                }
                catch { }
                // Raised even when parsing failed, so the bound view re-reads the unchanged code
                // from the model and drops the bad input.
                FirePropertyChanged(NPChanged_Arg.StrokeColor);
                FirePropertyChanged(NPChanged_Arg.StrokeColorCode);
            }
        }

        /// <summary>
        /// 描边颜色
        /// </summary>
        public Color StrokeColor
        {
            get
            {
                // The stored code must parse with ColorConverter or this getter throws. When the
                // stroke is hidden, the fixed RGB (57, 71, 98) is returned instead of the stored
                // color.
                return ShowStroke ? (Color)ColorConverter.ConvertFromString(Model.StrokeColorCode) : Color.FromRgb(57, 71, 98);
            }
            set
            {
                // Each element gets its own new SolidColorBrush built from the same color.
                LstObjExtended.ForEach(e => e.StrokeColor = new SolidColorBrush(value));
                FirePropertyChanged(NPChanged_Arg.StrokeColorCode);
                FirePropertyChanged(NPChanged_Arg.StrokeColor);
                Model.WasChanged = true;
            }
        }

        /// <summary>
        /// 描边透明度
        /// </summary>
        public double StrokeOpacity
        {
            get
            {
                return Model.StrokeOpacity;
            }
            set
            {
                LstObjExtended.ForEach(e => e.StrokeOpacity = value);
                FirePropertyChanged(NPChanged_Arg.StrokeOpacity);
                Model.WasChanged = true;
            }
        }

        /// <summary>
        /// 描边粗细
        /// </summary>
        public double StrokeThickness
        {
            get
            {
                return Model.StrokeThickness;
            }
            set
            {
                LstObjExtended.ForEach(e => e.StrokeThickness = value);
                FirePropertyChanged(NPChanged_Arg.StrokeThickness);
                Model.WasChanged = true;
            }
        }

        /// <summary>
        /// 描边线条模式，用于绑定到combox控件的源
        /// </summary>
        public List<string> StrokeLineSource
        {
            get
            {
                // Lists the enum descriptions in the order GetEnumValues gives, which is sorted by
                // underlying value. StrokeLine casts the selected index straight back to the enum,
                // so the two stay in step only while the values run 0, 1, 2 and so on.
                return (from t in new List<object>(typeof(enStrockLine).GetEnumValues().Cast<object>()) select GenericUtils.GetDescription((System.Enum)t)).ToList(); ;
            }
        }

        /// <summary>
        /// 描边线条模式Index，绑定视图
        /// </summary>
        public int StrokeLine
        {
            get { return (int)Model.StrokeLine; }
            set
            {
                // The index is cast without a range check. For example, index 1 becomes the enum
                // member whose value is 1.
                LstObjExtended.ForEach(e => e.StrokeLine = (enStrockLine)value);
                FirePropertyChanged(NPChanged_Arg.StrokeLine);
                Model.WasChanged = true;
            }
        }

        /// <summary>
        /// 填充色是否显示
        /// </summary>
        public virtual bool ShowFill
        {
            get
            {
                return Model.ShowFill;
            }
            set
            {
                // As with the stroke, FillColor depends on ShowFill, so both color properties are
                // notified after the flag is applied to every element.
                LstObjExtended.ForEach(e => e.ShowFill = value);
                FirePropertyChanged(NPChanged_Arg.FillColorCode);
                FirePropertyChanged(NPChanged_Arg.FillColor);
                FirePropertyChanged(NPChanged_Arg.ShowFillColor);
                Model.WasChanged = true;
            }
        }

        /// <summary>
        /// 设置填充色字符串
        /// </summary>
        public string FillColorCode
        {
            get { return Model.FillColorCode; }
            set
            {
                try
                {
                    // Only a solid brush is applied. A string that fails to parse throws and is
                    // swallowed by the empty catch, and the notifications below still fire.
                    if (new BrushConverter().ConvertFromString(value) is SolidColorBrush mcolor)
                    {
                        LstObjExtended.ForEach(e => e.FillColor = mcolor);
                        Model.WasChanged = true;
                    }
                }
                catch { }
                FirePropertyChanged(NPChanged_Arg.FillColor);
                FirePropertyChanged(NPChanged_Arg.FillColorCode);
            }
        }

        /// <summary>
        /// 填充色
        /// </summary>
        public Color FillColor
        {
            get
            {
                // Same rule as StrokeColor: a hidden fill shows the fixed RGB (57, 71, 98), and a
                // stored code that does not parse throws here.
                return ShowFill ? (Color)ColorConverter.ConvertFromString(Model.FillColorCode) : Color.FromRgb(57, 71, 98);
            }
            set
            {
                LstObjExtended.ForEach(e => e.FillColor = new SolidColorBrush(value));
                FirePropertyChanged(NPChanged_Arg.FillColorCode);
                FirePropertyChanged(NPChanged_Arg.FillColor);
                Model.WasChanged = true;
            }
        }

        /// <summary>
        /// 填充透明度
        /// </summary>
        public double FillOpacity
        {
            get
            {
                //图片元素的属性单独处理
                if (LstObj.First().Model.CanvasType == CanvasType.Image)
                {
                    return LstObj.First().ImgHosting.FillOpacity;
                }
                return Model.FillOpacity;
            }
            set
            {
                // The setter does not special-case images; it relies on each curve's FillOpacity
                // setter for that.
                LstObjExtended.ForEach(e => e.FillOpacity = value);
                FirePropertyChanged(NPChanged_Arg.FillOpacity);
                Model.WasChanged = true;
            }
        }

        /// <summary>
        /// 文字字体源,绑定到combox控件的源
        /// </summary>
        public List<string> TextFontSource
        {
            get
            {
                // Built in the same way as StrokeLineSource, so TextFontIndex maps back by a
                // direct cast under the same ordering rule.
                return (from t in new List<object>(typeof(enTextFont).GetEnumValues().Cast<object>()) select GenericUtils.GetDescription((System.Enum)t)).ToList(); ;
            }
        }

        /// <summary>
        /// 文字字体index,绑定到combox控件的属性
        /// </summary>
        public int TextFontIndex
        {
            get
            {
                return (int)Model.TextFont;
            }
            set
            {
                // Every target element gets the same font member, cast from the combo index.
                LstObjExtended.ForEach(e => e.TextFont = (enTextFont)value);
                FirePropertyChanged(NPChanged_Arg.TextFont);
                Model.WasChanged = true;
            }
        }

        /// <summary>
        /// 文字字体,绑定到文本框的属性
        /// </summary>
        public string TextFont
        {
            get
            {
                // The display text is the description of the first curve's font, the same text
                // that TextFontSource lists for it.
                return GenericUtils.GetDescription((System.Enum)Model.TextFont);
            }
        }

        /// <summary>
        /// 文字字号
        /// </summary>
        public double TextSize
        {
            get
            {
                return Model.TextSize;
            }
            set
            {
                // Applied to every element of the extended list, including curves being drawn or
                // edited that are not selected.
                LstObjExtended.ForEach(e => e.TextSize = value);
                FirePropertyChanged(NPChanged_Arg.TextSize);
                Model.WasChanged = true;

            }
        }

        #endregion

        #region ************************  ICommand属性 **********************************

        /// <summary>
        /// Each read of the property returns a new RelayCommand. Its parameter is ignored, and it
        /// opens the dialog in fill mode.
        /// </summary>
        public virtual ICommand icmdChangeFillColor
        {
            get => new RelayCommand(
               (x) =>
               {
                   ChangeFillColor(true);
               }
           );
        }

        /// <summary>
        /// Same as the fill command, but passes false, so the chosen color goes to StrokeColor.
        /// </summary>
        public virtual ICommand icmdChangeStrokeColor
        {
            get => new RelayCommand(
              (x) =>
              {
                  ChangeFillColor(false);
              }
          );
        }
        #endregion
    }
}
