using System;
using DriverApp.Models;
using DriverApp.Stubs;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DriverApp.Console
{
    /// <summary>
    /// The start: picks the brand (first argument, default Default), registers the device services,
    /// grants location and runs the app on the phone stand-in, taking a person's commands from stdin.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] Args)
        {
            BrandEnum lBrand = BrandEnum.Default;
            if (Args.Length > 0 && !Enum.TryParse(Args[0], true, out lBrand))
            {
                System.Console.Error.WriteLine("Brands: " + string.Join(", ", Enum.GetNames(typeof(BrandEnum))));
                return 2;
            }
            Phone lPhone = Start(lBrand);
            System.Console.Write(lPhone.Show());
            string lLine;
            while ((lLine = System.Console.ReadLine()) != null && lLine.Trim() != "quit")
            {
                if (lLine.Trim().Length > 0)
                {
                    System.Console.WriteLine("> " + lLine.Trim());
                    System.Console.Write(lPhone.Execute(lLine));
                }
            }
            return 0;
        }

        /// <summary>What the phone head's main activity did: device services, location, then the app.</summary>
        public static Phone Start(BrandEnum Brand)
        {
            var lPhone = new Phone();
            DependencyService.RegisterSingleton<IImageResizer>(new ImageResizer());
            DependencyService.RegisterSingleton<ICameraAccess>(new PhoneCamera());
            DependencyService.RegisterSingleton<ILocation>(new PhoneLocation());
            DependencyService.RegisterSingleton<IToastMessage>(new PhoneToast(lPhone));
            FilePicker.Picker = lPhone.PickFile;
            App.LocationAllowed = true;
            lPhone.Start(() => new App(Brand));
            return lPhone;
        }
    }
}
