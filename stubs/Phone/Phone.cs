// Stand-in for the phone: it shows the app's pages as a text screen and takes a person's touches as
// calls (tap, type, select, draw, answer, menu, back, wait). The console and the tests drive this one
// class. A page is shown as the real platform shows it: laid out at the screen size, platform-enabled,
// sent Appearing/Disappearing as it comes and goes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Syncfusion.SfRangeSlider.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

namespace DriverApp.Stubs
{
    public partial class Phone : INavigation, IDisposable
    {
        public const double ScreenWidth = 360;
        public const double ScreenHeight = 640;
        static readonly Rectangle Screen = new Rectangle(0, 0, ScreenWidth, ScreenHeight);
        static readonly BindablePropertyKey IsFocusedKey = (BindablePropertyKey)typeof(VisualElement)
            .GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);

        readonly List<Page> mModals = new List<Page>();
        readonly List<Dialog> mDialogs = new List<Dialog>();
        readonly List<string> mToasts = new List<string>();
        readonly List<Control> mControls = new List<Control>();
        Application mApp;
        Page mShownMain;

        public AppThread Thread { get; } = new AppThread();

        public Phone()
        {
            Thread.Failed += lEx => Toast("error: " + lEx.Message);
            Device.PlatformServices = new PhonePlatform(Thread);
            Device.Info = new PhoneDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, PhoneResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, lArgs) =>
                Open(new Dialog(lArgs.Title, lArgs.Message, new[] { lArgs.Accept, lArgs.Cancel }.Where(x => x != null).ToArray(),
                    x => lArgs.SetResult(x == lArgs.Accept), () => lArgs.SetResult(false))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (_, lArgs) =>
                Open(new Dialog(lArgs.Title, null, lArgs.Buttons.Concat(new[] { lArgs.Destruction, lArgs.Cancel }).Where(x => x != null).ToArray(),
                    x => lArgs.SetResult(x), () => lArgs.SetResult(lArgs.Cancel))));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (_, lArgs) =>
                Open(new Dialog(lArgs.Title, lArgs.Message + (string.IsNullOrEmpty(lArgs.Placeholder) ? "" : " (" + lArgs.Placeholder + ")"),
                    null, x => lArgs.SetResult(x), () => lArgs.SetResult(null))));
        }

        /// <summary>Creates the app on the app thread and shows its main page.</summary>
        public void Start(Func<Application> CreateApp)
        {
            Thread.Invoke(() =>
            {
                mApp = CreateApp();
                mApp.NavigationProxy.Inner = this;
                mApp.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Application.MainPage)) MainPageChanged(); };
                MainPageChanged();
                mApp.SendStart();
                return true;
            });
        }

        /// <summary>Switches the phone off: the app's thread stops and no dialog reaches this screen any more.</summary>
        public void Dispose()
        {
            Thread.Dispose();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
        }

        /// <summary>The toasts shown since the last screen.</summary>
        public void Toast(string Text)
        {
            lock (mToasts)
            {
                mToasts.Add(Text);
            }
        }

        /// <summary>Opens a dialog over the screen; its answer goes to Answered, a cancel to Cancelled.</summary>
        public void Open(Dialog Box)
        {
            lock (mDialogs)
            {
                mDialogs.Add(Box);
            }
        }

        public Page ShownPage => Thread.Invoke(() => Leaf(mModals.Count > 0 ? mModals.Last() : mApp?.MainPage));

        static Page Leaf(Page Shown)
        {
            switch (Shown)
            {
                case NavigationPage lNav: return Leaf(lNav.CurrentPage);
                case MasterDetailPage lMdp: return Leaf(lMdp.IsPresented ? lMdp.Master : lMdp.Detail);
                default: return Shown;
            }
        }

        void MainPageChanged()
        {
            if (mShownMain is MasterDetailPage lOld)
            {
                lOld.PropertyChanging -= DetailChanging;
                lOld.PropertyChanged -= DetailChanged;
            }
            Disappear(mShownMain);
            mShownMain = mApp.MainPage;
            if (mShownMain is MasterDetailPage lNew)
            {
                lNew.PropertyChanging += DetailChanging;
                lNew.PropertyChanged += DetailChanged;
            }
            Realize();
            if (mModals.Count == 0)
            {
                Appear(mShownMain);
            }
        }

        // A flyout's detail comes and goes as the platform shows it.
        void DetailChanging(object Sender, Xamarin.Forms.PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(MasterDetailPage.Detail) && mModals.Count == 0)
            {
                ((MasterDetailPage)Sender).Detail?.SendDisappearing();
            }
        }

        void DetailChanged(object Sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MasterDetailPage.Detail) && mModals.Count == 0)
            {
                ((MasterDetailPage)Sender).Detail?.SendAppearing();
            }
        }

        static void Appear(Page Shown)
        {
            Shown?.SendAppearing();
            (Shown as MasterDetailPage)?.Detail?.SendAppearing();
        }

        static void Disappear(Page Gone)
        {
            (Gone as MasterDetailPage)?.Detail?.SendDisappearing();
            Gone?.SendDisappearing();
        }

        #region Showing pages

        /// <summary>What the platform does for every page it holds: enable it and lay it out on the screen.</summary>
        void Realize()
        {
            foreach (Page lPage in new[] { mApp?.MainPage }.Concat(mModals).Where(x => x != null))
            {
                var lAll = new List<Element> { lPage };
                for (int i = 0; i < lAll.Count; i++)
                {
                    Element lElement = lAll[i];
                    if (lElement is VisualElement lVisual)
                    {
                        lVisual.IsPlatformEnabled = true;
                    }
                    if (lElement is Models.CMCameraPreview lCamera)
                    {
                        CameraView(lCamera);
                    }
                    if (lElement is ScrollView lScroller)
                    {
                        NativeScrollView(lScroller);
                    }
                    lAll.AddRange(((IElementController)lElement).LogicalChildren.Where(x => !lAll.Contains(x)));
                    if (lElement is ListView lList && lList.HeaderElement != null && !lAll.Contains(lList.HeaderElement))
                    {
                        lAll.Add(lList.HeaderElement);
                    }
                }
                if (lPage is MasterDetailPage lMdp)
                {
                    ((IMasterDetailPageController)lMdp).MasterBounds = Screen;
                    ((IMasterDetailPageController)lMdp).DetailBounds = Screen;
                }
                lPage.Layout(Screen);
                foreach (Element lElement in lAll)
                {
                    if (lElement is Page lChild)
                    {
                        lChild.ForceLayout();
                    }
                    else if (lElement is Layout lLayout && lLayout.IsVisible)
                    {
                        lLayout.ForceLayout();
                    }
                }
            }
        }

        public IReadOnlyList<Page> ModalStack => mModals;

        public Task PushModalAsync(Page Modal) => PushModalAsync(Modal, true);

        /// <summary>
        /// Animated is ignored and the returned task is already complete, whereas on Android the
        /// modal page slides in when animated and the task completes after the transition.
        /// </summary>
        public Task PushModalAsync(Page Modal, bool Animated)
        {
            Disappear(mModals.Count > 0 ? mModals.Last() : mApp.MainPage);
            mModals.Add(Modal);
            Realize();
            Modal.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        /// <summary>
        /// On an empty modal stack this returns a completed task holding null, where Android's
        /// Forms navigation throws InvalidOperationException; Animated is ignored here too.
        /// </summary>
        public Task<Page> PopModalAsync(bool Animated)
        {
            Page lModal = mModals.LastOrDefault();
            if (lModal != null)
            {
                mModals.Remove(lModal);
                lModal.SendDisappearing();
                Appear(mModals.Count > 0 ? mModals.Last() : mApp.MainPage);
            }
            return Task.FromResult(lModal);
        }

        /// <summary>
        /// The app's own navigation stack is always empty here, and the push, pop and insert calls
        /// below throw NotSupportedException; Android's Forms platform also refuses them outside a
        /// NavigationPage, but with an InvalidOperationException.
        /// </summary>
        public IReadOnlyList<Page> NavigationStack => new List<Page>();
        public void InsertPageBefore(Page Page, Page Before) => throw new NotSupportedException();
        public Task<Page> PopAsync() => throw new NotSupportedException();
        public Task<Page> PopAsync(bool Animated) => throw new NotSupportedException();
        public Task PopToRootAsync() => throw new NotSupportedException();
        public Task PopToRootAsync(bool Animated) => throw new NotSupportedException();
        public Task PushAsync(Page Page) => throw new NotSupportedException();
        public Task PushAsync(Page Page, bool Animated) => throw new NotSupportedException();
        public void RemovePage(Page Page) => throw new NotSupportedException();

        #endregion
    }
}
