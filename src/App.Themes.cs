/*
 * Gives the App class a fixed catalogue of six named themes, a static flag, and empty lifecycle
 * handlers.
 */
using DriverApp.Models;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DriverApp
{
    public partial class App : Application
    {
        public static List<BaseModel> AvailableThemes
        {
            get
            {
                // A new list is built on every read, so a caller editing it never changes what the
                // next reader sees; IDs run from 0 to 5 in the listed order.
                return new List<BaseModel>
                {
                    new BaseModel { ID = 0, Name = "Northwind" },
                    new BaseModel { ID = 1, Name = "Bluepath" },
                    new BaseModel { ID = 2, Name = "Redcrest" },
                    new BaseModel { ID = 3, Name = "Greenline" },
                    new BaseModel { ID = 4, Name = "Silverway" },
                    new BaseModel {ID = 5, Name = "Orange Harbor" }
                };
            }
        }

        /// <summary>
        /// Static, so one value is shared across the whole app; it starts false until set.
        /// </summary>
        public static bool OverrideTheme { get; set; }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
