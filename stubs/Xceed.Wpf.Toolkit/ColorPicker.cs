// Stand-in for Xceed's ColorPicker: a colour typed as a name or "#AARRGGBB", shown as the box's
// background. Like the real picker it offers no empty choice: empty text keeps the colour it has.
using System;
using System.Windows;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : ValueTextBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        protected override object CurrentValue
        {
            get { return SelectedColor; }
            set { if (value != null) SelectedColor = (Color?)value; }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ValuePropertyChanged(d, e);
            ColorPicker picker = (ColorPicker)d;
            picker.Background = picker.SelectedColor.HasValue ? new SolidColorBrush(picker.SelectedColor.Value) : Brushes.White;
        }

        protected override string ToText(object value)
        {
            return value.ToString();
        }

        protected override bool TryParse(string text, out object value)
        {
            try
            {
                value = (Color)ColorConverter.ConvertFromString(text);
                return true;
            }
            catch (FormatException)
            {
                value = null;
                return false;
            }
        }
    }
}
