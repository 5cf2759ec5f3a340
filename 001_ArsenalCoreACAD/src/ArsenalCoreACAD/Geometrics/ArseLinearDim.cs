/*
 * Wraps a rotated linear dimension as an ArseEntity. It holds two extension points, a point on the
 * dimension line, optional override text, an optional text position and a dimension style id. The
 * style is looked up by name in the drawing's dimension style table inside MGDTransaction.Open,
 * and GetDNA saves the name back, with Clone built on that round trip. GetDBObjects derives the
 * rotation from where StartPt lies relative to LinePt. As a side effect it recolors the shared
 * style and sets its decimal separator to a comma.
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
    public class ArseLinearDim : ArseEntity
    {
        public const string CONST_CLASS = "ArseLinearDim";
        public const string CONST_ATT_TEXTVALUE = "TextValue";
        public const string CONST_ATT_STARTPT = "StartPt";
        public const string CONST_ATT_ENDPT = "EndPt";
        public const string CONST_ATT_LINEPT = "LinePt";
        public const string CONST_ATT_DIMSTYLE = "DimStyle";
        public const string CONST_ATT_USETEXTPOSITION = "UseTextPosition";
        public const string CONST_ATT_TEXTPOSITION = "TextPosition";

        /// <summary>
        /// TextPosition is applied only when it is passed in. Otherwise the dimension places its
        /// own text. The style is looked up by name, and a null, empty or unknown name leaves
        /// DimStyleId unset.
        /// </summary>
        public ArseLinearDim(Point3d startPt, Point3d endPt, Point3d linePt, string textValue = null, string styleName = null, string propertyId = null, Point3d? textPosition = null) : base(propertyId)
        {
            this.StartPt = startPt;
            this.EndPt = endPt;
            this.LinePt = linePt;
            this.TextValue = textValue;

            if (textPosition.HasValue)
            {
                this.TextPosition = textPosition.Value;
                this.UseTextPosition = true;
            }

            MGDTransaction.Open((_Doc, _Ed, db, _Tr, andThen) =>
            {
                DimStyleTable dimstyles = (DimStyleTable)_Tr.GetObject(db.DimStyleTableId, OpenMode.ForRead);
                if (string.IsNullOrEmpty(styleName) == false && dimstyles.Has(styleName) == true)
                {
                    this.DimStyleId = dimstyles[styleName];
                }
            });
        }

        public ArseLinearDim(Arsenal.Utils.DNA.DNACadData dna) : base(dna.GetAtt(CONST_ATT_PROPERTYID, (string)null))
        {
            base.SetByDNA(dna);
            this.TextValue = dna.GetAtt<string>(CONST_ATT_TEXTVALUE, null);
            this.StartPt = dna.GetAtt<Point3d>(CONST_ATT_STARTPT, default(Point3d));
            this.EndPt = dna.GetAtt<Point3d>(CONST_ATT_ENDPT, default(Point3d));
            this.LinePt = dna.GetAtt<Point3d>(CONST_ATT_LINEPT, default(Point3d));

            // A record without the flag reads as false, so its stored TextPosition is ignored and
            // the dimension places its own text.
            this.UseTextPosition = dna.GetAtt<bool>(CONST_ATT_USETEXTPOSITION, false);
            this.TextPosition = dna.GetAtt<Point3d>(CONST_ATT_TEXTPOSITION, default(Point3d));

            string dimstyleName = dna.GetAtt<string>(CONST_ATT_DIMSTYLE, null);
            // There is no fallback style here: an empty name leaves DimStyleId unset, and the
            // dimension keeps the style it starts with.
            if (string.IsNullOrEmpty(dimstyleName) == false)
            {
                MGDTransaction.Open((_Doc, _Ed, db, _Tr, andThen) =>
                {
                    DimStyleTable dimStyles = (DimStyleTable)_Tr.GetObject(db.DimStyleTableId, OpenMode.ForRead);
                    if (dimStyles.Has(dimstyleName) == true)
                    {
                        this.DimStyleId = dimStyles[dimstyleName];
                    }
                });
            }
        }

        /// <summary>
        /// UseTextPosition is saved together with the position, so that a stored origin point is
        /// not taken as a chosen text spot. The style is stored by name for the same reason as in
        /// the constructor, and an unset style id writes no name.
        /// </summary>
        public DNACadData GetDNA()
        {
            DNACadData dna = base.GetDNA(CONST_CLASS);

            dna.AddOrSetAtt<string>(CONST_ATT_TEXTVALUE, this.TextValue);
            dna.AddOrSetAtt<Point3d>(CONST_ATT_STARTPT, this.StartPt);
            dna.AddOrSetAtt<Point3d>(CONST_ATT_ENDPT, this.EndPt);
            dna.AddOrSetAtt<Point3d>(CONST_ATT_LINEPT, this.LinePt);

            dna.AddOrSetAtt<bool>(CONST_ATT_USETEXTPOSITION, this.UseTextPosition);
            dna.AddOrSetAtt<Point3d>(CONST_ATT_TEXTPOSITION, this.TextPosition);

            MGDTransaction.Open((_Doc, _Ed, db, _Tr, andThen) =>
            {
                DimStyleTableRecord tableRecord = DimStyleId.IsValid ? _Tr.GetObject(DimStyleId, OpenMode.ForRead) as DimStyleTableRecord : null;
                if (tableRecord != null)
                {
                    dna.AddOrSetAtt<string>(CONST_ATT_DIMSTYLE, tableRecord.Name);
                }
            });

            return dna;
        }

        /// <summary>
        /// Going through GetDNA is also the only way the private UseTextPosition flag reaches the
        /// copy.
        /// </summary>
        public override ArseEntity Clone()
        {
            return new ArseLinearDim(this.GetDNA());
        }

        public override List<DBObject> GetDBObjects()
        {
            List<DBObject> dbObjects = new List<DBObject>();

            if (Visible == true)
            {
                RotatedDimension dimension = new RotatedDimension();

                dimension.ColorIndex = Color;

                dimension.XLine1Point = StartPt;
                dimension.XLine2Point = EndPt;
                dimension.DimLinePoint = LinePt;

                // GetAngleTo gives an unsigned angle from 0 to π between the LinePt-to-StartPt
                // offset and +Y, and that angle becomes the rotation. Example: StartPt (0,5) with
                // LinePt (0,0) gives 0, a horizontal dimension; StartPt (5,0) with LinePt (0,0)
                // gives π/2, a vertical one.
                double angle = (StartPt - LinePt).GetAngleTo(Vector3d.YAxis);

                dimension.Rotation = angle;

                // Only an angle of exactly π reaches this branch, as when LinePt lies straight
                // above StartPt. It is folded to 0 for the text, while Rotation keeps π.
                if (angle >= Math.PI) angle = angle - Math.PI;

                dimension.TextRotation = angle;

                if (UseTextPosition == true)
                {
                    dimension.TextPosition = TextPosition;
                }

                // An invalid id leaves the dimension on whatever style the new object starts with.
                if (DimStyleId.IsValid == true)
                {
                    dimension.DimensionStyle = DimStyleId;
                }

                // Null keeps the measured value, and any other string, even an empty one, is set
                // as the text.
                if (TextValue != null)
                {
                    dimension.DimensionText = TextValue;
                }

                if (DimStyleId.IsValid == true)
                {
                    MGDTransaction.Open((_Doc, _Ed, db, _Tr, andThen) =>
                    {
                        DimStyleTableRecord dimStyle = _Tr.GetObject(DimStyleId, OpenMode.ForRead) as DimStyleTableRecord;

                        if (dimStyle != null)
                        {
                            // Only the dimension line color and the separator are checked. A
                            // mismatch rewrites the line, extension and text colors and the
                            // separator on the style record itself, so every dimension in the
                            // drawing that uses the style changes too.
                            if (dimStyle.Dimclrd.ColorIndex != base.Color || dimStyle.Dimdsep != ',')
                            {
                                dimStyle.UpgradeOpen();

                                dimStyle.Dimclrd = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, (short)base.Color);
                                dimStyle.Dimclre = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, (short)base.Color);
                                dimStyle.Dimclrt = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, (short)base.Color);

                                dimStyle.Dimdsep = ',';
                            }
                        }
                    });
                }

                dimension.Layer = GetValidLayer();

                // These are overrides on this one dimension, one decimal place and a scale of 0.5,
                // whatever the style says.
                dimension.Dimdec = 1;
                dimension.Dimscale = 0.5;

                dbObjects.Add(dimension);
            }

            return dbObjects;
        }

        public override void GetOsnap(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints)
        {
            // No snap points for dimension
        }

        /// <summary>
        /// LinePt and the text are left out, so a dimension line offset far from its measured
        /// points can reach past these extents.
        /// </summary>
        public override Extents GetExtents()
        {
            return new Extents(new[] { StartPt, EndPt });
        }

        /// <summary>
        /// Only points inside the area, or all of them when no area is given, move. TextPosition
        /// stays where it is.
        /// </summary>
        public override void TransformBy(Matrix3d transform, Extents area = null)
        {
            if (area == null || area.IsInside(StartPt)) StartPt = StartPt.TransformBy(transform);
            if (area == null || area.IsInside(EndPt)) EndPt = EndPt.TransformBy(transform);
            // Rotation is worked out from StartPt and LinePt at build time. Moving only one of
            // them with an area therefore changes the dimension's angle, while a plain translation
            // of all points keeps it.
            if (area == null || area.IsInside(LinePt)) LinePt = LinePt.TransformBy(transform);
        }

        #region PropertiesGetSet

        public ObjectId DimStyleId { get; set; }

        public string TextValue { get; set; }

        public Point3d StartPt { get; set; }

        public Point3d EndPt { get; set; }

        public Point3d LinePt { get; set; }

        /// <summary>
        /// Private, so only the constructors set it. It tells a chosen TextPosition apart from one
        /// left at the default origin.
        /// </summary>
        private bool UseTextPosition { get; set; }
        
        public Point3d TextPosition { get; set; }

        #endregion PropertiesGetSet
    }
}
