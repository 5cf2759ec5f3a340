/*
 * Routes drawing of tagged entities to a CustomEntity built from each entity. The constructor
 * limits the overrule to objects that carry XData for regAppName, registers it on DBObject only if
 * this instance is not already registered there, and turns overruling on globally. On every
 * WorldDraw and ViewportDraw of an entity with a valid id, the factory builds a CustomEntity. If
 * that wrapper's objId is valid, the entity draws normally; otherwise the wrapper draws, and when
 * DrawPrimitives is set the entity's own graphics are drawn as well.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using System;
using Arsenal.Utils.DNA;

namespace ArsenalCoreACAD.Overulle
{
    public class CustonEntityDrawableOverrule : DrawableOverrule
    {
        /// <summary>
        /// Called on every draw call, so its cost adds to each redraw of a matching entity.
        /// </summary>
        private Func<Entity, CustomEntity> initCustonEntity;
        public CustonEntityDrawableOverrule(string regAppName, Func<Entity, CustomEntity> initCustonEntity)
        {
            this.initCustonEntity = initCustonEntity;
            SetXDataFilter(regAppName);
            if (!HasOverrule(this, RXObject.GetClass(typeof(DBObject))))
            {
                AddOverrule(RXObject.GetClass(typeof(DBObject)), this, true);
                Overruling = true;
            }
        }
        public override bool WorldDraw(Drawable d, WorldDraw wd)
        {
            if (d is Entity)
            {
                Entity ent = d as Entity;
                // An entity that is not yet in a database has no valid id and keeps its default
                // drawing.
                if (ent.Id.IsValid)
                {
                    CustomEntity drawableTmp = initCustonEntity(ent);
                    if (drawableTmp.objId.IsValid)
                    {
                        return base.WorldDraw(d, wd);
                    }
                    else
                    {
                        // The wrapper's return value goes back to AutoCAD; false makes AutoCAD
                        // call ViewportDraw as well, which this class also overrides.
                        var result = drawableTmp.WorldDraw(d, wd);
                        if (drawableTmp.DrawPrimitives)
                        {
                            // The base result is discarded here; only the wrapper's result is
                            // returned.
                            base.WorldDraw(d, wd);
                        }
                        return result;
                    }
                }
            }
            return base.WorldDraw(d, wd);
        }

        public override void ViewportDraw(Drawable drawable, ViewportDraw vd)
        {
            if (drawable is Entity)
            {
                Entity ent = drawable as Entity;
                if (ent.Id.IsValid)
                {
                    var drawableTmp = initCustonEntity(ent);
                    if (drawableTmp.objId.IsValid)
                    {
                        base.ViewportDraw(drawable, vd);
                    }
                    else
                    {
                        drawableTmp.ViewportDraw(drawable, vd);
                        if (drawableTmp.DrawPrimitives)
                        {
                            base.ViewportDraw(drawable, vd);
                        }
                    }
                }
                else
                {
                    // Like WorldDraw, an entity with an invalid id draws normally.
                    base.ViewportDraw(drawable, vd);
                }
            }
            else
            {
                base.ViewportDraw(drawable, vd);
            }
        }
    }
}
