// Stand-in for Panuon.WPF (part of the outside Panuon.WPF.UI package, not served here): routed args of a value change.
using System.Windows;

namespace Panuon.WPF
{
    /// <summary>Routed event data carrying the old and the new value.</summary>
    public class SelectedValueChangedRoutedEventArgs<T> : RoutedEventArgs
    {
        public SelectedValueChangedRoutedEventArgs(RoutedEvent routedEvent, T oldValue, T newValue)
            : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }

    public delegate void SelectedValueChangedRoutedEventHandler<T>(object sender, SelectedValueChangedRoutedEventArgs<T> e);
}
