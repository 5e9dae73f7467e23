/*
 * Acts as the app's master-detail shell: menu selections in the master list swap the detail pane
 * for checklist, inbox, profile, completed-checklist and pending-upload pages, mostly wrapped in a
 * fresh NavigationPage. App.Api.ActiveChecklist is shared state: the Api fetch calls set it,
 * checklist pages are built from its type, and menu selection and Profile ask before clearing an
 * editable one. On load, and every five seconds while the page is shown, ExecuteTasks pulls
 * message threads, raises InboxRetrieved and flushes the upload queue, unless the Api reports it
 * is already sending. Caught errors go to ErrorHandler, which shows a toast or falls back to an
 * alert.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using DriverApp.Models;

namespace DriverApp {
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : MasterDetailPage {
		/// <summary>
		/// Raised with null event args after threads are fetched successfully, before the upload
		/// queue is flushed.
		/// </summary>
		public event EventHandler InboxRetrieved;

		private ChecklistPage mChecklistPage;
		private MessagingDetail mMessagingPage;
		private LandingPageDetail mLandingPage;
		private CompletedChecklistsPage mChecklistsPage;
		private ProfilePage mProfilePage;
		private VehiclesPage mTrailersPage;
		private MessageQPage mPendingUploadsPage;

		/// <summary>
		/// Together with mTimer this stops stale polling loops: Disappearing clears the flag so
		/// every running timer ends at its next tick.
		/// </summary>
		private bool mRunning = true;
		/// <summary>
		/// Incremented on each Appearing; a timer keeps running only while the value it captured
		/// still matches.
		/// </summary>
		private int mTimer;

		public LandingPage() {
			InitializeComponent();

			LoadPage();
        }

		/// <summary>
		/// Inbox, profile and completed-checklist roots go back to Home, while other roots get the
		/// press forwarded. Returning true always consumes the press, even when Detail is not a
		/// NavigationPage.
		/// </summary>
		protected override bool OnBackButtonPressed() {
			if (this.Detail is NavigationPage) {
				Page NavPage = ((NavigationPage)this.Detail).RootPage;
				if (NavPage is MessagingDetail || NavPage is ProfilePage || NavPage is CompletedChecklistsPage) {
					this.Home();
				} else {
					NavPage.SendBackButtonPressed();
				}
			}
			return true;
		}

		private async void LoadPage() {
			try {
				// The menu handler is subscribed only here, in the constructor path, so it is
				// attached once per page instance.
				MasterPage.ListView.ItemSelected += ListView_ItemSelected;
				this.IsPresented = true;

				if (this.Detail is NavigationPage) {
					// Keeps the detail declared in XAML as the cached landing page, so Home reuses
					// it instead of creating another.
					mLandingPage = ((NavigationPage)this.Detail).RootPage as LandingPageDetail;
				}

				if (!App.Api.IsSending) {
					ExecuteTasks(true);
				}
			} catch (Exception err) {
				ErrorHandler(0, err.Message);
			}
		}

		private async void ExecuteTasks(bool FullRefresh = false) {
			try {
				// The queue is flushed only when fetching threads returned true.
				if (await App.Api.GetThreads()) {
					if (this.InboxRetrieved != null) {
						this.InboxRetrieved(this, null);
					}
					await App.Api.FlushQueue();
				}
			} catch (Exception err) {
				ErrorHandler(0, err.Message);
			}
		}

		public void Home() {
			try {
				if (mLandingPage == null) {
					mLandingPage = new LandingPageDetail();
				}

				// The landing page is reused, but each call wraps it in a new NavigationPage and
				// opens the menu.
				Detail.Title = "";
				Detail = new NavigationPage(mLandingPage);
				IsPresented = true;
			} catch (Exception err) {
				ErrorHandler(0, err.Message);
			}
		}

        public async Task<ProfilePage> Profile() {
			bool Confirm = true;
			try {
				// Check if pending checklist
				if (App.Api.ActiveChecklist != null && !App.Api.ActiveChecklist.IsReadOnly) {
					// Confirm confirm
					string action = await DisplayActionSheet("This will abort the current checklist. Are you sure?", null, null, "Yes", "No");
					// Dismissing the sheet returns something other than "Yes", which counts as
					// declining.
					Confirm = (action == "Yes");
				}

				if (Confirm) {
					// Abort any pebding checklist
					App.Api.ActiveChecklist = null;

					if (mProfilePage == null) {
						mProfilePage = new ProfilePage();
					}

					Detail.Title = "Profile";
					mProfilePage.Title = "Profile";
					Detail = new NavigationPage(mProfilePage);
				}
				IsPresented = false;
			} catch (Exception err) {
				ErrorHandler(0, err.Message);
			}

			// If the user declines before any profile page has been created, this returns null.
			return mProfilePage;
		}

		public async void CompletedChecklists(int Vehicle, bool TrailerChecks = false) {
			try {
				mChecklistsPage = new CompletedChecklistsPage();
				mChecklistsPage.Title = "COMPLETED CHECKLISTS";
				// The checklists are loaded before the page is shown; if loading throws, the
				// current detail stays in place.
				await mChecklistsPage.LoadChecklists(Vehicle, TrailerChecks);

				Detail = new NavigationPage(mChecklistsPage);
			} catch (Exception err) {
				ErrorHandler(0, err.Message);
			}
		}

		// Page for pending checks uploads.
		public async void PendingUploads() {
			try {
				mPendingUploadsPage = new MessageQPage();
				mPendingUploadsPage.Title = "PENDING UPLOADS";

				Detail = new NavigationPage(mPendingUploadsPage);
			} catch (Exception err) {
				ErrorHandler(0, err.Message);
			}
		}

		public void DisplayPendingUploads(int Uploads) {
			//Set the pending uploads, update the MENU item as well
			if (Master.BindingContext is LandingPageMaster.LandingPageMasterViewModel) {
				// The menu item with Id 7 is the pending-uploads entry; for example, 3 uploads
				// gives the title "PENDING UPLOADS (3)" and makes it visible, while 0 hides it.
				LandingPageMenuItem PendingUploadsMenuItem = ((LandingPageMaster.LandingPageMasterViewModel)Master.BindingContext).MenuItems.First(x => x.Id == 7);
				if (PendingUploadsMenuItem != null) {
					PendingUploadsMenuItem.Title = "PENDING UPLOADS (" + Uploads.ToString() + ")";
					PendingUploadsMenuItem.IsVisible = (Uploads > 0);
				}
			}
		}

		public async void Checklist(ChecklistModel Checklist) {
			try {
				var cl = await App.Api.GetChecklist(Checklist.ID, true);
				// The checklist becomes active and is shown only when it was fetched and
				// StartCheck returns true; otherwise the current detail is left unchanged.
				if (cl != null && cl.StartCheck()) {
					App.Api.ActiveChecklist = cl;

					mChecklistPage = new ChecklistPage(cl.ChecklistType);
					Detail.Title = "Vehicle Checklist";
					mChecklistPage.Title = "Vehicle Checklist";
					Detail = new NavigationPage(mChecklistPage);
				}
			} catch (Exception err) {
				ErrorHandler(0, err.Message);
			}
		}

        //Determines the trailers to present or the list of checklists to present
        public async void GetTrailers(bool CompletedChecks = false) {
			try {
				VehiclesPage trailersPage;

				//Get the available trailers
				var trailers = await App.Api.SearchTrailers();
				if (trailers != null) {
					trailersPage = new VehiclesPage(trailers, CompletedChecks, true);
					trailersPage.VehicleSelected += TrailerSelected;

					// The trailer list is pushed modally on the application's main page; the
					// choice comes back through TrailerSelected along with the CompletedChecks
					// flag.
					await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(trailersPage);
				}
			} catch (Exception err) {
				ErrorHandler(0, err.Message);
			}
		}

		private async void TrailerSelected(bool Result, VehicleModel Trailer, bool CompletedChecks) {
			// A false Result does nothing. Otherwise the flag picks between listing the trailer's
			// completed checklists and downloading a new check for it.
			if (Result) {
				if (CompletedChecks) {
					CompletedChecklists(Trailer.ID, true);
				} else {
					//Download the trailer checklist
					if (await App.Api.GetVehicleCheck(Trailer.ID)) {
						// After a successful fetch ActiveChecklist is read directly; a template
						// with no pages shows a message and returns Home.
						if (App.Api.ActiveChecklist.Template.Pages.Count == 0) {
							App.Api.MessageHandler("Retrieved checklist (" + App.Api.ActiveChecklist.Name + ") has no questions configured");
							Home();
						} else {
							mChecklistPage = new ChecklistPage(App.Api.ActiveChecklist.ChecklistType);
							mChecklistPage.Title = App.Api.ActiveChecklist.Name;
							Detail = new NavigationPage(mChecklistPage);
						}
					} else {
						App.Api.MessageHandler("Could not retrieve checklist at this time");
					}
				}
			}
		}

		// Event Handlers //
		private async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
			var item = e.SelectedItem as LandingPageMenuItem;
			bool Confirm = true;
			
			// Clearing SelectedItem at the end of this handler raises ItemSelected again with
			// null, so this return stops that second call.
			if (item == null) { return; }

			// Check if pending checklist
			if (App.Api.ActiveChecklist != null && !App.Api.ActiveChecklist.IsReadOnly) {
				// Confirm confirm
				string action = await DisplayActionSheet("This will abort the current checklist. Are you sure?", null, null, "Yes", "No");
				Confirm = (action == "Yes");
			}

			if (Confirm) {
				// Abort any pending  checklist
				App.Api.ActiveChecklist = null;

				// Each case matches a menu item Id; the Id values must stay in sync with the
				// master view model's MenuItems.
				switch (item.Id) {
					case 0: // Vehicle Check
						// A vehicle check needs location permission; passing 0 to GetVehicleCheck
						// is the menu's vehicle check, while trailers pass their own ID.
						if (App.LocationAllowed) {
							if (await App.Api.GetVehicleCheck(0)) {
								if (App.Api.ActiveChecklist.Template.Pages.Count == 0) {
									App.Api.MessageHandler("Retrieved checklist (" + App.Api.ActiveChecklist.Name + ") has no questions configured");
									Home();
								} else {
									mChecklistPage = new ChecklistPage(App.Api.ActiveChecklist.ChecklistType);
									mChecklistPage.Title = item.Title;
									Detail = new NavigationPage(mChecklistPage);
								}
							} else {
								App.Api.MessageHandler("Could not retrieve checklist at this time");
							}
						} else {
							App.Api.MessageHandler("You need to allow location services before you can run a vehicle check");
						}
						break;
					case 1: // Accident Report
						if (await App.Api.GetAccidentReport(0)) {
							mChecklistPage = new ChecklistPage(App.Api.ActiveChecklist.ChecklistType);
							mChecklistPage.Title = item.Title;
							Detail = new NavigationPage(mChecklistPage);
						} else {
							App.Api.MessageHandler("Could not retrieve checklist at this time");
						}
						break;
					case 2: // Inbox
						if (mMessagingPage == null) {
							mMessagingPage = new MessagingDetail();
						}
						mMessagingPage.Title = item.Title;
						Detail = new NavigationPage(mMessagingPage);
						break;
					case 3: // Logout
						// Api messages raised during logout are shown through ErrorHandler only
						// for this call; removing a new delegate works because delegates compare
						// equal by target and method.
						App.Api.OnMessage += new MessageHandler(ErrorHandler);
						var Result = await App.Api.Logout();
						App.Api.OnMessage -= new MessageHandler(ErrorHandler);

						if (Result == LoginResult.Success) {
							// A successful logout replaces the whole application root, not just
							// the detail pane.
							Xamarin.Forms.Application.Current.MainPage = new MainPage();
						}
						break;
					case 4: // Change Vehicle
						Xamarin.Forms.Application.Current.MainPage = new VehiclePage();
						break;
					case 5: // Completed Checklists
						this.CompletedChecklists(App.Api.ActiveVehicle.ID, false);
						break;
					case 6: // Trailer Checklist
						this.GetTrailers(false);
						break;
					case 7: // Pending Uploads
						this.PendingUploads();
						break;
					case 8: // Vehicle fault report
						if (await App.Api.GetVehicleFaultReport(0)) {
							mChecklistPage = new ChecklistPage(App.Api.ActiveChecklist.ChecklistType);
							mChecklistPage.Title = item.Title;
							Detail = new NavigationPage(mChecklistPage);

						} else {
							App.Api.MessageHandler("Could not retrieve roadside inspection report at this time");
						}
						break;
					case 9: // Completed trailer checks
						this.GetTrailers(true);
						break;
				}

				// Set page title //
				Detail.Title = item.Title;

				// Change colo of title bar //
				if (Detail is NavigationPage) {
					((NavigationPage)Detail).SetDynamicResource(Xamarin.Forms.NavigationPage.BarBackgroundColorProperty, "DarkPageColor");
				}
			}

			// The menu closes and the selection is cleared even when the user declined to abort.
			IsPresented = false;
            MasterPage.ListView.SelectedItem = null;
		}

		private void ErrorHandler(int Status, string Message) {
			// With no platform toast service registered, the message is shown as an alert on the
			// current main page.
			IToastMessage toast = DependencyService.Get<IToastMessage>();
			if (toast == null) {
				Application.Current.MainPage.DisplayAlert("", Message, "OK");
			} else {
				toast.LongMessage("Error Occcured", Message, null, true);
			}
		}

		private void MasterDetailPage_Disappearing(object sender, EventArgs e) {
			this.mRunning = false;
		}

		private async void MasterDetailPage_Appearing(object sender, EventArgs e) {
			try {
				mRunning = true;
				// Captures this appearance's generation; for example, appear (1), disappear,
				// appear (2) leaves the first timer seeing 1 != 2, so only the newest loop keeps
				// polling.
				int lTimer = ++mTimer;

				await App.Api.StartLocationServices();

				// Every five seconds the tasks run unless a send is in progress; returning false
				// from the callback stops the timer.
				Device.StartTimer(TimeSpan.FromSeconds(5), () => {
					if (!App.Api.IsSending) {
						ExecuteTasks();
					}
					
					return (this.mRunning && lTimer == mTimer); //Indicate timer has to keep on running
				});
			} catch(Exception err) {
				ErrorHandler(0, err.Message);
			}
		}
	}
}
