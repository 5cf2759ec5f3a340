/*
 * Wraps an arbitrary AutoCAD Entity so it can be handled like any other ArseEntity. Colour and
 * layer are written onto that entity when GetDBObjects runs, and extents and transforms go
 * straight to it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ArsenalCoreACAD.Utils;

using Arsenal.Core.Utils;
using static Arsenal.Core.Utils.GenericCadUtils;
using Arsenal.Utils.DNA;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace ArsenalCoreACAD.Geometrics
{
	public class ArseGeneric : ArseEntity
	{
		public const string CONST_CLASS = "ArseGeneric";

		private Entity baseEntity;

		public Entity BaseEntity
		{
			get { return baseEntity; }
			set { baseEntity = value; }
		}

		#region Constructors and DNA

		public ArseGeneric(Entity baseEntity, string propertyId = null) : base(propertyId)
		{
			BaseEntity = baseEntity;
		}

		/// <summary>
		/// The DNA record holds only base data, so this constructor sets no BaseEntity.
		/// </summary>
		public ArseGeneric(DNACadData dna) : base(dna.GetAtt(CONST_ATT_PROPERTYID, (string)null))
		{
			SetByDNA(dna);
		}

		public DNACadData GetDNA()
		{
			return base.GetDNA(CONST_CLASS);
		}

		/// <summary>
		/// Clone attaches the same Entity instance, so the original and the copy share and edit one
		/// object.
		/// </summary>
		public override ArseEntity Clone()
		{
			return new ArseGeneric(GetDNA())
			{
				BaseEntity = BaseEntity
			};
		}

		#endregion

		#region Get Information
		/// <summary>
		/// Returns the wrapped entity itself, after setting its colour and layer in place, rather
		/// than a new object.
		/// </summary>
		public override List<DBObject> GetDBObjects()
		{
			List<DBObject> rt = new List<DBObject>();
			if (Visible)
			{
				BaseEntity.ColorIndex = Color;
				BaseEntity.Layer = GetValidLayer();
				rt.Add(BaseEntity);
			}

			return rt;
		}

		public override void GetOsnap(ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints)
		{
		}

		public override Extents GetExtents()
		{
			return new Extents(BaseEntity.GeometricExtents);
		}

		/// <summary>
		/// The area argument is not used; the whole entity is transformed.
		/// </summary>
		public override void TransformBy(Matrix3d transform, Extents area = null)
		{
			BaseEntity.TransformBy(transform);
		}


		#endregion
	}
}
