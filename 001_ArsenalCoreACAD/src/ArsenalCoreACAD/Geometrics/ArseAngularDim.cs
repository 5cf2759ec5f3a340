/*
 * Wraps an AutoCAD three-point angular dimension. It holds a start point, an end point, a center
 * point, optional override text and a dimension style id, and builds a Point3AngularDimension from
 * them on demand. The constructors and GetDNA convert it to and from a DNACadData record, in which
 * the style travels by name. Each style lookup reads the current drawing's DimStyleTable inside an
 * MGDTransaction. Clone round-trips through that record. GetDBObjects builds the entity only while
 * Visible, and it can rewrite the style's colours to match Color.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ArsenalCoreACAD.Utils;

using Arsenal.Core.Utils;
using static Arsenal.Core.Utils.GenericCadUtils;
using Arsenal.Utils.DNA;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;

namespace ArsenalCoreACAD.Geometrics
{
	public class ArseAngularDim : ArseEntity
	{
		public const string CONST_CLASS = "ArseAngularDim";

		public const string CONST_ATT_TEXTVALUE = "TextValue";
		public const string CONST_ATT_STARTPT = "StartPt";
		public const string CONST_ATT_ENDPT = "EndPt";
		public const string CONST_ATT_CENTERPT = "CenterPt";
		public const string CONST_ATT_DIMSTYLE = "DimStyle";

		private ObjectId dimStyleId;
		private string textValue;
		private Point3d startPt, endPt, centerPt;

		#region Properties

		public ObjectId DimStyleId
		{
			get { return dimStyleId; }
			set { dimStyleId = value; }
		}

		public string TextValue
		{
			get { return textValue; }
			set { textValue = value; }
		}

		public Point3d StartPt
		{
			get { return startPt; }
			set { startPt = value; }
		}
		public Point3d EndPt
		{
			get { return endPt; }
			set { endPt = value; }
		}
		public Point3d CenterPt
		{
			get { return centerPt; }
			set { centerPt = value; }
		}

		#endregion
		
		#region Constructors and DNA

		/// <summary>
		/// The points are stored as given, but styleName is turned into an ObjectId at once by
		/// reading the current drawing's DimStyleTable, so the style must already exist there when
		/// the object is built.
		/// </summary>
		public ArseAngularDim(Point3d startPt, Point3d endPt, Point3d centerPt, 
			string textValue = null, string styleName = null, 
			string propertyId = null) : base(propertyId)
		{
			StartPt = startPt;
			EndPt = endPt;
			CenterPt = centerPt;
			TextValue = textValue;
			MGDTransaction.Open((doc, editor, database, transaction, objToCommit) =>
			{
				DimStyleTable dimStyleTable;
				dimStyleTable = transaction.GetObject(database.DimStyleTableId, OpenMode.ForRead) as DimStyleTable;
				// A null, empty or unknown style name leaves DimStyleId at its default, and the
				// style lines in GetDBObjects are skipped.
				if (!string.IsNullOrEmpty(styleName) && dimStyleTable.Has(styleName))
					DimStyleId = dimStyleTable[styleName];
			});
		}

		/// <summary>
		/// Base data comes from SetByDNA first, then this class's own attributes; when the stored
		/// style name is empty the style table is not opened, and a name the drawing lacks leaves
		/// DimStyleId unset.
		/// </summary>
		public ArseAngularDim(DNACadData dna) : base(dna.GetAtt(CONST_ATT_PROPERTYID, (string)null))
		{
			SetByDNA(dna);
			TextValue = dna.GetAtt<string>(CONST_ATT_TEXTVALUE);
			StartPt = dna.GetAtt<Point3d>(CONST_ATT_STARTPT);
			EndPt = dna.GetAtt<Point3d>(CONST_ATT_ENDPT);
			CenterPt = dna.GetAtt<Point3d>(CONST_ATT_CENTERPT);
			var dimStyleName = dna.GetAtt<string>(CONST_ATT_DIMSTYLE);
			if (!string.IsNullOrEmpty(dimStyleName))
			{
				MGDTransaction.Open((doc, editor, database, transaction, objToCommit) =>
				{
					DimStyleTable dimStyleTable;
					dimStyleTable = transaction.GetObject(database.DimStyleTableId, OpenMode.ForRead) as DimStyleTable;
					if (dimStyleTable.Has(dimStyleName))
						DimStyleId = dimStyleTable[dimStyleName];
				});
			}
		}

		/// <summary>
		/// Writes the base record under CONST_CLASS and adds the text and three points under the
		/// same keys that the DNACadData constructor reads back.
		/// </summary>
		public DNACadData GetDNA()
		{
			var rt = base.GetDNA(CONST_CLASS);

			rt.AddOrSetAtt(CONST_ATT_TEXTVALUE, TextValue);
			rt.AddOrSetAtt(CONST_ATT_STARTPT, StartPt);
			rt.AddOrSetAtt(CONST_ATT_ENDPT, EndPt);
			rt.AddOrSetAtt(CONST_ATT_CENTERPT, CenterPt);

			// The style is stored by name, not by ObjectId, so it can be resolved again in
			// whatever drawing reads this record. An unset style id writes no name.
			MGDTransaction.Open((doc, editor, database, transaction, objToCommit) =>
			{
				DimStyleTableRecord dimStyle;
				dimStyle = DimStyleId.IsValid ? transaction.GetObject(DimStyleId, OpenMode.ForRead) as DimStyleTableRecord : null;
				if (dimStyle != null)
					rt.AddOrSetAtt(CONST_ATT_DIMSTYLE, dimStyle.Name);
			});
			return rt;
		}

		/// <summary>
		/// Copying goes through a DNA record, so the copy gets its style id by looking the name up
		/// again rather than sharing the id directly.
		/// </summary>
		public override ArseEntity Clone()
		{
			return new ArseAngularDim(GetDNA());
		}

		#endregion

		#region Get Information
		public override List<DBObject> GetDBObjects()
		{
			List<DBObject> rt = new List<DBObject>();
			if (Visible)
			{
				var dim = new Point3AngularDimension();
				dim.ColorIndex = Color;
				dim.CenterPoint = CenterPt;
				dim.XLine1Point = StartPt;
				dim.XLine2Point = EndPt;
				// The arc point is the midpoint of the start and end points: a start of (0,0,0)
				// and an end of (10,0,0) give (5,0,0), so the dimension arc passes through the
				// middle of the chord between them.
				dim.ArcPoint = StartPt.Add(EndPt.GetAsVector()).MultiplyBy(0.5);
				if (DimStyleId.IsValid) dim.DimensionStyle = DimStyleId;
				// A null TextValue leaves the dimension text as the new entity has it.
				if (TextValue != null)
					dim.DimensionText = TextValue;

				if (DimStyleId.IsValid)
				{
					// Only Dimclrd is compared with Color; when they differ, the style record is
					// opened for write and its dimension-line, extension-line and text colours are
					// all set to Color, which changes the style record shared in the drawing, not
					// just this entity.
					MGDTransaction.Open((doc, editor, database, transaction, objToCommit) =>
					{
						DimStyleTableRecord dimStyle;
						dimStyle = transaction.GetObject(DimStyleId, OpenMode.ForRead) as DimStyleTableRecord;
						if (dimStyle != null && dimStyle.Dimclrd.ColorIndex != Color)
						{
							dimStyle.UpgradeOpen();
							dimStyle.Dimclrd = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, (short)Color);
							dimStyle.Dimclre = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, (short)Color);
							dimStyle.Dimclrt = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, (short)Color);
						}
					});
				}

				// The layer comes from GetValidLayer, and Dimscale is fixed at 0.5 whatever the
				// style's own scale is.
				dim.Layer = GetValidLayer();
				// while dimension was scaled to 50% !!!
				dim.Dimscale = 0.5;
				rt.Add(dim);
			}

			return rt;
		}

		/// <summary>
		/// Adds no object snap points.
		/// </summary>
		public override void GetOsnap(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints)
		{
		}

		/// <summary>
		/// The bounds cover only the start and end points; CenterPt is not included.
		/// </summary>
		public override Extents GetExtents()
		{
			return new Extents(new Point3d[] { StartPt, EndPt });
		}

		/// <summary>
		/// Only points inside the given area, or all of them when no area is given, move.
		/// </summary>
		public override void TransformBy(Matrix3d transform, Extents area = null)
		{
			// Each point is tested on its own, so a move limited to an area can shift one point
			// and leave the others in place, which changes the measured angle.
			if (area == null || area.IsInside(StartPt))
				StartPt = StartPt.TransformBy(transform);
			if (area == null || area.IsInside(EndPt))
				EndPt = EndPt.TransformBy(transform);
			if (area == null || area.IsInside(CenterPt))
				CenterPt = CenterPt.TransformBy(transform);
		}


		#endregion
	}
}
