/*
 * Settings window code-behind that binds to the black-screen window's AppController and edits tags
 * and two global shortcuts. The constructor copies the current shortcuts into local pending Hotkey
 * values. Key presses in the two hotkey text boxes overwrite those pending values, and only the
 * Assign or Restore buttons push them to AppController. EnableButtons is re-run after each change
 * to compare pending, assigned and default shortcuts. While either hotkey box has keyboard focus,
 * the AppController's keyboard hooks are paused so typed shortcuts are captured here instead of
 * triggering.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using BlackScreenDesktopWPF.Tokenizer;
using Common;
using Common.Keyboard;
using MahApps.Metro.Controls;

namespace BlackScreenDesktopWPF
{
  /// <summary>
  /// Interaction logic for SettingsWindow.xaml
  /// </summary>
  public partial class SettingsWindow : MetroWindow
  {
    /// <summary>
    /// Guards OnLoaded, since WPF can raise Loaded more than once for the same window.
    /// </summary>
    private bool _isLoaded;
    private readonly IBlackScreenWindow _blackScreenWindow;

    public SettingsWindow( IBlackScreenWindow blackScreenWindow )
    {
      _blackScreenWindow = blackScreenWindow;
      // Pending copies are taken before InitializeComponent so they exist when OnLoaded shows them
      // and EnableButtons compares them.
      WithPhotosHotkey = _blackScreenWindow.AppController.WithPhotosShortcut;
      WithoutPhotosHotkey = _blackScreenWindow.AppController.WithoutPhotosShortcut;
      InitializeComponent();
    }

    private IBlackScreenWindow BlackScreenWindow
    {
      get { return _blackScreenWindow; }
    }

    private Hotkey WithPhotosHotkey { get; set; }
    private Hotkey WithoutPhotosHotkey { get; set; }

    #region Window Events

    private void OnLoaded( object sender, RoutedEventArgs eventArgs )
    {
      if( _isLoaded )
      {
        return;
      }
      _isLoaded = true;
      // Bindings in the XAML resolve against AppController from here on.
      DataContext = BlackScreenWindow.AppController;
      // Example: "tag1;tag2;", 
      //   ReSharper disable once PossibleNullReferenceException
      Tokenizer.TokenMatcher = ( string text ) =>
      {
        // A token is produced only once the user types a semicolon. For example, " tag1 ;" becomes
        // "tag1 " after the Substring, "tag1" after Trim, and "TAG1" after ToUpper. Text without a
        // trailing semicolon yields null.
        if( !text.EndsWith( ";" ) )
        {
          return null;
        }
        return text.Substring( 0, text.Length - 1 ).Trim().ToUpper();
      };
      SetTokenizerTags();
      WithPhotosTextBox.Text = WithPhotosHotkey.ToString();
      WithoutPhotosTextBox.Text = WithoutPhotosHotkey.ToString();
      EnableButtons();
    }

    private void SetTokenizerTags()
    {
      // The handler is detached while Tags is assigned, so any TextChanged raised by that
      // assignment does not write the same tags back. Removing it first also keeps it from being
      // attached twice.
      Tokenizer.TextChanged -= Tokenizer_OnTextChanged;
      Tokenizer.Tags = BlackScreenWindow.AppController.Tags;
      // ReSharper disable once PossibleNullReferenceException
      Tokenizer.TextChanged += Tokenizer_OnTextChanged;
    }

    #endregion

    private void Tokenizer_OnTextChanged( object sender, TextChangedEventArgs eventArgs )
    {
      // Every text change pushes the tokenizer's whole tag list to AppController.Tags.
      BlackScreenWindow.AppController.Tags = Tokenizer.Tags;
    }

    private void Hyperlink_OnRequestNavigate( object sender, RequestNavigateEventArgs eventArgs )
    {
      // Marked handled so the hyperlink does not also try to navigate inside the window.
      eventArgs.Handled = true;
      OpenUri( eventArgs.Uri );
    }

    private void OpenUri( Uri uri )
    {
      try
      {
        // Starting a URL through ProcessStartInfo hands it to the shell's default handler. If that
        // throws, the method returns early and the black screen stays visible.
        Process.Start( new ProcessStartInfo( uri.AbsoluteUri ) );
      } catch( Exception )
      {
        return;
      }
      BlackScreenWindow.AppController.HideBlackScreen();
    }

    private void OnWithPhotosPreviewKeyDown( object sender, KeyEventArgs eventArgs )
    {
      // Handled first so the key press is never typed into the box as text, even when it yields no
      // hotkey.
      eventArgs.Handled = true;
      Hotkey hotkey = Hotkey.CreateFromKeyEventArgs( eventArgs );
      // Keeps the previous pending hotkey when the key press does not form a hotkey.
      if( hotkey == null )
      {
        return;
      }
      WithPhotosHotkey = hotkey;
      WithPhotosTextBox.Text = WithPhotosHotkey.ToString();
      EnableButtons();
    }

    private void EnableButtons()
    {
      // Assign is enabled only when the pending hotkey has a key and differs from the assigned
      // one. Restore is enabled only when it has a key and differs from the default.
      WithPhotosAssignButton.IsEnabled = WithPhotosHotkey.Key != System.Windows.Forms.Keys.None
                                         && WithPhotosHotkey != _blackScreenWindow.AppController.WithPhotosShortcut;
      WithPhotosRestoreButton.IsEnabled = WithPhotosHotkey.Key != System.Windows.Forms.Keys.None
                                         && WithPhotosHotkey != _blackScreenWindow.AppController.WithPhotosDefaultShortcut;
      WithoutPhotosAssignButton.IsEnabled = WithoutPhotosHotkey.Key != System.Windows.Forms.Keys.None
                                         && WithoutPhotosHotkey != _blackScreenWindow.AppController.WithoutPhotosShortcut;
      WithoutPhotosRestoreButton.IsEnabled = WithoutPhotosHotkey.Key != System.Windows.Forms.Keys.None
                                         && WithoutPhotosHotkey != _blackScreenWindow.AppController.WithoutPhotosDefaultShortcut;
    }

    private void OnHotkeyTextBoxGotKeyboardFocus( object sender, KeyboardFocusChangedEventArgs eventArgs )
    {
      PauseKeyboardHooks();
    }

    private void PauseKeyboardHooks() {
      // Recomputed from both boxes' focus state rather than from the event that fired, so either
      // focus event gives the same rule.
      _blackScreenWindow.AppController.KeyboardHooksPaused = WithPhotosTextBox.IsKeyboardFocused || WithoutPhotosTextBox.IsKeyboardFocused;
    }

    private void OnHotkeyTextBoxLostKeyboardFocus( object sender, KeyboardFocusChangedEventArgs eventArgs )
    {
      PauseKeyboardHooks();
    }

    private void WithPhotosAssignButton_Click( object sender, RoutedEventArgs eventArgs )
    {
      _blackScreenWindow.AppController.AssignWithPhotosShortcut( WithPhotosHotkey );
      EnableButtons();
    }

    private void WithPhotosRestoreButton_Click( object sender, RoutedEventArgs eventArgs )
    {
      // Restore also assigns at once, unlike a key press, which only changes the pending value
      // until Assign is clicked.
      WithPhotosHotkey = _blackScreenWindow.AppController.WithPhotosDefaultShortcut;
      WithPhotosTextBox.Text = WithPhotosHotkey.ToString();
      _blackScreenWindow.AppController.AssignWithPhotosShortcut( WithPhotosHotkey );
      EnableButtons();
    }

    private void WithoutPhotosTextBox_PreviewKeyDown( object sender, KeyEventArgs eventArgs )
    {
      eventArgs.Handled = true;
      Hotkey hotkey = Hotkey.CreateFromKeyEventArgs( eventArgs );
      if( hotkey == null )
      {
        return;
      }
      WithoutPhotosHotkey = hotkey;
      WithoutPhotosTextBox.Text = WithoutPhotosHotkey.ToString();
      EnableButtons();
    }

    private void WithoutPhotosAssignButton_Click( object sender, RoutedEventArgs eventArgs ) {
      // Assigns the pending without-photos hotkey, then refreshes the buttons against the newly
      // assigned value.
      _blackScreenWindow.AppController.AssignWithoutPhotosShortcut( WithoutPhotosHotkey );
      EnableButtons();
    }

    private void WithoutPhotosRestoreButton_Click( object sender, RoutedEventArgs eventArgs ) {
      // Mirrors WithPhotosRestoreButton_Click for the second shortcut.
      WithoutPhotosHotkey = _blackScreenWindow.AppController.WithoutPhotosDefaultShortcut;
      WithoutPhotosTextBox.Text = WithoutPhotosHotkey.ToString();
      _blackScreenWindow.AppController.AssignWithoutPhotosShortcut( WithoutPhotosHotkey );
      EnableButtons();
    }
  }
}
