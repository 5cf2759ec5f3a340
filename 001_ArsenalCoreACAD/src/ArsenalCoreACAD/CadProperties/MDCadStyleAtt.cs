/*
 * Describes one style attribute (an id, a display name, a text value and a kind) that can be saved
 * to and rebuilt from a DNACadData record and edited through an EasyData view model. GetVmEasyData
 * picks the editor from AttType and wires its getters and setters straight to Value, so edits land
 * on this object. Every write to Value, including the one made while reading a record, looks up
 * the named line type, text style or layer in the current drawing and stores its ObjId. Value is
 * kept as text for every kind, and each editor parses or formats it.
 */
using Arsenal.Core.Utils;
using Arsenal.Utils.DNA;
using Arsenal.Utils.EasyData;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace ArsenalCoreACAD.CadProperties
{
    public class MDCadStyleAtt
    {
        /// <summary>
        /// Raw text of the attribute; booleans, numbers, colors and style names are all stored here
        /// as strings.
        /// </summary>
        string _value;
        const string CONST_CLASS = "Attribute";
        const string CONST_ID = "ID";
        const string CONST_NAME = "Name";
        const string CONST_VALUE = "Value";
        const string CONST_TYPE = "Type";

        string _id;
        string _name;

        StyleAttType _attType;
        /// <summary>
        /// Assigns _value directly, so no drawing lookup runs and ObjId stays at the default
        /// ObjectId.
        /// </summary>
        public MDCadStyleAtt(string id, string name, string value, StyleAttType attType)
        {
            ID = id;
            Name = name;
            _value = value;
            AttType = attType;
        }
        /// <summary>
        /// Takes an already resolved ObjId, which lets Clone copy an attribute without reopening
        /// the drawing.
        /// </summary>
        public MDCadStyleAtt(string id, string name, string value, StyleAttType attType, Autodesk.AutoCAD.DatabaseServices.ObjectId objId)
        {
            ID = id;
            Name = name;
            _value = value;
            AttType = attType;
            ObjId = objId;
        }

        /// <summary>
        /// Rebuilds an attribute from a record written by GetDNA. A null record leaves every member
        /// at its default, and a missing Type falls back to CHECKBOX.
        /// </summary>
        public MDCadStyleAtt(DNACadData dnaData)
        {
            if (dnaData != null)
            {
                ID = dnaData.GetAtt(CONST_ID, (string)null);
                Name = dnaData.GetAtt(CONST_NAME, (string)null);
                AttType = dnaData.GetAtt(CONST_TYPE, StyleAttType.CHECKBOX);
                // Goes through the Value property after the type is known, so reading a line type,
                // text style or layer setting also resolves its ObjId in the current drawing.
                Value = dnaData.GetAtt(CONST_VALUE, (string)null);
            }
        }
        /// <summary>
        /// ObjId is not written; it is recovered from Value when the record is read back through
        /// the DNACadData constructor.
        /// </summary>
        public DNACadData GetDNA(string dataName = CONST_CLASS)
        {
            DNACadData xRecord = new DNACadData(dataName, true);

            xRecord.AddOrSetAtt(CONST_ID, ID);
            xRecord.AddOrSetAtt(CONST_NAME, Name);
            xRecord.AddOrSetAtt(CONST_VALUE, Value);
            xRecord.AddOrSetAtt(CONST_TYPE, AttType);

            return xRecord;
        }
        /// <summary>
        /// Copies ObjId as well, so the clone needs no lookup in the drawing.
        /// </summary>
        public virtual MDCadStyleAtt Clone()
        {
            return new MDCadStyleAtt(ID, Name, Value, AttType, ObjId);
        }

        /// <summary>
        /// Returns null for any AttType without a case below. The list-based editors read the
        /// drawing's tables once, here, so styles or layers added later only appear in a newly
        /// built item.
        /// </summary>
        public VMEasyDataItem GetVmEasyData()
        {
            VMEasyDataItem result = null;

            switch (AttType)
            {
                case StyleAttType.CHECKBOX:
                    // A null Value shows as no state; any other text must parse as a bool, as
                    // written by SetValue's ToString.
                    result = new VMEasyDataCheckBox(Name, false)
                    {
                        GetValue = () => { return Value == null ? null : (bool?)bool.Parse(Value); },
                        SetValue = (value) => { Value = value.ToString(); }
                    };
                    break;
                case StyleAttType.DOUBLE:
                    // Same text round trip as the checkbox, through double.Parse and ToString, so
                    // both use the current culture's number format.
                    result = new VMEasyDataTextBox(Name, "0.0")
                    {
                        GetDValue = () => { return Value == null ? null : (double?)double.Parse(Value); },
                        SetDValue = (value) => { Value = value.ToString(); }
                    };
                    break;
                case StyleAttType.COLOR:
                    // The object initializer replaces the color item's own storage delegates, so
                    // its Value and CadColor read and write this attribute's Value.
                    result = new VMCadStyleAttColor(Name)
                    {
                        GetValue = () => { return Value; },
                        SetValue = (value) => { Value = value; },
                    };
                    break;
                case StyleAttType.LINETYPE:
                    result = new VMEasyDataTextButton(Name, "0.0")
                    {
                        PressButtom = () =>
                        {
                            Autodesk.AutoCAD.Windows.LinetypeDialog lineTypeDialog = new Autodesk.AutoCAD.Windows.LinetypeDialog();
                            // On OK the chosen line type id is opened in a transaction to get its
                            // name. Setting Value also refreshes ObjId, and the change is raised
                            // on the item so the text box shows the new name. result is already
                            // assigned when the button is pressed, because the closure only runs
                            // later.
                            if (lineTypeDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                ArsenalCoreACAD.Utils.MGDTransaction.Open((doc, ed, db, tr, finish) =>
                                {
                                    Autodesk.AutoCAD.DatabaseServices.LinetypeTableRecord lt = tr.GetObject(lineTypeDialog.Linetype, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LinetypeTableRecord;
                                    if (lt != null)
                                    {
                                        Value = lt.Name;
                                        ((NotifyPropertyChangedBase)result).FirePropertyChanged(nameof(Value));
                                    }
                                });
                            }
                            return null;
                        },
                        GetValue = () => { return Value; },
                        SetValue = (value) => { Value = value; }
                    };
                    break;
                case StyleAttType.TEXTSTYLE:
                    List<string> lstTextStyle = new List<string>();
                    ArsenalCoreACAD.Utils.MGDTransaction.Open((doc, ed, db, tr, finish) =>
                    {
                        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId item in (Autodesk.AutoCAD.DatabaseServices.TextStyleTable)tr.GetObject(db.TextStyleTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
                        {
                            Autodesk.AutoCAD.DatabaseServices.TextStyleTableRecord ts = tr.GetObject(item, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.TextStyleTableRecord;
                            lstTextStyle.Add(ts.Name);
                        }
                    });
                    // The combo box stores a position in the list: GetValue maps Value to its
                    // index, giving -1 when the current name is not a text style in this drawing,
                    // and SetValue maps the picked index back to a name.
                    result = new VMEasyDataComboBox(Name, lstTextStyle, -1)
                    {
                        GetValue = () => { return lstTextStyle.IndexOf(Value); },
                        SetValue = (value) => { Value = lstTextStyle[value]; }
                    };
                    break;
                case StyleAttType.LAYER:
                    List<string> lstLayer = new List<string>();
                    ArsenalCoreACAD.Utils.MGDTransaction.Open((doc, ed, db, tr, finish) =>
                    {
                        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId item in (Autodesk.AutoCAD.DatabaseServices.LayerTable)tr.GetObject(db.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
                        {
                            Autodesk.AutoCAD.DatabaseServices.LayerTableRecord layer = tr.GetObject(item, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTableRecord;
                            lstLayer.Add(layer.Name);
                        }
                    });
                    // Adds the current Value when the drawing lacks that layer, so it still
                    // appears in the list and GetValue finds an index for it instead of -1.
                    if (!lstLayer.Contains(Value))
                        lstLayer.Add(Value);

                    result = new VMEasyDataComboBox(Name, lstLayer, -1)
                    {
                        GetValue = () => { return lstLayer.IndexOf(Value); },
                        SetValue = (value) => { Value = lstLayer[value]; }
                    };
                    break;
                case StyleAttType.HATCH:
                    result = new VMEasyDataTextButton(Name, "0.0")
                    {
                        PressButtom = () =>
                        {
                            // Opens the native hatch palette with the current Value as the
                            // starting pattern. Only when it returns true is the returned string
                            // read into Value and the change raised.
                            bool selected = acedHatchPalletteDialog(Value, true, out IntPtr bufferOut);
                            if (selected)
                            {
                                Value = Marshal.PtrToStringAuto(bufferOut);
                                ((NotifyPropertyChangedBase)result).FirePropertyChanged(nameof(Value));
                            }
                            return null;
                        },
                        GetValue = () => { return Value; },
                        SetValue = (value) => { Value = value; }
                    };
                    break;
                case StyleAttType.MLEADER:
                    List<string> lsMLeaderStyle = new List<string>();
                    ArsenalCoreACAD.Utils.MGDTransaction.Open((doc, ed, db, tr, finish) =>
                    {
                        // Multileader styles are read from a dictionary rather than a symbol
                        // table, so names come from its entry keys. No ObjId is resolved for this
                        // type.
                        Autodesk.AutoCAD.DatabaseServices.DBDictionary styleDict = tr.GetObject(db.MLeaderStyleDictionaryId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.DBDictionary;
                        Autodesk.AutoCAD.DatabaseServices.DbDictionaryEnumerator curMember = styleDict.GetEnumerator();
                        while (curMember.MoveNext())
                        {
                            lsMLeaderStyle.Add(curMember.Key);
                        }
                    });
                    result = new VMEasyDataComboBox(Name, lsMLeaderStyle, -1)
                    {
                        GetValue = () => { return lsMLeaderStyle.IndexOf(Value); },
                        SetValue = (value) => { Value = lsMLeaderStyle[value]; }
                    };
                    break;

            }
            return result;
        }

        /// <summary>
        /// Native entry point in acad.exe, bound by its exported symbol name. GetVmEasyData passes
        /// the current pattern name in and reads the out pointer as a string.
        /// </summary>
        [DllImport("acad.exe", EntryPoint = "?acedHatchPalletteDialog@@YA_NPEB_W_NAEAPEA_W@Z", CharSet = CharSet.Auto)]
        private static extern bool acedHatchPalletteDialog(
   string in_pcInitImage,
   bool in_flatten,
   out IntPtr out_pcImageName);

        /// <summary>
        /// Resolves Value to an ObjId for line types, text styles and layers only, checking Has
        /// before indexing the table. A name the drawing doesn't contain leaves ObjId at its
        /// previous id, and other types never change it. Each call opens its own transaction.
        /// </summary>
        private void SetStyleAttObject()
        {
            if (AttType == StyleAttType.LINETYPE || AttType == StyleAttType.TEXTSTYLE || AttType == StyleAttType.LAYER)
            {
                ArsenalCoreACAD.Utils.MGDTransaction.Open((doc, ed, db, tr, finish) =>
                {
                    switch (AttType)
                    {
                        case StyleAttType.LINETYPE:
                            Autodesk.AutoCAD.DatabaseServices.LinetypeTable lnTable = (Autodesk.AutoCAD.DatabaseServices.LinetypeTable)tr.GetObject(db.LinetypeTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            if (lnTable.Has(Value))
                                ObjId = lnTable[Value];
                            break;
                        case StyleAttType.TEXTSTYLE:
                            Autodesk.AutoCAD.DatabaseServices.TextStyleTable stylTable = (Autodesk.AutoCAD.DatabaseServices.TextStyleTable)tr.GetObject(db.TextStyleTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            if (stylTable.Has(Value))
                                ObjId = stylTable[Value];
                            break;
                        case StyleAttType.LAYER:
                            Autodesk.AutoCAD.DatabaseServices.LayerTable layTable = (Autodesk.AutoCAD.DatabaseServices.LayerTable)tr.GetObject(db.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            if (layTable.Has(Value))
                                ObjId = layTable[Value];
                            break;
                    }
                });
            }
        }

        #region Escenciais

        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                // Runs on every assignment, including the one in the DNA constructor, so AttType
                // must be set first to choose the table.
                SetStyleAttObject();
            }
        }
        public StyleAttType AttType
        {
            get
            {
                return _attType;
            }
            set
            {
                _attType = value;
            }
        }
        public Autodesk.AutoCAD.DatabaseServices.ObjectId ObjId
        {
            get
            {
                return _objId;
            }
            set
            {
                _objId = value;
            }
        }

        Autodesk.AutoCAD.DatabaseServices.ObjectId _objId;
        #endregion
    }
}
