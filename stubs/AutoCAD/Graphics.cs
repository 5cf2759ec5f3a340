// Stand-in for AutoCAD's managed API (drawing, grips, overrules, transients, off-screen views, plotting): there is no drawing device here, so these hold their state and draw nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum FillType { FillAlways = 1, FillNever = 2 }
    public enum TransientDrawingMode { DirectTopmost = 0, DirectShortTerm = 1 }
    public enum DrawableAttributes { RegenDraw = 8 }

    public abstract class Drawable : RXObject
    {
        public bool WorldDraw(WorldDraw wd) => SubWorldDraw(wd);
        public void ViewportDraw(ViewportDraw vd) => SubViewportDraw(vd);
        public int SetAttributes(DrawableTraits traits) => SubSetAttributes(traits);
        protected virtual bool SubWorldDraw(WorldDraw wd) => true;
        protected virtual void SubViewportDraw(ViewportDraw vd) { }
        protected virtual int SubSetAttributes(DrawableTraits traits) => 0;
    }

    public class DrawableTraits : RXObject { }

    public abstract class Transient : Drawable { }

    public struct FontDescriptor
    {
        public FontDescriptor(string typeface, bool bold, bool italic, int characterSet, int pitchAndFamily)
        {
            TypeFace = typeface; Bold = bold; Italic = italic; CharacterSet = characterSet; PitchAndFamily = pitchAndFamily;
        }
        public string TypeFace { get; }
        public bool Bold { get; }
        public bool Italic { get; }
        public int CharacterSet { get; }
        public int PitchAndFamily { get; }
    }

    public class SubEntityTraits : RXObject
    {
        public short Color { get; set; } = 7;
        public FillType FillType { get; set; } = FillType.FillNever;
        public double Thickness { get; set; }
        IntPtr selectionMarker;
        public void SetSelectionMarker(IntPtr marker) => selectionMarker = marker;
    }

    /// <summary>Accepts the primitives; nothing is drawn.</summary>
    public class Geometry : RXObject
    {
        public bool Circle(Point3d center, double radius, Vector3d normal) => true;
        public bool Polygon(Point3dCollection points) => true;
        public bool Polyline(Point3dCollection points, Vector3d normal, IntPtr subEntityMarker) => true;
        public bool Text(Point3d position, Vector3d normal, Vector3d direction, double height, double width, double oblique, string message) => true;
        public bool WorldLine(Point3d startPoint, Point3d endPoint) => true;
    }

    public class WorldGeometry : Geometry { }
    public class ViewportGeometry : Geometry { }

    public abstract class CommonDraw : RXObject
    {
        public SubEntityTraits SubEntityTraits { get; } = new SubEntityTraits();
    }

    public class WorldDraw : CommonDraw
    {
        public WorldGeometry Geometry { get; } = new WorldGeometry();
    }

    public class ViewportDraw : CommonDraw
    {
        public ViewportGeometry Geometry { get; } = new ViewportGeometry();
        public Viewport Viewport { get; } = new Viewport();
    }

    public class Viewport : RXObject
    {
        public IntPtr ViewportId { get; set; }
        /// <summary>Pixels per drawing unit in the active document's current view.</summary>
        public Point2d GetNumPixelsInUnitSquare(Point3d givenWorldpt)
        {
            var ed = ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor;
            double f = ed == null ? 1 : ed.ScreenSize.Height / ed.ViewHeight;
            return new Point2d(f, f);
        }
    }

    public class TransientManager : RXObject
    {
        readonly List<Drawable> transients = new List<Drawable>();
        public static TransientManager CurrentTransientManager { get; } = new TransientManager();
        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, IntegerCollection viewportNumbers)
        {
            if (transients.Contains(drawable)) return false;
            transients.Add(drawable);
            return true;
        }
        public bool EraseTransient(Drawable drawable, IntegerCollection viewportNumbers) => transients.Remove(drawable);
        public void UpdateTransient(Drawable drawable, IntegerCollection viewportNumbers) { }
    }

    public class DrawableOverrule : Overrule
    {
        public virtual bool WorldDraw(Drawable drawable, WorldDraw wd) => drawable.WorldDraw(wd);
        public virtual void ViewportDraw(Drawable drawable, ViewportDraw vd) => drawable.ViewportDraw(vd);
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    [Flags] public enum GetGripPointsFlags { GripPointsOnly = 1 }
    [Flags] public enum MoveGripPointsFlags { Polar = 1 }
    public enum GripStatus { GripsDone = 0, GripsToBeDeleted = 1 }
    public enum Intersect { OnBothOperands = 0, ExtendThis = 1, ExtendArgument = 2, ExtendBoth = 3 }
    public enum ObjectSnapModes { ModeEnd = 1, ModeMid = 2, ModeCen = 3, ModeNear = 10 }

    public class GripData : RXObject
    {
        public enum Status { GripStart = 0, GripEnd = 1, GripAbort = 2 }
        public enum DrawType { WarmGrip = 0, HoverGrip = 1, HotGrip = 2 }
        public enum ReturnValue { Failure = 0, Success = 1 }
        [Flags] public enum Context { None = 0 }

        public Point3d GripPoint { get; set; }
        public bool TriggerGrip { get; set; }
        public virtual void OnGripStatusChanged(ObjectId entityId, Status newStatus) { }
        public virtual ReturnValue OnHotGrip(ObjectId entityId, Context contextFlags) => ReturnValue.Success;
        /// <summary>False: the grip is left to the default marker.</summary>
        public virtual bool ViewportDraw(ViewportDraw worldDraw, ObjectId entityId, DrawType type, Point3d? imageGripPoint, int gripSizeInPixels) => false;
        public virtual bool WorldDraw(WorldDraw worldDraw, ObjectId entityId, DrawType type, Point3d? imageGripPoint, double dGripSize) => false;
    }

    public class GripDataCollection : RXObject, IEnumerable<GripData>
    {
        readonly List<GripData> items = new List<GripData>();
        public int Count => items.Count;
        public GripData this[int index] => items[index];
        public int Add(GripData value) { items.Add(value); return items.Count - 1; }
        public void Remove(GripData value) => items.Remove(value);
        public IEnumerator<GripData> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>Entities here have no grips of their own.</summary>
    public class GripOverrule : Overrule
    {
        public virtual void GetGripPoints(Entity entity, GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags) { }
        public virtual void MoveGripPointsAt(Entity entity, GripDataCollection grips, Vector3d offset, MoveGripPointsFlags bitFlags) { }
        public virtual void OnGripStatusChanged(Entity entity, GripStatus status) { }
    }

    /// <summary>Entities here compute no intersections of their own.</summary>
    public class GeometryOverrule : Overrule
    {
        public virtual Extents3d GetGeomExtents(Entity entity) => entity.GeometricExtents;
        public virtual void IntersectWith(Entity entity, Entity entityPointer, Intersect intersectType, Plane projectionPlane, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker) { }
        public virtual void IntersectWith(Entity entity, Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker) { }
    }

    /// <summary>Entities here have no snap points of their own.</summary>
    public class OsnapOverrule : Overrule
    {
        public virtual void GetObjectSnapPoints(Entity entity, ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds) { }
        public virtual void GetObjectSnapPoints(Entity entity, ObjectSnapModes snapMode, IntPtr gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds, Matrix3d insertionMat) { }
        public virtual bool IsContentSnappable(Entity entity) => true;
    }

    /// <summary>Entities here do not explode.</summary>
    public class TransformOverrule : Overrule
    {
        public virtual void Explode(Entity entity, DBObjectCollection entitySet) { }
        public virtual void TransformBy(Entity entity, Matrix3d transform) => entity.TransformBy(transform);
    }
}

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public class GraphicsKernel : RXObject { }
    public class Model : RXObject { }

    public class KernelDescriptor : RXObject
    {
        readonly List<UniqueString> requirements = new List<UniqueString>();
        public void addRequirement(UniqueString capability) => requirements.Add(capability);
    }

    public class Manager : RXObject
    {
        readonly ApplicationServices.Document document;
        internal Manager(ApplicationServices.Document document) { this.document = document; }
        public static GraphicsKernel AcquireGraphicsKernel(KernelDescriptor descriptor) => new GraphicsKernel();
        public Device CreateAutoCADOffScreenDevice(GraphicsKernel kernel) => new Device();
        public Model CreateAutoCADModel(GraphicsKernel kernel) => new Model();
        public System.Windows.Size DeviceIndependentDisplaySize
        {
            get { var s = document.Editor.ScreenSize; return new System.Windows.Size(s.Width, s.Height); }
        }
    }

    public class Device : RXObject
    {
        readonly List<View> views = new List<View>();
        System.Drawing.Size size;
        public System.Drawing.Color BackgroundColor { get; set; } = System.Drawing.Color.Black;
        public bool Add(View view) { views.Add(view); view.device = this; return true; }
        public void OnSize(System.Drawing.Size size) => this.size = size;
    }

    /// <summary>Holds its drawables and camera; its snapshot shows only the device background.</summary>
    public class View : RXObject
    {
        internal Device device;
        readonly List<Drawable> drawables = new List<Drawable>();
        public Point3d Position { get; private set; } = new Point3d(0, 0, 1);
        public Point3d Target { get; private set; }
        public Vector3d UpVector { get; private set; } = Vector3d.YAxis;
        double fieldWidth = 1, fieldHeight = 1;

        public bool Add(Drawable graphic, Model model) { drawables.Add(graphic); return true; }
        public bool Erase(Drawable graphic) => drawables.Remove(graphic);
        public void SetView(Point3d position, Point3d target, Vector3d upVector, double fieldWidth, double fieldHeight)
        {
            Position = position; Target = target; UpVector = upVector; this.fieldWidth = fieldWidth; this.fieldHeight = fieldHeight;
        }
        public void ZoomExtents(Point3d minPoint, Point3d maxPoint)
        {
            var center = new Point3d((minPoint.X + maxPoint.X) / 2, (minPoint.Y + maxPoint.Y) / 2, (minPoint.Z + maxPoint.Z) / 2);
            SetView(center + (Position - Target), center, UpVector, maxPoint.X - minPoint.X, maxPoint.Y - minPoint.Y);
        }
        public System.Drawing.Bitmap GetSnapshot(System.Drawing.Rectangle region)
        {
            var bmp = new System.Drawing.Bitmap(region.Width, region.Height);
            using (var g = System.Drawing.Graphics.FromImage(bmp)) g.Clear(device?.BackgroundColor ?? System.Drawing.Color.Black);
            return bmp;
        }
    }
}

