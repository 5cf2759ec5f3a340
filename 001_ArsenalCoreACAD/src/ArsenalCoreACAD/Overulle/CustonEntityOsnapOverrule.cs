/*
 * Hands object snap for tagged entities to a CustomEntity. Both GetObjectSnapPoints overloads let
 * the wrapper add its points first and add the default snap points only when the wrapper returns
 * true. That is the reverse of the grip and transform overrules, where true means the default is
 * skipped. IsContentSnappable also comes from the wrapper, and an entity without a valid,
 * non-erased id keeps its default snaps and counts as snappable.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;

namespace ArsenalCoreACAD.Overulle
{
    public class CustonEntityOsnapOverrule : OsnapOverrule
    {
        private Func<Entity, CustomEntity> initCustonEntity;
        public CustonEntityOsnapOverrule(string regAppName, Func<Entity, CustomEntity> initCustonEntity)
        {
            this.initCustonEntity = initCustonEntity;
            SetXDataFilter(regAppName);
            if (!HasOverrule(this, RXObject.GetClass(typeof(DBObject))))
            {
                AddOverrule(RXObject.GetClass(typeof(DBObject)), this, true);
                Overruling = true;
            }
        }
        public override void GetObjectSnapPoints(Entity entity, ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
        {
            if (!(entity.Id.IsNull || entity.ObjectId.IsErased || !entity.ObjectId.IsValid))
            {
                var drawableTmp = initCustonEntity(entity);
                // Example: a wrapper that returns false yields only its own points; one that
                // returns true also gets AutoCAD's points for the same snap mode.
                if (drawableTmp.GetObjectSnapPoints(entity, snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, snapPoints, geometryIds))
                {
                    base.GetObjectSnapPoints(entity, snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, snapPoints, geometryIds);
                }
            }
            else
            {
                base.GetObjectSnapPoints(entity, snapMode, gsSelectionMark, pickPoint, lastPoint, viewTransform, snapPoints, geometryIds);
            }
        }

        /// <summary>
        /// This overload carries an insertion matrix, which is passed unchanged to both the wrapper
        /// and the base; otherwise it follows the same rule.
        /// </summary>
        public override void GetObjectSnapPoints(Entity ent, ObjectSnapModes mode, IntPtr gsm, Point3d pick, Point3d last, Matrix3d view, Point3dCollection snaps, IntegerCollection geomIds, Matrix3d insertion)
        {
            if (!(ent.Id.IsNull || ent.ObjectId.IsErased || !ent.ObjectId.IsValid))
            {
                var drawableTmp = initCustonEntity(ent);
                if (drawableTmp.GetObjectSnapPoints(ent, mode, gsm, pick, last, view, snaps, geomIds, insertion))
                {
                    base.GetObjectSnapPoints(ent, mode, gsm, pick, last, view, snaps, geomIds, insertion);
                }
            }
            else
            {
                base.GetObjectSnapPoints(ent, mode, gsm, pick, last, view, snaps, geomIds, insertion);
            }
        }

        public override bool IsContentSnappable(Entity entity)
        {
            if (!(entity.Id.IsNull || entity.ObjectId.IsErased || !entity.ObjectId.IsValid))
            {
                var drawableTmp = initCustonEntity(entity);
                return drawableTmp.IsContentSnappable(entity);
            }
            // Entities that are erased or not yet in a database are reported snappable without
            // building a wrapper.
            return true;
        }
    }
}
