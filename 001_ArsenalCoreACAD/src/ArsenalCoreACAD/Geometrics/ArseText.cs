/*
 * ArseText models a multiline text with its location, rotation, contents, height, attachment, text
 * style and an optional box around it. It can be built from values, copied from an existing MText,
 * or read back from a DNACadData record. GetDNA and the DNA constructor form a round trip that
 * stores the text style by name and looks it up again in the current drawing's text style table
 * inside a transaction. Draw and ViewportDraw emit simple text directly in the plain case and
 * otherwise defer to the base class. GetDBObjects turns the text into database entities.
 */
using static Arsenal.Core.Utils.GenericCadUtils;
using Arsenal.Utils.DNA;
using ArsenalCoreACAD.Utils;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using TTable = Autodesk.AutoCAD.DatabaseServices.TextStyleTable;
using TRecord = Autodesk.AutoCAD.DatabaseServices.TextStyleTableRecord;
using System.Collections.Generic;

namespace ArsenalCoreACAD.Geometrics
{
	public class ArseText : ArseEntity
	{
		public const string CONST_CLASS = "ArseText";
		public const string CONST_ATT_LOCATION = "Location";
		public const string CONST_ATT_ROTATION = "Rotation";
		public const string CONST_ATT_CONTENTS = "Contents";
		public const string CONST_ATT_TEXTHEIGHT = "TextHeight";
		public const string CONST_ATT_ATTACHMENT = "Attachment";
		public const string CONST_ATT_TEXTSTYLE_NAME = "TextStyleId";
		public const string CONST_ATT_BOXSHAPE = "BoxShape";

		public ArseText(string propertyId = null) : base(propertyId) { }

		public ArseText(Point3d location, string contents, double rotation, double textHeight, AttachmentPoint attchment, string propertyId = null) : base(propertyId)
		{
			Location = location;
			Rotation = rotation;
			Contents = contents;
			TextHeight = textHeight;
			Attachment = attchment;
			SetProperties(propertyId);
		}

		/// <summary>
		/// Only the listed MText values are copied, so Box is left at its default, and the base is
		/// built without a property id.
		/// </summary>
		public ArseText(MText entity) : base()
		{
			Location = entity.Location;
			Rotation = entity.Rotation;
			Contents = entity.Contents;
			TextHeight = entity.TextHeight;
			Attachment = entity.Attachment;
			TextStyleId = entity.TextStyleId;
		}

