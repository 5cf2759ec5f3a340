/*
 * Gives a CustomEntity control over exploding and transforming entities tagged with regAppName
 * XData, and falls back to AutoCAD's default for entities without a valid, non-erased id.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;

namespace ArsenalCoreACAD.Overulle
{
    public class CustonEntityTransformOverrule : TransformOverrule
    {
        private Func<Entity, CustomEntity> initCustonEntity;
        public CustonEntityTransformOverrule(string regAppName, Func<Entity, CustomEntity> initCustonEntity)
        {
            this.initCustonEntity = initCustonEntity;
            SetXDataFilter(regAppName);
            if (!HasOverrule(this, RXObject.GetClass(typeof(DBObject))))
            {
                AddOverrule(RXObject.GetClass(typeof(DBObject)), this, true);
                Overruling = true;
            }
        }
        public override void Explode(Entity e, DBObjectCollection objs)
        {
            if (!e.Id.IsNull && !e.ObjectId.IsErased && e.ObjectId.IsValid)
            {
                var drawableTmp = initCustonEntity(e);
                // The wrapper fills objs by itself, and the base explode never runs for these
                // entities. Afterwards the source entity is passed to
                // DNAExtensionDictionary.UnsetRegAppNameOnObject.
                drawableTmp.Explode(e, objs);
                Arsenal.Utils.DNA.DNAExtensionDictionary.UnsetRegAppNameOnObject(e);
            }
            else
            {
                base.Explode(e, objs);
            }
        }

        public override void TransformBy(Entity entity, Matrix3d transform)
        {
            if (!(entity.Id.IsNull || entity.ObjectId.IsErased || !entity.ObjectId.IsValid))
            {
                var drawableTmp = initCustonEntity(entity);
                // False means the wrapper did not transform the entity, so the default transform
                // is applied; true skips the default.
                if (!drawableTmp.TransformBy(entity, transform))
                {
                    base.TransformBy(entity, transform);
                }
            }
            else
            {
                base.TransformBy(entity, transform);
            }
        }
    }
}
