/*
 * Renders a list of notes into a multi-page A4 PDF with PDFsharp, then lets the user save and open
 * it. ExportScenesPDFSharp walks the notes with one shared vertical cursor (atualHeight, in points
 * from the page top). For each note it estimates the block height and calls AddPageIFNeed to start
 * a new page when the block would pass the bottom limit. DrawHeader, DrawUserImage, DrawText and
 * DrawImage then each draw at the cursor and pass it on by ref. AddPage resets the cursor and
 * draws the header image, the corner image and the page number on every page it creates. The
 * bitmaps for those images are cached in a static dictionary.
 */
using Arsenal.Core.Utils;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zennetro.Model;
using Zennetro.ViewModel;
using XImage = PdfSharp.Drawing.XImage;
using XPen = PdfSharp.Drawing.XPen;
using XFontStyle = PdfSharp.Drawing.XFontStyleEx;

namespace Zennetro.Service
{
    public class ExportPDF
    {
        /// <summary>
        /// Top margin where the cursor restarts on each page: 10 mm, about 28.35 pt. It also counts
        /// toward the bottom limit together with separatorHeight.
        /// </summary>
        static XUnit heightPDF = XUnit.FromMillimeter(10);
        /// <summary>
        /// Bottom reserve. The page number sits half of it (5 mm) above the page bottom, and usable
        /// height ends this plus heightPDF above the bottom.
        /// </summary>
        static XUnit separatorHeight = XUnit.FromMillimeter(10);
        static XColor oxlightblue = new XColor
        { R = 115, G = 197, B = 255 };

        /// <summary>
        /// Maps an image key to its bitmap. AdicionarImagemPDF fills it on first use and it stays
        /// for the life of the process, so each image is loaded once, not once per page.
        /// </summary>
        static Dictionary<string, System.Drawing.Bitmap> DictImages = new Dictionary<string, System.Drawing.Bitmap>();

        // PDFsharp's core build finds fonts only through a font resolver: set once, before any font.
        static ExportPDF() => PdfSharp.Fonts.GlobalFontSettings.FontResolver = new PdfFontResolver();