namespace Autodesk.AutoCAD.PlottingServices
{
    public enum MatchingPolicy { MatchEnabled = 1 }
    public enum ProcessPlotState { NotPlotting = 0, ForegroundPlotting = 1 }

    public class PlotInfo : RXObject
    {
        public ObjectId Layout { get; set; }
        public PlotSettings OverrideSettings { get; set; }
    }

    public class PlotInfoValidator : RXObject
    {
        public MatchingPolicy MediaMatchingPolicy { get; set; }
        public void Validate(PlotInfo info)
        {
            if (info.Layout.IsNull) throw new Runtime.Exception(ErrorStatus.InvalidInput);
        }
    }

    public class PlotPageInfo : RXObject { }
    public class PlotProgressDialog : RXObject { }

    public static class PlotFactory
    {
        public static ProcessPlotState ProcessPlotState { get; internal set; }
        public static PlotEngine CreatePublishEngine() => new PlotEngine();
    }

    /// <summary>Goes through the plot steps; with no plot device here, no output is made.</summary>
    public class PlotEngine : RXObject
    {
        public void BeginPlot(PlotProgressDialog plotProgress, object parameters) => PlotFactory.ProcessPlotState = ProcessPlotState.ForegroundPlotting;
        public void BeginDocument(PlotInfo plotInfo, string documentName, object parameters, int copies, bool plotToFile, string fileName) { }
        public void BeginPage(PlotPageInfo pageInfo, PlotInfo plotInfo, bool lastPage, object parameters) { }
        public void BeginGenerateGraphics(object parameters) { }
        public void EndGenerateGraphics(object parameters) { }
        public void EndPage(object parameters) { }
        public void EndDocument(object parameters) { }
        public void EndPlot(object parameters) => PlotFactory.ProcessPlotState = ProcessPlotState.NotPlotting;
        protected override void Dispose(bool disposing) => PlotFactory.ProcessPlotState = ProcessPlotState.NotPlotting;
    }
}
