/*
 * Builds the driver's slide-out menu page. It shows the signed-in name and logo, wires taps for
 * closing the menu and opening the profile, and handles submitting the vehicle field. It also
 * binds a nested view model whose menu list depends on the active vehicle. The constructor runs
 * InitializeComponent and then LoadPage, which sets BindingContext and exposes MenuItemsListView
 * through the public ListView field. All state comes from the shared DriverApp.App.Api object, and
 * logo changes return through the LogoChanged event of the ProfilePage that the parent LandingPage
 * returns.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ListView = Xamarin.Forms.ListView;
using DriverApp.Models;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPageMaster : ContentPage
    {
        /// <summary>
        /// Assigned in LoadPage from the XAML MenuItemsListView; it stays null if LoadPage throws
        /// before that step, because the exception is caught there.
        /// </summary>
        public ListView ListView;

        public LandingPageMaster()
        {
            // Must run before LoadPage, which reads XAML-named controls such as lblProfile and
            // imgProfile that are only created here.
            InitializeComponent();

            LoadPage();
        }

        void LoadPage()
        {
            TapGestureRecognizer tGesture = new TapGestureRecognizer();
            try
            {
                On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
                
                Title = DriverApp.App.Api.ActiveLogin.Name;
                LandingPageMasterViewModel viewModel = new LandingPageMasterViewModel();
                BindingContext = viewModel;

                ListView = MenuItemsListView;


                lblProfile.Text = DriverApp.App.Api.ActiveLogin.Name;
                // Falls back to the bundled images.png when there is no logo record or it has no
                // bytes; otherwise the image is read from the stored byte array.
                if (DriverApp.App.Api.DriverLogo == null || DriverApp.App.Api.DriverLogo.Logo == null)
                {
                    imgProfile.Source = "images.png";
                }
                else
                {
                    // The factory builds a new MemoryStream on each call, so the image source can
                    // be read again without reusing a consumed stream.
                    imgProfile.Source = Xamarin.Forms.ImageSource.FromStream(() =>
                    {
                        return new MemoryStream(DriverApp.App.Api.DriverLogo.Logo);
                    });
                }



                // This first recognizer only closes the menu; a fresh one is created below so the
                // close and profile handlers stay separate.
                tGesture.Tapped += Close_Tapped;
                lblClose.GestureRecognizers.Add(tGesture);



                // One recognizer is shared by the name label, the view-profile label and the
                // image, so a tap on any of them opens the profile.
                tGesture = new TapGestureRecognizer();
                tGesture.Tapped += LTap_Tapped;
                lblProfile.GestureRecognizers.Add(tGesture);
                lblViewProfile.GestureRecognizers.Add(tGesture);
                imgProfile.GestureRecognizers.Add(tGesture);


                // The null-conditional leaves the field empty when no vehicle is active.
                txtVehicle.Text = DriverApp.App.Api.ActiveVehicle?.Name;
                txtVehicle.Submit += TxtVehicle_Submit;
            }
            catch (Exception excep) { }
        }

        /// <summary>
        /// When a vehicle is active, it is re-activated by ID before MainPage is replaced with
        /// VehiclePage; if that call throws, navigation is skipped because both steps share one try
        /// block.
        /// </summary>
        async void TxtVehicle_Submit(object sender, EventArgs e)
        {
            try
            {
                if (DriverApp.App.Api.ActiveVehicle != null)
                {
                    await DriverApp.App.Api.ActivateVehicle(DriverApp.App.Api.ActiveVehicle.ID, true);
                }
                Xamarin.Forms.Application.Current.MainPage = new VehiclePage();
            }
            catch (System.Exception ex) { }

        }

        async void LTap_Tapped(object sender, EventArgs e)
        {
            // Acts only when this page is hosted directly by a LandingPage, whose Profile call may
            // yield null.
            if (Parent is LandingPage)
            {
                ProfilePage pPage = await ((LandingPage)(Parent)).Profile();
                if (pPage != null)
                {
                    // Removing the handler before adding it keeps repeated taps from attaching it
                    // twice to the same returned page.
                    pPage.LogoChanged -= LPage_LogoChanged;
                    pPage.LogoChanged += LPage_LogoChanged;
                }
            }
        }

        /// <summary>
        /// Repeats the logo selection from LoadPage so the image follows a change made on the
        /// profile page.
        /// </summary>
        void LPage_LogoChanged(object sender, EventArgs e)
        {
            try
            {


                if (DriverApp.App.Api.DriverLogo == null || DriverApp.App.Api.DriverLogo.Logo == null)
                {
                    imgProfile.Source = "images.png";
                }
                else
                {
                    imgProfile.Source = Xamarin.Forms.ImageSource.FromStream(() =>
                    {
                        return new MemoryStream(DriverApp.App.Api.DriverLogo.Logo);
                    });
                }
            }
            catch (System.Exception ex) { }
        }

        /// <summary>
        /// Setting IsPresented to false on the parent hides the menu pane.
        /// </summary>
        private void Close_Tapped(object sender, EventArgs e)
        {
            if (Parent is LandingPage)
            {
                ((LandingPage)(Parent)).IsPresented = false;
            }
        }

        
        public class LandingPageMasterViewModel : INotifyPropertyChanged
        {
           

            public System.Collections.ObjectModel.ObservableCollection<LandingPageMenuItem> MenuItems { get; set; }

            
                

            /// <summary>
            /// Builds the menu once from the active vehicle. Example: a Vehicle with CanHaveTrailer
            /// yields Ids 0, 6, 5, 9, 1, 8, 2, 7, 3; an IsTrailer that is not of type Vehicle
            /// yields 6, 5, 9, 1, 8, 2, 7, 3; with no active vehicle only 2, 7 and 3 remain. List
            /// order differs from Id order.
            /// </summary>
            public LandingPageMasterViewModel()
            {
                VehicleModel vmodel = DriverApp.App.Api.ActiveVehicle;
                int Uploads = 0;
                // A null queue counts as zero pending uploads.
                if (DriverApp.App.Api.MQ != null)
                {
                    Uploads = DriverApp.App.Api.MQ.Count;
                }
                MenuItems = new System.Collections.ObjectModel.ObservableCollection<LandingPageMenuItem>();
                
                if (vmodel != null)
                {
                    if (vmodel.VehicleType == DriverApp.Models.VehicleCheckTypeEnum.Vehicle)
                    {
                        MenuItems.Add(new LandingPageMenuItem { Id = 0, Image = "TRUCK.png", FAImage = "\uf0d1", Title = "VEHICLE CHECK", });
                        if (vmodel.TrailerType == Models.TrailerEnum.CanHaveTrailer)
                        {
                            MenuItems.Add(new LandingPageMenuItem { Id = 6, Image = "TRUCK.png", FAImage = "\uf0d1", Title = "TRAILER CHECK" });
                        }
                    }
                    else if (vmodel.TrailerType == Models.TrailerEnum.IsTrailer)
                    {
                        MenuItems.Add(new LandingPageMenuItem { Id = 6, Image = "TRUCK.png", FAImage = "\uf0d1", Title = "TRAILER CHECK" });
                    }
                    MenuItems.Add(new LandingPageMenuItem { Id = 5, Image = "TRUCK.png", FAImage = "\uf0d1", Title = "COMPLETED VEHICLE CHECKS", });

                    if (vmodel.VehicleType == DriverApp.Models.VehicleCheckTypeEnum.Vehicle)
                    {
                        if (vmodel.TrailerType == Models.TrailerEnum.CanHaveTrailer)
                        {
                            MenuItems.Add(new LandingPageMenuItem { Id = 9, Image = "TRUCK.png", FAImage = "\uf0d1", Title = "COMPLETED TRAILER CHECKS" });
                        } 
                    }
                    else if (vmodel.TrailerType == Models.TrailerEnum.IsTrailer)
                    {
                        MenuItems.Add(new LandingPageMenuItem { Id = 9, Image = "TRUCK.png", FAImage = "\uf0d1", Title = "COMPLETED TRAILER CHECKS" });
                    }
                   
                    MenuItems.Add(new LandingPageMenuItem { Id = 1, Image = "ACCIDENT.png", FAImage = "\uf5e1", Title = "ACCIDENT REPORT FORM", });

                    MenuItems.Add(new LandingPageMenuItem { Id = 8, Image = "ACCIDENT.png", FAImage = "\uf5e1", Title = "ROADSIDE INSPECTION REPORT", });
                }
                MenuItems.Add(new LandingPageMenuItem { Id = 2, Image = "MESSAGE.png", FAImage = "\uf0e0", Title = "MESSAGING", });
                // The count is fixed into the title when the view model is built, so with three
                // queued items it reads PENDING UPLOADS (3); with zero the item is hidden.
                MenuItems.Add(new LandingPageMenuItem { Id = 7, Image = "MESSAGE.png", FAImage = "\uf658", Title = "PENDING UPLOADS (" + Uploads.ToString() + ")", IsVisible = Uploads > 0 });
                MenuItems.Add(new LandingPageMenuItem { Id = 3, Image = "SIGNOUT.png", FAImage = "\uf08b", Title = "SIGN OUT", });
            }

            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// The property name defaults to the calling member's name through CallerMemberName;
            /// nothing is raised when there are no subscribers.
            /// </summary>
            void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                if (PropertyChanged == null)
                    return;

                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            
        }
    }
}
