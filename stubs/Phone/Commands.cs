// Part of the phone stand-in: a person's touches. Each command runs on the app thread, then the
// screen is printed once the app is idle.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Syncfusion.SfRangeSlider.XForms;
using Xamarin.Forms;

namespace DriverApp.Stubs
{
    public partial class Phone
    {
        /// <summary>Runs one console line (tap, type, select, draw, answer, menu, back, wait, show) and returns the screen.</summary>
        public string Execute(string Line)
        {
            // Each command reaches the controls directly through Forms' controller interfaces on
            // the app thread, not through platform renderers, so each gesture arrives as one
            // finished event rather than a stream of touches.
            string[] lWords = (Line ?? "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string lVerb = lWords.Length > 0 ? lWords[0].ToLowerInvariant() : "show";
            string lRest = lWords.Length > 1 ? string.Join(" ", lWords.Skip(1)) : "";
            if (TopDialog != null && lVerb != "answer" && lVerb != "wait" && lVerb != "show")
            {
                return "a dialog is open: answer it first\n" + Show();
            }
            try
            {
                switch (lVerb)
                {
                    case "tap":
                        string[] lArgs = lRest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        if (lArgs.Length == 3)
                            TapAt(int.Parse(lArgs[0]), Number(lArgs[1]), Number(lArgs[2]));
                        else
                            Tap(int.Parse(lArgs[0]), lArgs.Length == 2 ? int.Parse(lArgs[1].TrimStart('*')) : 1);
                        break;
                    case "type":
                        string[] lPair = lRest.Split(' ', 2);
                        Type(int.Parse(lPair[0]), lPair.Length > 1 ? lPair[1] : "");
                        break;
                    case "select": Select(int.Parse(lRest)); break;
                    case "draw":
                        string[] lPoints = lRest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        Draw(int.Parse(lPoints[0]), lPoints.Skip(1).Select(x => x.Split(',')).Select(x => new Point(Number(x[0]), Number(x[1]))).ToArray());
                        break;
                    case "answer": Answer(lWords.Length > 1 ? (lRest == "\"\"" ? "" : lRest) : null); break;
                    case "menu": Menu(); break;
                    case "back": Back(); break;
                    case "wait": System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Number(lRest))); break;
                    case "show": break;
                    default: return "unknown command: " + lVerb + "\n" + Show();
                }
            }
            catch (Exception lEx) when (lEx is FormatException || lEx is IndexOutOfRangeException || lEx is ArgumentException || lEx is InvalidOperationException)
            {
                return lEx.Message + "\n" + Show();
            }
            return Show();
        }

        static double Number(string Text) => double.Parse(Text, CultureInfo.InvariantCulture);

        Control Find(int Number)
        {
            if (Number < 1 || Number > mControls.Count)
            {
                throw new ArgumentException("no [" + Number + "] on this screen");
            }
            return mControls[Number - 1];
        }

