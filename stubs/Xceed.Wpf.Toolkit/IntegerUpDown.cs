// Stand-in for Xceed's IntegerUpDown: a whole number typed in, never below Minimum.
using System;
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : ValueTextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValuePropertyChanged));

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Minimum is a plain property in this stub, so it cannot be bound or styled, unlike Xceed,
        /// where it is a dependency property.
        /// </summary>
        public int Minimum { get; set; } = int.MinValue;

        protected override object CurrentValue
        {
            get { return Value; }
            set { Value = (int?)value; }
        }

        protected override string ToText(object value)
        {
            return value.ToString();
        }

        protected override bool TryParse(string text, out object value)
        {
            bool parsed = int.TryParse(text, out int number);
            value = Math.Max(number, Minimum);
            return parsed;
        }
    }
}
