/*
 * Extends DNAData so its attributes can be exchanged with AutoCAD data. One constructor wraps an
 * existing DNAData tree and converts every child that is not already a DNACadData. GetDxfAtt turns
 * each attribute into a TypedValue, choosing the DXF code from the value's runtime type. GetAtt
 * adds reading of ObjectId, Point3d and Point2d values, including points held as text, and hands
 * every other type to the base class. Names that are asked for but absent are recorded in
 * LstIssues.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Linq;
using System.Xml.Serialization;
using Acap = Autodesk.AutoCAD.ApplicationServices.Application;
using AcapDocument = Autodesk.AutoCAD.ApplicationServices.Document;
using AcapException = Autodesk.AutoCAD.Runtime.Exception;
using Autodesk.AutoCAD.Runtime;

namespace Arsenal.Utils.DNA
{
    public class DNACadData:DNAData
    {
        /// <summary>
        /// New objects clear before a write unless false is passed.
        /// </summary>
        public DNACadData(string name, bool clearBeforeWrite = true) : base(name)
        {
            ClearBeforeWirte = clearBeforeWrite;
        }

        /// <summary>
        /// Builds a DNACadData from any DNAData, taking over its name, attributes and issue list,
        /// with clearing before writes turned on.
        /// </summary>
        public DNACadData(DNAData data):base(data.Name)
        {
            ClearBeforeWirte = true;
            DictAtt = data.DictAtt;
            // Children are converted recursively through this same constructor, so the whole
            // subtree ends up as DNACadData; children that already are one are added as they are.
            foreach (DNAData d in data.LstChildrens)
            {
                if (d is DNACadData)
                    LstChildrens.Add(d);
                else
                    LstChildrens.Add(new DNACadData(d));
            }
            LstIssues = data.LstIssues;
        }

        /// <summary>
        /// 构造适用于DxfData.SetAt()方法的Dictionary
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, TypedValue> GetDxfAtt()
        {
            // Each attribute gets one entry under the same key, and the DXF code is picked by
            // comparing the value's full type name with the KeywordStr constants.
            Dictionary<string, TypedValue> dict = new Dictionary<string, TypedValue>();
            foreach (KeyValuePair<string, object> att in DictAtt)
            {
                // A null value has no type to switch on, so it is stored as text holding
                // KeywordStr.NULL.
                if (att.Value == null)
                {
                    dict.Add(att.Key, new TypedValue((int)DxfCode.Text, KeywordStr.NULL));
                    continue;
                }

                string valueType = att.Value.GetType().ToString();
                switch (valueType)
                {
                    case KeywordStr.VALUETYPE_DOUBLE:
                        dict.Add(att.Key, new TypedValue((int)DxfCode.Real, att.Value));
                        break;
                    case KeywordStr.VALUETYPE_STRING:
                        dict.Add(att.Key, new TypedValue((int)DxfCode.Text, att.Value));
                        break;
                    case KeywordStr.VALUETYPE_BOOLEAN:
                        dict.Add(att.Key, new TypedValue((int)DxfCode.Bool, att.Value));
                        break;
                    case KeywordStr.VALUETYPE_INT32:
                        dict.Add(att.Key, new TypedValue((int)DxfCode.Int32, att.Value));
                        break;
                    case KeywordStr.VALUETYPE_OBJECTID:
                    case KeywordStr.VALUETYPE_OBJECTID_1:
                        dict.Add(att.Key, new TypedValue((int)DxfCode.SoftPointerId, att.Value));
                        break;
                    // Points are stored under the extended-data X coordinate code, with the point
                    // itself as the value.
                    case KeywordStr.VALUETYPE_POINT3d:
                    case KeywordStr.VALUETYPE_POINT3d_1:
                        dict.Add(att.Key, new TypedValue((int)DxfCode.ExtendedDataXCoordinate, att.Value));
                        break;
                    // Enums are written as their ToString text, and a value of any other type not
                    // matched above gets no entry in the result.
                    default:
                        if (att.Value.GetType().IsEnum)
                        {
                            dict.Add(att.Key, new TypedValue((int)DxfCode.Text, att.Value.ToString()));
                        }

                        break;
                }
            }
            return dict;
        }

        /// <summary>
        /// 获取当前数据的属性
        /// </summary>
        /// <param name="attName"></param>
        /// <param name="defaultAtt"></param>
        /// <returns></returns>
        public override T GetAtt<T>(string attName, T defaultAtt = default)
        {
            // Numbers in point strings are parsed with the culture named by KeywordStr.CULTURE, so
            // its decimal mark must match the way the points were written.
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(KeywordStr.CULTURE);
            // Starts from the default, which is what gets returned when the key is missing or the
            // stored value can't be used.
            object res = defaultAtt;
            switch (typeof(T).ToString())
            {
                case KeywordStr.VALUETYPE_OBJECTID:
                case KeywordStr.VALUETYPE_OBJECTID_1:
                    {
                        // A missing key is recorded in LstIssues, but a key that holds a value of
                        // another type returns the default without being recorded.
                        if (DictAtt.ContainsKey(attName))
                        {
                            if (DictAtt[attName] is ObjectId)
                                res = DictAtt[attName];
                        }
                        else
                            LstIssues.Add(attName);
                        break;
                    }

                case KeywordStr.VALUETYPE_POINT3d:
                case KeywordStr.VALUETYPE_POINT3d_1:
                    {
                        if (DictAtt.ContainsKey(attName))
                        {
                            if (DictAtt[attName] is Point3d)
                                res = DictAtt[attName];
                            else if (DictAtt[attName] is string)
                            {
                                // Text like "(1.5,2,3)" loses its parentheses and is split on
                                // commas into three parts, giving Point3d(1.5, 2, 3); any other
                                // count leaves the default. A part that is not a number makes
                                // double.Parse throw.
                                string[] valuedata = DictAtt[attName].ToString().Replace(KeywordKey.RIGHTPARENTHESES, KeywordKey.BLANK).Replace(KeywordKey.LEFTPARENTHESES, KeywordKey.BLANK).Split(',');
                                if (valuedata.Count() == 3)
                                {
                                    res = new Point3d(double.Parse(valuedata[0], culture), double.Parse(valuedata[1], culture), double.Parse(valuedata[2], culture));
                                }
                            }
                        }
                        else
                            LstIssues.Add(attName);
                        break;
                    }

                case KeywordStr.VALUETYPE_POINT2d:
                case KeywordStr.VALUETYPE_POINT2d_1:
                    {
                        if (DictAtt.ContainsKey(attName))
                        {
                            if (DictAtt[attName] is Point2d)
                                res = DictAtt[attName];
                            else if (DictAtt[attName] is string)
                            {
                                string[] valuedata = DictAtt[attName].ToString().Replace(KeywordKey.RIGHTPARENTHESES, KeywordKey.BLANK).Replace(KeywordKey.LEFTPARENTHESES, KeywordKey.BLANK).Split(',');
                                // The string has two parts, as a Point2d is written, or three
                                // like the 3D form. Only the first two become X and Y, so
                                // "(4,5)" and "(4,5,0)" both give (4,5).
                                if (valuedata.Count() == 2 || valuedata.Count() == 3)
                                {
                                    res = new Point2d(double.Parse(valuedata[0], culture), double.Parse(valuedata[1], culture));
                                }
                            }
                        }
                        else
                            LstIssues.Add(attName);
                        break;
                    }
                default:
                    // All other types are resolved by the DNAData implementation.
                    res = base.GetAtt(attName, defaultAtt);
                    break;
            }
            // The cast holds because the branches here store either the default or a value already
            // checked to be of the requested point or ObjectId type.
            return (T)res;
        }


        #region 公共属性
        /// <summary>
        /// 写入数据时，是否清空之前的内容
        /// </summary>
        public bool ClearBeforeWirte { get; set; }

        #endregion
    }
}
