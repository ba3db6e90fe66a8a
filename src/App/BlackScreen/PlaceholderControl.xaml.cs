using System.Windows.Controls;

namespace App.BlackScreen
{
    /// <summary>
    /// Interaction logic for PlaceholderControl.xaml.
    /// </summary>
    public sealed partial class PlaceholderControl : UserControl
    {
        public PlaceholderControl()
        {
            this.InitializeComponent();
        }
    }
}
