/*
 * Shows a notice inside a Popup. Whenever its visibility changes, it walks up the logical parents
 * from the popup to the enclosing IBlackScreenWindow and hides its status text if that window's
 * controller reports that images are not allowed.
 */
namespace App.BlackScreen
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Common;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for ImagesBlockedNotice.xaml.
    /// </summary>
    public sealed partial class ImagesBlockedNotice
    {
        public ImagesBlockedNotice()
        {
            this.InitializeComponent();
        }

        private Popup GetPopup()
        {
            return this.Parent as Popup;
        }

        private IBlackScreenWindow GetBlackScreenWindow()
        {
            return this.FindBlackScreenWindow(this.GetPopup().Parent as FrameworkElement);
        }

        private IBlackScreenWindow FindBlackScreenWindow(FrameworkElement element)
        {
            // Walks up one Parent at a time, returning the first IBlackScreenWindow or null once
            // the chain ends.
            if (element is IBlackScreenWindow) { return element as IBlackScreenWindow; } if (element == null) { return null; }
            return this.FindBlackScreenWindow(element.Parent as FrameworkElement);
        }

        private void OnIsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The status text is collapsed when ImagesNotAllowed is true and visible otherwise.
            this.StatusText.Visibility = this.GetBlackScreenWindow().AppController.ImagesNotAllowed ? System.Windows.Visibility.Collapsed
                                      : System.Windows.Visibility.Visible;
        }
    }
}
