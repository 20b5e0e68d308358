// Stands in for Xceed's Extended WPF Toolkit (ButtonSpinner, TimePicker), which is not served.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public enum SpinDirection { Increase, Decrease }

    public class SpinEventArgs : RoutedEventArgs
    {
        public SpinEventArgs(SpinDirection direction) { Direction = direction; }
        public SpinDirection Direction { get; private set; }
    }

    /// <summary>Content with up/down buttons: raises Spin.</summary>
    public class ButtonSpinner : ContentControl
    {
        public event EventHandler<SpinEventArgs> Spin;

        public void OnSpin(SpinDirection direction)
        {
            Spin?.Invoke(this, new SpinEventArgs(direction));
        }
    }

    /// <summary>Picks a time of day.</summary>
    public class TimePicker : Control
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(TimePicker));

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
