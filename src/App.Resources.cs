using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DriverApp
{
    public partial class App : Application
    {
        void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(App));
        }

        [System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        void InitializeComponent() { 
            if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery
			{
				AssemblyName = typeof(App).Assembly.GetName(),  ResourcePath = "App.xaml", Instance =
			this }) || global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider?.Invoke(this.GetType()) != null)
            {
                this.__InitComponentRuntime();
                return;
            }
        this.Resources.Add(new global::Xamarin.Forms.ResourceDictionary {
            {"ButtColor", new Color(0.627450999f, 0.627450999f, 0.627450999f, 1f) },
            {"ButtTextColor", new Color(0.200000003f, 0.200000003f, 0.200000003f, 1f) },
            {"PageColor", new Color(0.937254906f, 0.937254906f, 0.937254906f, 1f) },
            {"DarkPageColor", new Color(0.937254906f, 0.937254906f, 0.937254906f, 1f)},
            {"FairlyDark", new Color(0.874509811f, 0.874509811f, 0.874509811f, 1f) },
            {"TransDarkPageColor", new Color(0.211764708f, 0.211764708f, 0.211764708f, 0.627450999f)},
            {"TextColor", new Color(0, 0, 0, 1f)},
            {"PlaceholderColor", new Color(0.333333343f, 0.333333343f, 0.333333343f, 1f)},
            {"HeadingColor", new Color(0.937254906f, 0.937254906f, 0.937254906f, 1f)},
            {"LoginLogoColor", new Color(1f, 1f, 1f, 1f)},
            {"ReadMessageColor", new Color(0.333333343f, 0.333333343f, 0.333333343f, 1f)},
            {"UnreadMessageColor", new Color(0, 0, 0, 1f)},
            {"FontAwesomePro", new OnPlatform<string>{
				Platforms = { 
					new On {
						Platform = new [] { "Android" }, Value = "faprolight.otf#Light"
					},
					new On {
						Platform = new [] { "iOS" }, Value = "FontAwesome5Pro-Light"
					},
				}
			}   
            },
        });
                    {
                        var __style = new global::Xamarin.Forms.Style (typeof(global::Xamarin.Forms.NavigationPage)) {Setters =             {
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.NavigationPage.BarBackgroundColorProperty, Value = new global::Xamarin.Forms.Internals.DynamicResource ("DarkPageColor") },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.NavigationPage.BarTextColorProperty, Value = new global::Xamarin.Forms.Internals.DynamicResource ("TextColor") },
                            }
                    };
                    this.Resources.Add (__style);
                    }
                    {
                        var __style = new global::Xamarin.Forms.Style (typeof(global::Xamarin.Forms.Button)) {Setters =             {
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Button.CornerRadiusProperty, Value = 5 },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = new global::Xamarin.Forms.Internals.DynamicResource ("ButtColor") },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.VisualElement.HeightRequestProperty, Value = 40d },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Button.TextColorProperty, Value = new global::Xamarin.Forms.Internals.DynamicResource ("ButtTextColor") },
                            }
                    };
                    this.Resources.Add (__style);
                    }
                    {
                        var __style = new global::Xamarin.Forms.Style (typeof(global::Xamarin.Forms.Label)) {Setters =             {
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.View.HorizontalOptionsProperty, Value = global::Xamarin.Forms.LayoutOptions.Fill },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, Value = global::Xamarin.Forms.TextAlignment.Center },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.View.VerticalOptionsProperty, Value = global::Xamarin.Forms.LayoutOptions.Fill },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, Value = global::Xamarin.Forms.TextAlignment.Center },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Label.TextColorProperty, Value = new global::Xamarin.Forms.Internals.DynamicResource ("ButtTextColor") },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Label.FontSizeProperty, Value = new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("Medium") },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = new global::Xamarin.Forms.Internals.DynamicResource ("ButtColor") },
                            }
                    };
                    this.Resources.Add ("CMBanner", __style);
                    }
                    {
                        var __style = new global::Xamarin.Forms.Style (typeof(global::Xamarin.Forms.Label)) {Setters =             {
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.View.HorizontalOptionsProperty, Value = global::Xamarin.Forms.LayoutOptions.Fill },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, Value = global::Xamarin.Forms.TextAlignment.Center },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.View.VerticalOptionsProperty, Value = global::Xamarin.Forms.LayoutOptions.Fill },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Label.VerticalTextAlignmentProperty, Value = global::Xamarin.Forms.TextAlignment.Center },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Label.TextColorProperty, Value = new global::Xamarin.Forms.Internals.DynamicResource ("HeadingColor") },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Label.FontSizeProperty, Value = new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("Medium") },
                            }
                    };
                    this.Resources.Add ("CMHeading", __style);
                    }
                    {
                        var __style = new global::Xamarin.Forms.Style (typeof(CMTextBox)) {Setters =             {
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Entry.TextColorProperty, Value = new global::Xamarin.Forms.Internals.DynamicResource ("TextColor") },
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Entry.PlaceholderColorProperty, Value = new global::Xamarin.Forms.Internals.DynamicResource ("PlaceholderColor") },
                            }
                    };
                    this.Resources.Add (__style);
                    }
                    {
                        var __style = new global::Xamarin.Forms.Style (typeof(CMDropdown)) {Setters =             {
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.VisualElement.HeightRequestProperty, Value = 32d },
                            }
                    };
                    this.Resources.Add (__style);
                    }
                    {
                        var __style = new global::Xamarin.Forms.Style (typeof(CMDatePicker)) {Setters =             {
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.DatePicker.TextColorProperty, Value = new global::Xamarin.Forms.Internals.DynamicResource ("TextColor") },
                            }
                    };
                    this.Resources.Add (__style);
                    }
                    {
                        var __style = new global::Xamarin.Forms.Style (typeof(CMSectionControl)) {Setters =             {
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = new global::Xamarin.Forms.Internals.DynamicResource ("FairlyDark") },
                            }
                    };
                    this.Resources.Add (__style);
                    }
                    {
                        var __style = new global::Xamarin.Forms.Style (typeof(global::Xamarin.Forms.Frame)) {Setters =             {
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = new global::Xamarin.Forms.Internals.DynamicResource ("FairlyDark") },
                            }
                    };
                    this.Resources.Add (__style);
                    }
                    {
                        var __style = new global::Xamarin.Forms.Style (typeof(global::Xamarin.Forms.Label)) {Setters =             {
                                new global::Xamarin.Forms.Setter { Property = global::Xamarin.Forms.Label.TextColorProperty, Value = new global::Xamarin.Forms.Internals.DynamicResource ("TextColor") },
                            }
                    };
                    this.Resources.Add (__style);
                    }
        }
    }
}
