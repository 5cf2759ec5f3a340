using PdfSharp.Fonts;
using System;
using System.IO;

namespace Zennetro.Service
{
    /// <summary>
    /// Gives PDFsharp's core build the faces of the PDF export. The family names come from the
    /// hidden StringTable, so every family is served by Verdana (regular or bold) from the Windows
    /// fonts folder. Where that folder has no Verdana (Linux, Mono), DejaVu Sans stands in.
    /// </summary>
    public class PdfFontResolver : IFontResolver
    {
        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            => new FontResolverInfo(bold ? "verdanab" : "verdana", false, italic);

        public byte[] GetFont(string faceName)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), faceName + ".ttf");
            if (!File.Exists(path))
                path = Path.Combine("/usr/share/fonts/truetype/dejavu", faceName == "verdanab" ? "DejaVuSans-Bold.ttf" : "DejaVuSans.ttf");
            return File.ReadAllBytes(path);
        }
    }
}
