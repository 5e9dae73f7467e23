using System.IO;
using SkiaSharp;
using Xamarin.Forms;

namespace DriverApp.Console
{
    /// <summary>
    /// The app's image resizer on this head: decodes with SkiaSharp, scales to fit a square of the
    /// given size (never up), and encodes again as JPEG.
    /// </summary>
    public class ImageResizer : IImageResizer
    {
        public byte[] Resize(byte[] SourceImage, int Size)
        {
            using SKBitmap lSource = SKBitmap.Decode(SourceImage);
            double lScale = System.Math.Min(1, (double)Size / System.Math.Max(lSource.Width, lSource.Height));
            var lInfo = new SKImageInfo((int)System.Math.Max(1, System.Math.Round(lSource.Width * lScale)),
                (int)System.Math.Max(1, System.Math.Round(lSource.Height * lScale)));
            using SKBitmap lResized = lSource.Resize(lInfo, SKFilterQuality.High);
            using SKData lData = SKImage.FromBitmap(lResized).Encode(SKEncodedImageFormat.Jpeg, 90);
            return lData.ToArray();
        }

        public byte[] Resize(string SourceImage, int Size)
        {
            return Resize(File.ReadAllBytes(SourceImage), Size);
        }

        public Size GetSize(byte[] Source)
        {
            using SKCodec lCodec = SKCodec.Create(new MemoryStream(Source));
            return lCodec == null ? Size.Zero : new Size(lCodec.Info.Width, lCodec.Info.Height);
        }
    }
}
