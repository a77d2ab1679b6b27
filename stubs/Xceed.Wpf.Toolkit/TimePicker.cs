// Stand-in for Xceed's TimePicker: edits the time of day of its value and keeps its date.
using System;
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat
    {
        ShortTime
    }

    public class TimePicker : ValueTextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(TimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValuePropertyChanged));

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// ShortTime shows hours and minutes in the current culture's pattern.
        /// </summary>
        public DateTimeFormat Format { get; set; }

        protected override object CurrentValue
        {
            get { return Value; }
            set { Value = (DateTime?)value; }
        }

        protected override string ToText(object value)
        {
            return ((DateTime)value).ToString("t");
        }

        protected override bool TryParse(string text, out object value)
        {
            bool parsed = DateTime.TryParse(text, out DateTime time);
            value = (Value ?? DateTime.Today).Date + time.TimeOfDay;
            return parsed;
        }
    }
}
