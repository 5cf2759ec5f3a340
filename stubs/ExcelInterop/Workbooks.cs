// Stand-in for Excel (Microsoft.Office.Interop.Excel): a plain in-memory host that keeps the
// workbooks, sheets and cells written to it. It shows, calculates and writes no file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        /// <summary>
        /// Every Application started, kept as a running host keeps them after its caller lets go.
        /// </summary>
        public static readonly List<Application> Started = new List<Application>();

        public Application()
        {
            Started.Add(this);
        }

        public bool Visible { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
    }

    public class Workbooks : IEnumerable<Workbook>
    {
        readonly List<Workbook> mBooks = new List<Workbook>();

        public Workbook Add(object template)
        {
            return Keep(new Workbook(null));
        }

        /// <summary>
        /// The stand-in cannot read the file's content: the workbook opens with one empty sheet,
        /// "Sheet1". A missing file fails as in Excel.
        /// </summary>
        public Workbook Open(object filename, object updateLinks, object readOnly, object format, object password,
            object writeResPassword, object ignoreReadOnlyRecommended, object origin, object delimiter, object editable,
            object notify, object converter, object addToMru, object local, object corruptLoad)
        {
            if (!File.Exists((string)filename))
                throw new FileNotFoundException((string)filename);
            return Keep(new Workbook((string)filename));
        }

        Workbook Keep(Workbook book)
        {
            mBooks.Add(book);
            return book;
        }

        public IEnumerator<Workbook> GetEnumerator() => mBooks.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Workbook
    {
        public Workbook(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public Sheets Worksheets { get; } = new Sheets();
        /// <summary>
        /// True once Save was called.
        /// </summary>
        public bool Saved { get; private set; }

        public void Save()
        {
            Saved = true;
        }
    }

    public class Sheets
    {
        readonly List<Worksheet> mSheets = new List<Worksheet> { new Worksheet("Sheet1") };

        /// <summary>
        /// Excel's indexed property Item: the same lookup as the indexer.
        /// </summary>
        public Sheets Item => this;

        /// <summary>
        /// A sheet by its 1-based position or by its name; an unknown one throws.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Sheet")]
        public object this[object index]
        {
            get => index is string name ? mSheets.First(s => s.Name == name) : mSheets[Convert.ToInt32(index) - 1];
        }
    }
}
