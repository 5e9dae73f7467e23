// Part of the phone stand-in: the device services the app asks DependencyService for. The camera
// opens the app's own PreviewPage; its native view takes the "photo" from the image file that the
// setting DRIVERAPP_CAMERA names. A scroll view's native view scrolls at once. GPS answers the setting
// DRIVERAPP_LOCATION ("lat,lon").
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DriverApp.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace DriverApp.Stubs
{
    public partial class Phone
    {
        readonly ConditionalWeakTable<Element, object> mNativeViews = new ConditionalWeakTable<Element, object>();

        /// <summary>A scroll view's native view: it scrolls where asked at once and says so.</summary>
        void NativeScrollView(ScrollView Scroller)
        {
            if (mNativeViews.TryGetValue(Scroller, out _))
            {
                return;
            }
            mNativeViews.Add(Scroller, null);
            ((IScrollViewController)Scroller).ScrollToRequested += (_, e) =>
            {
                Point lTo = e.Mode == ScrollToMode.Element
                    ? ((IScrollViewController)Scroller).GetScrollPositionForElement((VisualElement)e.Element, e.Position)
                    : new Point(e.ScrollX, e.ScrollY);
                Thread.Enqueue(() =>
                {
                    ((IScrollViewController)Scroller).SetScrolledPosition(lTo.X, lTo.Y);
                    ((IScrollViewController)Scroller).SendScrollFinished();
                });
            };
        }

        /// <summary>The camera's native view: a photo request reads the camera file and hands it to the photo the checklist waits for.</summary>
        void CameraView(CMCameraPreview Preview)
        {
            if (mNativeViews.TryGetValue(Preview, out _))
            {
                return;
            }
            mNativeViews.Add(Preview, null);
            Preview.PhotoRequested += (ref bool Result, ref string Filename) =>
            {
                Filename = Environment.GetEnvironmentVariable("DRIVERAPP_CAMERA");
                if (string.IsNullOrEmpty(Filename) || !File.Exists(Filename))
                {
                    Toast("camera: set DRIVERAPP_CAMERA to an image file");
                    return;
                }
                byte[] lPhoto = File.ReadAllBytes(Filename);
                ChecklistModel lCheck = App.Api.ActiveChecklist;
                Result = lCheck != null;
                if (lCheck?.PhotoGeneral != null)
                    lCheck.PhotoGeneral.AddPhoto(lPhoto);
                else if (lCheck?.PhotoQuestion?.QuestionType == QuestionTypeEnum.Image)
                    lCheck.PhotoDefect?.AddPhoto(lPhoto);
                else
                    lCheck?.PhotoAnswer?.AddPhoto(lPhoto);
            };
        }

        /// <summary>The device's file picker, shown as a dialog: answer PATH picks, answer alone cancels.</summary>
        public Task<FileResult> PickFile(PickOptions Options)
        {
            var lPicked = new TaskCompletionSource<FileResult>();
            Open(new Dialog("Pick a file", "answer PATH", null, x => lPicked.SetResult(new FileResult(x)), () => lPicked.SetResult(null)));
            return lPicked.Task;
        }
    }

    public class PhoneCamera : ICameraAccess
    {
        public void TakePhoto()
        {
            Application.Current.MainPage.Navigation.PushModalAsync(new PreviewPage());
        }
    }

    public class PhoneLocation : ILocation
    {
        public Task<Coordinates> MyLocation()
        {
            string lSetting = Environment.GetEnvironmentVariable("DRIVERAPP_LOCATION");
            string[] lParts = (lSetting ?? "").Split(',');
            if (lParts.Length != 2)
            {
                return Task.FromResult<Coordinates>(null);
            }
            return Task.FromResult(new Coordinates
            {
                Latitude = double.Parse(lParts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(lParts[1], CultureInfo.InvariantCulture)
            });
        }
    }

    public class PhoneToast : IToastMessage
    {
        readonly Phone mPhone;

        public PhoneToast(Phone Screen) { mPhone = Screen; }

        public void LongMessage(string Title, string Message, string Args = null, bool OverModal = false) =>
            mPhone.Toast(string.IsNullOrEmpty(Title) ? Message : Title + ": " + Message);

        public void ShortMessage(string Title, string Message, string Args, bool OverModal = false) =>
            LongMessage(Title, Message, Args, OverModal);
    }
}
