/*
 * A single day cell in the month calendar. A click on its button raises a bubbling DateSelected
 * event that carries no date; the parent reads the cell's DataContext to find out which day was
 * chosen.
 */
using System.Windows;
using System.Windows.Controls;
#pragma warning disable CS0105
#pragma warning restore CS0105

namespace Werkstattplaner.Controls
{
    public partial class MonthCalendarDayControl : UserControl
    {
        /// <summary>
        /// Registered separately from the calendar's event of the same name; the owner type keeps
        /// the two apart.
        /// </summary>
        public static readonly RoutedEvent DateSelectedEvent = EventManager.RegisterRoutedEvent("DateSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MonthCalendarDayControl));

        public event RoutedEventHandler DateSelected
        {
            add { AddHandler(DateSelectedEvent, value); }
            remove { RemoveHandler(DateSelectedEvent, value); }
        }

        public MonthCalendarDayControl()
        {
            InitializeComponent();
        }

        private void RaiseDateSelectedEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(DateSelectedEvent);
            this.RaiseEvent(args);
        }

        private void DayButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseDateSelectedEvent();
        }
    }
}
