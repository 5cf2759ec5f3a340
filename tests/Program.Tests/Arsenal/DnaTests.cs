using System;
using System.IO;
using Arsenal.Utils.DNA;
using ArsenalCore.Utils;
using Xunit;

namespace Program.Tests.Arsenal
{
    public class DnaTests
    {
        enum Kind { Line, Arc }

        static string TempXml() => Path.Combine(Path.GetTempPath(), "arsenal-" + Guid.NewGuid().ToString("N"), "dna.xml");

        [Fact]
        public void TreeWrittenToXmlReadsBack()
        {
            var root = new DNAData("Root");
            root.AddOrSetAtt("Text", "abc");
            root.AddOrSetAtt("Count", 3);
            root.AddOrSetAtt("Kind", Kind.Arc);
            root.AddOrSetAtt<string>("Empty", null);
            var numbered = new DNAData("0");
            numbered.AddOrSetAtt("Flag", true);
            numbered.LstChildrens.Add(new DNAData("Leaf"));
            root.LstChildrens.Add(numbered);
            string path = TempXml();

            DNAParserXML.WriteXML(root, path);
            var back = DNAParserXML.ReadXML(path, "Root");

            Assert.Equal("Root", back.Name);
            Assert.Equal("abc", back.GetAtt<string>("Text"));
            Assert.Equal(3, back.GetAtt<int>("Count"));
            Assert.Equal(Kind.Arc, back.GetAtt<Kind>("Kind"));
            Assert.Null(back.GetAtt<string>("Empty", "x"));
            var child = Assert.Single(back.LstChildrens);
            Assert.Equal("0", child.Name);
            Assert.True(child.GetAtt<bool>("Flag"));
            Assert.Equal("Leaf", Assert.Single(child.LstChildrens).Name);
            Assert.False(back.HasIssues());
            // A tag below the root is found too, with its own subtree.
            Assert.Equal("Leaf", DNAParserXML.ReadXML(path, "Leaf").Name);
        }

        [Fact]
        public void DoubleWrittenUnderDecimalCommaCultureReadsBack()
        {
            var saved = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pt-BR");
                var root = new DNAData("Root");
                root.AddOrSetAtt("Area", 120.5);
                string path = TempXml();
                DNAParserXML.WriteXML(root, path);
                Assert.Equal(120.5, DNAParserXML.ReadXML(path, "Root").GetAtt<double>("Area"));
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = saved; }
        }

        [Fact]
        public void ReadXmlGivesNullForMissingFileOrTag()
        {
            string path = TempXml();
            Assert.Null(DNAParserXML.ReadXML(path, "Root"));
            DNAParserXML.WriteXML(new DNAData("Root"), path);
            Assert.Null(DNAParserXML.ReadXML(path, "Other"));
        }

        [Fact]
        public void GetAttFallsBackToDefaultAndRecordsIssues()
        {
            var dna = new DNAData("N");
            dna.AddOrSetAtt("Kind", "Nonsense");
            dna.AddOrSetAtt("Real", "2.5");
            dna.LstChildrens.Add(new DNAData("C"));

            Assert.Equal(Kind.Line, dna.GetAtt("Kind", Kind.Line));
            Assert.Equal(2.5, dna.GetAtt<double>("Real"));
            Assert.False(dna.HasIssues());
            Assert.Equal(7, dna.LstChildrens[0].GetAtt("Missing", 7));
            Assert.Equal(new[] { "Missing" }, dna.LstChildrens[0].LstIssues);
            Assert.True(dna.HasIssues());
        }

        class Item
        {
            public string Name;
            public override string ToString() => Name;
        }

        [Fact]
        public void TreeRebuiltFromDnaFindsObjectsByPath()
        {
            var tree = new Tree<Item>("top") { Name = "Top" };
            var sub = new Tree<Item>("a") { Name = "A" };
            sub.LstObj.Add(new Item { Name = "x" });
            tree.LstNodes.Add(sub);
            tree.LstObj.Add(new Item { Name = "y" });
            string path = TempXml();

            DNAParserXML.WriteXML(tree.GetDNA(o => { var d = new DNAData("Item"); d.AddOrSetAtt("Name", o.Name); return d; }), path);
            var back = new Tree<Item>(DNAParserXML.ReadXML(path, "Tree"), d => new Item { Name = d.GetAtt<string>("Name") });

            Assert.Equal("Top", back.Name);
            Assert.Equal("A", Assert.Single(back.LstNodes).Name);
            Assert.Equal("x", back.GetObject("a.x").Name);
            Assert.Equal("y", back.GetObject("y").Name);
            Assert.Null(back.GetObject("b.x"));
            Assert.Null(back.GetObject("a.z"));
        }
    }
}
