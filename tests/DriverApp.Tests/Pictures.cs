using SkiaSharp;

namespace DriverApp.Tests
{
    static class Pictures
    {
        /// <summary>A plain picture of the given size, as a phone's gallery holds.</summary>
        public static byte[] Png(int Width, int Height)
        {
            using var lBitmap = new SKBitmap(Width, Height);
            lBitmap.Erase(SKColors.SteelBlue);
            return SKImage.FromBitmap(lBitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray();
        }
    }
}