		/// <summary>
		/// The property id is read from the record before the base constructor runs, and SetByDNA
		/// then fills the base data. Missing attributes fall back to the origin, zero, null
		/// contents, the default attachment and no box.
		/// </summary>
		public ArseText(DNACadData dna) : base(dna.GetAtt(CONST_ATT_PROPERTYID, (string)null))
		{
			SetByDNA(dna);
			Location = dna.GetAtt(CONST_ATT_LOCATION,Point3d.Origin);
			Rotation = dna.GetAtt(CONST_ATT_ROTATION, 0d);
			Contents = dna.GetAtt<string>(CONST_ATT_CONTENTS, null);
			TextHeight = dna.GetAtt(CONST_ATT_TEXTHEIGHT, 0d);
			Attachment = dna.GetAtt(CONST_ATT_ATTACHMENT, default(AttachmentPoint));
			Box = dna.GetAtt(CONST_ATT_BOXSHAPE, BoxShape.None);

			string textStyleName = dna.GetAtt<string>(CONST_ATT_TEXTSTYLE_NAME, null);
			// When the stored name is not in this drawing's table, TextStyleId stays unset, and
			// GetDBObjects then leaves the new MText's own style in place.
			if (!string.IsNullOrEmpty(textStyleName))
			{
				MGDTransaction.Open((doc, editor, db, t, getObjcsToRedo) =>
				{
					TTable tTable = (TTable)t.GetObject(db.TextStyleTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
					if (tTable.Has(textStyleName))
					{
						TextStyleId = tTable[textStyleName];
					}
				});
			}
		}

		public DNACadData GetDNA()
		{
			DNACadData dna = GetDNA(CONST_CLASS);
			dna.AddOrSetAtt(CONST_ATT_LOCATION,Location);
			dna.AddOrSetAtt(CONST_ATT_ROTATION, Rotation);
			dna.AddOrSetAtt(CONST_ATT_CONTENTS, Contents);
			dna.AddOrSetAtt(CONST_ATT_TEXTHEIGHT, TextHeight);
			dna.AddOrSetAtt(CONST_ATT_ATTACHMENT, Attachment);
			dna.AddOrSetAtt(CONST_ATT_BOXSHAPE, Box);
			// Saves the style name, not the ObjectId. The name is skipped when the id is unset or
			// does not open as a text style record.
			MGDTransaction.Open((doc, editor, db, t, getObjcsToRedo) =>
			{
				TRecord txtRecord = TextStyleId.IsValid ? t.GetObject(TextStyleId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as TRecord : null;
				if (txtRecord != null)
				{
					dna.AddOrSetAtt(CONST_ATT_TEXTSTYLE_NAME, txtRecord.Name);
				}					
			});
			return dna;
		}

		public override ArseEntity Clone()
		{
			// The copy goes through GetDNA, so its style is found again by name in the active
			// drawing.
			return new ArseText(GetDNA());
		}

		public override void Draw(WorldDraw wd)
		{
			if (Visible)
			{
				AssertEnvironment(wd);
				// Text is drawn directly only when it is bottom-left, has no style id set and is
				// unrotated. It then lies on the world XY plane along X, with width factor 1 and
				// no oblique angle.
				if (Attachment == AttachmentPoint.BottomLeft && TextStyleId.IsValid==false && Rotation==0)
				{
					wd.Geometry.Text(Location, Vector3d.ZAxis, Vector3d.XAxis, TextHeight, 1, 0, Contents);
				}
				else
				{
					base.Draw(wd);
				}
				RestoreEnvironment(wd);
			}
		}

		public override void ViewportDraw(ViewportDraw wd)
		{
			if (Visible)
			{
				AssertEnvironment(wd);
				if (Attachment == AttachmentPoint.BottomLeft && TextStyleId.IsValid == false && Rotation == 0)
				{
					wd.Geometry.Text(Location, Vector3d.ZAxis, Vector3d.XAxis, TextHeight, 1, 0, Contents);
				}
				else
				{
					base.ViewportDraw(wd);
				}
				RestoreEnvironment(wd);
			}
		}

		public override List<DBObject> GetDBObjects()
		{
			List<DBObject> objs = new List<DBObject>();
			if (Visible)
			{
				MText mText = new MText();
				mText.ColorIndex = Color;
				mText.Layer = GetValidLayer();
				mText.Location = Location;
				mText.Rotation = Rotation;
				mText.Contents = Contents;
				mText.TextHeight = TextHeight;
				mText.Attachment = Attachment;
				if (TextStyleId.IsValid)
				{
					mText.TextStyleId = TextStyleId;
				}
				objs.Add(mText);

				//box
				switch(Box)
				{
					case BoxShape.Rectangle:
					case BoxShape.Cirecle:
					case BoxShape.Oval:
						// The box is the MText's extents grown by 0.3 text heights on every side.
						// For example, a height of 2.5 adds 0.75 all round.
						Extents extX = new Extents(mText.GeometricExtents);
						double boxMargin = mText.TextHeight * 0.3; 
						extX.AddX(extX.MinX - boxMargin);
						extX.AddX(extX.MaxX + boxMargin);
						extX.AddY(extX.MinY - boxMargin);
						extX.AddY(extX.MaxY + boxMargin);
						Entity en = null;
						switch (Box)
						{
							case BoxShape.Rectangle:
								Point3dCollection col1 = new Point3dCollection(extX.ListPoints.ToArray());
								// The four zero bulges make every edge of the closed polyline
								// straight.
								en = new Polyline2d(Poly2dType.SimplePoly, col1, 0, true, 0, 0, new DoubleCollection(new double[] { 0, 0, 0, 0 }));
								break;
							case BoxShape.Cirecle:
								// The circle passes through the padded box's corners. For example,
								// an 8 by 6 box has a diagonal of 10, so the radius is 5 about its
								// middle.
								double rad = extX.MinPoint.DistanceTo(extX.MaxPoint) / 2;
								en = new Circle(extX.MiddlePoint, Vector3d.ZAxis, rad);
								break;
							case BoxShape.Oval:
								Point3dCollection col2 = new Point3dCollection();
								// mg is negative, so it pulls the left and right vertices inward.
								// For a box 10 wide and 4 deep, mg is -(4 * 0.75) / 2 = -1.5.
								// Bulges of 1 on the second and fourth segments turn the right and
								// left sides into half circles.
								double mg = (extX.Width < extX.Depth) ? -extX.Width : -(extX.Depth * 0.75);
								mg /= 2;
								col2.Add(new Point3d(extX.MinPoint.X - mg, extX.MinPoint.Y, extX.MinPoint.Z));
								col2.Add(new Point3d(extX.MaxPoint.X + mg, extX.MinPoint.Y, extX.MinPoint.Z));
								col2.Add(new Point3d(extX.MaxPoint.X + mg, extX.MaxPoint.Y, extX.MinPoint.Z));
								col2.Add(new Point3d(extX.MinPoint.X - mg, extX.MaxPoint.Y, extX.MinPoint.Z));
								en = new Polyline2d(Poly2dType.SimplePoly, col2, 0, true, 0, 0, new DoubleCollection(new double[] { 0, 1, 0, 1 }) );
								break;
						}
						// The outer case lets only the three shapes handled above reach this line,
						// so en has been assigned.
						en.ColorIndex = Color;
						en.Layer = GetValidLayer();
						objs.Add(en);
						break;
				}

			}
			return objs;
		}

		public override Extents GetExtents()
		{
			// The extents hold only the insertion point, not the area the text covers.
			return new Extents(Location);
		}

		public override void TransformBy(Matrix3d transform, Extents area = null)
		{
			// With an area given, the text moves only when Location lies inside it. Its height and
			// direction follow the transform as well.
			if (area == null || area.IsInside(Location))
			{
				Location = Location.TransformBy(transform);
				// The height is scaled by the length of the transformed up direction, so a uniform
				// scale of 2 doubles it.
				TextHeight *= Vector3d.YAxis.RotateBy(Rotation, Vector3d.ZAxis).TransformBy(transform).Length;
				// The new rotation is the angle from world X to the transformed text direction,
				// measured about Z.
				Rotation = Vector3d.XAxis.GetAngleTo(Vector3d.XAxis.RotateBy(Rotation, Vector3d.ZAxis).TransformBy(transform), Vector3d.ZAxis);
			}
		}

		#region Properties
		public Point3d Location { get; set; }

		public double Rotation { get; set; }

		public string Contents { get; set; }

		public double TextHeight { get; set; }

		public ObjectId TextStyleId { get; set; }

		public AttachmentPoint Attachment { get; set; }

		public BoxShape Box { get; set; }
		#endregion
	}
}
