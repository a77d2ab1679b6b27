/*
 * Declares two shared routed commands that windows can bind to and handle in their own code.
 */
using System.Windows.Input;

namespace Werkstattplaner.Utilities
{
    class CustomCommands
    {
        public static RoutedCommand NewEntryCommand = new RoutedCommand();
        public static RoutedCommand RefreshCommand = new RoutedCommand();
    }
}
