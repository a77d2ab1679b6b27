/*
 * Day cell control whose behaviour is defined entirely in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Werkstattplaner.Controls
{
    public partial class ReplacementCarCalendarDayControl : UserControl
    {
        public ReplacementCarCalendarDayControl()
        {
            InitializeComponent();
        }
    }
}
