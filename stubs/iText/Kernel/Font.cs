// Stand-in for iText 7 (outside PDF library, not served here): iText.Kernel.Font, TrueType fonts for the document.
using System.IO;

namespace iText.Kernel.Font
{
    /// <summary>A font loaded from a TrueType file, known to the renderer under FamilyName.</summary>
    public class PdfFont
    {
        internal PdfFont(string familyName)
        {
            FamilyName = familyName;
        }

        internal string FamilyName { get; }
    }

    public static class PdfFontFactory
    {
        /// <summary>Loads a TrueType font file to embed (the encoding is always Unicode, as "Identity-H" asks).</summary>
        public static PdfFont CreateFont(string fontProgram, string encoding)
        {
            var data = File.ReadAllBytes(fontProgram);
            return new PdfFont(iText.Layout.FontStore.Register(fontProgram, data));
        }
    }
}
