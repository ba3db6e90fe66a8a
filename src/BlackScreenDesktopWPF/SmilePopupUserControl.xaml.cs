/*
 * Code-behind for content hosted in a Popup over a black-screen window. It finds that window by
 * walking up the Parent chain and then acts through its AppController to hide or reshow the black
 * screen, load another photo, start or stop a countdown and open settings. Each time it becomes
 * visible, it refreshes the hide text and photo controls, showing credit and a thumbnail for the
 * last Flickr image. Numeric text box input and pastes are limited to digits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace BlackScreenDesktopWPF
{
    public partial class SmilePopupUserControl
    {
        /// <summary>
        /// Makes OnLoaded assign the DataContext only once, because Loaded can fire again when the
        /// popup reopens.
        /// </summary>
        private bool _isLoaded;

        private Popup SmilePopup { get { return this.Parent as Popup; } }
        /// <summary>
        /// Looked up afresh on every access, starting from the Popup's parent.
        /// </summary>
        private Common.IBlackScreenWindow BlackScreenWindow { get { return this.GetBlackScreenWindow(this.SmilePopup.Parent as FrameworkElement); } }

        /// <summary>
        /// Recursive: returns the nearest ancestor that implements IBlackScreenWindow, or null once
        /// the Parent chain runs out.
        /// </summary>
        private Common.IBlackScreenWindow GetBlackScreenWindow(FrameworkElement parent)
        {
            if (parent is Common.IBlackScreenWindow)
            {
                return parent as Common.IBlackScreenWindow;
            }
            if (parent == null)
            {
                return null;
            }

            return this.GetBlackScreenWindow(parent.Parent as FrameworkElement);
        }

        public SmilePopupUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Presses on non-button elements are marked handled so they stop here instead of bubbling
        /// further; buttons keep their own click handling.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs eventArgs)
        {
            if (sender is Button)
            {
                return;
            }
            eventArgs.Handled = true;
        }

        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs eventArgs)
        {
            if (sender is Button)
            {
                return;
            }
            eventArgs.Handled = true;
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs eventArgs)
        {
            if (this.SmilePopup == null)
            {
                return;
            }
            this.SmilePopup.IsOpen = false;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Acts only when the control turns visible, not when it is hidden.
            if (!this.IsVisible)
            {
                return;
            }
            this.SetHideBlackScreenText();
            // With images not allowed, the photo button, its hint text, author credit and
            // thumbnail are collapsed.
            var buttonVisibility = this.BlackScreenWindow.AppController.ImagesNotAllowed ? Visibility.Collapsed : Visibility.Visible;
            this.SeeAnotherPhotoButton.Visibility = buttonVisibility;
            this.ClickOnBlackScreenTextBox.Visibility = buttonVisibility;
            // With no image shown yet, the credit and thumbnail keep whatever they held before.
            if (this.BlackScreenWindow.LastShownFlickrImage == null)
            {
                return;
            }

            this.PhotoAuthorText.Visibility = buttonVisibility;
            // Owner X and title Y display as X "Y".
            this.PhotoAuthorName.Text = this.BlackScreenWindow.LastShownFlickrImage.OwnerName + " \"" + this.BlackScreenWindow.LastShownFlickrImage.Title + "\"";
            this.PhotoAuthorNameHyperlink.NavigateUri = this.BlackScreenWindow.LastShownFlickrImage.Uri;
            this.ShowThumbnailImage();
        }

        private void SetHideBlackScreenText()
        {
            // Picks the format string and the shortcut it shows from ImagesNotAllowed: the
            // without-photos shortcut when images are off, and the with-photos shortcut otherwise.
            this.HideBlackScreenTextBlock.Text = this.BlackScreenWindow.AppController.ImagesNotAllowed ?
              String.Format(Properties.Resources.HideBlackScreenButtonTextZero, this.BlackScreenWindow.AppController.WithoutPhotosShortcut.ToString())
              :
              String.Format(Properties.Resources.TrayIconHideBlackScreenMenuItemText, this.BlackScreenWindow.AppController.WithPhotosShortcut.ToString());
        }
        private void ShowThumbnailImage()
        {
            var image = new BitmapImage(this.BlackScreenWindow.LastShownFlickrImage.ThumbnailUri);
            // The bitmap is frozen once its download completes, if WPF allows freezing it.
            image.DownloadCompleted += (sender, args) =>
            {
                var source = sender as BitmapImage;
                if (source == null)
                {
                    return;
                }
                if (source.CanFreeze)
                {
                    source.Freeze();
                }
            };
            this.BlackScreenMiniImage.Visibility = this.BlackScreenWindow.AppController.ImagesNotAllowed
              ? Visibility.Collapsed
              : Visibility.Visible;
            this.BlackScreenMiniImage.Source = image;
        }
        private void BlackScreenMiniImage_OnMouseDown(object sender, MouseButtonEventArgs eventArgs)
        {
            this.OpenUri(this.BlackScreenWindow.LastShownFlickrImage.Uri);
        }

        private void OpenUri(Uri uri)
        {
            // If the shell cannot open the URI, the method returns early and the black screen
            // stays up; on success it is hidden.
            try
            {
                Process.Start(new ProcessStartInfo(uri.AbsoluteUri));
            }
            catch (Exception)
            {
                return;
            }
            this.BlackScreenWindow.AppController.HideBlackScreen();
        }

        private void HideBlackScreenButton_OnClick(object sender, RoutedEventArgs eventArgs)
        {
            this.BlackScreenWindow.AppController.HideBlackScreen();
        }
        private void SeeAnotherPhotoButton_OnClick(object sender, RoutedEventArgs eventArgs)
        {
            // Passes the current ImagesNotAllowed value through unchanged, so the screen is shown
            // again in the same mode.
            this.BlackScreenWindow.AppController.ShowBlackScreen(this.BlackScreenWindow.AppController.ImagesNotAllowed);
        }

        private void OnLoaded(object sender, RoutedEventArgs eventArgs)
        {
            if (this._isLoaded)
            {
                return;
            }
            this._isLoaded = true;
            // The controller becomes the binding source for the popup's XAML bindings.
            this.DataContext = this.BlackScreenWindow.AppController;
        }
        private void OnStartCountdownButtonClick(object sender, RoutedEventArgs eventArgs)
        {
            this.BlackScreenWindow.AppController.StartCountdown();
        }
        private void OnStopCountdownButtonClick(object sender, RoutedEventArgs eventArgs)
        {
            this.BlackScreenWindow.AppController.StopCountdown();
        }

        /// <summary>
        /// Input holding a non-digit is marked handled, which drops it, so only digits reach the
        /// box.
        /// </summary>
        private void OnNumericTextBoxPreviewTextInput(object sender, TextCompositionEventArgs eventArgs)
        {
            eventArgs.Handled = this.ContainsNonDigit(eventArgs.Text);
        }

        private bool ContainsNonDigit(string text)
        {
            try
            {
                // Matches any run of characters outside 0-9: "12" gives false, "1a" gives true and
                // "" gives false. If the regex throws, false is returned and the text is allowed.
                Regex regex = new Regex("[^0-9]+");
                return regex.IsMatch(text);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void OnNumericTextBoxPasting(object sender, DataObjectPastingEventArgs eventArgs)
        {
            // Pastes that are not strings, or strings with any non-digit, are cancelled entirely
            // rather than filtered.
            if (eventArgs.DataObject.GetDataPresent(typeof(String)))
            {
                var text = (String)eventArgs.DataObject.GetData(typeof(String));
                if (this.ContainsNonDigit(text))
                {
                    eventArgs.CancelCommand();
                }
            }
            else
            {
                eventArgs.CancelCommand();
            }
        }
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs eventArgs)
        {
            // Enter starts the countdown without marking the key handled, so the key still reaches
            // the text box.
            if (eventArgs.Key == Key.Enter)
            {
                this.BlackScreenWindow.AppController.StartCountdown();
            }
        }
        private void Hyperlink_OnRequestNavigate(object sender, RequestNavigateEventArgs eventArgs)
        {
            // Marked handled so the Hyperlink does not navigate by itself; OpenUri opens the link
            // and then hides the black screen.
            eventArgs.Handled = true;
            this.OpenUri(eventArgs.Uri);
        }

        private void OnSettingsButtonPressed(object sender, RoutedEventArgs eventArgs)
        {
            this.BlackScreenWindow.OpenAppSettings();
            // Runs after OpenAppSettings returns, so the hide text shows the shortcut values
            // current at that point.
            this.SetHideBlackScreenText();
        }
    }
}
