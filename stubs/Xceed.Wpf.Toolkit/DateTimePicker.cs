// Stand-in for Xceed's DateTimePicker: edits date and time as text in the current culture.
using System;
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public class DateTimePicker : ValueTextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// ValueChanged is a plain event in this stub that reaches only handlers attached to this
        /// picker and does not bubble, unlike Xceed, where it is a routed event.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override object CurrentValue
        {
            get { return Value; }
            set { Value = (DateTime?)value; }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ValuePropertyChanged(d, e);
            DateTimePicker picker = (DateTimePicker)d;
            picker.ValueChanged?.Invoke(picker, new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue));
        }

        protected override string ToText(object value)
        {
            return ((DateTime)value).ToString("g");
        }

        protected override bool TryParse(string text, out object value)
        {
            bool parsed = DateTime.TryParse(text, out DateTime dateTime);
            value = dateTime;
            return parsed;
        }
    }
}
