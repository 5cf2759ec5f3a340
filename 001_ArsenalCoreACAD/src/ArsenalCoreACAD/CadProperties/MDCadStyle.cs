/*
 * Holds a named style whose settings are a list of attribute entries; it can be read from and
 * written to a DNACadData tree, cloned, and shown in an EasyData list. Applying the style always
 * starts with LoadInfos. LoadInfos resets the private cached values and refills them from the
 * attributes it finds by ID. SetStyle then copies each value that was set onto wrapper or native
 * AutoCAD entities, choosing what to copy by entity type. The private properties are the shared
 * state between the two, so they are only meaningful right after a LoadInfos call. Loading can
 * open transactions and add a text style or multileader style to the drawing, and applying can add
 * a layer.
 */
using Arsenal.Core.Utils;
using Arsenal.Utils.DNA;
using Arsenal.Utils.EasyData;
using ArsenalCoreACAD.Geometrics;
using ArsenalCoreACAD.Utils;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ArsenalCoreACAD.CadProperties
{
    /// <summary>
    /// The style has no effect until SetStyle is called with entities.
    /// </summary>
    public class MDCadStyle
    {
        #region  Private Members
        /// <summary>
        /// Default tag of the root node written by GetDNA, used when the caller passes no other
        /// name.
        /// </summary>
        private const string attDNAName = "Style";
        private const string attChildDNAName = "Object";
        /// <summary>
        /// Attribute key for Name, read by the DNA constructor and written by GetDNA; attData_Id
        /// below is the matching key for Id.
        /// </summary>
        private const string attData = "Name";
        private const string attData_Id = "Id";
        #region Private Properties
        /// <summary>
        /// Every cached value below is refilled by LoadInfos on each SetStyle call. Null,
        /// ObjectId.Null or 0 means "leave the entity alone". PolylineWidth uses -1 for that, so an
        /// explicit width of 0 can still be applied.
        /// </summary>
        private Color ObjectColor { get; set; }
        private string ObjectLayer { get; set; }
        private ObjectId ObjectTextStyle { get; set; }
        private ObjectId ObjectLineType { get; set; }
        private ObjectId ObjectLeaderStyle { get; set; }
        private double TextHeight { get; set; }
        private double LineTypeScale { get; set; }
        private double HatchScale { get; set; }
        private double AngleHatch { get; set; }
        private string ObjectPatternHatch { get; set; }
        private double PolylineWidth { get; set; }
        #endregion
        #endregion

        #region Public Properties
        public string Name { get; set; }
        public string Id { get; set; }
        public List<MDCadStyleAtt> LstAtt { get; set; }
        #endregion

        #region Constructor
        public MDCadStyle(string name, string id)
        {
            Name = name;
            Id = id;
            LstAtt = new List<MDCadStyleAtt>();
        }

        /// <summary>
        /// When dnaData is null, every property is left at its default, including LstAtt.
        /// </summary>
        public MDCadStyle(DNACadData dnaData)
        {
            if (dnaData != null)
            {
                Name = dnaData.GetAtt<string>(attData, null);
                Id = dnaData.GetAtt<string>(attData_Id, null);
                LstAtt = new List<MDCadStyleAtt>();
                // Each child node becomes one attribute, in the same order as the nodes.
                foreach (DNACadData item in dnaData.LstChildrens)
                {
                    LstAtt.Add(new MDCadStyleAtt(item));
                }
            }
        }
        #endregion

        #region PUBLIC
        /// <summary>
        /// Each attribute is copied through its own Clone into a new list. The cached private
        /// values are not copied, because LoadInfos rebuilds them before any use.
        /// </summary>
        public MDCadStyle Clone()
        {
            MDCadStyle newSt = new MDCadStyle(Name, Id);
            foreach (var item in LstAtt)
            {
                newSt.LstAtt.Add(item.Clone());
            }
            return newSt;
        }
        public DNACadData GetDNA(string dataName = attDNAName)
        {
            DNACadData dnaData = new DNACadData(dataName, true);
            dnaData.AddOrSetAtt<string>(attData, Name);
            dnaData.AddOrSetAtt<string>(attData_Id, Id);
            foreach (MDCadStyleAtt att in LstAtt)
            {
                // Each attribute becomes a child node named by IndexOfToString for that attribute,
                // keeping list order.
                dnaData.LstChildrens.Add(att.GetDNA(LstAtt.IndexOfToString(att)));
            }
            return dnaData;
        }
        public void SetVmEasyData(VMEasyDataList host)
        {
           
            
            // Adds a bold title row with the style name, followed by one row per attribute.
            VMEasyDataSubTitle title = new VMEasyDataSubTitle(Name)
            {
                BottonLine = Visibility.Visible,
                TFontSize = 12,
                LabelTxtAlignment = TextAlignment.Left,
                TFontWeight = FontWeights.Bold
            };
            host.AddDataWithPattern(title);
            // Runs after AddDataWithPattern, so the 20 left and 5 top offsets are added to the
            // margin the title has once it is in the host.
            title.Margin = new Thickness(title.Margin.Left + 20, title.Margin.Top + 5, title.Margin.Right, title.Margin.Bottom);
            foreach (MDCadStyleAtt att in LstAtt)
            {
                host.AddDataWithPattern(att.GetVmEasyData());
            }
        }
        #region ATT/PROP
        /// <summary>
        /// With duplicate IDs the first match wins. Returns null when no attribute has the ID, and
        /// LoadInfos treats that as "setting not present".
        /// </summary>
        public MDCadStyleAtt GetAttByID(string attID)
        {
            var lstAttByID = LstAtt.Where(x => x.ID.Equals(attID));
            if (lstAttByID.Count() > 0)
            {
                return lstAttByID.First();
            }
            return null;
        }
        #endregion

        #region StyleHelper
        /// <summary>
        /// Wraps the entity in a one-item list so both overloads share the same rules.
        /// </summary>
        public bool SetStyle(ArseEntity ent)
        {
            return SetStyle(new List<ArseEntity>() { ent });
        }
        /// <summary>
        /// Returns false without touching any entity when LoadInfos rejects the style, either
        /// because the style is inactive or because its layer is frozen, hidden or off.
        /// </summary>
        public bool SetStyle(List<ArseEntity> lstEnt)
        {
            if (!LoadInfos())
            {
                return false;
            }
            foreach (ArseEntity ent in lstEnt)
            {
                if (ObjectColor != null)
                {
                    // Only the color index is copied, so the color method parsed in LoadInfos does
                    // not reach the entity.
                    ent.Color = ObjectColor.ColorIndex;
                }
                if (ObjectLayer != null)
                {
                    // Runs once per entity. The layer is created with the style color if it does
                    // not exist yet.
                    GenericCadUtils.AddLayerIfNotExists(ObjectLayer, ObjectColor);
                    ent.Layer = ObjectLayer;
                }
                // The type checks are exclusive, so an entity gets only the settings of the first
                // branch it matches.
                if (ent is ArseLine)
                {
                    ArseLine line = ent as ArseLine;
                    if (ObjectLineType.IsValid)
                    {
                        line.LineType = ObjectLineType;
                    }
                    // Because PolylineWidth defaults to -1, a width of 0 from the attributes is
                    // applied, while a missing width is skipped.
                    if (PolylineWidth >= 0)
                    {
                        line.StartWidth = PolylineWidth;
                        line.EndWidth = PolylineWidth;
                    }
                    if (LineTypeScale > 0)
                    {
                        line.LineTypeScale = LineTypeScale;
                    }
                }
                else if (ent is ArseText)
                {
                    ArseText text = ent as ArseText;
                    if (ObjectTextStyle.IsValid)
                    {
                        text.TextStyleId = ObjectTextStyle;
                    }
                    if (TextHeight > 0)
                    {
                        text.TextHeight = TextHeight;
                    }
                }
                else if (ent is ArseHatch)
                {
                    ArseHatch hatch = ent as ArseHatch;
                    if (HatchScale > 0)
                    {
                        hatch.Scale = HatchScale;
                    }
                    // Only angles above zero are written, so a style cannot reset a hatch to angle
                    // 0. The hatch scale above follows the same rule.
                    if (AngleHatch > 0)
                    {
                        hatch.Angle = AngleHatch;
                    }
                    if (ObjectPatternHatch != null)
                    {
                        hatch.Pattern = ObjectPatternHatch;
                    }
                }
                else if (ent is ArseLeader)
                {
                    ArseLeader lead = ent as ArseLeader;
                    if (ObjectLeaderStyle.IsValid)
                    {
                        lead.LeaderStyleId = ObjectLeaderStyle;
                    }
                    // Leaders also take the text height here, which the native MLeader branch
                    // below does not.
                    if (TextHeight > 0)
                    {
                        lead.TextHeight = TextHeight;
                    }
                }
            }
            return true;
        }
        public bool SetStyle(Entity ent)
        {
            return SetStyle(new List<Entity>() { ent });
        }
        /// <summary>
        /// Same rules as the ArseEntity overload applied to native entities. Widths reach only
        /// Polyline2d, the line type scale is not applied here, and the hatch scale reaches only
        /// hatches.
        /// </summary>
        public bool SetStyle(List<Entity> lstEnt)
        {
            // Loading runs again on every call, so changes to LstAtt take effect at once.
            if (!LoadInfos())
            {
                return false;
            }
            foreach (Entity item in lstEnt)
            {

                if (ObjectColor != null)
                {
                    item.ColorIndex = ObjectColor.ColorIndex;
                }
                if (ObjectLayer != null)
                {
                    GenericCadUtils.AddLayerIfNotExists(ObjectLayer, ObjectColor);
                    item.Layer = ObjectLayer;
                }
                // Curve covers every curve type, so the line type reaches arcs, circles and
                // polylines alike.
                if (item is Curve)
                {
                    Curve curve = item as Curve;
                    if (ObjectLineType.IsValid)
                    {
                        curve.LinetypeId = ObjectLineType;
                    }
                    if (curve is Polyline2d && PolylineWidth >= 0)
                    {
                        (curve as Polyline2d).DefaultStartWidth = PolylineWidth;
                        (curve as Polyline2d).DefaultEndWidth = PolylineWidth;
                    }
                }
                else if (item is MText)
                {
                    // Only MText is matched; single-line DBText gets no text settings.
                    MText text = item as MText;
                    if (ObjectTextStyle.IsValid)
                    {
                        text.TextStyleId = ObjectTextStyle;
                    }
                    if (TextHeight > 0)
                    {
                        text.TextHeight = TextHeight;
                    }
                }
                else if (item is Hatch)
                {
                    Hatch hatch = item as Hatch;
                    if (HatchScale > 0)
                    {
                        hatch.PatternScale = HatchScale;
                    }
                    if (AngleHatch > 0)
                    {
                        hatch.PatternAngle = AngleHatch;
                    }
                    if (ObjectPatternHatch != null)
                    {
                        // The pattern name is set as a predefined pattern type.
                        hatch.SetHatchPattern(HatchPatternType.PreDefined, ObjectPatternHatch);
                    }
                }
                else if (item is MLeader)
                {
                    MLeader lead = item as MLeader;
                    if (ObjectLeaderStyle.IsValid)
                    {
                        lead.MLeaderStyle = ObjectLeaderStyle;
                    }
                }

            }
            return true;
        }
       

        #endregion

        /// <summary>
        /// Resetting every field first keeps values from an earlier load from carrying over when an
        /// attribute has since been removed.
        /// </summary>
        bool LoadInfos()
        {
            ObjectColor = null;
            this.ObjectLayer = null;
            this.ObjectTextStyle = ObjectId.Null;
            this.ObjectLineType = ObjectId.Null;
            this.ObjectLeaderStyle = ObjectId.Null;
            this.TextHeight = 0;
            this.LineTypeScale = 0;
            this.HatchScale = 0;
            this.AngleHatch = 0;
            this.ObjectPatternHatch = null;
            this.PolylineWidth = -1;
            // A missing Active attribute counts as active. Otherwise its Value must convert to a
            // boolean, for example "False", which stops loading and leaves every later field at
            // its reset value.
            MDCadStyleAtt att = this.GetAttByID(CmdCADStyleAttTypeGroup.AttActive);
            if (att != null)
            {
                if (!Convert.ToBoolean(att.Value))
                {
                    return false;
                }
            }
            att = this.GetAttByID(CmdCADStyleAttTypeGroup.AttColor);
            if (att != null)
            {
                // The value holds two parts joined by AttSplit. For example "1", AttSplit, "ByAci"
                // gives index 1 with the ByAci method. A value with fewer than two parts throws.
                string[] parts = att.Value.Split(new string[] { CmdCADStyleAttTypeGroup.AttSplit }, StringSplitOptions.None);
                short colorValue = Convert.ToInt16(parts[0]);
                ColorMethod method = (ColorMethod)Enum.Parse(typeof(ColorMethod), parts[1]);
                this.ObjectColor = Color.FromColorIndex(method, colorValue);
            }
            att = this.GetAttByID(CmdCADStyleAttTypeGroup.AttLayer);
            if (att != null)
            {
                this.ObjectLayer = att.Value;
                // Stays false when the layer is not in the layer table, so a new layer never
                // blocks the style.
                bool layerHidden = false;
                // The lambda runs inside its own transaction, so results are passed back through
                // captured locals and through fields rather than return values. A layer that does
                // not exist yet is not treated as hidden.
                MGDTransaction.Open((Document tDoc, Editor tEditor, Database tDb, Transaction tTransaction, Action<List<Entity>> obj) =>
                {
                    LayerTable lt = tTransaction.GetObject(tDb.LayerTableId, OpenMode.ForRead) as LayerTable;
                    if (lt.Has(this.ObjectLayer))
                    {
                        LayerTableRecord ltr = tTransaction.GetObject(lt[this.ObjectLayer], OpenMode.ForRead) as LayerTableRecord;
                        layerHidden = ltr.IsFrozen || ltr.IsHidden || ltr.IsOff;
                    }
                }, null, true, false);
                // A frozen, hidden or off layer makes the whole style report failure, so no entity
                // is restyled.
                if (layerHidden)
                {
                    return false;
                }
            }
            att = this.GetAttByID(CmdCADStyleAttTypeGroup.AttLineType);
            if (att != null)
            {
                // An invalid ObjId leaves the line type at ObjectId.Null, so SetStyle skips it.
                if (att.ObjId.IsValid)
                {
                    this.ObjectLineType = att.ObjId;
                }
            }
            att = this.GetAttByID(CmdCADStyleAttTypeGroup.AttLineTypeScale);
            if (att != null)
            {
                LineTypeScale = Convert.ToDouble(att.Value);
            }
            att = this.GetAttByID(CmdCADStyleAttTypeGroup.AttTextStyle);
            if (att != null)
            {
                if (att.ObjId.IsValid)
                {
                    this.ObjectTextStyle = att.ObjId;
                }
                else
                {
                    // Without a valid id, the Value is used as a style name. The style is looked
                    // up or created with an Arial font, and its id is stored.
                    this.ObjectTextStyle = GenericCadUtils.AddTextStyleIfNotExists(att.Value, new FontDescriptor("Arial", false, false, 0, 0));
                }
            }
            att = this.GetAttByID(CmdCADStyleAttTypeGroup.AttLeadStyle);
            if (att != null)
            {
                if (att.ObjId.IsValid)
                {
                    this.ObjectLeaderStyle = att.ObjId;
                }
                else
                {
                    // Without a valid id, the Value is taken as a multileader style name and
                    // resolved inside a transaction.
                    MGDTransaction.Open((Document tDoc, Editor tEditor, Database tDb, Transaction tTransaction, Action<List<Entity>> obj) =>
                    {
                        string leaderConst = att.Value;
                        DBDictionary lDict = (DBDictionary)tTransaction.GetObject(tDb.MLeaderStyleDictionaryId, OpenMode.ForRead);
                        ObjectId leads = ObjectId.Null;
                        if (!lDict.Contains(leaderConst))
                        {
                            // A missing style is created with default settings, posted under that
                            // name and registered with the transaction.
                            MLeaderStyle st = new MLeaderStyle();
                            leads = st.PostMLeaderStyleToDb(tDb, leaderConst);
                            tTransaction.AddNewlyCreatedDBObject(st, true);
                        }
                        else
                        {
                            leads = lDict.GetAt(leaderConst);
                        }
                        // The result is stored in the field from inside the lambda, because the
                        // transaction callback returns nothing.
                        this.ObjectLeaderStyle = leads;
                    }, null, true, false);


                }
            }
            att = this.GetAttByID(CmdCADStyleAttTypeGroup.AttTextHeight);
            if (att != null)
            {
                this.TextHeight = Convert.ToDouble(att.Value);
            }
            att = this.GetAttByID(CmdCADStyleAttTypeGroup.AttHatchScale);
            if (att != null)
            {
                this.HatchScale = Convert.ToDouble(att.Value);
            }
            att = this.GetAttByID(CmdCADStyleAttTypeGroup.AttHatchAngle);
            if (att != null)
            {
                this.AngleHatch = Convert.ToDouble(att.Value);
            }
            att = this.GetAttByID(CmdCADStyleAttTypeGroup.AttHatchPatternName);
            if (att != null)
            {
                this.ObjectPatternHatch = att.Value;
            }
            att = this.GetAttByID(CmdCADStyleAttTypeGroup.AttPolylineWidth);
            if (att != null)
            {
                // Any parsed width, including 0, replaces the -1 default, so SetStyle applies it.
                this.PolylineWidth = Convert.ToDouble(att.Value);
            }
            // Reaching here means the style is active and its layer is usable, so SetStyle may
            // apply the loaded values.
            return true;
        }
        #endregion
    }
}
