using System.Windows.Input;
using Xamarin.Forms;

namespace DriverApp
{
    /// <summary>
    /// Touch recognisers the platform drives: it executes Command with the touch Point when a
    /// finger goes down, moves or lifts on the view.
    /// </summary>
    public class TouchGestureRecognizer : Element, IGestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TouchGestureRecognizer));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }

    public class PressedGestureRecognizer : TouchGestureRecognizer { }

    public class ReleasedGestureRecognizer : TouchGestureRecognizer { }

    public class MovedGestureRecognizer : TouchGestureRecognizer { }

    /// <summary>
    /// An attached Tapped command that the platform executes with the tapped Point.
    /// </summary>
    public static class LocationTap
    {
        public static readonly BindableProperty TappedProperty = BindableProperty.CreateAttached("Tapped", typeof(ICommand), typeof(LocationTap), null);

        public static ICommand GetTapped(BindableObject View)
        {
            return (ICommand)View.GetValue(TappedProperty);
        }

        public static void SetTapped(BindableObject View, ICommand Value)
        {
            View.SetValue(TappedProperty, Value);
        }
    }
}
