// Stand-in for Elysium, a WPF theme and control library that no registry serves: the window, the
// toggle switch, the progress ring and the accent brushes that the program uses, built on plain
// WPF controls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.codeplex.com/elysium", "Elysium.Controls")]

namespace Elysium
{
    public static class AccentBrushes
    {
        public static SolidColorBrush Blue { get; } = new SolidColorBrush(Color.FromRgb(0x1B, 0xA1, 0xE2));
        public static SolidColorBrush Magenta { get; } = new SolidColorBrush(Color.FromRgb(0xFF, 0x00, 0x97));
    }
}

namespace Elysium.Controls
{
    public class Window : System.Windows.Window
    {
    }

    public enum ProgressState
    {
        Normal,
        Indeterminate,
        Busy
    }

    /// <summary>
    /// Shows progress as a bar: Normal fills it by Value, the other states keep it moving.
    /// </summary>
    public class ProgressRing : ProgressBar
    {
        private ProgressState state;

        public ProgressState State
        {
            get { return state; }
            set
            {
                state = value;
                IsIndeterminate = value != ProgressState.Normal;
            }
        }
    }

    /// <summary>
    /// An on/off switch drawn as a check box, whose IsChecked binds both ways.
    /// </summary>
    public class ToggleSwitch : ContentControl
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(ToggleSwitch), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsCheckedChanged));
        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToggleSwitch));
        public static readonly RoutedEvent UncheckedEvent = EventManager.RegisterRoutedEvent("Unchecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ToggleSwitch));

        public ToggleSwitch()
        {
            var box = new CheckBox();
            box.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsChecked") { Source = this, Mode = BindingMode.TwoWay });
            Content = box;
        }

        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        public event RoutedEventHandler Unchecked
        {
            add { AddHandler(UncheckedEvent, value); }
            remove { RemoveHandler(UncheckedEvent, value); }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var toggleSwitch = (ToggleSwitch)d;
            toggleSwitch.RaiseEvent(new RoutedEventArgs((bool)e.NewValue ? CheckedEvent : UncheckedEvent, toggleSwitch));
        }
    }
}
