/*
 * Holds the full list of MDCadStyle entries and builds it in layers: ResetProperties loads
 * defaults from an XML file next to the assembly, then ReadXDataFromNod copies attribute values
 * read through DNAExtensionDictionary.ReadNOD onto the matching defaults. Styles are looked up by
 * Id, and SetStyle applies a found style to AutoCAD or ArseEntity objects. GetDNA turns the whole
 * list into one record with a child per style, and the DNA constructor or SetStyleByDNA turn such
 * a record back into a list.
 */
using Arsenal.Core.Utils;
using Arsenal.Utils.DNA;
using ArsenalCoreACAD.Utils;
using ArsenalCoreACAD.Geometrics;
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ArsenalCoreACAD.CadProperties
{
    public class MDCadStyleMgd
    {
        #region Constant

        public const string CONST_CLASS = "ARSENAL_Style";
        public const string CONST_FILE_NAME = "Service/DefaultStyle.xml";
        public const string CONST_STYLE_NAME = "Name";
        public const string CONST_STYLE_ID = "Id";
        public const string CONST_ATT_NAME = "Name";
        public const string CONST_ATT_VALUE = "Value";
        public const string CONST_ATT_TYPE = "Type";
        public const string CONST_CATEGORY_NAME = "Name";
        public const string CONST_SUBCATEGORY_NAME = "Name";
        #endregion
        /// <summary>
        /// Starts with an empty list and reads neither the XML file nor the drawing; Clone relies
        /// on this to fill in copies.
        /// </summary>
        public MDCadStyleMgd()
        {
            LstTotalStyles = new System.Collections.Generic.List<MDCadStyle>();
        }

        /// <summary>
        /// Defaults must load first because the drawing's saved values only overwrite attributes of
        /// styles that already exist.
        /// </summary>
        public MDCadStyleMgd(bool readNod)
        {
            ResetProperties();
            if (readNod)
            {
                ReadXDataFromNod();
            }
        }

        /// <summary>
        /// Builds styles only from the record's children, without reading the defaults file.
        /// </summary>
        public MDCadStyleMgd(DNACadData dna)
        {
            LstTotalStyles = new System.Collections.Generic.List<MDCadStyle>();
            foreach (DNACadData item in dna.LstChildrens)
            {
                LstTotalStyles.Add(new MDCadStyle(item));
            }
        }

        public DNACadData GetDNA(string dataName = CONST_CLASS)
        {
            DNACadData initDna = new DNACadData(dataName, true);
            foreach (MDCadStyle item in LstTotalStyles)
            {
                initDna.LstChildrens.Add(item.GetDNA(LstTotalStyles.IndexOfToString(item)));
            }

            return initDna;
        }

        public MDCadStyleMgd Clone()
        {
            MDCadStyleMgd styleMgd = new MDCadStyleMgd();
            foreach (var item in LstTotalStyles)
            {
                styleMgd.LstTotalStyles.Add(item.Clone());
            }
            return styleMgd;
        }
        
        /// <summary>
        /// Replaces the list rather than merging, so styles absent from dna are dropped.
        /// </summary>
        public void SetStyleByDNA(DNACadData dna)
        {
            LstTotalStyles = new System.Collections.Generic.List<MDCadStyle>();
            foreach (DNACadData item in dna.LstChildrens)
            {
                LstTotalStyles.Add(new MDCadStyle(item));
            }
        }

        public void ResetProperties()
        {
            LstTotalStyles = new System.Collections.Generic.List<MDCadStyle>();

            // Resolved against the folder of the executing assembly, not the working directory.
            // When the file is missing the list stays empty.
            string filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), CONST_FILE_NAME);
            if (File.Exists(filePath))
            {
                DNACadData dna = new DNACadData(DNAParserXML.ReadXML(filePath, CONST_CLASS));
                foreach (DNACadData item in dna.LstChildrens)
                {
                    LstTotalStyles.Add(new MDCadStyle(item));
                }
            }
        }

        /// <summary>
        /// Only overlays values: a saved style whose Id matches no loaded style, or an attribute
        /// whose Name matches none in that style, is skipped, and nothing is added. Setting
        /// att.Value also resolves its ObjId in the drawing.
        /// </summary>
        private void ReadXDataFromNod()
        {
            DNACadData dna = DNAExtensionDictionary.ReadNOD(CONST_CLASS, null);
            if (dna != null)
            {
                foreach (DNACadData dnaStyle in dna.LstChildrens)
                {
                    string id = dnaStyle.GetAtt(CONST_STYLE_ID, (string)null);
                    MDCadStyle sty = LstTotalStyles.FirstOrDefault(b => b.Id == id);

                    if (sty != null)
                    {
                        foreach (DNACadData dnaAtt in dnaStyle.LstChildrens)
                        {
                            string attName = dnaAtt.GetAtt(CONST_ATT_NAME, (string)null);
                            MDCadStyleAtt att = sty.LstAtt.FirstOrDefault(b => b.Name == attName);

                            if (att != null)
                            {
                                string attValue = dnaAtt.GetAtt(CONST_ATT_VALUE, (string)null);
                                att.Value = attValue;
                            }
                        }
                    }
                }
            }
        }
        #region Check Style

        public bool SetStyle(ArseEntity ent, string styleId)
        {
            return SetStyle(new System.Collections.Generic.List<ArseEntity>() { ent }, styleId);
        }
        /// <summary>
        /// An Id with no matching style counts as success and leaves the entities untouched;
        /// otherwise the result is whatever the style's own SetStyle reports.
        /// </summary>
        public bool SetStyle(System.Collections.Generic.List<ArseEntity> lstEnt, string styleId)
        {
            MDCadStyle style = GetStyleByName(styleId);
            if (style == null) return true;

            return style.SetStyle(lstEnt);
        }
        public bool SetStyle(Entity ent, string styleId)
        {
            return SetStyle(new System.Collections.Generic.List<Entity>() { ent }, styleId);
        }
        public bool SetStyle(System.Collections.Generic.List<Entity> lstEnt, string styleId)
        {
            MDCadStyle style = GetStyleByName(styleId);
            if (style == null) return true;

            return style.SetStyle(lstEnt);
        }

        /// <summary>
        /// Matches on Id, not on a style name. A null argument or no match gives null, and with
        /// duplicate Ids the first in list order wins.
        /// </summary>
        public MDCadStyle GetStyleByName(string styleName)
        {
            if (styleName != null)
            {
                IEnumerable<MDCadStyle> lstStyle = LstTotalStyles.Where(b => b.Id.Equals(styleName));
                if (lstStyle.Count() > 0)
                    return lstStyle.First();
            }

            return null;
        }

        #endregion
        #region Escenciais

        List<MDCadStyle> _lstTotalStyles;
        public List<MDCadStyle> LstTotalStyles
        {
            get
            {
                return _lstTotalStyles;
            }
            set
            {
                _lstTotalStyles = value;
            }
        }
        #endregion
    }
}
