/*
 * A Xamarin.Forms view that passes playback commands to attached event handlers, which report
 * success through a ref flag. Only StartPlayback hands the handler a file name; pause and stop
 * pass null, and CompletePlayback raises PlaybackComplete.
 */
using System;
using Xamarin.Forms;

namespace DriverApp.Models
{
    public class CMVideoPlayback : View
    {
        public event FileSuccessHandler PlaybackStarted;
        public event FileSuccessHandler PlaybackStopped;
        public event FileSuccessHandler PlaybackPaused;
        public event EventHandler PlaybackComplete;

        /// <summary>
        /// StartPlayback does not set this property, because its own Filename parameter hides it
        /// inside the method.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Returns false when no handler is attached or the handler throws, since the exception is
        /// caught. A file name the handler writes back changes only the local parameter.
        /// </summary>
        public bool StartPlayback(string Filename)
        {
            var Result = false;
            try
            {
                if (PlaybackStarted != null)
                    PlaybackStarted(ref Result, ref Filename);
            }
            catch (Exception Ex)
            {
            }
            return Result;
        }

        public bool PausePlayback()

        {
            bool Result = false;
            string Filename = null;
            try
            {
                if (PlaybackPaused != null)
                    PlaybackPaused(ref Result, ref Filename);
            }
            catch (Exception Ex)
            {
            }
            return Result;
        }

        /// <summary>
        /// Works like PausePlayback: the handler gets a null file name, and the result is false
        /// unless it sets Result.
        /// </summary>
        public bool StopPlayback()
        {
            bool Result = false;
            string Filename = null;
            try
            {
                if (PlaybackStopped != null)
                    PlaybackStopped(ref Result, ref Filename);
            }
            catch (Exception Ex)
            {
            }
            return Result;
        }

        /// <summary>
        /// Raises PlaybackComplete with this view as sender and null event args; with no
        /// subscribers it does nothing.
        /// </summary>
        public void CompletePlayback()
        {
            if (PlaybackComplete != null)
                PlaybackComplete(this, null);
        }

    }
}
