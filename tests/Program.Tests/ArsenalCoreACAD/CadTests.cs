using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Arsenal.Core.Utils;
using Arsenal.Utils.DNA;
using ArsenalCoreACAD.Geometrics;
using ArsenalCoreACAD.Overulle;
using ArsenalCoreACAD.Utils;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Xunit;

namespace Program.Tests.ArsenalCoreACAD
{
    /// <summary>The stand-in's active document is shared state: tests that use it run one at a time.</summary>
    [CollectionDefinition("AutoCAD")]
    public class AutoCadCollection { }

    static class Acad
    {
        /// <summary>
        /// The code reads its data files from beside its own assembly; when the runner shadow-copies
        /// the assemblies, the shipped files are copied there too.
        /// </summary>
        static Acad()
        {
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Service");
            string beside = Path.Combine(Path.GetDirectoryName(typeof(MGDTransaction).Assembly.Location), "Service");
            if (shipped == beside) return;
            Directory.CreateDirectory(beside);
            foreach (var file in Directory.GetFiles(shipped))
                File.Copy(file, Path.Combine(beside, Path.GetFileName(file)), true);
        }

        public static Document NewDoc() => Application.DocumentManager.Add(null);

        public static List<Entity> Space(Database db)
        {
            using (var tr = db.TransactionManager.StartTransaction())
                return ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToList();
        }

        public static ObjectIdCollection Add(params Entity[] ents) => MGDTransaction.Open((d, ed, db, tr, add) => add(ents.ToList()));
    }

    [Collection("AutoCAD")]
    public class CadTests
    {
        [Fact]
        public void TransactionOutsideAndInsideARunningOne()
        {
            var db = Acad.NewDoc().Database;
            var ids = Acad.Add(new Line(Point3d.Origin, new Point3d(1, 0, 0)));
            Assert.Same(Assert.Single(Acad.Space(db)), ids[0].GetObject(OpenMode.ForRead));
            Assert.Null(db.TransactionManager.TopTransaction);
            int modified = 0;
            db.ObjectModified += (s, e) => modified++;

            using (var outer = db.TransactionManager.StartTransaction())
            {
                Acad.Add(new Line(Point3d.Origin, new Point3d(2, 0, 0)));
                // The caller's transaction is borrowed, and left open for its owner.
                Assert.Same(outer, db.TransactionManager.TopTransaction);
                MGDTransaction.Open((d, ed, tdb, tr, add) =>
                {
                    Assert.NotSame(outer, tr);
                    ((Entity)tr.GetObject(ids[0], OpenMode.ForWrite)).ColorIndex = 1;
                }, null, false);
                // A transaction of its own is committed, even inside the caller's.
                Assert.Equal(1, modified);
                Assert.Same(outer, db.TransactionManager.TopTransaction);
                outer.Commit();
            }
            Assert.Equal(2, Acad.Space(db).Count);

            Assert.Throws<InvalidOperationException>(() => MGDTransaction.Open((d, ed, tdb, tr, add) => throw new InvalidOperationException()));
            Assert.Null(db.TransactionManager.TopTransaction);

            MGDTransaction.RemoveObjects(ids, null, true);
            Assert.Empty(ids);
            Assert.Single(Acad.Space(db));
            var line = Acad.Space(db)[0];
            Assert.Equal(line.ObjectId, MGDTransaction.GetObjectiIdFromHandle(line.Handle.Value));
        }

        static DNACadData Sample(ObjectId id)
        {
            var dna = new DNACadData("Data");
            dna.AddOrSetAtt("Text", "abc");
            dna.AddOrSetAtt("Real", 2.5);
            dna.AddOrSetAtt("Count", 3);
            dna.AddOrSetAtt("Flag", true);
            dna.AddOrSetAtt("Pt", new Point3d(1, 2, 3));
            dna.AddOrSetAtt("Ref", id);
            dna.AddOrSetAtt("Kind", AttachmentPoint.MiddleCenter);
            dna.AddOrSetAtt<string>("Empty", null);
            var child = new DNAData("Child");
            child.AddOrSetAtt("Leaf", "x");
            dna.LstChildrens.Add(child);
            return dna;
        }

        static void AssertSample(DNACadData back, ObjectId id)
        {
            Assert.Equal("abc", back.GetAtt<string>("Text"));
            Assert.Equal(2.5, back.GetAtt<double>("Real"));
            Assert.Equal(3, back.GetAtt<int>("Count"));
            Assert.True(back.GetAtt<bool>("Flag"));
            Assert.Equal(new Point3d(1, 2, 3), back.GetAtt<Point3d>("Pt"));
            Assert.Equal(id, back.GetAtt<ObjectId>("Ref"));
            Assert.Equal(AttachmentPoint.MiddleCenter, back.GetAtt("Kind", AttachmentPoint.TopLeft));
            Assert.True(back.HasAtt("Empty"));
            Assert.Null(back.GetAtt("Empty", "default"));
            Assert.Equal("x", Assert.Single(back.LstChildrens).GetAtt<string>("Leaf"));
        }

