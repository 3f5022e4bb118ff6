/*
 * A quota box: Value is a number of bytes, shown and typed in the unit chosen beside it (GB or MB).
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace TALRORO.ControlLibrary.Controls
{
    /// <summary>
    /// The conversion between bytes and the number shown in a unit: index 0 is GB, 1 is MB.
    /// </summary>
    public static class ByteUnits
    {
        public static readonly string[] Names = { "GB", "MB" };
        private static readonly long[] sizes = { 1024L * 1024 * 1024, 1024L * 1024 };

        public static string ToText(long bytes, int unitIndex)
        {
            return Math.Round((double)bytes / sizes[unitIndex], 2).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The bytes of a number typed in the unit; false when the text is no number of 0 or more.
        /// </summary>
        public static bool TryParse(string text, int unitIndex, out long bytes)
        {
            double number;
            bool ok = double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number >= 0;
            bytes = ok ? (long)Math.Round(number * sizes[unitIndex]) : 0;
            return ok;
        }
    }

    public class ControlNumBytes : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(long), typeof(ControlNumBytes),
            new PropertyMetadata(0L, (d, e) => ((ControlNumBytes)d).OnValueChanged((long)e.OldValue, (long)e.NewValue)));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<long>), typeof(ControlNumBytes));

        private readonly TextBox txtNumber = new TextBox() { MinWidth = 80 };
        private readonly ComboBox comUnit = new ComboBox() { ItemsSource = ByteUnits.Names, SelectedIndex = 0 };
        private bool isShowing;

        public ControlNumBytes()
        {
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            panel.Children.Add(txtNumber);
            panel.Children.Add(comUnit);
            Content = panel;
            txtNumber.Text = "0";
            txtNumber.TextChanged += (s, e) =>
            {
                long bytes;
                if (!isShowing && ByteUnits.TryParse(txtNumber.Text, comUnit.SelectedIndex, out bytes))
                {
                    Value = bytes;
                }
            };
            comUnit.SelectionChanged += (s, e) => ShowValue();
        }

        public event RoutedPropertyChangedEventHandler<long> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public long Value
        {
            get { return (long)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Shows the value in GB (0) or MB (1).
        /// </summary>
        public void SetSpaceIndex(int index)
        {
            comUnit.SelectedIndex = index;
        }

        private void OnValueChanged(long oldValue, long newValue)
        {
            long typed;
            if (!ByteUnits.TryParse(txtNumber.Text, comUnit.SelectedIndex, out typed) || typed != newValue)
            {
                ShowValue();
            }
            RaiseEvent(new RoutedPropertyChangedEventArgs<long>(oldValue, newValue, ValueChangedEvent));
        }

        private void ShowValue()
        {
            isShowing = true;
            txtNumber.Text = ByteUnits.ToText(Value, comUnit.SelectedIndex);
            isShowing = false;
        }
    }
}
