// Stand-in for the MahApps.Metro library, which the package registry here does not serve.
// Only what the program uses: MetroWindow, a plain WPF Window, under the library's XAML namespace.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
