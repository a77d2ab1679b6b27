// Stand-in for the Xceed Extended WPF Toolkit (not served by any registry here): the four
// controls that the program's XAML uses, each a text box that edits one nullable value.
using System.Windows;
using System.Windows.Controls;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Text box bound to a nullable value: text that parses sets the value, empty text sets null,
    /// and leaving the box shows the value in its own format again.
    /// </summary>
    public abstract class ValueTextBox : TextBox
    {
        private bool readingText;

        protected abstract object CurrentValue { get; set; }

        protected abstract string ToText(object value);

        protected abstract bool TryParse(string text, out object value);

        protected void ShowValue()
        {
            if (!readingText)
                Text = CurrentValue == null ? "" : ToText(CurrentValue);
        }

        protected static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ValueTextBox)d).ShowValue();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (readingText)
                return;
            readingText = true;
            if (Text.Trim() == "")
                CurrentValue = null;
            else if (TryParse(Text.Trim(), out object value))
                CurrentValue = value;
            readingText = false;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            ShowValue();
        }
    }
}
