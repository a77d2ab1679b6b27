/*
 * Two routed commands, created once as static fields and shared by every window that binds them.
 */
using System.Windows.Input;

namespace Werkstattplaner
{
    internal class CustomCommands
    {
        #region Commands
        public static RoutedCommand NewEntryCommand = new RoutedCommand();
        public static RoutedCommand RefreshCommand = new RoutedCommand();
        #endregion
    }
}