        [Fact]
        public void DnaOnAnEntityReadsBackAndIsCleared()
        {
            var db = Acad.NewDoc().Database;
            var id = Acad.Add(new Line(Point3d.Origin, new Point3d(1, 0, 0)))[0];
            DNAExtensionDictionary.WrhiteObjectDictionary(Sample(id), id, "ARSE_APP");
            AssertSample(DNAExtensionDictionary.ReadObjectDictionary(id, "Data"), id);
            Assert.Contains(id.GetObject(OpenMode.ForRead).XData.AsArray(), v => (string)v.Value == "ARSE_APP");

            var smaller = new DNACadData("Data");
            smaller.AddOrSetAtt("Other", 1);
            DNAExtensionDictionary.WrhiteObjectDictionary(smaller, id);
            var back = DNAExtensionDictionary.ReadObjectDictionary(id, "Data");
            Assert.Equal(new[] { "Other" }, back.DictAtt.Keys);

            DNAExtensionDictionary.ClearObjDictionary(id, "Data");
            Assert.Null(DNAExtensionDictionary.ReadObjectDictionary(id, "Data"));
            Assert.Null(id.GetObject(OpenMode.ForRead).GetXDataForApplication("ARSE_APP"));
            Assert.Null(DNAExtensionDictionary.ReadObjectDictionary(ObjectId.Null, "Data"));
        }

        [Fact]
        public void DnaInTheNamedObjectsDictionaryReadsBack()
        {
            var db = Acad.NewDoc().Database;
            var id = Acad.Add(new Line(Point3d.Origin, new Point3d(1, 0, 0)))[0];
            DNAExtensionDictionary.WriteNOD(Sample(id));
            AssertSample(DNAExtensionDictionary.ReadNOD("Data"), id);
            Assert.Null(DNAExtensionDictionary.ReadNOD("Missing"));
            // Another drawing has its own dictionary; the first one is still read when named.
            Acad.NewDoc();
            Assert.Null(DNAExtensionDictionary.ReadNOD("Data"));
            AssertSample(DNAExtensionDictionary.ReadNOD("Data", db), id);
            // A Point2d is stored as text with two components.
            var text = new DNACadData("P");
            text.AddOrSetAtt("Origin", new Point2d(4, 5).ToString());
            Assert.Equal(new Point2d(4, 5), text.GetAtt<Point2d>("Origin"));
        }

        [Fact]
        public void DrawingPointOnTheScreen()
        {
            Acad.NewDoc();
            // The hidden system variable names read as their own: view height, screen size, view centre.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("e", 20.0);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("F", new Point2d(1600, 800));
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("E", new Point3d(10, 10, 0));
            Assert.Equal(new Point3d(800, 400, 0), GenericCadUtils.TransportCADPtToScreenPt(new Point3d(10, 10, 0)));
            Assert.Equal(new Point3d(880, 440, 0), GenericCadUtils.TransportCADPtToScreenPt(new Point3d(12, 11, 0)));
        }

        class Probe : Line
        {
            public readonly List<short> Colors = new List<short>();
            protected override bool SubWorldDraw(WorldDraw wd) { Colors.Add(wd.SubEntityTraits.Color); return true; }
            protected override void SubViewportDraw(ViewportDraw vd) => Colors.Add(vd.SubEntityTraits.Color);
        }

        class TwoProbes : ArseEntity
        {
            public readonly List<Probe> Drawn = new List<Probe>();
            public override List<DBObject> GetDBObjects()
            {
                Drawn.AddRange(new[] { new Probe(), new Probe() });
                return Drawn.Skip(Drawn.Count - 2).Cast<DBObject>().ToList();
            }
        }

        class OneGrip : CustomEntity
        {
            public override bool GetGripPoints(Entity entity, GripDataCollection grips, double curViewUnitSize, int gripSize, Vector3d curViewDir, GetGripPointsFlags bitFlags)
            {
                grips.Add(new CustonGrip());
                return true;
            }
        }

        [Fact]
        public void EntitiesDrawSnapAndGripAsTheHostAsks()
        {
            Acad.NewDoc();
            var ent = new TwoProbes { Color = 3 };
            ent.Draw(new WorldDraw());
            Assert.Equal(new short[] { 3, 3 }, ent.Drawn.SelectMany(p => p.Colors));

            var line = new ArseLine(new List<Point3d> { new Point3d(0, 0, 0), new Point3d(2, 0, 0), new Point3d(2, 2, 0) });
            Point3dCollection Snap(ObjectSnapModes mode)
            {
                var pts = new Point3dCollection();
                line.GetOsnap(mode, IntPtr.Zero, new Point3d(1, 1, 0), Point3d.Origin, Matrix3d.Identity, pts);
                return pts;
            }
            Assert.Equal(new[] { new Point3d(1, 0, 0), new Point3d(2, 1, 0) }, Snap(ObjectSnapModes.ModeMid).Cast<Point3d>());
            Assert.Equal(new[] { new Point3d(1, 0, 0), new Point3d(2, 1, 0) }, Snap(ObjectSnapModes.ModeNear).Cast<Point3d>());
            Assert.Equal(3, Snap(ObjectSnapModes.ModeEnd).Count);

            // An unsaved entity keeps its own viewport drawing under the overrule.
            var probe = new Probe();
            new CustonEntityDrawableOverrule("TEST_APP", e => null).ViewportDraw(probe, new ViewportDraw());
            Assert.Single(probe.Colors);

            // Grips asked for again while the entity stays selected come again.
            var saved = (Entity)Acad.Add(new Line(Point3d.Origin, new Point3d(1, 0, 0)))[0].GetObject(OpenMode.ForRead);
            var grips = new CustonEntityGripOverrule("TEST_APP", e => new OneGrip());
            for (int round = 0; round < 2; round++)
            {
                var collected = new GripDataCollection();
                grips.GetGripPoints(saved, collected, 1, 5, Vector3d.ZAxis, GetGripPointsFlags.GripPointsOnly);
                Assert.Equal(1, collected.Count);
            }
        }
    }
}
