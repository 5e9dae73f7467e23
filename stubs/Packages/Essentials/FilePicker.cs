// Stand-in for Xamarin.Essentials' FilePicker (the served package throws on this platform): the
// device's own picker is the phone's, which hands itself in as Picker.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class PickOptions
    {
        public static PickOptions Images { get; } = new PickOptions();
    }

    public class FileResult
    {
        public FileResult(string FullPath) { this.FullPath = FullPath; }

        public string FullPath { get; }
    }

    public static class FilePicker
    {
        /// <summary>The device's picker; it answers null when the person cancels.</summary>
        public static Func<PickOptions, Task<FileResult>> Picker { get; set; }

        public static Task<FileResult> PickAsync(PickOptions Options)
        {
            if (Picker == null)
            {
                throw new NotSupportedException("This device has no file picker");
            }
            return Picker(Options);
        }
    }
}
