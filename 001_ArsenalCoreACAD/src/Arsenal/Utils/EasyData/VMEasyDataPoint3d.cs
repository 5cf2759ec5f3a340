/*
 * View-model for a text box that shows and edits a 3D point as "x,y,z" text, reading and writing
 * the point through the delegates it is given.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using System;
using System.Linq;

namespace Arsenal.Utils.EasyData
{
    /// <summary>
    /// 存储三维空间点的类
    /// </summary>
    public class VMEasyDataPoint3d : VMEasyDataTextBox
    {
        public override string Value
        {
            get
            {
                // GetPtValue must be set before Value is read. Each coordinate is rounded to
                // DecimalPlaces and written with invariant culture, so (1.2345, 2, 3) with 2
                // places shows as "1.23,2,3".
                var pt = GetPtValue.Invoke();
                return Math.Round(pt.X, DecimalPlaces).ToString(System.Globalization.CultureInfo.InvariantCulture) + ","
                    + Math.Round(pt.Y, DecimalPlaces).ToString(System.Globalization.CultureInfo.InvariantCulture) + ","
                    + Math.Round(pt.Z, DecimalPlaces).ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                // Only text with exactly three parts that all parse updates the point; anything
                // else leaves the point as it was.
                string[] ss = value.Split(',');
                double x, y, z;
                if (ss.Length == 3 && double.TryParse(ss[0], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out x) &&
                    double.TryParse(ss[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out y) &&
                    double.TryParse(ss[2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out z))
                {
                    if (SetPtValue != null) SetPtValue.Invoke(new Point3d(x, y, z));
                }

                // The change is announced even after rejected input, so a bound box reads the
                // getter again and shows the current point.
                FirePropertyChanged("Value");

                DoSomeThing();
            }
        }

        /// <summary>
        /// 坐标显示时保留小数点后几位
        /// </summary>
        public int DecimalPlaces { get; set; }


        /// <summary>
        /// 获取界面元素上点的坐标
        /// </summary>
        public Func<Point3d> GetPtValue { get; set; }

        /// <summary>
        /// 设置界面元素上点坐标
        /// </summary>
        public Action<Point3d> SetPtValue { get; set; }
    }
}
