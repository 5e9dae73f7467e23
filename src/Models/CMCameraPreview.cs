/*
 * A Xamarin.Forms view that passes recording and photo commands to whatever handlers are attached
 * to its events, which report success and a file name through ref parameters. With no handler,
 * StartRecording and TakePhoto return false.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DriverApp.Models
{
    public class CMCameraPreview : View
    {
        public event FileSuccessHandler RecordingStarted;
        public event FileSuccessHandler RecordingStopped;
        public event FileSuccessHandler PhotoRequested;

        public bool StartRecording()
        {
            bool Result = false;
            string Filename = null;
            // Result stays false unless the handler sets it, and any file name the handler writes
            // back is not returned.
            if (RecordingStarted != null)
                RecordingStarted(ref Result, ref Filename);
            return Result;

        }

        /// <summary>
        /// Finishes once the handler returns; the handler's Result and Filename are not passed back
        /// to the caller.
        /// </summary>
        public async Task StopRecording()
        {
            bool Result = false;
            string Filename = null;
            if (RecordingStopped != null)
                RecordingStopped(ref Result, ref Filename);
            return;
        }

        public bool TakePhoto()
        {
            bool Result = false;
            string Filename = null;
            try
            {
                if (PhotoRequested != null)
                    PhotoRequested(ref Result, ref Filename);
            }
            catch (Exception Ex)
            {
            }
            return Result;
        }

    }
}
