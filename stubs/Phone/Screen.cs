// Part of the phone stand-in: the text screen. Every visible element in tree order; the ones a finger
// can use are numbered [N] for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Syncfusion.SfRangeSlider.XForms;
using Xamarin.Forms;

namespace DriverApp.Stubs
{
    /// <summary>A dialog over the screen: an alert or action sheet with choices, or a prompt (no choices).</summary>
    public class Dialog
    {
        public Dialog(string Title, string Message, string[] Choices, Action<string> Answered, Action Cancelled)
        {
            this.Title = Title;
            this.Message = Message;
            this.Choices = Choices;
            this.Answered = Answered;
            this.Cancelled = Cancelled;
        }

        public string Title { get; }
        public string Message { get; }
        public string[] Choices { get; }
        public Action<string> Answered { get; }
        public Action Cancelled { get; }
    }

    class Control
    {
        public Element Target;
        public ListView List;
        public int Row;
    }

    public partial class Phone
    {
        /// <summary>Waits until the app is idle, then prints the screen.</summary>
        public string Show()
        {
            Thread.WaitIdle();
            return Thread.Invoke(() =>
            {
                Realize();
                mControls.Clear();
                var lText = new StringBuilder();
                Page lPage = Leaf(mModals.Count > 0 ? mModals.Last() : mApp?.MainPage);
                lText.AppendLine("== " + (string.IsNullOrEmpty(lPage?.Title) ? lPage?.GetType().Name : lPage.Title) + " ==");
                if (lPage != null)
                {
                    Walk(lPage, lText);
                }
                lock (mToasts)
                {
                    mToasts.ForEach(x => lText.AppendLine("toast: " + x));
                    mToasts.Clear();
                }
                Dialog lDialog = TopDialog;
                if (lDialog != null)
                {
                    lText.AppendLine("-- dialog: " + string.Join(" / ", new[] { lDialog.Title, lDialog.Message }.Where(x => !string.IsNullOrEmpty(x))));
                    lText.AppendLine(lDialog.Choices == null ? "   answer TEXT, or answer alone to cancel" : "   " + string.Join(" ", lDialog.Choices.Select(x => "<" + x + ">")));
                }
                return lText.ToString();
            });
        }

        Dialog TopDialog
        {
            get { lock (mDialogs) { return mDialogs.LastOrDefault(); } }
        }

        void Walk(Element Item, StringBuilder Text)
        {
            if (Item is VisualElement lVisual && !lVisual.IsVisible)
            {
                return;
            }
            string lLine = Describe(Item, out bool lUsable, out bool lInside);
            if (lUsable)
            {
                mControls.Add(new Control { Target = Item });
                lLine = "[" + mControls.Count + "] " + lLine;
            }
            if (!string.IsNullOrEmpty(lLine))
            {
                Text.AppendLine(lLine);
            }
            if (!lInside)
            {
                return;
            }
            if (Item is ListView lList)
            {
                if (lList.HeaderElement != null)
                {
                    Walk(lList.HeaderElement, Text);
                }
                var lCells = ((ITemplatedItemsView<Cell>)lList).TemplatedItems;
                for (int i = 0; i < lCells.Count; i++)
                {
                    string lRow = CellText(lCells[i]);
                    if (lRow.Length > 0)
                    {
                        mControls.Add(new Control { Target = lCells[i], List = lList, Row = i });
                        Text.AppendLine("[" + mControls.Count + "] row: " + lRow + (lList.SelectedItem != null && lList.SelectedItem == lCells[i].BindingContext ? " (selected)" : ""));
                    }
                }
                return;
            }
            foreach (Element lChild in ((IElementController)Item).LogicalChildren)
            {
                if (!(lChild is Page))
                {
                    Walk(lChild, Text);
                }
            }
        }

