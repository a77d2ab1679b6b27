using Microsoft.Win32;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Werkstattplaner.Views
{
    /// <summary>
    /// Interaktionslogik für InfoWindow.xaml
    /// </summary>
    public partial class InfoWindow : Window
    {
        /// <summary>
        /// Konstruktor der Klasse <see cref="InfoWindow"/>
        /// </summary>
        public InfoWindow()
        {
            InitializeComponent();
        }

        #region Events
        /// <summary>
        /// Event-Handler des Navigiert-Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Hand the link to the shell to open. Marking the event handled stops the Hyperlink
            // from navigating itself.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
        #endregion
    }
}