        #region PDF Geração
        /// <summary>
        /// Método para exportar todo o notebook 
        /// </summary>
        public static void ExportScenesPDFSharp(List<VMNote> ListNote)
        {
            // The progress bar runs from 0 to the note count. It is advanced before each note, so
            // the status shows the 1-based number of the note being drawn.
            VMProgressBar progress = new VMProgressBar();
            progress.BeginWaiting();
            progress.SetProgressMaxValue(ListNote.Count());

            try
            {
                // Create a new PDF document
                PdfDocument document = new PdfDocument();


                document.Info.Title = "Notebook.PDF";
                // Create an empty page

                XGraphics gfx = null;
                XUnit atualHeight = heightPDF;
                // The first page is created before the loop. AddPage also sets atualHeight back to
                // heightPDF.
                PdfPage page = AddPage(document, ref gfx, ref atualHeight);

                // Lowest y a block may reach. On A4 (842 pt high) this is 842 − 56.7 ≈ 785 pt,
                // which is 20 mm above the bottom edge.
                XUnit maxHeight = page.Height - (heightPDF + separatorHeight);

                int countSubscene = 0;

                #region Notas
                foreach (VMNote vmn in ListNote)
                {
                    progress.ChangeStatus($"{countSubscene + 1} de {ListNote.Count()}");
                    progress.ChangeProgress(countSubscene);

                    XUnit sideVerticalLine = 0;

                    XUnit textToAdd = XUnit.FromMillimeter(10);
                    XUnit textToAddSpace = XUnit.FromMillimeter(30);
                    XUnit textSize = 0;

                    // Estimates the text height at 5 mm per line wrapped at 85 characters, the
                    // same line step DrawText uses. The estimate does not depend on the note
                    // style.
                    foreach (string line in ClearText(string.IsNullOrEmpty(vmn.MdNote.Text) ? "" : vmn.MdNote.Text, 85))
                    {
                        textSize += XUnit.FromMillimeter(5);
                    }
                    // The first 40 mm (8 lines) are not counted, and negative results are clamped
                    // to 0. Example: 12 lines give 60 − 40 = 20 mm; 6 lines give 0.
                    textSize -= XUnit.FromMillimeter(40);

                    if (textSize < 0)
                        textSize = 0;

                    double height = 0;
                    double width = 0;

                    MDContextCAD cadMark = null;
                    System.Drawing.Bitmap print = null;

                    //Capture
                    if (vmn.MdNote.Slide != null)
                    {
                        cadMark = vmn.MdNote.Slide.Context as MDContextCAD;
                        print = vmn.Slide.GetCanvasPrintscreen();

                        if (cadMark != null && print != null)
                        {
                            // ScaleImage fills height and width in points. With no slide, no CAD
                            // context or no screenshot, both stay 0 and no image space is
                            // reserved.
                            ScaleImage(print, ref height, ref width);
                        }
                    }

                    // Reserved height is 10 mm + 30 mm + image height, plus any text estimate
                    // beyond 30 mm. Example: 16 lines give textSize 80 − 40 = 40 mm, which adds 10
                    // mm more.
                    sideVerticalLine += textToAdd;
                    sideVerticalLine += textToAddSpace;
                    sideVerticalLine += height;
                    if (textSize > textToAddSpace)
                        sideVerticalLine += (textSize - textToAddSpace);


                    // A new page starts only when cursor plus reserved height passes maxHeight. A
                    // block taller than a page is still drawn in full, starting from the top
                    // margin.
                    AddPageIFNeed(document, ref page, ref gfx, ref atualHeight, maxHeight, sideVerticalLine);

                    //espaço para desenhar a lateral
                    atualHeight += XUnit.FromMillimeter(15);
                    // The side line starts 4 mm above the title's y, which is 11 mm below where
                    // the previous block ended.
                    var y1 = atualHeight - XUnit.FromMillimeter(4);

                    #region Written and image
                    // DrawHeader leaves the cursor unchanged, so the avatar and the text start at
                    // the title's y.
                    DrawHeader(vmn, gfx, page, ref atualHeight);

                    if (vmn.Notebook.NoteStyle == enNoteType.User)
                    {
                        DrawUserImage(vmn, gfx, ref atualHeight);
                    }

                    DrawText(vmn, gfx, ref atualHeight);

                    // print may be null here, and cadMark is null for an attached file. DrawImage then
                    // only pulls the cursor back 3 mm.
                    DrawImage(print, height, width, gfx, ref atualHeight, cadMark);
                    #endregion

                    // desenhar a linha lateral
                    DrawSideLine(ref gfx, y1, atualHeight);

                    countSubscene++;
                    // Cancellation is checked only after a whole note has been drawn. On cancel,
                    // nothing is saved and the document is dropped.
                    if (progress.CheckIfIsClosed())
                    {
                        progress.EndWaiting();
                        MessageBox.Show("Exportação cancelada", "The Arsenal", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
                #endregion

                progress.EndWaiting();

                string saveFileName = "";

                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "PDF files (*.pdf)|*.pdf";
                sfd.FilterIndex = 0;
                sfd.DefaultExt = ".pdf";
                sfd.AddExtension = true;
                sfd.RestoreDirectory = true;
                sfd.Title = "Save PDF File";

                // The document is saved only if the dialog is confirmed, then opened with
                // Process.Start. Cancelling the dialog discards it without a message.
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    saveFileName = sfd.FileName;

                    document.Save(saveFileName);


                    Process.Start(saveFileName);
                }
            }
            catch (Exception ex)
            {
                // Any failure while drawing or saving closes the progress window and shows the
                // exception text after a fixed message.
                progress.EndWaiting();
                MessageBox.Show("Erro ao criar o arquivo." + ex.Message, "Erro ao salvar", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

        }

        /// <summary>
        /// Draws an 8 pt light-blue bar at x = 16 mm, from y1 to y2 in points, marking a note's
        /// full height on the left margin.
        /// </summary>
        public static void DrawSideLine(ref XGraphics gfx,double y1,double y2)
        {
            XUnit lineX = XUnit.FromMillimeter(16);
            var pen = new XPen(XColor.FromArgb(115, 197, 255), 8);
            gfx.DrawLine(pen, lineX, y1, lineX, y2);
        }
        #endregion

        #region AuxMethods PDF
        /// <summary>
        /// Método para adicionar página
        /// </summary>
        public static PdfPage AddPage(PdfDocument document, ref XGraphics gfx, ref XUnit atualHeight)
        {
            PdfPage page = document.AddPage();
            // A4 is set right after the page is added, so page.Width and page.Height below are the
            // A4 size (595 × 842 pt).
            page.Size = PdfSharp.PageSize.A4;
            gfx = XGraphics.FromPdfPage(page);
            atualHeight = heightPDF;

            // Draws the header image near the top right at one eighth of its pixel size. Its left
            // edge is 128.35 pt (100 pt + 10 mm) from the page's right edge.
            AdicionarImagemPDF(StringTable.D_cabecalho4, 400, 8, page.Width - (100 + heightPDF.Point), atualHeight.Point, gfx);

            // Draws a second image at full pixel size (divider 1), with its top-left corner 350 pt
            // from the right and 400 pt from the bottom.
            AdicionarImagemPDF(StringTable.D_rdMarca, 400, 1, page.Width - 350, page.Height - 400, gfx);

            // pagination
            XFont fontPag = new XFont(StringTable.D_Verdana, 10, XFontStyle.Bold);
            // The page text starts at the page's horizontal middle, 5 mm above the bottom edge.
            XPoint locationOfPagination = new XPoint(page.Width.Point / 2, page.Height.Point - separatorHeight.Point / 2);
            // PageCount already includes the page just added, so the first page shows 1.
            gfx.DrawString(StringTable.D_pagina + document.PageCount.ToString() + StringTable.D_de, fontPag, new XSolidBrush(XColor.FromArgb(28, 125, 222)), locationOfPagination);


            return page;
        }



        /// <summary>
        /// Draws a cached bitmap at (x, y), scaled down by divider. Example: a 800x200 image with
        /// divider 8 is drawn at 100x50 pt. The header image comes from ImageProvider, and others
        /// come from resources at size.
        /// </summary>
        private static void AdicionarImagemPDF(string btIcon, int size, double divider, double x, double y, XGraphics gfx)
        {
            System.Drawing.Bitmap img = null;
            // On a cache miss the bitmap is loaded once and stored under btIcon. Later calls with
            // the same key reuse it and ignore size.
            if (DictImages.ContainsKey(btIcon))
            {
                img = DictImages[btIcon];
            }
            else
            {
                if (btIcon == StringTable.D_cabecalho4)
                {
                    img = ImageProvider.GetHeaderImage();
                }
                else
                {
                    img = Arsenal.Core.Utils.GenericUtils.GetBitmapFromRD(btIcon, size);
                }
                DictImages.Add(btIcon, img);
            }

            var width = img.Width / divider;
            var height = img.Height / divider;
            gfx.DrawImage(ToXImage(img), new XRect(x, y, width, height));
        }

        // PDFsharp takes a bitmap as an XImage read from a stream.
        static XImage ToXImage(System.Drawing.Image img)
        {
            var ms = new MemoryStream();
            img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            // Rewinds after Save so that XImage reads the PNG from its first byte and not from the
            // end of the stream.
            ms.Position = 0;
            return XImage.FromStream(ms);
        }

        /// <summary>
        /// Imagem desenhada com tarja azul na cima e embaixo
        /// </summary>
        public static void DrawImage(Bitmap img, double height, double width, XGraphics gfx, ref XUnit atualHeight, MDContextCAD cadMark)
        {
            // The image and both bars start 20 mm from the left, aligned with the note title.
            XUnit anchorX = XUnit.FromMillimeter(20);

            if (img != null && cadMark != null)
            {
                double rectangleItemSize = 8.0;
                double rectangleHigh = 5.0;
                // The image sits 8 pt below the cursor, which leaves room for the top bar.
                gfx.DrawImage(ToXImage(img), new XRect(anchorX.Point, atualHeight.Point + rectangleItemSize, width, height));

                XPen penhigh = new XPen(XColors.Gray, rectangleItemSize);
                // An 8 pt pen centred 4 pt down fills the band from the cursor to the image's top
                // edge, across the image's width.
                gfx.DrawLine(penhigh, anchorX.Point, atualHeight.Point + rectangleItemSize / 2, anchorX.Point + width, atualHeight.Point + rectangleItemSize / 2);

                XFont fontFilePath = new XFont(StringTable.D_Verdana, 5, XFontStyle.Bold);
                XStringFormat centerFormatFilePath = new XStringFormat();
                // Writes the file name in white on the top bar. With no file path it shows a fixed
                // placeholder.
                gfx.DrawString(System.IO.Path.GetFileName(cadMark.FilePath ?? "Untitled"), fontFilePath, XBrushes.White, anchorX.Point + 2, atualHeight.Point, centerFormatFilePath);

                XPen penHighDown = new XPen(XColors.Gray, rectangleHigh);
                // The 5 pt bottom bar is centred 10.5 pt below the image height, so it covers
                // height + 8 to height + 13 pt. That is right under the image, which ends at
                // height + 8.
                gfx.DrawLine(penHighDown, anchorX.Point, atualHeight.Point + height + rectangleHigh * 2.1, anchorX.Point + width, atualHeight.Point + height + rectangleHigh * 2.1);

                fontFilePath = new XFont(StringTable.D_Verdana, 4);
                string script = cadMark.GetSlideScript();
                gfx.DrawString(script, fontFilePath, XBrushes.White, anchorX.Point + 2, atualHeight.Point + height + rectangleHigh * 1.5, centerFormatFilePath);

                // Moves the cursor to the bottom of the lower bar, image height + 13 pt. Example:
                // a 248 pt image moves it 261 pt.
                atualHeight = atualHeight + height + rectangleItemSize + rectangleHigh;
            }
            else
            {
                // With no image the cursor moves up 3 mm. This offsets the 3 mm DrawText adds for
                // an empty slide-only note, or when text runs past its minimum height.
                atualHeight -= XUnit.FromMillimeter(3); //parcheamento final
            }
        }

        /// <summary>
        /// Verifica se tem que adicionar página
        /// </summary>
        private static bool AddPageIFNeed(PdfDocument document, ref PdfPage page, ref XGraphics gfx, ref XUnit atualHeight, XUnit maxHeight, XUnit addHeight)
        {
            // Returns true when a page was added. Page, gfx and cursor are all replaced through
            // ref, so later drawing must use the new gfx. The caller ignores the bool.
            if (atualHeight + addHeight > maxHeight)
            {
                page = AddPage(document, ref gfx, ref atualHeight);
                return true;
            }
            return false;
        }
        #endregion

        #region Notes PDF methods
        /// <summary>
        /// Draws the title in bold 14 pt blue, 20 mm from the left, with the cursor as its y. It
        /// does not change atualHeight.
        /// </summary>
        public static void DrawHeader(VMNote note, XGraphics gfx, PdfPage page, ref XUnit atualHeight)
        {
            XFont font = new XFont(StringTable.D_Verdana, 14, XFontStyle.Bold);
            XUnit startTitle = XUnit.FromMillimeter(20);
            XPoint location = new XPoint(startTitle.Point, atualHeight.Point);

            gfx.DrawString(note.TitleToShow, font, new XSolidBrush(XColor.FromArgb(28, 125, 222)), location);
        }
        public static void DrawUserImage(VMNote note, XGraphics gfx, ref XUnit atualHeight)
        {
            BitmapImage MyBitmapImage = new BitmapImage();

            // The avatar's runtime type name, compared with two StringTable names, picks the path:
            // one kind is used as it is, the other is rendered into a new BitmapImage.
            string classname = note.MdNote.User.AvatarImage.GetType().ToString();

            if (classname == StringTable.D_System_Windows_Media_Imaging_BitmapImage)
            {
                MyBitmapImage = note.MdNote.User.AvatarImage as BitmapImage;

            }
            else if (classname == StringTable.D_System_Windows_Media_UnknownBitmapImage)
            {
                using (var stream = new MemoryStream()) // Create a stream to hold the resulting image
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();

                    DrawingVisual drawingVisual = new DrawingVisual();
                    using (DrawingContext drawingContext = drawingVisual.RenderOpen()) // Create a DrawingVisual that will be used to capture the bitmap
                    {
                        // Set the background to white so that we don't have a transparent background
                        drawingContext.DrawRectangle(System.Windows.Media.Brushes.White, null, new System.Windows.Rect(0, 0, note.MdNote.User.AvatarImage.Width, note.MdNote.User.AvatarImage.Height));
                        drawingContext.DrawImage(note.MdNote.User.AvatarImage, new System.Windows.Rect(0, 0, note.MdNote.User.AvatarImage.Width, note.MdNote.User.AvatarImage.Height));
                    }
                    // Renders at 96 DPI, so each device-independent unit of the avatar's size
                    // becomes one pixel.
                    RenderTargetBitmap rtb = new RenderTargetBitmap((int)note.MdNote.User.AvatarImage.Width, (int)note.MdNote.User.AvatarImage.Height, 96, 96, PixelFormats.Pbgra32);// Create a resulting BitmapSource
                    rtb.Render(drawingVisual);

                    encoder.Frames.Add(BitmapFrame.Create(rtb));// Create a frame and add it to the encoder
                    encoder.Save(stream);// Write the new image to the stream
                    MyBitmapImage.BeginInit();

                    // Copies the PNG bytes into a new stream and loads them with OnLoad, so the
                    // image keeps its pixels after the using block disposes the original stream.
                    // Freeze then makes it read-only.
                    MyBitmapImage.StreamSource = new MemoryStream(stream.ToArray()); // Save the data from the stream to the byte array
                    MyBitmapImage.CacheOption = BitmapCacheOption.OnLoad;

                    MyBitmapImage.EndInit();
                    MyBitmapImage.Freeze();
                }

            }

            using (var mem = new MemoryStream())
            {
                if (MyBitmapImage != null)
                {
                    // Re-encodes the avatar as JPEG into mem for PDFsharp to read.
                    var jpgEncoder = new JpegBitmapEncoder();
                    jpgEncoder.Frames.Add(BitmapFrame.Create(MyBitmapImage));
                    jpgEncoder.Save(mem);
                }
                // The cursor moves down only 2 mm. The 64 pt (about 22.6 mm) square fits inside
                // the 26 mm minimum that DrawText reserves for user notes.
                atualHeight += XUnit.FromMillimeter(2);

                XUnit anchorX = XUnit.FromMillimeter(20);
                XRect imgRect = new XRect(anchorX.Point, atualHeight.Point, 64, 64);
                var image = XImage.FromStream(mem);
                gfx.DrawImage(image, imgRect);
            }
        }

        /// <summary>
        /// Draws the note text and leaves the cursor at the block's end. User notes put the name
        /// and date first, indent text to 45 mm, wrap at 85 characters and reserve at least 26 mm.
        /// Other styles indent to 21 mm, wrap at 110 and reserve no minimum.
        /// </summary>
        public static void DrawText(VMNote note, XGraphics gfx, ref XUnit atualHeight)
        {
            // An empty slide-only note draws nothing and only adds 3 mm.
            if (string.IsNullOrEmpty(note.MdNote.Text) && note.Notebook.NoteStyle == enNoteType.SlideOnly)
            {
                atualHeight += XUnit.FromMillimeter(3);
                return;
            }

            XBrush brush = XBrushes.Black;
            XStringFormat appendTextFormat = new XStringFormat();
            XUnit yPosition = atualHeight;
            XUnit appendTextX = XUnit.FromMillimeter(45);
            XUnit textToAddHeigth = XUnit.FromMillimeter(26);

            XFont font = new XFont(StringTable.D_Verdana, 10, XFontStyle.Bold);
            int charCounter = 85;

            if (note.Notebook.NoteStyle == enNoteType.User)
            {

                gfx.DrawString(note.UserName, font, XBrushes.Black, appendTextX.Point, yPosition.Point, appendTextFormat);

                font = new XFont(StringTable.D_Verdana, 6, XFontStyle.Bold);
                XUnit dateX = XUnit.FromMillimeter(40);
                // The date starts 8 pt per name character after 40 mm, to clear the bold name.
                // Example: a 10-character name puts it at 40 mm + 80 pt.
                dateX += note.UserName.Length * 8;

                yPosition += XUnit.FromMillimeter(1.5);
                gfx.DrawString(note.LastChange, font, XBrushes.Gray, dateX.Point, yPosition.Point, appendTextFormat);


                yPosition += XUnit.FromMillimeter(5);
                appendTextX = XUnit.FromMillimeter(45);
                textToAddHeigth = XUnit.FromMillimeter(26);
                charCounter = 85;
            }
            else
            {
                yPosition += XUnit.FromMillimeter(3);
                appendTextX = XUnit.FromMillimeter(21);
                textToAddHeigth = XUnit.FromMillimeter(0);
                charCounter = 110;
            }


            font = new XFont(StringTable.D_Verdana, 9, XFontStyle.Regular);
            if (!string.IsNullOrEmpty(note.MdNote.Text))
            {
                // Splits on the platform newline first so explicit breaks are kept, then wraps
                // each line with ClearText. Each output line advances 5 mm, and an empty line
                // gives no output and no step.
                foreach (string enterLine in note.MdNote.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None))
                {
                    foreach (string line in ClearText(string.IsNullOrEmpty(enterLine) ? "" : enterLine, charCounter))
                    {
                        gfx.DrawString(line, font, brush, appendTextX.Point, yPosition.Point, appendTextFormat);
                        yPosition += XUnit.FromMillimeter(5);
                    }
                }
            }


            // Example for a user note with 2 lines: yPosition ends at cursor + 16.5 mm, under the
            // 26 mm minimum, so the cursor moves 26 mm and the next check fails. With 6 lines
            // yPosition is cursor + 36.5 mm, and the cursor becomes that plus 3 mm.
            if (yPosition < atualHeight + textToAddHeigth)
            {
                atualHeight += textToAddHeigth;
            }

            // For other styles yPosition already includes 3 mm, so the cursor always ends 3 mm
            // past the last line. With no text that means 6 mm in all.
            if (yPosition > atualHeight)
            {
                atualHeight = yPosition + XUnit.FromMillimeter(3);
            }

        }
        #endregion

        #region Print image size control
        /// <summary>
        /// Fits a screenshot into 175 × 88.5 mm (about 496 × 251 pt) keeping its aspect ratio.
        /// Pixel sizes are used as points, and images inside both limits keep their size. Example:
        /// 1000×500 gives width min(501.7, 496.1) = 496.1 and height 248.0.
        /// </summary>
        public static void ScaleImage(Bitmap print, ref double height, ref double width)
        {
            double maxWidth = XUnit.FromMillimeter(175).Point;
            double maxHeight = XUnit.FromMillimeter(88.5).Point;

            double ratio = print.Height / (double)print.Width;
            height = print.Height;
            width = print.Width;
            // Aplica a Escala na Largura e Altura
            if (height > maxHeight || width > maxWidth)
            {
                if (ratio > 1)
                {
                    // For a portrait image the height is capped first. Example: 300×600 gives
                    // height min(992.1, 250.9) = 250.9 and width 125.4.
                    height = Math.Min((print.Height * maxWidth / print.Width), maxHeight);
                    width = height * print.Width / print.Height;
                }
                else
                {
                    width = Math.Min((print.Width * maxHeight / print.Height), maxWidth);
                    height = width * print.Height / print.Width;
                }
            }
        }
        #endregion

        #region Text clear
        /// <summary>
        /// Wraps str into lines of at most size characters, breaking at the last space when
        /// possible. Text longer than size that contains line breaks is split at them and each part
        /// is wrapped, with empty parts dropped. Empty input gives an empty list.
        /// </summary>
        private static List<string> ClearText(string str, int size)
        {
            List<string> list = new List<string>();

            while (str.Length > 0)
            {
                if (str.Length <= size)
                {
                    list.Add(str);
                    break;
                }
                if (str.Contains("\r\n") || str.Contains("\n"))
                {
                    foreach (string item in str.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
                    {
                        if (item.Length > 0)
                            list.AddRange(ClearText(item, size));
                    }
                    break;
                }
                string add = str.Substring(0, size);
                // If the character just past the cut is whitespace, the cut falls on a word
                // boundary: keep all size characters and skip that one character.
                if (char.IsWhiteSpace(str[size]))
                {
                    list.Add(add);
                    str = str.Substring(add.Length + 1);
                }
                else
                {
                    // Otherwise back up to the last space and drop it; with no space the word is
                    // cut hard at size. Example with size 8: "hello world foo" gives "hello",
                    // "world", "foo".
                    int blank = add.LastIndexOf(' ');
                    if (blank != -1)
                    {
                        add = add.Substring(0, blank);
                    }
                    str = str.Substring(add.Length + (blank == -1 ? 0 : 1));
                    list.Add(add);
                }
            }
            return list;
        }
        #endregion

    }
}
