/*
 * Puts grip editing of tagged entities in the hands of a CustomEntity while leaving the standard
 * grips to AutoCAD. For a valid entity, GetGripPoints lets the wrapper add grips and adds the
 * default grips only when the wrapper returns false. MoveGripPointsAt gathers the CustonGrip
 * instances for the wrapper, then removes them so that only the remaining grips reach the base.
 * The entityHash set holds an entity's id from its grip request until GripsToBeDeleted.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Collections.Generic;
using System;
using Arsenal.Utils.DNA;
using Autodesk.AutoCAD.Geometry;

namespace ArsenalCoreACAD.Overulle
{
    public class CustonEntityGripOverrule : GripOverrule
    {
        private Func<Entity, CustomEntity> initCustonEntity;
        /// <summary>
        /// Ids whose grips are supplied; an id stays here until GripsToBeDeleted arrives. Each
        /// request brings a new collection, so a repeat request is filled again.
        /// </summary>
        HashSet<ObjectId> entityHash = new HashSet<ObjectId>();
        public CustonEntityGripOverrule(string regAppName, Func<Entity, CustomEntity> initCustonEntity)
        {
            this.initCustonEntity = initCustonEntity;
            SetXDataFilter(regAppName);
            if (!HasOverrule(this, RXObject.GetClass(typeof(DBObject))))
            {
                AddOverrule(RXObject.GetClass(typeof(DBObject)), this, true);
                Overruling = true;
            }
        }

        public override void GetGripPoints(Entity entity, GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
        {
            if (!entity.Id.IsNull && !entity.ObjectId.IsErased && entity.ObjectId.IsValid)
            {
                // The id is recorded before the wrapper runs, so it is tracked even if the wrapper
                // adds no grips.
                entityHash.Add(entity.ObjectId);
                CustomEntity drawableTmp = initCustonEntity(entity);
                // True means the wrapper handled the request and the default grips are left out;
                // false adds them too.
                if (!drawableTmp.GetGripPoints(entity, grips, curViewUnitSize, gripSize, curViewDir, bitFlags))
                {
                    base.GetGripPoints(entity, grips, curViewUnitSize, gripSize, curViewDir, bitFlags);
                }
                return;
            }
            base.GetGripPoints(entity, grips, curViewUnitSize, gripSize, curViewDir, bitFlags);
        }


        public override void MoveGripPointsAt(Entity entity, GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags)
        {
            // CustonGrip instances are gathered first so they can be taken out before the base
            // sees the collection.
            GripDataCollection selfGrips = new GripDataCollection();
            foreach (var item in grips)
            {
                if (item is CustonGrip)
                {
                    selfGrips.Add(item as CustonGrip);
                }
            }
            if (!(entity.Id.IsNull || entity.ObjectId.IsErased || !entity.ObjectId.IsValid || selfGrips.Count <= 0))
            {
                // The entity is dropped to read while the factory builds the wrapper, then raised
                // back to write so the wrapper's move gets it open for write.
                entity.DowngradeOpen();
                var drawableTmp = initCustonEntity(entity);
                entity.UpgradeOpen();
                // The wrapper receives both the full collection and the CustonGrip subset.
                drawableTmp.MoveGripPointsAt(entity, grips, offset, bitFlags, selfGrips);
            }
            // Custom grips are removed even when the entity's id is invalid, so the base never
            // receives them.
            foreach (var item in selfGrips)
            {
                grips.Remove(item);
            }
            // Example: three grips, one of them a CustonGrip, leave two for the base; if all three
            // were CustonGrip, the base is not called.
            if (grips.Count > 0)
            {
                base.MoveGripPointsAt(entity, grips, offset, bitFlags);
            }
        }

        public override void OnGripStatusChanged(Entity entity, GripStatus status)
        {
            base.OnGripStatusChanged(entity, status);
            if (status == GripStatus.GripsToBeDeleted)
            {
                entityHash.Remove(entity.ObjectId);
            }
        }
    }
}