        static string Describe(Element Item, out bool Usable, out bool Inside)
        {
            Usable = Touchable(Item);
            Inside = false;
            switch (Item)
            {
                case Label lLabel:
                    return Printable(lLabel.Text ?? lLabel.FormattedText?.ToString());
                case Button lButton:
                    Usable = lButton.IsEnabled;
                    return "(" + lButton.Text + ")" + Toggled(Item) + (lButton.IsEnabled ? "" : " disabled");
                case Entry lEntry:
                    Usable = lEntry.IsEnabled;
                    return lEntry.Placeholder + ": " + (lEntry.IsPassword ? new string('*', (lEntry.Text ?? "").Length) : lEntry.Text);
                case Editor lEditor:
                    Usable = lEditor.IsEnabled;
                    return lEditor.Placeholder + ": " + lEditor.Text;
                case Picker lPicker:
                    Usable = lPicker.IsEnabled;
                    // Every item is listed with its index, and the selected one is starred; on
                    // Android the picker shows only the selected item until it is tapped.
                    var lItems = lPicker.Items.Select((x, i) => i == lPicker.SelectedIndex ? "*" + i + " " + x + "*" : i + " " + x);
                    return "picker " + lPicker.Title + ": " + string.Join(" | ", lItems);
                case Switch lSwitch:
                    Usable = lSwitch.IsEnabled;
                    return "switch: " + (lSwitch.IsToggled ? "on" : "off");
                case CheckBox lCheck:
                    Usable = lCheck.IsEnabled;
                    return "check box: " + (lCheck.IsChecked ? "on" : "off");
                case DatePicker lDate:
                    Usable = lDate.IsEnabled;
                    // Always printed as dd/MM/yyyy whatever Format the picker has, whereas Android
                    // shows the date by the picker's Format, which by default is the short date
                    // pattern.
                    return "date: " + lDate.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                case TimePicker lTime:
                    Usable = lTime.IsEnabled;
                    // Likewise fixed at hh:mm here, where Android shows the time by the picker's
                    // Format.
                    return "time: " + lTime.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
                case Slider lSlider:
                    Usable = lSlider.IsEnabled;
                    return "slider: " + lSlider.Value;
                case SfRangeSlider lRange:
                    Usable = lRange.IsEnabled;
                    return "slider: " + lRange.Value;
                case ActivityIndicator lBusy:
                    return lBusy.IsRunning ? "(busy...)" : null;
                case Image lImage:
                    string lName = lImage.Source is FileImageSource lFile && !string.IsNullOrEmpty(lFile.File) ? lFile.File : "image";
                    return LocationTap.GetTapped(lImage) != null ? "picture " + (int)lImage.Width + "x" + (int)lImage.Height + " (tap N X Y)" :
                        Usable || lImage.Source is StreamImageSource || lName != "image" ? lName : null;
                case Layout lLayout when Item.GetType().GetProperty("IsToggled")?.PropertyType == typeof(bool) && !Usable && Touchable(lLayout.Children.OfType<View>().FirstOrDefault(x => x.IsVisible)):
                    Usable = true;
                    return "check box:" + Toggled(Item);
            }
            Inside = true;
            if (Item is View lView && lView.GestureRecognizers.OfType<TouchGestureRecognizer>().Any())
            {
                return "touch area " + (int)lView.Width + "x" + (int)lView.Height + " (draw N X,Y X,Y ...)";
            }
            return Usable ? "(tap)" : null;
        }

        static bool Touchable(Element Item) =>
            Item is View lView && (lView.GestureRecognizers.Any(x => x is TapGestureRecognizer || x is TouchGestureRecognizer) || LocationTap.GetTapped(lView) != null);

        static string Toggled(Element Item)
        {
            var lProperty = Item.GetType().GetProperty("IsToggled");
            return lProperty?.PropertyType == typeof(bool) ? ((bool)lProperty.GetValue(Item) ? " [x]" : " [ ]") : "";
        }

        static string Printable(string Text)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return null;
            }
            // Icon font glyphs (private use area) print as their code.
            return string.Concat(Text.Select(c => c >= '\ue000' && c <= '\uf8ff' ? "<icon " + ((int)c).ToString("x") + ">" : c.ToString()));
        }

        static string CellText(Cell Row)
        {
            switch (Row)
            {
                case TextCell lText:
                    return string.Join(" | ", new[] { lText.Text, lText.Detail }.Where(x => !string.IsNullOrEmpty(x)));
                case ViewCell lView:
                    var lTexts = new List<string>();
                    Collect(lView.View, lTexts);
                    return string.Join(" | ", lTexts);
                // SwitchCell, EntryCell and any other cell that is neither a TextCell nor a
                // ViewCell give empty text, so Walk lists no row for them, though Android draws
                // them.
                default:
                    return "";
            }
        }

        static void Collect(Element Item, List<string> Texts)
        {
            if (Item is VisualElement lVisual && !lVisual.IsVisible)
            {
                return;
            }
            if (Item is Label lLabel && !string.IsNullOrEmpty(lLabel.Text))
            {
                string lText = Printable(lLabel.Text);
                Texts.Add(lLabel.FontAttributes.HasFlag(FontAttributes.Bold) ? "**" + lText + "**" : lText);
            }
            else if (Item is Image lImage && lImage.Source is FileImageSource lFile)
            {
                Texts.Add(lFile.File);
            }
            foreach (Element lChild in ((IElementController)Item).LogicalChildren)
            {
                Collect(lChild, Texts);
            }
        }
    }
}
