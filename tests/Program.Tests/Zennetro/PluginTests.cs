using System;
using System.IO;
using System.Linq;
using LiteDB;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using Autodesk.AutoCAD.Geometry;
using Program.Tests.ArsenalCoreACAD;
using Xunit;
using Zennetro.Model;
using Zennetro.Service;
using Zennetro.Service.ALiteDB;
using Zennetro.ViewModel;
using Blob = global::Arsenal.Core.Utils.DBMakitConsts.BLOB;
using CadUtils = global::Arsenal.Core.Utils.GenericCadUtils;

namespace Program.Tests.Zennetro
{
    /// <summary>
    /// The plug-in's drawing slides over the AutoCAD stand-in, through the models: the slide's view
    /// models have WPF members, which Mono cannot load.
    /// </summary>
    [Collection("AutoCAD")]
    public class PluginTests
    {
        readonly string home = Path.Combine(Path.GetTempPath(), "zennetro-" + Guid.NewGuid().ToString("N"));

        public PluginTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            Controller.IsDesktop = false;
        }

        /// <summary>As VMNote.SetCADSlide: a slide on the active drawing (saved as a file), for a note of a new notebook.</summary>
        MDContextCAD NewCadSlide()
        {
            var doc = Acad.NewDoc();
            Directory.CreateDirectory(home);
            doc.Database.SaveAs(Path.Combine(home, "plan.dwg"), DwgVersion.Current);
            var notebook = new MDNotebook(Path.Combine(home, "book.thp"));
            Directory.CreateDirectory(notebook.DBTempDir);
            var note = new MDNote { Notebook = notebook, Title = "Plan" };
            notebook.MdRoot.Children.Add(note);
            note.Slide = new MDSlide(note);
            var context = new MDContextCAD(note.Slide, SetCurDoc: true);
            note.Slide.Context = context;
            context.SetLayout();
            return context;
        }

        [Fact]
        public void DrawingPartOfASlideIsStoredInTheNotebookReadBackAndCopied()
        {
            var context = NewCadSlide();
            var ids = Acad.Add(new Line(Point3d.Origin, new Point3d(5, 0, 0)), new Circle(new Point3d(2, 2, 0), Vector3d.ZAxis, 1));
            // Objects of a slide that is not being edited are kept erased in the drawing: written all the same.
            new VMCADMGR(null) { LstObjTransiente = { [new Line()] = ids[1] } }.EreseAddingObj();
            // As VMContextCAD.Apply.
            context.SaveBlockFile(ids.Cast<ObjectId>().ToList());
            context.AddInDb();
            Assert.True(ids[1].IsErased);
            File.Delete(context.FileBlockPath);

            // As VMCADMGR.GetBlockEntities.
            string notebook = context.NotebookParent.DBTempConnection;
            Assert.True(CRUD.DownloadFile(notebook, Blob.COLL, context.BlcokId, context.FileBlockPath));
            var part = new Database(false, true);
            part.ReadDwgFile(context.FileBlockPath, FileShare.Read, true, null);
            Assert.Equal(new[] { "Circle", "Line" }, Acad.Space(part).Select(e => e.GetType().Name).OrderBy(n => n));

            // A copy of the slide gets its own stored part; an edition copy shares it.
            var copy = (MDContextCAD)context.Clone(false);
            Assert.NotEqual(context.BlcokId, copy.BlcokId);
            Assert.True(CRUD.FileExist(notebook, Blob.COLL, copy.BlcokId));
            Assert.Equal(context.BlcokId, ((MDContextCAD)context.Clone(true)).BlcokId);
        }

        [Fact]
        public void SlideLayoutAndWindowAreStoredAndGiveTheZoomScript()
        {
            var context = NewCadSlide();
            LayoutManager.Current.CurrentLayout = "Layout1";
            context.SetLayout();
            // The view (system variables under their hidden names): centre (10,5), 20 high on a 2:1 screen.
            Application.SetSystemVariable("E", new Point3d(10, 5, 0));
            Application.SetSystemVariable("e", 20.0);
            Application.SetSystemVariable("F", new Point2d(1600, 800));
            // As VMContextCAD.SetZoomBasedOnCurrentCadView.
            var (min, max) = CadUtils.GetCadZoomPts(Application.DocumentManager.MdiActiveDocument);
            context.FirstPointToZoom = new System.Windows.Point(min.X, min.Y);
            context.SecondPointToZoom = new System.Windows.Point(max.X, max.Y);

            // Stored as the note's record stores its slide's context (the whole note holds WPF images).
            var back = Assert.IsType<MDContextCAD>(BsonMapper.Global.ToObject<MDContextBase>(BsonMapper.Global.ToDocument<MDContextBase>(context)));
            back.SlideParent = context.SlideParent;

            var layout1 = (Layout)LayoutManager.Current.GetLayoutId("Layout1").GetObject(OpenMode.ForRead);
            Assert.Equal(layout1.BlockTableRecordId.Handle.ToString(), back.SpaceIdToZoom);
            Assert.Equal("Layout1", back.SpaceNameToZoom);
            Assert.Equal(context.AbsoluteFilePath, back.AbsoluteFilePath);
            Assert.Equal("(setvar \"ctab\" \"Layout1\")(command \"XCLIP\" (list -10,-5) (list 30,15) P \"" + context.NoteParent.Number + "\")\r", back.GetSlideScript());
        }

        /// <summary>
        /// The command's own body holds the slide's view model (WPF), so the stand-in's
        /// CommandWillStart, raised for each command word sent, is where the test stops it.
        /// </summary>
        [Fact]
        public void TrackingSendsTheCommandThatShowsTheSlideObjects()
        {
            var doc = Acad.NewDoc();
            doc.CommandWillStart += (s, e) => throw new OperationCanceledException(e.GlobalCommandName);

            var started = Assert.Throws<OperationCanceledException>(() => new VMCADMGR(null).UnereseAddingObj());

            Assert.Equal("NDSHOWOBJECTS", started.Message);
            Assert.True(VMCADMGR._ShowObjects);
            VMCADMGR._ShowObjects = false;
        }
    }
}
