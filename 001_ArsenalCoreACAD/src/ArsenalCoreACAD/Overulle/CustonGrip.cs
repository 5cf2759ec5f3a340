/*
 * Draws grips as small filled polygons in one of six outlines. The outlines are sized in screen
 * pixels, rotated about the grip point and optionally recolored. GetShape builds the outline
 * points, and ViewportDraw converts the pixel grip size into drawing units before calling it. Move
 * shifts the grip point by a vector. WorldDraw passes straight through to the base class.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;

namespace ArsenalCoreACAD.Overulle;

public class CustonGrip : Autodesk.AutoCAD.DatabaseServices.GripData
{

    /// <summary>
    /// Ponto original
    /// </summary>
    public int Original { get; set; } = 0;

    /// <summary>
    /// Line index
    /// </summary>
    public int Index { get; set; } = 0;

    /// <summary>
    /// Formato do GRIP
    /// </summary>
    public GripShape EnShape { get; set; } = GripShape.square;

    /// <summary>
    /// Angle passed to Matrix3d.Rotation about the Z axis through the grip point, so it is in
    /// radians.
    /// </summary>
    public double Rotate { get; set; } = 0;

    /// <summary>
    /// A value of 0 leaves the current trait color in place when drawing.
    /// </summary>
    public short Color { get; set; } = 0;

    /// <summary>
    /// Every point is built as an offset from centerPt and then rotated by ucsMatrix. The outline
    /// therefore spins about the grip centre. An unmatched shape value returns an empty collection.
    /// </summary>
    public Point3dCollection GetShape(Point3d centerPt, double factor, double rotate, GripShape shape)
    {
        Point3dCollection extents = new Point3dCollection();
        Matrix3d ucsMatrix = Matrix3d.Rotation(rotate, Vector3d.ZAxis, centerPt);
        // The requested half-size is enlarged by 1.4, and mid is half of the enlarged value. For
        // example, factor 2 becomes 2.8, and mid becomes 1.4.
        factor *= 1.4;
        double mid = factor / 2;

        switch (shape)
        {
            case GripShape.square:
                // Five points with the first corner repeated at the end. With factor 2.8 the
                // corners sit at ±2.8 on both axes.
                extents.Add(new Point3d(centerPt.X - factor, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + factor, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + factor, centerPt.Y - factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor, centerPt.Y - factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                break;
            case GripShape.triangle:
                // Flat edge on top and apex straight below the centre. The start point is repeated
                // to close the outline.
                extents.Add(new Point3d(centerPt.X - factor, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + factor, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X, centerPt.Y - factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                break;
            case GripShape.circle:
                // An octagon approximates the circle: two vertices sit on each side of the box at
                // ±mid, and nine points include the closing repeat.
                extents.Add(new Point3d(centerPt.X - mid, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + mid, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + factor, centerPt.Y + mid, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + factor, centerPt.Y - mid, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + mid, centerPt.Y - factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - mid, centerPt.Y - factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor, centerPt.Y - mid, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor, centerPt.Y + mid, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - mid, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                break;
            case GripShape.arrow:
                // Arrow pointing along +X. The shaft runs from -factor to +mid at half height, and
                // the head widens to full height with its tip at (+factor, 0).
                extents.Add(new Point3d(centerPt.X - factor, centerPt.Y + mid, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + mid, centerPt.Y + mid, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + mid, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + factor, centerPt.Y, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + mid, centerPt.Y - factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + mid, centerPt.Y - mid, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor, centerPt.Y - mid, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor, centerPt.Y + mid, centerPt.Z).TransformBy(ucsMatrix));
                break;
            case GripShape.boublearrow:
                // Arrow heads point both ways along X, with tips at ±factor. The shaft is between
                // ±mid in Y, and the outline closes on its starting point.
                extents.Add(new Point3d(centerPt.X - mid, centerPt.Y + mid, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + mid, centerPt.Y + mid, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + mid, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + factor, centerPt.Y, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + mid, centerPt.Y - factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + mid, centerPt.Y - mid, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - mid, centerPt.Y - mid, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - mid, centerPt.Y - factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor, centerPt.Y, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - mid, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - mid, centerPt.Y + mid, centerPt.Z).TransformBy(ucsMatrix));
                break;
            case GripShape.text:
                // An I-beam outline with a central stem 0.4·factor wide, drawn with thirteen
                // points including the closing repeat.
                extents.Add(new Point3d(centerPt.X - factor * 0.7, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + factor * 0.7, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + factor * 0.7, centerPt.Y + factor * 0.7, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + factor * 0.2, centerPt.Y + factor * 0.7, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + factor * 0.2, centerPt.Y - factor * 0.7, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + factor * 0.7, centerPt.Y - factor * 0.7, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X + factor * 0.7, centerPt.Y - factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor * 0.7, centerPt.Y - factor, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor * 0.7, centerPt.Y - factor * 0.7, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor * 0.2, centerPt.Y - factor * 0.7, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor * 0.2, centerPt.Y + factor * 0.7, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor * 0.7, centerPt.Y + factor * 0.7, centerPt.Z).TransformBy(ucsMatrix));
                extents.Add(new Point3d(centerPt.X - factor * 0.7, centerPt.Y + factor, centerPt.Z).TransformBy(ucsMatrix));
                break;
        }
        return extents;
    }

    /// <summary>
    /// Only the grip position changes; shape, color and rotation are kept.
    /// </summary>
    public void Move(Vector3d vec)
    {
        GripPoint = GripPoint + vec;
    }

    /// <summary>
    /// Sim, internal || Keep the polyline vertex consist
    /// </summary>
    public override void OnGripStatusChanged(ObjectId entityId, Status newStatus)
    {
        if (newStatus == Status.GripStart)
        {
            entityId = ObjectId.Null;
            newStatus = GripData.Status.GripAbort;
        }
    }

    public override bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, DrawType type, Point3d? imageGripPoint, int gripSizeInPixels)
    {
        // Gives how many pixels one drawing unit covers at the grip point, so dividing by it turns
        // a pixel count into drawing units.
        Point2d gripPixels = worldDraw.Viewport.GetNumPixelsInUnitSquare(GripPoint);

        // For example, a 5-pixel grip at 10 pixels per unit gives 0.5 units, which GetShape
        // enlarges to a half-size of 0.7.
        double factor = gripSizeInPixels / gripPixels.X;
        Point3dCollection pnts = GetShape(GripPoint, factor, Rotate, EnShape);

        // The fill setting is not restored afterwards, unlike the color.
        worldDraw.SubEntityTraits.FillType = FillType.FillAlways;
        // The current color is saved so the polygon's color does not leak into whatever is drawn
        // next with these traits.
        short lastColor = worldDraw.SubEntityTraits.Color;

        if (Color != 0)
        {
            worldDraw.SubEntityTraits.Color = Color;
        }

        worldDraw.Geometry.Polygon(pnts);

        worldDraw.SubEntityTraits.Color = lastColor;

        // Returning true reports the grip as drawn by this method.
        return true;
    }

    public override bool WorldDraw(WorldDraw worldDraw, ObjectId entityId, DrawType type, Point3d? imageGripPoint, double dGripSize)
    {
        return base.WorldDraw(worldDraw, entityId, type, imageGripPoint, dGripSize);
    }
}
