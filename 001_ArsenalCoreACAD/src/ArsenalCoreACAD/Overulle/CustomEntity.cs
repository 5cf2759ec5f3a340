/*
 * Defines a base class that carries per-entity options for custom drawing, grips, snapping,
 * transforms and extents, with virtual hooks that subclasses override. Initialize builds five
 * overrule objects. Each of them gets the same registered app name and the same factory that turns
 * an Entity into a CustomEntity. The hooks in this base class do nothing or return fixed defaults.
 * The only exception is GetGeomExtents, which passes the entity's own extents through. Initialize
 * writes static fields, so calling it again replaces all five overrule objects at once.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.ApplicationServices.Core;
using ArsenalCoreACAD.Utils;
using System.Windows;

namespace ArsenalCoreACAD.Overulle;
public class CustomEntity
{
    bool DrawPrimitives_ = false;
    public bool DrawPrimitives { get => DrawPrimitives_; set => DrawPrimitives_ = value; }
    public ObjectId objId { get; set; }

    /// <summary>
    /// Shared by every instance because it is static, so setting it changes the value seen by all
    /// custom entities. It starts as GeoDetail.Undefined.
    /// </summary>
    static GeoDetail visibilityDetail = GeoDetail.Undefined;
    public static GeoDetail VisibilityDetail { get => visibilityDetail; set => visibilityDetail = value; }

    public static CustonEntityGripOverrule overruleGrip;
    public static CustonEntityDrawableOverrule overruleDrawable;
    public static CustonEntityTransformOverrule overruleTransform;
    public static CustonEntityOsnapOverrule overruleOsnap;
    public static CustonEntityGeometryOverrule overruleGeometry;

    /// <summary>
    /// Both arguments are handed unchanged to each of the five constructors. The static fields stay
    /// null until this runs.
    /// </summary>
    public static void Initialize(string regAppName, Func<Entity, CustomEntity> initCustonEntity)
    {
        overruleGrip = new CustonEntityGripOverrule(regAppName, initCustonEntity);
        overruleDrawable = new CustonEntityDrawableOverrule(regAppName, initCustonEntity);
        overruleTransform = new CustonEntityTransformOverrule(regAppName, initCustonEntity);
        overruleOsnap = new CustonEntityOsnapOverrule(regAppName, initCustonEntity);
        overruleGeometry = new CustonEntityGeometryOverrule(regAppName, initCustonEntity);
    }

    /// <summary>
    /// O retorno determina se os grips do dwg devem ser desenhados.
    /// </summary>
    public virtual bool GetGripPoints(Entity entity, GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
    {
        // The default returns false and adds nothing to grips.
        return false;
    }

    public virtual void MoveGripPointsAt(Entity entity, GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags, GripDataCollection custonGrips)
    {
    }

    public virtual bool WorldDraw(Drawable d, WorldDraw wd)
    {
        // The default returns true and draws nothing itself.
        return true;
    }

    public virtual void ViewportDraw(Drawable drawable, ViewportDraw vd)
    {
    }

    public virtual void Explode(Entity e, DBObjectCollection objs)
    {
    }

    public virtual bool TransformBy(Entity entity, Matrix3d transform)
    {
        // The default returns false and leaves the entity untouched.
        return false;
    }

    public virtual bool GetObjectSnapPoints(Entity entity, ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
    {
        // This overload returns false by default, while the overload below that also takes an
        // insertion matrix returns true.
        return false;
    }

    public virtual bool GetObjectSnapPoints(Entity ent, ObjectSnapModes mode, IntPtr gsm, Point3d pick, Point3d last, Matrix3d view, Point3dCollection snaps, IntegerCollection geomIds, Matrix3d insertion)
    {
        return true;
    }

    public virtual bool IsContentSnappable(Entity entity)
    {
        return true;
    }

    public virtual void IntersectWith(Entity ent1, Entity ent2, Intersect intType, Plane proj, Point3dCollection points, IntPtr thisGsm, IntPtr otherGsm)
    {
    }

    public virtual void IntersectWith(Entity ent1, Entity ent2, Intersect intType, Point3dCollection points, IntPtr thisGsm, IntPtr otherGsm)
    {
    }

    /// <summary>
    /// The base class uses the entity's stored extents. Overrides can return a different box.
    /// </summary>
    public virtual Extents3d GetGeomExtents(Entity entity)
    {
        return entity.GeometricExtents;
    }
}
