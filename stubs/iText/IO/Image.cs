// Stand-in for iText 7 (outside PDF library, not served here): iText.IO.Image, image bytes for the document.
namespace iText.IO.Image
{
    /// <summary>The bytes of an image file (PNG, JPEG, BMP ...).</summary>
    public class ImageData
    {
        internal ImageData(byte[] data)
        {
            Data = data;
        }

        internal byte[] Data { get; }
    }

    public static class ImageDataFactory
    {
        public static ImageData Create(byte[] bytes)
        {
            return new ImageData(bytes);
        }
    }
}
