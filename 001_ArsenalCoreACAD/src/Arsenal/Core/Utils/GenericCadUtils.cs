/*
 * Static helpers for an AutoCAD add-in that create text styles and layers on demand, convert
 * between the current view and screen pixels, plot a window of the current layout to a file, and
 * render entities or a database's model space into bitmaps. The view helpers combine the system
 * variables read with ba.bo.e(), ba.bo.E() and ba.bo.F(), so GetCadZoomPts, GetScreenFactor and
 * TransportCADPtToScreenPt share the same size and scale math. Each snapshot overload follows one
 * sequence: acquire a graphics kernel, create an off-screen device and model, add a view, add
 * entities, zoom, call GetSnapshot, then make a background color transparent, always or when
 * asked. The nested Extents class accumulates a min/max box from points, and the last two snapshot
 * overloads use it to choose the zoom window and, for a database, which entities to draw. Plotting
 * and snapshot failures are shown in a message box instead of being rethrown.
 */
using ArsenalCoreACAD.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.PlottingServices;
using System.IO;
using Autodesk.AutoCAD.GraphicsSystem;

namespace Arsenal.Core.Utils
{
    /// <summary>
    /// Being a static class lets FromString be called as an extension method on Point3d; the
    /// snapshot overloads draw through the graphics manager of MdiActiveDocument, whatever database
    /// they are given.
    /// </summary>
    public static class GenericCadUtils
    {
        // delegates
        public delegate void PointMonitor(object sender, PointMonitorEventArgs e);
        // METHODS

