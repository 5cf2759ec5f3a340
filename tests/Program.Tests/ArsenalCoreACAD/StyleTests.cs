using ArsenalCoreACAD.CadProperties;
using ArsenalCoreACAD.Geometrics;
using ArsenalCoreACAD.Service;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using G = ArsenalCoreACAD.CadProperties.CmdCADStyleAttTypeGroup;

namespace Program.Tests.ArsenalCoreACAD
{
    [Collection("AutoCAD")]
    public class StyleTests
    {
        static readonly Point3d A = Point3d.Origin, B = new Point3d(1, 0, 0);

        static LayerTableRecord Layer(Database db, Transaction tr, string name)
        {
            var table = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
            return table.Has(name) ? (LayerTableRecord)tr.GetObject(table[name], OpenMode.ForWrite) : null;
        }

        [Fact]
        public void StyleSetComesFromTheShippedFileThenFromTheDrawing()
        {
            var db = Acad.NewDoc().Database;
            var mgd = CadController.MdStyleMgd;
            var style = Assert.Single(mgd.LstTotalStyles);
            Assert.Equal("Default", style.Id);
            // A setting that names a drawing record points at it.
            Assert.True(style.GetAttByID(G.AttLineType).ObjId.IsValid);

            var line = new ArseLine(A, B, "Default");
            Assert.Equal((7, "0", 1.0, 0.0), (line.Color, line.Layer, line.LineTypeScale, line.StartWidth));
            Assert.Equal(style.GetAttByID(G.AttLineType).ObjId, line.LineType);
            var text = new ArseText(A, "T", 0, 1, AttachmentPoint.BottomLeft, "Default");
            Assert.Equal(2.5, text.TextHeight);
            Assert.True(text.TextStyleId.IsValid);

            // Changes saved with the drawing come back in the next style set read from it.
            style.GetAttByID(G.AttColor).Value = "1" + G.AttSplit + "ByAci";
            style.GetAttByID(G.AttLayer).Value = "Walls";
            CadController.MdStyleMgd = mgd;
            var again = new MDCadStyleMgd(readNod: true).GetStyleByName("Default");
            Assert.Equal("Walls", again.GetAttByID(G.AttLayer).Value);
            Assert.Equal("0", new MDCadStyleMgd(readNod: false).GetStyleByName("Default").GetAttByID(G.AttLayer).Value);
            var circle = new ArseCircle(A, 1, "Default");
            Assert.Equal((1, "Walls"), (circle.Color, circle.Layer));
            // The missing layer is made, in the style's colour.
            using (var tr = db.TransactionManager.StartTransaction())
                Assert.Equal(1, Layer(db, tr, "Walls").Color.ColorIndex);
        }

        [Fact]
        public void HiddenLayerOrInactiveStyleHidesTheEntity()
        {
            var db = Acad.NewDoc().Database;
            var style = CadController.MdStyleMgd.GetStyleByName("Default");
            Assert.True(new ArseLine(A, B, "Unknown").Visible);
            using (var tr = db.TransactionManager.StartTransaction())
            {
                Layer(db, tr, "0").IsOff = true;
                tr.Commit();
            }
            var hidden = new ArseLine(A, B, "Default");
            Assert.False(hidden.Visible);
            Assert.Empty(hidden.GetDBObjects());
            using (var tr = db.TransactionManager.StartTransaction())
                Layer(db, tr, "0").IsOff = false;
            Assert.True(new ArseLine(A, B, "Default").Visible);
            style.GetAttByID(G.AttActive).Value = "False";
            Assert.False(new ArseLine(A, B, "Default").Visible);
        }

        [Fact]
        public void LinesKeepTheLineTypeScaleBesideAHatchScale()
        {
            Acad.NewDoc();
            var style = CadController.MdStyleMgd.GetStyleByName("Default");
            style.GetAttByID(G.AttLineTypeScale).Value = "2";
            style.LstAtt.Add(new MDCadStyleAtt(G.AttHatchScale, "Hatch scale", "5", StyleAttType.DOUBLE));
            Assert.Equal(2.0, new ArseLine(A, B, "Default").LineTypeScale);
        }
    }
}
