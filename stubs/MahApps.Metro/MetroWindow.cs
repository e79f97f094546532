/*
 * Stand-in for MahApps.Metro, which NuGet does not serve: only the MetroWindow that
 * MessageBoxMetro.xaml derives from, as a plain WPF window.
 */
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