        /// <summary>Presses a button, or taps whatever has a tap recogniser; K quick taps in a row.</summary>
        public void Tap(int Number, int Times = 1)
        {
            Control lControl = Find(Number);
            for (int i = 0; i < Times; i++)
            {
                Thread.Invoke(() =>
                {
                    Element lTarget = lControl.Target;
                    if (lTarget is Layout lBox && !Touchable(lBox))
                    {
                        lTarget = lBox.Children.OfType<View>().First(x => x.IsVisible && Touchable(x));
                    }
                    if (lControl.List != null)
                    {
                        SelectRow(lControl);
                    }
                    else if (lTarget is Button lButton)
                    {
                        ((IButtonController)lButton).SendPressed();
                        ((IButtonController)lButton).SendReleased();
                        ((IButtonController)lButton).SendClicked();
                    }
                    else if (lTarget is View lView)
                    {
                        foreach (var lTap in lView.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        {
                            lTap.SendTapped(lView);
                        }
                        LocationTap.GetTapped(lView)?.Execute(new Point(lView.Width / 2, lView.Height / 2));
                    }
                    return true;
                });
            }
        }

        /// <summary>Taps at a point of the element (its own coordinates).</summary>
        public void TapAt(int Number, double X, double Y)
        {
            Control lControl = Find(Number);
            Thread.Invoke(() =>
            {
                ICommand lCommand = LocationTap.GetTapped(lControl.Target);
                if (lCommand == null)
                {
                    return false;
                }
                lCommand.Execute(new Point(X, Y));
                return true;
            });
        }

        /// <summary>Enters a value: text, date, time, picker index or slider value; then Completed and the loss of focus.</summary>
        public void Type(int Number, string Value)
        {
            Control lControl = Find(Number);
            Thread.Invoke(() =>
            {
                var lView = (VisualElement)lControl.Target;
                ((IElementController)lView).SetValueFromRenderer(IsFocusedKey, true);
                switch (lView)
                {
                    case Entry lEntry:
                        // Entry and Editor get Completed on every Type, even in cases where a
                        // person on a device would leave the field without pressing the keyboard's
                        // return key.
                        lEntry.Text = Value;
                        ((IEntryController)lEntry).SendCompleted();
                        break;
                    case Editor lEditor:
                        lEditor.Text = Value;
                        ((IEditorController)lEditor).SendCompleted();
                        break;
                    case Picker lPicker: lPicker.SelectedIndex = int.Parse(Value); break;
                    case DatePicker lDate: lDate.Date = DateTime.ParseExact(Value, "dd/MM/yyyy", CultureInfo.InvariantCulture); break;
                    case TimePicker lTime: lTime.Time = TimeSpan.Parse(Value, CultureInfo.InvariantCulture); break;
                    // The slider jumps to its final value in one step, so ValueChanged fires once,
                    // not for each position that a dragging finger would pass on a device.
                    case Slider lSlider: lSlider.Value = Phone.Number(Value); break;
                    case SfRangeSlider lRange:
                        lRange.Value = Phone.Number(Value);
                        lRange.ReleaseThumb();
                        break;
                    case Switch lSwitch: lSwitch.IsToggled = Value == "on"; break;
                    case CheckBox lCheck: lCheck.IsChecked = Value == "on"; break;
                    default: throw new ArgumentException("[" + Number + "] takes no value");
                }
                ((IElementController)lView).SetValueFromRenderer(IsFocusedKey, false);
                return true;
            });
        }

        /// <summary>Selects a list row, as a finger on it does.</summary>
        public void Select(int Number)
        {
            Control lControl = Find(Number);
            if (lControl.List == null)
            {
                throw new ArgumentException("[" + Number + "] is not a list row");
            }
            Thread.Invoke(() => SelectRow(lControl));
        }

        static bool SelectRow(Control Row)
        {
            ((IListViewController)Row.List).NotifyRowTapped(Row.Row, (Cell)Row.Target);
            return true;
        }

        /// <summary>A stroke: press at the first point, move through the others, release at the last.</summary>
        public void Draw(int Number, Point[] Points)
        {
            Control lControl = Find(Number);
            Thread.Invoke(() =>
            {
                var lRecognizers = ((View)lControl.Target).GestureRecognizers.OfType<TouchGestureRecognizer>().ToList();
                void Send<T>(Point At) where T : TouchGestureRecognizer
                {
                    foreach (var lRecognizer in lRecognizers.OfType<T>())
                    {
                        lRecognizer.Command?.Execute(At);
                    }
                }
                Send<PressedGestureRecognizer>(Points[0]);
                foreach (Point lPoint in Points.Skip(1))
                {
                    Send<MovedGestureRecognizer>(lPoint);
                }
                Send<ReleasedGestureRecognizer>(Points.Last());
                return true;
            });
        }

        /// <summary>Answers the open dialog: a choice, or prompt text; null cancels it.</summary>
        public void Answer(string Text)
        {
            Dialog lDialog = TopDialog ?? throw new InvalidOperationException("no dialog is open");
            if (Text != null && lDialog.Choices != null && !lDialog.Choices.Contains(Text))
            {
                throw new ArgumentException("the dialog has no choice " + Text);
            }
            lock (mDialogs)
            {
                mDialogs.Remove(lDialog);
            }
            Thread.Invoke(() =>
            {
                if (Text == null)
                    lDialog.Cancelled();
                else
                    lDialog.Answered(Text);
                return true;
            });
        }

        /// <summary>Opens the flyout, as the navigation bar's menu button does.</summary>
        public void Menu()
        {
            Thread.Invoke(() =>
            {
                if (mApp.MainPage is MasterDetailPage lMdp)
                {
                    lMdp.IsPresented = true;
                }
                return true;
            });
        }

        /// <summary>The phone's back button: the top modal page, else the main page. A modal the page lets go of is closed.</summary>
        public void Back()
        {
            Thread.Invoke(() =>
            {
                Page lTop = mModals.LastOrDefault() ?? mApp.MainPage;
                // If the top page does not handle the button and no modal is open, nothing happens
                // here, whereas on Android an unhandled back press would take the app out of the
                // foreground.
                if (!lTop.SendBackButtonPressed() && mModals.Count > 0)
                {
                    PopModalAsync();
                }
                return true;
            });
        }
    }
}
