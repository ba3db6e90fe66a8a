/*
 * Persists the application's user preferences through the generated Settings.Default store and
 * exposes them as the IApplicationSettings contract. Each getter reads the stored value directly.
 * Each writable property or Save method assigns one setting and then calls Save, so every single
 * change writes the whole settings file at once. Any exception during assignment or Save is
 * swallowed. The caller therefore gets no signal that a value was not persisted, although the
 * in-memory value may already have changed.
 */
using System.Collections.Generic;
using System.Linq;
using BlackScreenDesktopWPF.Properties;
using Common;

namespace BlackScreenDesktopWPF
{
  public class ApplicationSettings : IApplicationSettings
  {
    #region IApplicationSettings Members

    public bool IsAppBeingLaunchedFirstTime()
    {
      // Reflects whatever was last saved. This is true only if SaveAppBeingLaunchedFirstTime
      // succeeded, because failures are silent.
      return Settings.Default.IsAppBeingLaunchedFirstTime;
    }

    public void SaveAppBeingLaunchedFirstTime( bool value )
    {
      try
      {
        Settings.Default.IsAppBeingLaunchedFirstTime = value;
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    public string GetAppLanguageCultureName()
    {
      return Settings.Default.AppLanguageCultureName;
    }

    public void SaveAppLanguageCultureName( string languageName )
    {
      try
      {
        Settings.Default.AppLanguageCultureName = languageName;
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    /// <summary>
    /// Setter delegates to a private save method. Reading right after a set returns the new
    /// in-memory value, even if writing to disk failed.
    /// </summary>
    public int SecondsToWaitBeforeHideBlackScreen
    {
      get { return Settings.Default.SecondsToWaitBeforeHideBlackScreen; }
      set { SaveSecondsToWaitBeforeHideBlackScreen( value ); }
    }

    private void SaveSecondsToWaitBeforeHideBlackScreen( int seconds )
    {
      try
      {
        Settings.Default.SecondsToWaitBeforeHideBlackScreen = seconds;
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    public int ShowBlackScreenFor
    {
      get { return Settings.Default.ShowBlackScreenFor; }
      set { SaveShowBlackScreenFor( value ); }
    }

    private void SaveShowBlackScreenFor( int value )
    {
      try
      {
        Settings.Default.ShowBlackScreenFor = value;
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    public int ShowBlackScreenAfter
    {
      get { return Settings.Default.ShowBlackScreenAfter; }
      set { SaveShowBlackScreenAfter( value ); }
    }

    private void SaveShowBlackScreenAfter( int value )
    {
      try
      {
        Settings.Default.ShowBlackScreenAfter = value;
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    /// <summary>
    /// The public name Tags maps onto a StringCollection in storage. The getter always returns a
    /// non-null sequence: an empty list when nothing has been stored yet.
    /// </summary>
    public IEnumerable<string> Tags
    {
      get
      {
        // OfType is deferred and skips null entries. The returned sequence reads the live
        // collection when enumerated, so it reflects later SaveTags calls. For example, stored
        // {"A", null, "B"} yields "A", "B".
        return Settings.Default.Tags != null
          ? Settings.Default.Tags.OfType<string>()
          : new List<string>();
      }
      set { SaveTags( value ); }
    }

    private void SaveTags( IEnumerable<string> tags )
    {
      try
      {
        // The stored collection starts null until tags are first saved, so it is created here
        // before it is mutated.
        if( Settings.Default.Tags == null )
        {
          Settings.Default.Tags = new System.Collections.Specialized.StringCollection();
        }
        // Clear then AddRange replaces the whole list rather than merging. If tags is null,
        // ToArray throws after Clear: the in-memory list is left empty and Save is skipped.
        Settings.Default.Tags.Clear();
        Settings.Default.Tags.AddRange( tags.ToArray() );
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    public bool RestartCountdown
    {
      get { return Settings.Default.RestartCountdown; }
      set { SaveRestartCountdown( value ); }
    }

    private void SaveRestartCountdown( bool value )
    {
      try
      {
        Settings.Default.RestartCountdown = value;
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    public bool ShowCountdown
    {
      get { return Settings.Default.ShowCountdown; }
      set { SaveShowCountdown( value ); }
    }

    private void SaveShowCountdown( bool value )
    {
      try
      {
        Settings.Default.ShowCountdown = value;
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    /// <summary>
    /// The public name ShowBlackScreenWithPhotos is backed by the setting named
    /// ShowBlackScreenWithImages.
    /// </summary>
    public bool ShowBlackScreenWithPhotos
    {
      get { return Settings.Default.ShowBlackScreenWithImages; }
      set { SaveShowBlackScreenWithPhotos( value ); }
    }

    private void SaveShowBlackScreenWithPhotos( bool value )
    {
      try
      {
        Settings.Default.ShowBlackScreenWithImages = value;
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    /// <summary>
    /// Read-only: this class offers no way to change it.
    /// </summary>
    public string FlickrApiKey
    {
      get { return Settings.Default.FlickrApiKey; }
    }

    /// <summary>
    /// Read-only, like FlickrApiKey.
    /// </summary>
    public string ApplicationWebsite
    {
      get { return Settings.Default.ApplicationWebsite; }
    }

    public bool ShowWindowsReminders
    {
      get { return Settings.Default.ShowWindowsReminders; }
      set { SaveShowWindowsReminders( value ); }
    }

    private void SaveShowWindowsReminders( bool value )
    {
      try
      {
        Settings.Default.ShowWindowsReminders = value;
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    /// <summary>
    /// Stored as a plain int. Converting to and from a key value is left to the callers.
    /// </summary>
    public int BlackScreenWithPhotosKey
    {
      get { return Settings.Default.BlackScreenWithPhotosKey; }
      set { SaveBlackScreenWithPhotosKey( value ); }
    }

    private void SaveBlackScreenWithPhotosKey( int value )
    {
      try
      {
        Settings.Default.BlackScreenWithPhotosKey = value;
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    /// <summary>
    /// Modifier flags for the with-photos shortcut, also stored as an int.
    /// </summary>
    public int BlackScreenWithPhotosModifiers
    {
      get { return Settings.Default.BlackScreenWithPhotosModifiers; }
      set { SaveBlackScreenWithPhotosModifiers( value ); }
    }

    private void SaveBlackScreenWithPhotosModifiers( int value )
    {
      try
      {
        Settings.Default.BlackScreenWithPhotosModifiers = value;
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    /// <summary>
    /// Int key code for the second shortcut, saved the same way as BlackScreenWithPhotosKey.
    /// </summary>
    public int BlackScreenWithoutPhotosKey
    {
      get { return Settings.Default.BlackScreenWithoutPhotosKey; }
      set { SaveBlackScreenWithoutPhotosKey( value ); }
    }

    private void SaveBlackScreenWithoutPhotosKey( int value )
    {
      try
      {
        Settings.Default.BlackScreenWithoutPhotosKey = value;
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    /// <summary>
    /// Modifier flags for the without-photos shortcut.
    /// </summary>
    public int BlackScreenWithoutPhotosModifiers
    {
      get { return Settings.Default.BlackScreenWithoutPhotosModifiers; }
      set { SaveBlackScreenWithoutPhotosModifiers( value ); }
    }

    private void SaveBlackScreenWithoutPhotosModifiers( int value )
    {
      try
      {
        Settings.Default.BlackScreenWithoutPhotosModifiers = value;
        Settings.Default.Save();
      } catch( System.Exception )
      {
      }
    }

    #endregion
  }
}
