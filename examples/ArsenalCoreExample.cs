using System;
using System.Linq;
using Arsenal.Utils.DNA;
using ArsenalCoreACAD.Geometrics;
using ArsenalCoreACAD.Utils;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Examples
{
    /// <summary>001_ArsenalCoreACAD over stubs/AutoCAD: a line and a circle drawn in one transaction, DNA data stored on the circle and read back.</summary>
    static class ArsenalCoreExample
    {
        public static void Run()
        {
            var line = new ArseLine(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
            var circle = new ArseCircle(new Point3d(5, 5, 0), 2);
            var ids = MGDTransaction.Open((doc, ed, db, tr, add) => add(line.GetEntityObjects().Concat(circle.GetEntityObjects()).ToList()));
            foreach (ObjectId id in ids)
                Console.WriteLine($"drawn: {id.GetObject(OpenMode.ForRead).GetType().Name}");

            var dna = new DNACadData("Tag");
            dna.AddOrSetAtt("Label", "pipe");
            dna.AddOrSetAtt("Center", circle.Center);
            DNAExtensionDictionary.WrhiteObjectDictionary(dna, ids[1], "EXAMPLE_APP");
            var back = DNAExtensionDictionary.ReadObjectDictionary(ids[1], "Tag");
            Console.WriteLine($"DNA on the circle: {back.GetAtt<string>("Label")} at {back.GetAtt<Point3d>("Center")}");
        }
    }
}
