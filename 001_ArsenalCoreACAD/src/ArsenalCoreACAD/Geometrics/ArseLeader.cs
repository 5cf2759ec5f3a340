/*
 * Wraps a multileader as an ArseEntity. It holds an arrow point, a text point, text, a text height
 * and a leader style id, and turns them into an AutoCAD MLeader when GetDBObjects is called. Both
 * constructors look up the style by name in the active drawing's multileader style dictionary,
 * inside MGDTransaction.Open. GetDNA writes the same attributes back, and Clone is a GetDNA round
 * trip. Building the objects also rewrites the shared style's leader line color to match this
 * entity, and extents and moves use only the two points.
 */
using ArsenalCoreACAD.Utils;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Arsenal.Core.Utils;
using Arsenal.Utils.DNA;
using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using System.Collections.Generic;
using Extents = Arsenal.Core.Utils.GenericCadUtils.Extents;

namespace ArsenalCoreACAD.Geometrics
{
    public class ArseLeader : ArseEntity
    {
        public const string CONST_CLASS = "ArseLeader";
        public const string CONST_ATT_TEXTVALUE = "TextValue";
        public const string CONST_ATT_TEXTHEIGHT = "TextHeight";
        public const string CONST_ATT_STARTPT = "StartPt";
        public const string CONST_ATT_TEXTPT = "TextPt";
        public const string CONST_ATT_MLEADERSTYLE = "MLeaderStyle";

        /// <summary>
        /// Always tries the default style name from Config. If the drawing has no such style,
        /// LeaderStyleId keeps its default, which is not valid, and GetDBObjects leaves the
        /// MLeader's style untouched.
        /// </summary>
        public ArseLeader(Point3d ptArrow, Point3d ptText, string textValue, double textHeight, string propertyId = null) : base(propertyId)
        {
            this.StartPt = ptArrow;
            this.TextPt = ptText;
            this.TextValue = textValue;
            this.TextHeight = textHeight;

            MGDTransaction.Open((_Doc, _Ed, db, _Tr, andThen) =>
            {
                DBDictionary leaderStyles = (DBDictionary)_Tr.GetObject(db.MLeaderStyleDictionaryId, OpenMode.ForRead);
                if (leaderStyles.Contains(Config.CONST_LEADERSTYLENAME))
                {
                    this.LeaderStyleId = leaderStyles.GetAt(Config.CONST_LEADERSTYLENAME);
                }
            });
        }

        /// <summary>
        /// The property id goes to the base constructor first, then SetByDNA fills the shared
        /// fields. Missing attributes fall back to null text, zero height and origin points.
        /// </summary>
        public ArseLeader(Arsenal.Utils.DNA.DNACadData dna) : base(dna.GetAtt(CONST_ATT_PROPERTYID, (string)null))
        {
            base.SetByDNA(dna);
            this.TextValue = dna.GetAtt<string>(CONST_ATT_TEXTVALUE, null);
            this.TextHeight = dna.GetAtt<double>(CONST_ATT_TEXTHEIGHT, 0);
            this.StartPt = dna.GetAtt<Point3d>(CONST_ATT_STARTPT, default(Point3d));
            this.TextPt = dna.GetAtt<Point3d>(CONST_ATT_TEXTPT, default(Point3d));
            string leaderStyleName = dna.GetAtt<string>(CONST_ATT_MLEADERSTYLE, null);
            // A record saved without a resolvable style carries no name, so it falls back to the
            // Config default here, as the point constructor does.
            if (string.IsNullOrEmpty(leaderStyleName))
            {
                leaderStyleName = Config.CONST_LEADERSTYLENAME;
            }

            MGDTransaction.Open((_Doc, _Ed, db, _Tr, andThen) =>
            {
                DBDictionary leaderStyles = (DBDictionary)_Tr.GetObject(db.MLeaderStyleDictionaryId, OpenMode.ForRead);
                if (leaderStyles.Contains(leaderStyleName))
                {
                    this.LeaderStyleId = leaderStyles.GetAt(leaderStyleName);
                }
            });
        }

        /// <summary>
        /// Stores the style by name rather than by ObjectId, because ids belong to one open
        /// drawing. If the id is unset or does not open as an MLeaderStyle, the name is left out,
        /// and reloading then falls back to the default style.
        /// </summary>
        public DNACadData GetDNA()
        {
            DNACadData dna = base.GetDNA(CONST_CLASS);

            dna.AddOrSetAtt<string>(CONST_ATT_TEXTVALUE, this.TextValue);
            dna.AddOrSetAtt<double>(CONST_ATT_TEXTHEIGHT, this.TextHeight);
            dna.AddOrSetAtt<Point3d>(CONST_ATT_STARTPT, this.StartPt);
            dna.AddOrSetAtt<Point3d>(CONST_ATT_TEXTPT, this.TextPt);

            MGDTransaction.Open((_Doc, _Ed, db, _Tr, andThen) =>
            {
                MLeaderStyle leaderStyle = this.LeaderStyleId.IsValid ? _Tr.GetObject(this.LeaderStyleId, OpenMode.ForRead) as MLeaderStyle : null;
                if (leaderStyle != null)
                {
                    dna.AddOrSetAtt<string>(CONST_ATT_MLEADERSTYLE, leaderStyle.Name);
                }
            });

            return dna;
        }

