// Stand-in for iText 7 (outside PDF library, not served here): the fonts given to PdfFontFactory, served to PdfSharpCore.
using System.Collections.Generic;
using PdfSharpCore.Fonts;

namespace iText.Layout
{
    /// <summary>
    /// Font resolver of the renderer: the TrueType files loaded through PdfFontFactory under a family name of their own,
    /// any other family from the fonts installed on the machine.
    /// </summary>
    internal class FontStore : IFontResolver
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, byte[]> Fonts = new Dictionary<string, byte[]>();
        private static readonly FontStore Instance = new FontStore();
        private static PdfSharpCore.Utils.FontResolver _systemFonts;

        static FontStore()
        {
            GlobalFontSettings.FontResolver = Instance;
        }

        /// <summary>Family used where no font was set.</summary>
        internal static string DefaultFamily
        {
            get { return Instance.DefaultFontName; }
        }

        /// <summary>Keeps a font file's bytes and returns the family name it is known by.</summary>
        internal static string Register(string path, byte[] data)
        {
            var family = "iText-" + System.IO.Path.GetFileNameWithoutExtension(path);
            lock (Sync)
            {
                Fonts[family] = data;
            }
            return family;
        }

        private static PdfSharpCore.Utils.FontResolver SystemFonts
        {
            get
            {
                lock (Sync)
                {
                    return _systemFonts ?? (_systemFonts = new PdfSharpCore.Utils.FontResolver());
                }
            }
        }

        public string DefaultFontName
        {
            get
            {
                lock (Sync)
                {
                    foreach (var family in Fonts.Keys)
                    {
                        return family;
                    }
                }
                return SystemFonts.DefaultFontName;
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            lock (Sync)
            {
                if (Fonts.ContainsKey(familyName))
                {
                    return new FontResolverInfo(familyName);
                }
            }
            return SystemFonts.ResolveTypeface(familyName, isBold, isItalic);
        }

        public byte[] GetFont(string faceName)
        {
            lock (Sync)
            {
                if (Fonts.TryGetValue(faceName, out var data))
                {
                    return data;
                }
            }
            return SystemFonts.GetFont(faceName);
        }
    }
}
