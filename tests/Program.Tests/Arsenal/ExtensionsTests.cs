using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Arsenal.Core.Utils;
using Xunit;

namespace Program.Tests.Arsenal
{
    public class ExtensionsTests
    {
        enum Font { [Description("Times New Roman")] Times, Arial }

        [Fact]
        public void FuzzyComparisons()
        {
            Assert.True(Extensions.EqualWithFuzz(Math.PI, Math.PI + 1e-7));
            Assert.False(Extensions.EqualWithFuzz(Math.PI, Math.PI + 1e-5));
            Assert.True(1.0.EqualWithFuzz(1.05, 0.1));
            Assert.True(1.1.MajorPlusFuzz(1.0));
            Assert.False((1.0 + 1e-7).MajorPlusFuzz(1.0));
            Assert.True(0.9.MinorMinusFuzz(1.0));
            Assert.False(0.95.MinorMinusFuzz(1.0, 0.1));
        }

        [Fact]
        public void NamesFromIndexesAndDescriptions()
        {
            var list = new List<string>();
            for (int i = 0; i < 11; i++)
                list.Add("s" + i);
            Assert.Equal("03", list.IndexOfToString("s3"));
            Assert.Equal("10", list.IndexOfToString("s10"));
            Assert.Equal("Times New Roman", Font.Times.GetDescription());
            Assert.Equal("Arial", GenericUtils.GetDescription(Font.Arial));
        }

        [Fact]
        public void DictionaryAndListHelpers()
        {
            var dict = new Dictionary<string, int>();
            int calls = 0;
            Assert.Equal(1, dict.GetOrAdd("k", () => ++calls));
            Assert.Equal(1, dict.GetOrAdd("k", () => ++calls));
            Assert.Equal(1, calls);
            dict.AddOrSet("k", 5);
            dict.AddOrSet("j", 6);
            Assert.Equal(new Dictionary<string, int> { ["k"] = 5, ["j"] = 6 }, dict);

            IList<string> notes = new ObservableCollection<string> { "a", "b" };
            var seen = new List<string>();
            notes.ForEach(seen.Add);
            Assert.Equal(notes, seen);
        }

        [Fact]
        public void NextAndPreviousStopOrLoopAtTheEnds()
        {
            var list = new List<string> { "a", "b", "c" };
            Assert.Equal("b", list.Next("a"));
            Assert.Null(list.Next("c"));
            Assert.Equal("a", list.Next("c", true));
            Assert.Equal("b", list.Previous("c"));
            Assert.Null(list.Previous("a"));
            Assert.Equal("c", list.Previous("a", true));
        }

        [Fact]
        public void PointAndVectorHelpers()
        {
            Assert.Equal(5, new Point(1, 1).GetDistance(new Point(4, 5)));
            Assert.Equal(new Point(3, 0), new Point(1, 2).Add(2, -2));
            Assert.Equal(new Vector(2, -1), new Vector(1, 2).PerpendicularClockwise());
            Assert.Equal(new Vector(-2, 1), new Vector(1, 2).PerpendicularCounterClockwise());
        }
    }
}
