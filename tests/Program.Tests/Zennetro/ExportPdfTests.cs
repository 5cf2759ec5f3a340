using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;
using Zennetro.Model;
using Zennetro.Service;

namespace Program.Tests.Zennetro
{
    /// <summary>
    /// The notebook's PDF export (behind its entitlement check): its pages and slide images, drawn
    /// as ExportScenesPDFSharp draws them. The note view models and screenshots need WPF, which
    /// Mono lacks, so a bitmap stands for a slide's screenshot.
    /// </summary>
    public class ExportPdfTests
    {
        [Fact]
        public void APageWithItsHeaderNumberAndASlideImageIsWrittenAsAReadablePdf()
        {
            var document = new PdfDocument();
            XGraphics gfx = null;
            XUnit y = 0;
            ExportPDF.AddPage(document, ref gfx, ref y);
            var note = new MDNote { Notebook = new MDNotebook(null) };
            note.Notebook.MdRoot.Children.Add(note);
            var cad = new MDContextCAD { SlideParent = new MDSlide(note), AbsoluteFilePath = typeof(ExportPdfTests).Assembly.Location };
            var print = new Bitmap(1000, 500);
            double height = 0, width = 0;
            ExportPDF.ScaleImage(print, ref height, ref width);
            XUnit start = y;

            ExportPDF.DrawImage(print, height, width, gfx, ref y, cad);
            ExportPDF.DrawSideLine(ref gfx, start.Point, y.Point);
            var pdf = new MemoryStream();
            document.Save(pdf, false);

            Assert.Equal(XUnit.FromMillimeter(175).Point, width, 6);
            Assert.Equal(start.Point + height + 13, y.Point, 6);
            var back = PdfReader.Open(pdf, PdfDocumentOpenMode.Import);
            Assert.Equal(1, back.PageCount);
            // Header, watermark and slide images; the page number and captions in bold and regular.
            Assert.Equal(3, back.Pages[0].Resources.Elements.GetDictionary("/XObject").Elements.Count);
            Assert.Equal(2, back.Pages[0].Resources.Elements.GetDictionary("/Font").Elements.Count);
        }

        [Fact]
        public void ANoteWithAnAttachedFileDrawsNoSlideImageAndTheExportGoesOn()
        {
            var document = new PdfDocument();
            XGraphics gfx = null;
            XUnit y = 0;
            ExportPDF.AddPage(document, ref gfx, ref y);
            XUnit start = y;

            // As the export: an attached file's slide has a screenshot but no drawing context.
            ExportPDF.DrawImage(new Bitmap(300, 200), 0, 0, gfx, ref y, null);

            Assert.Equal((start - XUnit.FromMillimeter(3)).Point, y.Point, 6);
        }
    }
}
