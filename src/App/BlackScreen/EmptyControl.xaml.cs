namespace App.BlackScreen
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for EmptyControl.xaml.
    /// </summary>
    public sealed partial class EmptyControl : UserControl
    {
        public EmptyControl()
        {
            this.InitializeComponent();
        }
    }
}
