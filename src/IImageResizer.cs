/*
 * Declares image operations: resizing from raw bytes or from a string, and reading an image's
 * dimensions.
 */
using Xamarin.Forms;

namespace DriverApp
{
    public interface IImageResizer
    {
        byte[] Resize(byte[] SourceImage, int Size);
        byte[] Resize(string SourceImage, int Size);

        Size GetSize(byte[] Source);
    }
}