        public static Point3d FromString(this Point3d pt, string point)
        {
            // The Point3d the method is called on is never read; the result comes only from the
            // string, after the substitutions from ba.bo run and the text is split on commas.
            var coord = point.Replace(ba.bo.c(), ba.bo.D()).Replace(ba.bo.d(), ba.bo.D()).Split(',');
            // With fewer than three parts the origin (0,0,0) is returned; with more than three,
            // only the first three are used and the rest are ignored.
            if (coord.Count() > 2)
            {
                // The TryParse results are not checked, so a part that fails to parse leaves its
                // coordinate at 0, and a bad second part gives (x, 0, z); parsing uses the current
                // culture.
                double.TryParse(coord[0], out double x);
                double.TryParse(coord[1], out double y);
                double.TryParse(coord[2], out double z);
                return new Point3d(x, y, z);
            }
            return new Point3d();
        }
        /// <summary>
        /// Returns the id of the text style called name, creating it with fontDesc when the table
        /// lacks it; an existing style is returned as found, so its font is not changed to
        /// fontDesc. The work runs in a callback passed to MGDTransaction.Open and objId is
        /// assigned inside it, so it stays ObjectId.Null unless the callback sets it.
        /// </summary>
        public static ObjectId AddTextStyleIfNotExists(string name, FontDescriptor fontDesc)
        {
            ObjectId objId = ObjectId.Null;
            MGDTransaction.Open((doc, ed, db, tr, viewer) =>
            {
                TextStyleTable textStyleTable = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;

                if (!textStyleTable.Has(name))
                {
                    using (TextStyleTableRecord textTableRecord = new TextStyleTableRecord())
                    {
                        textTableRecord.Name = name;
                        textTableRecord.Font = fontDesc;

                        // The table is opened for read and upgraded to write only on the branch
                        // that adds a record.
                        textStyleTable.UpgradeOpen();
                        textStyleTable.Add(textTableRecord);

                        // Registering the new record with the transaction ties it to the same
                        // commit or rollback as the table change; its ObjectId is read after Add
                        // has assigned it.
                        tr.AddNewlyCreatedDBObject(textTableRecord, true);
                        objId = textTableRecord.ObjectId;
                    }
                }
                else
                {
                    // The existing record's id is taken from the table by name.
                    objId = textStyleTable[name];
                }

            }, null, true, false);

            return objId;
        }
        /// <summary>
        /// Returns true only when this call created the layer; false means it already existed, and
        /// then color is not applied to it. With a null color the new record keeps its default
        /// color.
        /// </summary>
        public static bool AddLayerIfNotExists(string layer, Color color = null)
        {
            bool layerAdded = false;
            MGDTransaction.Open((doc, ed, db, tr, viewer) =>
            {
                LayerTable layertable = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                if (!layertable.Has(layer))
                {
                    using (LayerTableRecord layerTableRecord = new LayerTableRecord())
                    {
                        layerTableRecord.Name = layer;
                        if (color != null)
                            layerTableRecord.Color = color;

                        layertable.UpgradeOpen();
                        layertable.Add(layerTableRecord);

                        tr.AddNewlyCreatedDBObject(layerTableRecord, true);
                        layerAdded = true;
                    }
                }
            }, null, true, true);
            return layerAdded;
        }
        /// <summary>
        /// Returns lower-left and upper-right corners of a box the size of GetCurrentViewSize,
        /// centered on the point read with ba.bo.E() and mapped by the editor's current UCS matrix.
        /// Example: center (100,50) and size 160 by 90 give (20,5) and (180,95).
        /// </summary>
        public static (Point2d, Point2d) GetCadZoomPts(Document doc)
        {
            Point2d viewSize = GetCurrentViewSize();

            double width = viewSize.X;
            double height = viewSize.Y;
            Point3d position = ((Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(ba.bo.E()))
            .TransformBy(doc.Editor.CurrentUserCoordinateSystem);

            Point2d lb = new Point2d(position.X - width / 2, position.Y - height / 2);
            Point2d ru = new Point2d(position.X + width / 2, position.Y + height / 2);

            return (lb, ru);
        }
        /// <summary>
        /// The height is the value read with ba.bo.e(), and the width is that height times the
        /// screen's pixel aspect ratio from ba.bo.F(). Example: height 90 on a 1600 by 900 screen
        /// gives ratio 1.777… and size (160, 90).
        /// </summary>
        public static Point2d GetCurrentViewSize()
        {
            double height = (double)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(ba.bo.e());
            Point2d screensize = (Point2d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(ba.bo.F());
            double ratio = screensize.X / screensize.Y;
            return new Point2d(height * ratio, height);
        }
        /// <summary>
        /// Pixels per unit of that height value: screen pixel height divided by the height read
        /// with ba.bo.e(), so 900 pixels over a height of 90 gives 10. TransportCADPtToScreenPt
        /// scales offsets by this factor.
        /// </summary>
        public static double GetScreenFactor()
        {
            double height = (double)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(ba.bo.e());
            Point2d screensize = (Point2d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(ba.bo.F());
            return screensize.Y / height;
        }
        /// <summary>
        /// Maps a point to pixel coordinates by scaling its offset from the ba.bo.E() point and
        /// adding it to half the screen size. Example: that point at (50,50), ptCAD (60,55), factor
        /// 10, screen 1600 by 900 give (800+100, 450+50, 0) = (900, 500, 0); Y offsets are added
        /// unchanged, so larger Y gives a larger screen Y.
        /// </summary>
        public static Point3d TransportCADPtToScreenPt(Point3d ptCAD)
        {
            // The document is used only for its editor's UCS matrix.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            double scrFactor = GetScreenFactor();

            // The vector runs from the view centre to ptCAD.
            Vector3d vec = ptCAD - ((Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(ba.bo.E())).TransformBy(doc.Editor.CurrentUserCoordinateSystem);
            var screenSize = (Point2d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(ba.bo.F());
            // Half of each screen size component is the screen centre, and the scaled offset is
            // added to it. Z is always 0.
            return new Point3d(screenSize.X / 2, screenSize.Y / 2, 0).Add(vec.X * scrFactor, vec.Y * scrFactor, 0);
        }
        /// <summary>
        /// Plots the area window of the document's current space layout to the file at path through
        /// plotConfig, scaled to fit and centered, as one page. The document is made active first
        /// because LayoutManager.Current, the plot validators and the engine work on the active
        /// document. The method returns void and catches every exception, so a failure shows only
        /// as the message box.
        /// </summary>
        public static void PlotLayout1(Document doc, string path, string plotConfig, Extents2d area)
        {
            try
            {
                if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument != doc)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument = doc;
                }
                Editor ed = doc.Editor;
                // The system variable named by ba.bo.f() is set to 0 before plotting, and this
                // method does not restore its previous value.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(ba.bo.f(), 0);
                using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
                {
                    // When the current layout's name differs from ba.bo.G() the editor switches to
                    // paper space; CurrentSpaceId is read after this step, so the block and layout
                    // plotted belong to whatever space is current afterwards.
                    if (LayoutManager.Current.CurrentLayout != ba.bo.G())
                    {
                        ed.SwitchToPaperSpace();
                    }
                    BlockTableRecord btr = (BlockTableRecord)trans.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForRead);
                    Layout layout = (Layout)trans.GetObject(btr.LayoutId, OpenMode.ForRead);
                    PlotInfo plotInfo = new PlotInfo();
                    plotInfo.Layout = btr.LayoutId;
                    // The layout is only opened for read; a copy of its settings is changed and
                    // passed as OverrideSettings, so the layout's saved settings stay as they
                    // were.
                    PlotSettings ps = new PlotSettings(layout.ModelType);
                    ps.CopyFrom(layout);
                    PlotSettingsValidator psv = PlotSettingsValidator.Current;
                    // Window plot type makes only area print, and with ScaleToFit and centering
                    // that area is fitted to the media.
                    psv.SetPlotType(ps, Autodesk.AutoCAD.DatabaseServices.PlotType.Window);
                    psv.SetPlotWindowArea(ps, area);
                    psv.SetUseStandardScale(ps, true);
                    psv.SetStdScaleType(ps, StdScaleType.ScaleToFit);
                    psv.SetPlotCentered(ps, true);
                    // The media name depends on the layout limits' max point: X greater than Y
                    // picks ba.bo.g(), otherwise ba.bo.H(), so equal values take the second.
                    // Example: a max of (420, 297) picks the first.
                    if (layout.Limits.MaxPoint.X > layout.Limits.MaxPoint.Y)
                    {
                        psv.SetPlotConfigurationName(ps, plotConfig, ba.bo.g());
                    }
                    else
                    {
                        psv.SetPlotConfigurationName(ps, plotConfig, ba.bo.H());
                    }
                    // Rotation is fixed at 0 degrees whichever media was chosen.
                    psv.SetPlotRotation(ps, PlotRotation.Degrees000);

                    // The style sheet becomes ba.bo.D() only when a listed sheet, lowercased,
                    // equals ba.bo.h() and the system variable read with ba.bo.I() has the string
                    // value ba.bo.i(); that second test does not depend on the item, and the loop
                    // stops at the first match. Otherwise the sheet copied from the layout stays.
                    foreach (string item in psv.GetPlotStyleSheetList())
                    {
                        if (item.ToLower().Equals(ba.bo.h()) && Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(ba.bo.I()).ToString().Equals(ba.bo.i()))
                        {
                            psv.SetCurrentStyleSheet(ps, ba.bo.D());
                            break;
                        }
                    }

                    plotInfo.OverrideSettings = ps;
                    PlotInfoValidator piv = new PlotInfoValidator();
                    // Validate has to run before plotInfo goes to BeginDocument; MatchEnabled
                    // turns on media matching during validation.
                    piv.MediaMatchingPolicy = MatchingPolicy.MatchEnabled;
                    piv.Validate(plotInfo);

                    // A plot is started only when no other plot is running; otherwise nothing is
                    // plotted and the ba.bo.J() text goes to the command line.
                    if (PlotFactory.ProcessPlotState == ProcessPlotState.NotPlotting)
                    {
                        PlotEngine pe = PlotFactory.CreatePublishEngine();
                        using (pe)
                        {
                            pe.BeginPlot(null, null);

                            // The target folder is created when missing so that the engine can
                            // write the file at path.
                            if (!Directory.Exists(Path.GetDirectoryName(path)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(path));
                            }
                            // The trailing arguments request one copy, plotted to a file at path.
                            pe.BeginDocument(plotInfo, doc.Name, null, 1, true, path);
                            PlotPageInfo ppi = new PlotPageInfo();
                            // The Begin and End calls nest plot, document, page and graphics and
                            // must run in this order; true marks this page as the last.
                            pe.BeginPage(ppi, plotInfo, true, null);
                            pe.BeginGenerateGraphics(null);
                            pe.EndGenerateGraphics(null);
                            pe.EndPage(null);
                            pe.EndDocument(null);
                            pe.EndPlot(null);
                        }
                    }
                    else
                    {
                        ed.WriteMessage(ba.bo.J());
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ba.bo.j() + ex.Message + ba.bo.K(), ba.bo.k(), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Renders the objects into a width by height bitmap on a black off-screen device, zoomed
        /// to the box around them. The foreach casts each item to Entity, so an item that is not an
        /// Entity throws, and like an empty list, where First throws, it ends in the message box
        /// and a null result.
        /// </summary>
        public static System.Drawing.Bitmap CreateSnapshot(List<DBObject> ents, int width, int height)
        {
            try
            {
                System.Drawing.Bitmap bmp = null;
                Autodesk.AutoCAD.GraphicsSystem.Manager gsm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.GraphicsManager;
                KernelDescriptor descriptor = new KernelDescriptor();
                // The kernel must meet the requirement interned from ba.bo.L(); the device and
                // model are both created from that kernel.
                descriptor.addRequirement(UniqueString.Intern(ba.bo.L()));
                GraphicsKernel gkernel = Autodesk.AutoCAD.GraphicsSystem.Manager.AcquireGraphicsKernel(descriptor);
                    using (Device device = gsm.CreateAutoCADOffScreenDevice(gkernel))
                    {
                        // The device is sized in pixels, and the snapshot rectangle below uses the
                        // same width and height.
                        device.OnSize(new System.Drawing.Size(width, height));
                        using (Model m = gsm.CreateAutoCADModel(gkernel))
                        {
                            device.BackgroundColor = System.Drawing.Color.Black;
                            View view = new View();
                            device.Add(view);

                            // The box starts from the first object's extents; the loop adds them
                            // again, which leaves the box unchanged.
                            Extents3d boundingBox = (ents.First() as Entity).GeometricExtents;
                        foreach (Entity ent in ents)
                            {
                                view.Add(ent, m);
                            // An entity whose extents cannot be computed is still drawn but left
                            // out of the box, because its exception is swallowed.
                            try
                            {
                                Extents3d extendBox = ent.GeometricExtents;
                                boundingBox.AddExtents(extendBox);
                            }
                            catch (Exception)
                            {
                            }
                            }
                        double desiredWidth = boundingBox.MaxPoint.X - boundingBox.MinPoint.X;
                        double desiredHeight = boundingBox.MaxPoint.Y - boundingBox.MinPoint.Y;

                        // If SetView or ZoomExtents throws, the snapshot is still taken with the
                        // view as it stands.
                        try
                        {
                            view.SetView(view.Position, view.Target, view.UpVector, desiredWidth, desiredHeight);
                            view.ZoomExtents(boundingBox.MinPoint, boundingBox.MaxPoint);
                        }
                        catch (System.Exception)
                            {

                            }

                            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, width, height);
                            bmp = view.GetSnapshot(rect);
                            // Entities are erased from the view before the model and device are
                            // disposed at the end of the using blocks.
                            ents.ForEach(obj => view.Erase(obj));
                            // MakeTransparent clears every pure black pixel, which includes black
                            // geometry as well as the background.
                            bmp.MakeTransparent(System.Drawing.Color.Black);
                        }
                    }
                return bmp;
            }
            catch (Exception es)
            {
                MessageBox.Show(ba.bo.l() + es.Message + ba.bo.M(), ba.bo.k(), MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }
        }
        /// <summary>
        /// Same steps as the list overload for a single entity; its extents are read before it is
        /// added, so an entity without extents ends in the message box and a null result instead of
        /// being drawn.
        /// </summary>
        public static System.Drawing.Bitmap CreateSnapshot(Entity ent, int width, int height)
        {
            try
            {
                System.Drawing.Bitmap bmp = null;
                Autodesk.AutoCAD.GraphicsSystem.Manager gsm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.GraphicsManager;
                KernelDescriptor descriptor = new KernelDescriptor();
                descriptor.addRequirement(UniqueString.Intern(ba.bo.L()));
                GraphicsKernel gkernel = Autodesk.AutoCAD.GraphicsSystem.Manager.AcquireGraphicsKernel(descriptor);
                using (Device device = gsm.CreateAutoCADOffScreenDevice(gkernel))
                {
                    device.OnSize(new System.Drawing.Size(width, height));
                    using (Model m = gsm.CreateAutoCADModel(gkernel))
                    {
                        device.BackgroundColor = System.Drawing.Color.Black;
                        View view = new View();
                        Extents3d boundingBox = (ent).GeometricExtents;
                        double desWidth = boundingBox.MaxPoint.X - boundingBox.MinPoint.X;
                        double desHeight = boundingBox.MaxPoint.Y - boundingBox.MinPoint.Y;
                        device.Add(view); view.Add(ent, m);
                        try
                        {
                            view.SetView(view.Position, view.Target, view.UpVector, desWidth, desHeight);
                            view.ZoomExtents(boundingBox.MinPoint, boundingBox.MaxPoint);
                        }
                        catch (Exception) { }
                        System.Drawing.Rectangle screen = new System.Drawing.Rectangle(0, 0, width, height);
                        bmp = view.GetSnapshot(screen);
                        view.Erase(ent);
                        bmp.MakeTransparent(System.Drawing.Color.Black);
                    }
                }
                return bmp;
            }             
            catch (Exception es) 
            { 
                MessageBox.Show(ba.bo.l() + es.Message + ba.bo.M(), ba.bo.k(), MessageBoxButton.OK, MessageBoxImage.Hand); return null;           
            }
        }
        /// <summary>
        /// Draws each Entity in db's model space inside a new transaction of db and frames the
        /// database extents. The transaction is committed on success; when any step throws it is
        /// aborted after the message box and null is returned.
        /// </summary>
        public static System.Drawing.Bitmap CreateSnapshot(Database db, int width, int height)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    System.Drawing.Bitmap bmp = null;
                    Autodesk.AutoCAD.GraphicsSystem.Manager gsm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.GraphicsManager;
                    KernelDescriptor descriptor = new KernelDescriptor();
                    descriptor.addRequirement(UniqueString.Intern(ba.bo.L()));
                    GraphicsKernel gkernel = Autodesk.AutoCAD.GraphicsSystem.Manager.AcquireGraphicsKernel(descriptor);
                    using (Device device = gsm.CreateAutoCADOffScreenDevice(gkernel))
                    {
                        device.OnSize(new System.Drawing.Size(width, height));
                        using (Model m = gsm.CreateAutoCADModel(gkernel))
                        {
                            device.BackgroundColor = System.Drawing.Color.Black;
                            View view = new View();
                            BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                            BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                            // Extents are updated before and after the entities are added, and
                            // Extmin and Extmax after the second update set the zoom.
                            db.UpdateExt(false);

                            foreach (ObjectId o in blockTableRecord)
                            {
                                // The as-cast skips model space records that are not entities.
                                Entity ent = trans.GetObject(o, OpenMode.ForRead) as Entity;
                                if (ent != null)
                                    view.Add(ent, m);
                            }
                            device.Add(view);
                            db.UpdateExt(true);
                            // Unlike the entity overloads, there is no SetView call here;
                            // ZoomExtents alone frames the database extents.
                            view.ZoomExtents(db.Extmin, db.Extmax);

                            System.Drawing.Rectangle screen = new System.Drawing.Rectangle(0, 0, width, height);
                            bmp = view.GetSnapshot(screen);
                            bmp.MakeTransparent(System.Drawing.Color.Black);
                        }
                    }
                    trans.Commit();
                    return bmp;
                }
                catch (Exception es)
                {
                    MessageBox.Show(ba.bo.l() + es.Message + ba.bo.M(), ba.bo.k(), MessageBoxButton.OK, MessageBoxImage.Hand);
                    trans.Abort();
                    return null;
                }
            }
        }

        /// <summary>
        /// An axis-aligned min/max box that starts empty and grows point by point: the first point
        /// sets all six bounds and later points only widen them. While it is empty, the derived
        /// getters throw with the ba.bo.aL() text, and Area and CADExtents3d throw through the
        /// getters they call, so check HasExtents first.
        /// </summary>
        public class Extents
        {
            /// <summary>
            /// Set only by Initialize; it is the one record of whether a point was added, since the
            /// bounds default to 0 and 0 is a valid coordinate.
            /// </summary>
            private bool isInitialized = false;

            /// <summary>
            /// The point list constructors leave the box empty when given no points.
            /// </summary>
            public Extents(List<Point3d> ptItems)
            {
                foreach (var item in ptItems)
                {
                    AddExtents(item);
                }
            }

            public Extents(Point3dCollection ptItems)
            {
                foreach (Point3d item in ptItems)
                {
                    AddExtents(item);
                }
            }

            public Extents(params Point3d[] ptItems)
            {
                foreach (var item in ptItems)
                {
                    AddExtents(item);
                }
            }


            /// <summary>
            /// A single point gives a zero-size box: Width, Depth and Height are 0.
            /// </summary>
            public Extents(Point3d pt)
            {
                Initialize(pt);
            }

            /// <summary>
            /// The min corner initializes the box and the max corner then widens it.
            /// </summary>
            public Extents(Extents3d ext)
            {
                Initialize(ext.MinPoint);
                AddExtents(ext.MaxPoint);
            }

            /// <summary>
            /// An empty box: HasExtents is false and derived getters throw until a point is added.
            /// </summary>
            public Extents() { }

            private void Initialize(Point3d d)
            {
                MinX = d.X;
                MaxX = d.X;
                MinY = d.Y;
                MaxY = d.Y;
                MinZ = d.Z;
                MaxZ = d.Z;
                isInitialized = true;
            }

            /// <summary>
            /// The first point initializes instead of comparing, so the bounds are not pulled
            /// toward the default 0. Example: adding (5,5,5) then (8,2,5) gives min (5,2,5) and max
            /// (8,5,5).
            /// </summary>
            public void AddExtents(Point3d pt)
            {
                if (!isInitialized)
                {
                    Initialize(pt);
                    return;
                }
                AddX(pt.X);
                AddY(pt.Y);
                AddZ(pt.Z);
            }

            /// <summary>
            /// AddX, AddY and AddZ do not check isInitialized: on an empty box they compare against
            /// 0 and the box stays marked empty, so AddX(5) gives MinX 0 and MaxX 5 with HasExtents
            /// false.
            /// </summary>
            public void AddX(double x)
            {
                MinX = (x < MinX) ? x : MinX;
                MaxX = (x > MaxX) ? x : MaxX;
            }

            public void AddY(double y)
            {
                MinY = (y < MinY) ? y : MinY;
                MaxY = (y > MaxY) ? y : MaxY;
            }

            public void AddZ(double z)
            {
                MinZ = (z < MinZ) ? z : MinZ;
                MaxZ = (z > MaxZ) ? z : MaxZ;
            }

            public void AddExtents(params Point3d[] ptItems)
            {
                foreach (var item in ptItems)
                {
                    AddExtents(item);
                }
            }

            public void AddExtents(Point3dCollection ptItems)
            {
                foreach (Point3d item in ptItems)
                {
                    AddExtents(item);
                }
            }

            /// <summary>
            /// An empty ext is skipped; otherwise its two corners are enough, since every point of
            /// ext lies between them.
            /// </summary>
            public void AddExtents(Extents ext)
            {
                if (ext.HasExtents)
                {
                    AddExtents(ext.MaxPoint);
                    AddExtents(ext.MinPoint);
                }
            }

            public void AddExtents(Extents3d ext)
            {
                AddExtents(ext.MaxPoint);
                AddExtents(ext.MinPoint);
            }

            /// <summary>
            /// Bounds are inclusive on all three axes, so a point on a face is inside; Z counts
            /// too, so a point at z 0 is outside a box whose Z range excludes 0. On an empty box it
            /// compares against the default zeros and does not throw.
            /// </summary>
            public bool IsInside(Point3d pt)
            {
                if ((pt.X >= this.MinX) && (pt.X <= this.MaxX) &&
                    (pt.Y >= this.MinY) && (pt.Y <= this.MaxY) &&
                    (pt.Z >= this.MinZ) && (pt.Z <= this.MaxZ))
                    return true;
                else return false;
            }

            /// <summary>
            /// Each min moves down and each max moves up by the gap, so each size grows by twice
            /// the gap: X 0..10 with x = 1 becomes -1..11, width 12. Negative gaps shrink the box
            /// and can push a min past its max; HasExtents does not change.
            /// </summary>
            public void AddBorderGap(double x, double y, double z)
            {
                MinX -= x;
                MinY -= y;
                MinZ -= z;
                MaxX += x;
                MaxY += y;
                MaxZ += z;
            }

            #region properies

            /// <summary>
            /// Width is the X span, Depth the Y span and Height the Z span.
            /// </summary>
            public double Width
            {
                get
                {
                    if (!isInitialized)
                        throw new System.Exception(ba.bo.aL());

                    return MaxX - MinX;
                }
            }

            public double Depth
            {
                get
                {
                    if (!isInitialized)
                        throw new System.Exception(ba.bo.aL());

                    return MaxY - MinY;
                }
            }

            public double Height
            {
                get
                {
                    if (!isInitialized)
                        throw new System.Exception(ba.bo.aL());

                    return MaxZ - MinZ;
                }
            }

            public Point3d MinPoint
            {
                get
                {
                    if (!isInitialized)
                        throw new System.Exception(ba.bo.aL());

                    return new Point3d(this.MinX, this.MinY, this.MinZ);
                }
            }

            public Point3d MaxPoint
            {
                get
                {
                    if (!isInitialized)
                        throw new System.Exception(ba.bo.aL());

                    return new Point3d(this.MaxX, this.MaxY, this.MaxZ);
                }
            }

            /// <summary>
            /// Midpoint of each axis range.
            /// </summary>
            public Point3d MiddlePoint
            {
                get
                {
                    if (!isInitialized)
                        throw new System.Exception(ba.bo.aL());

                    return new Point3d(this.MiddleX, this.MiddleY, this.MiddleZ);
                }
            }

            /// <summary>
            /// RightBottomPoint and LeftTopPoint are the XY corners (MaxX, MinY) and (MinX, MaxY),
            /// both at MinZ.
            /// </summary>
            public Point3d RightBottomPoint
            {
                get
                {
                    if (!isInitialized)
                        throw new System.Exception(ba.bo.aL());

                    return new Point3d(this.MaxX, this.MinY, this.MinZ);
                }
            }

            public Point3d LeftTopPoint
            {
                get
                {
                    if (!isInitialized)
                        throw new System.Exception(ba.bo.aL());

                    return new Point3d(this.MinX, this.MaxY, this.MinZ);
                }
            }

            /// <summary>
            /// Four XY corners at MinZ in the order (MinX,MinY), (MaxX,MinY), (MaxX,MaxY),
            /// (MinX,MaxY), counterclockwise with X to the right and Y up; the Z span is dropped.
            /// </summary>
            public List<Point3d> ListPoints
            {
                get
                {
                    if (!isInitialized)
                        throw new System.Exception(ba.bo.aL());

                    return new List<Point3d>() { MinPoint, RightBottomPoint, new Point3d(this.MaxX, this.MaxY, this.MinZ), LeftTopPoint };
                }
            }

            public bool HasExtents
            {
                get { return isInitialized; }
            }

            /// <summary>
            /// Throws through MinPoint while the box is empty.
            /// </summary>
            public Extents3d CADExtents3d
            {
                get
                {
                    return new Extents3d(MinPoint, MaxPoint);
                }
            }

            /// <summary>
            /// The raw bounds are not guarded: on an empty box they read 0, and setting them does
            /// not mark the box initialized, so derived getters still throw.
            /// </summary>
            public double MinX { get; set; }

            public double MaxX { get; set; }

            public double MiddleX
            {
                get
                {
                    if (!isInitialized)
                        throw new System.Exception(ba.bo.aL());

                    return (MaxX + MinX) / 2.0;
                }
            }
            public double MinY { get; set; }

            public double MaxY { get; set; }

            public double MiddleY
            {
                get
                {
                    if (!isInitialized)
                        throw new System.Exception(ba.bo.aL());

                    return (MaxY + MinY) / 2.0;
                }
            }

            public double MinZ { get; set; }

            public double MaxZ { get; set; }

            public double MiddleZ
            {
                get
                {
                    if (!isInitialized)
                        throw new System.Exception(ba.bo.aL());

                    return (MaxZ + MinZ) / 2.0;
                }
            }

            /// <summary>
            /// XY area from Width times Depth; Z is ignored.
            /// </summary>
            public double Area
            {
                get
                {
                    return Width * Depth;
                }
            }
            #endregion
        }

        /// <summary>
        /// Renders entities twice from one view, on white and then on black, and returns (white,
        /// black). The bitmap size comes from the zoom box: each pixel size is the X or Y span
        /// times scalefac, truncated, so a 250 by 100 box with scalefac 2 gives 500 by 200. An
        /// empty list returns (null, null) at once; any exception shows the message box and also
        /// returns (null, null).
        /// </summary>
        public static (System.Drawing.Bitmap, System.Drawing.Bitmap) CreateSnapshot(List<Entity> entitiesToAdd, double scalefac, Extents zoom = null, bool backgroundTransparent = true)
        {
            if (entitiesToAdd.Count == 0)
                return (null, null);
            try
            {
                System.Drawing.Bitmap bmpBlack;
                System.Drawing.Bitmap bmpWhite;
                Autodesk.AutoCAD.GraphicsSystem.Manager gsm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.GraphicsManager;
                KernelDescriptor descriptor = new KernelDescriptor();
                descriptor.addRequirement(UniqueString.Intern(ba.bo.L()));
                GraphicsKernel gkernel = Autodesk.AutoCAD.GraphicsSystem.Manager.AcquireGraphicsKernel(descriptor);
                using (Device device = gsm.CreateAutoCADOffScreenDevice(gkernel))
                {
                    int width, height;
                    // Without a zoom box, one is built from the non-null entities' extents; if
                    // every entry is null the box stays empty and Width throws into the catch.
                    if (zoom == null)
                    {
                        zoom = new Extents();
                        foreach (var ent in entitiesToAdd)
                        {
                            if (ent != null)
                            {
                                zoom.AddExtents(ent.GeometricExtents);
                            }
                        }
                    }
                    width = (int)zoom.Width;
                    height = (int)zoom.Depth;

                    // Truncation to int means a span times scalefac below 1 gives a size of 0.
                    width = (int)(zoom.Width * scalefac);
                    height = (int)(zoom.Depth * scalefac);

                    device.OnSize(new System.Drawing.Size(width, height));
                    using (Model m = gsm.CreateAutoCADModel(gkernel))
                    {
                        View view = new View();
                        device.Add(view);
                        // Null entries are skipped; with a given zoom box, entities outside it are
                        // still added to the view, and only the framing limits what shows.
                        foreach (var ent in entitiesToAdd)
                        {
                            if (ent != null)
                            {
                                view.Add(ent, m);
                            }
                        }
                        double desiredWidth = zoom.MaxPoint.X - zoom.MinPoint.X;
                        double desiredHeight = zoom.MaxPoint.Y - zoom.MinPoint.Y;
                        // The zoom corners get z 0, so only the box's XY span decides the framing.
                        Point3d lb = new Point3d(zoom.MinPoint.X, zoom.MinPoint.Y, 0);
                        Point3d ru = new Point3d(zoom.MaxPoint.X, zoom.MaxPoint.Y, 0);

                        view.SetView(view.Position, view.Target, view.UpVector, desiredWidth, desiredHeight);
                        view.ZoomExtents(lb, ru);

                        System.Drawing.Rectangle screen = new System.Drawing.Rectangle(0, 0, width, height);

                        // The background changes between two GetSnapshot calls on the same view,
                        // so both images share the framing and differ in background.
                        device.BackgroundColor = System.Drawing.Color.White;
                        bmpWhite = view.GetSnapshot(screen);

                        device.BackgroundColor = System.Drawing.Color.Black;
                        bmpBlack = view.GetSnapshot(screen);
                        // Each image loses its own background color, and white geometry on the
                        // white image or black geometry on the black image is cleared with it.
                        if (backgroundTransparent)
                        {
                            bmpWhite.MakeTransparent(System.Drawing.Color.White);
                            bmpBlack.MakeTransparent(System.Drawing.Color.Black);
                        }
                    }
                }
                return (bmpWhite, bmpBlack);
            }
            catch (Exception es)
            {
                MessageBox.Show(ba.bo.l() + es.Message + ba.bo.M(), ba.bo.k(), MessageBoxButton.OK, MessageBoxImage.Hand);
                return (null, null);
            }
        }

        /// <summary>
        /// Renders db's model space, or the given ids, into a width by height bitmap. With no zoom,
        /// all model space entities are drawn and the database extents frame them; with zoom, only
        /// entities whose box meets the zoom box in XY are drawn and the zoom box frames them.
        /// Success commits the transaction; an exception shows the message box, aborts it and
        /// returns null.
        /// </summary>
        public static System.Drawing.Bitmap CreateSnapshot(Database db, int width, int height, bool backgroundTransparent = true, Extents zoom = null, ObjectId[] objIdColl = null)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    System.Drawing.Bitmap bmp;
                    Autodesk.AutoCAD.GraphicsSystem.Manager gsm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.GraphicsManager;
                    KernelDescriptor descriptor = new KernelDescriptor();
                    descriptor.addRequirement(UniqueString.Intern(ba.bo.L()));
                    GraphicsKernel gkernel = Autodesk.AutoCAD.GraphicsSystem.Manager.AcquireGraphicsKernel(descriptor);
                    using (Device device = gsm.CreateAutoCADOffScreenDevice(gkernel))
                    {
                        device.OnSize(new System.Drawing.Size(width, height));
                        using (Model m = gsm.CreateAutoCADModel(gkernel))
                        {
                            device.BackgroundColor = System.Drawing.Color.Black;
                            View view = new View();
                            device.Add(view);

                            // Extents are updated only when they will frame the view.
                            if (zoom == null)
                                db.UpdateExt(false);

                            if (objIdColl == null)
                            {
                                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                                BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                                foreach (ObjectId o in blockTableRecord)
                                {
                                    Entity ent = trans.GetObject(o, OpenMode.ForRead) as Entity;
                                    if (ent != null)
                                    {
                                        if (zoom == null)
                                            view.Add(ent, m);
                                        else
                                        {
                                            // An entity whose extents throw is skipped here, while
                                            // the List<DBObject> overload still draws such an
                                            // entity.
                                            try
                                            {
                                                Extents borders = new Extents(ent.GeometricExtents);
                                                // An entity is kept when all four XY corners of its
                                                // box lie in the zoom box, or when its box overlaps
                                                // the zoom box in XY.
                                                if (zoom.IsInside(borders.MaxPoint) &&
                                                    zoom.IsInside(borders.MinPoint) &&
                                                    zoom.IsInside(borders.LeftTopPoint) &&
                                                    zoom.IsInside(borders.RightBottomPoint))
                                                {
                                                    view.Add(ent, m);
                                                }
                                                else if (borders.MinX <= zoom.MaxX && zoom.MinX <= borders.MaxX &&
                                                         borders.MinY <= zoom.MaxY && zoom.MinY <= borders.MaxY)
                                                {
                                                    view.Add(ent, m);
                                                }
                                            }
                                            catch (System.Exception)
                                            {
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Given ids are drawn with no zoom filtering, and non-entity ids
                                // are skipped; when zoom is null the framing still uses the
                                // database extents of all of model space, not just these entities.
                                foreach (ObjectId o in objIdColl)
                                {
                                    Entity ent = trans.GetObject(o, OpenMode.ForRead) as Entity;
                                    if (ent != null)
                                        view.Add(ent, m);
                                }
                            }

                            if (zoom == null)
                            {
                                db.UpdateExt(true);
                                view.ZoomExtents(db.Extmin, db.Extmax);
                            }
                            else
                            {
                                double desiredWidth = zoom.MaxPoint.X - zoom.MinPoint.X;
                                double desiredHeight = zoom.MaxPoint.Y - zoom.MinPoint.Y;
                                Point3d lb = new Point3d(zoom.MinPoint.X, zoom.MinPoint.Y, 0);
                                Point3d ru = new Point3d(zoom.MaxPoint.X, zoom.MaxPoint.Y, 0);

                                // SetView gives the field width and height first, then ZoomExtents
                                // fits the zoom box's XY corners.
                                view.SetView(view.Position, view.Target, view.UpVector, desiredWidth, desiredHeight);
                                view.ZoomExtents(lb, ru);
                            }

                            System.Drawing.Rectangle screen = new System.Drawing.Rectangle(0, 0, width, height);
                            bmp = view.GetSnapshot(screen);

                            if (backgroundTransparent)
                                bmp.MakeTransparent(System.Drawing.Color.Black);
                        }
                    }
                    trans.Commit();
                    return bmp;
                }
                catch (Exception es)
                {
                    MessageBox.Show(ba.bo.l() + es.Message + ba.bo.M(), ba.bo.k(), MessageBoxButton.OK, MessageBoxImage.Hand);
                    trans.Abort();
                    return null;
                }
            }
        }
    }
}