        /// <summary>
        /// The clone looks up its style again by name, so it ends up with no style if that style is
        /// gone from the drawing.
        /// </summary>
        public override ArseEntity Clone()
        {
            return new ArseLeader(this.GetDNA());
        }

        public override List<DBObject> GetDBObjects()
        {
            List<DBObject> dbObjects = new List<DBObject>();

            // A hidden entity yields an empty list, not null.
            if (Visible == true)
            {
                MLeader mleader = new MLeader();

                if (LeaderStyleId.IsValid == true)
                {
                    mleader.MLeaderStyle = LeaderStyleId;
                }

                int iLeader = mleader.AddLeader();

                int iLine = mleader.AddLeaderLine(iLeader);

                mleader.AddFirstVertex(iLine, StartPt);
                mleader.AddLastVertex(iLine, TextPt);

                double factor = 1;

                // The dogleg points away from the arrow along X. Example: StartPt (0,0) and TextPt
                // (-3,2) give a dot product of -3, so factor is -1 and the landing points along
                // -X. A purely vertical leader gives 0 and keeps +X.
                if ((TextPt - StartPt).DotProduct(Vector3d.XAxis) < 0)
                {
                    factor = -1;
                }

                mleader.SetDogleg(iLeader, Vector3d.XAxis.MultiplyBy(factor));

                // The style's dogleg length and landing gap are cut to one hundredth. The leader's
                // own text height and arrow size are fixed at 0.1 whatever TextHeight is, and
                // TextHeight is applied to the MText below.
                mleader.DoglegLength = mleader.DoglegLength * 0.01;
                mleader.LandingGap = mleader.LandingGap * 0.01;

                mleader.TextHeight = 0.1;
                mleader.ArrowSize = 0.1;

                mleader.ColorIndex = Color;
                mleader.Layer = GetValidLayer();

                // The text gets the fixed color index 7, while the leader lines take this entity's
                // Color.
                MText mText = new MText();
                mText.Contents = this.TextValue;
                mText.ColorIndex = 7;
                mText.Layer = GetValidLayer();
                mText.TextHeight = this.TextHeight;

                if (LeaderStyleId.IsValid == true)
                {
                    MGDTransaction.Open((_Doc, _Ed, db, _Tr, andThen) =>
                    {
                        MLeaderStyle leaderStyle = _Tr.GetObject(LeaderStyleId, OpenMode.ForRead) as MLeaderStyle;

                        if (leaderStyle != null)
                        {
                            // On a color mismatch the style record itself is opened for write and
                            // changed, so every leader in the drawing that uses it takes this
                            // color. The MLeader built here is not touched by this step.
                            if (leaderStyle.LeaderLineColor.ColorIndex != this.Color)
                            {
                                leaderStyle.UpgradeOpen();
                                leaderStyle.LeaderLineColor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, (short)base.Color);
                            }
                        }
                    });
                }

                mleader.ContentType = ContentType.MTextContent;

                // Text left of the arrow is anchored at its bottom right so it grows leftwards,
                // away from the arrow; otherwise it is anchored bottom left and grows rightwards.
                // Both leader directions attach at the text's bottom line.
                if (this.TextPt.X < this.StartPt.X)
                {
                    mText.Attachment = AttachmentPoint.BottomRight;
                }
                else
                {
                    mText.Attachment = AttachmentPoint.BottomLeft;
                }

                mleader.SetTextAttachmentType(TextAttachmentType.AttachmentBottomLine, LeaderDirectionType.LeftLeader);
                mleader.SetTextAttachmentType(TextAttachmentType.AttachmentBottomLine, LeaderDirectionType.RightLeader);

                // The location is set after the attachment so that TextPt is the anchor for the
                // chosen corner. The leader takes a copy of the text, so it is handed over last.
                mText.Location = TextPt;
                mleader.MText = mText;

                mText.Dispose();

                dbObjects.Add(mleader);
            }

            return dbObjects;
        }

        public override void GetOsnap(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints)
        {
            // No snap points for leader
        }

        /// <summary>
        /// Only the two leader points count, so text running past TextPt lies outside these
        /// extents.
        /// </summary>
        public override Extents GetExtents()
        {
            return new Extents(new[] { StartPt, TextPt });
        }

        /// <summary>
        /// With an area, only points inside it move, so a box around one end stretches the leader
        /// instead of shifting it.
        /// </summary>
        public override void TransformBy(Matrix3d transform, Extents area = null)
        {
            if (area == null || area.IsInside(StartPt)) StartPt = StartPt.TransformBy(transform);
            if (area == null || area.IsInside(TextPt)) TextPt = TextPt.TransformBy(transform);
        }

        #region PropertiesGetSet

        /// <summary>
        /// Not stored in DNA as an id; GetDNA saves the style's name instead.
        /// </summary>
        public ObjectId LeaderStyleId { get; set; }

        public string TextValue { get; set; }

        public double TextHeight { get; set; }

        public Point3d StartPt { get; set; }

        public Point3d TextPt { get; set; }

        #endregion PropertiesGetSet
    }
}
