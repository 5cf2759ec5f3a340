/*
 * Lets a CustomEntity control intersection and extents for entities tagged with regAppName XData.
 * Registration works as in the other overrules here: on DBObject, and only once per instance. For
 * an entity with a valid, non-erased id, intersections are computed only when the wrapper's
 * IsContentSnappable returns true, and extents come entirely from the wrapper. Entities without
 * such an id use the default behaviour.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;

namespace ArsenalCoreACAD.Overulle
{
    public class CustonEntityGeometryOverrule : GeometryOverrule
    {
        private Func<Entity, CustomEntity> initCustonEntity;
        public CustonEntityGeometryOverrule(string regAppName, Func<Entity, CustomEntity> initCustonEntity)
        {
            this.initCustonEntity = initCustonEntity;
            SetXDataFilter(regAppName);
            if (!HasOverrule(this, RXObject.GetClass(typeof(DBObject))))
            {
                AddOverrule(RXObject.GetClass(typeof(DBObject)), this, true);
                Overruling = true;
            }
        }
        public override void IntersectWith(Entity ent1, Entity ent2, Intersect intType, Plane proj, Point3dCollection points, IntPtr thisGsm, IntPtr otherGsm)
        {
            // When the wrapper returns false, points is left as passed in, so this entity
            // contributes no intersections.
            if (!(ent1.Id.IsNull || ent1.ObjectId.IsErased || !ent1.ObjectId.IsValid))
            {
                var drawableTmp = initCustonEntity(ent1);
                if (drawableTmp.IsContentSnappable(ent1))
                {
                    base.IntersectWith(ent1, ent2, intType, proj, points, thisGsm, otherGsm);
                }
            }
            else
            {
                base.IntersectWith(ent1, ent2, intType, proj, points, thisGsm, otherGsm);
            }
        }

        /// <summary>
        /// Same rule as the overload that takes a projection plane.
        /// </summary>
        public override void IntersectWith(Entity ent1, Entity ent2, Intersect intType, Point3dCollection points, IntPtr thisGsm, IntPtr otherGsm)
        {
            if (!(ent1.Id.IsNull || ent1.ObjectId.IsErased || !ent1.ObjectId.IsValid))
            {
                var drawableTmp = initCustonEntity(ent1);
                if (drawableTmp.IsContentSnappable(ent1))
                {
                    base.IntersectWith(ent1, ent2, intType, points, thisGsm, otherGsm);
                }
            }
            else
            {
                base.IntersectWith(ent1, ent2, intType, points, thisGsm, otherGsm);
            }
        }

        public override Extents3d GetGeomExtents(Entity entity)
        {
            if (!(entity.Id.IsNull || entity.ObjectId.IsErased || !entity.ObjectId.IsValid))
            {
                var drawableTmp = initCustonEntity(entity);
                // The base extents are never consulted for these entities; the wrapper's value is
                // returned as is.
                return drawableTmp.GetGeomExtents(entity);
            }
            return base.GetGeomExtents(entity);
        }
    }
}
