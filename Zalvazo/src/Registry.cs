/*
 * Wraps Microsoft.Win32 registry access: helpers open a subkey under a chosen hive, creating it
 * when write access is requested, and read DWORD or string values only when the stored kind
 * matches. The startup-profile methods keep one string value per alias under
 * ProfileEditorStartupProfileKey in HKEY_CURRENT_USER, named by the alias GUID in braces. The
 * Guid-based set and remove broadcast StartupProfileChanged after each write.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using Zalvazo.CustomArgs;


namespace Zalvazo {
  public static class Registry {
    public static RegistryKey Open(KeyType keyType, string key, bool writable) {
      // Leading and trailing backslashes are trimmed, so "\Software\X\" becomes "Software\X"; when
      // writable, CreateSubKey opens or creates the key for writing, otherwise OpenSubKey opens it
      // read-only and yields null when it is absent.
      key = key.Trim('\\');
      // A KeyType outside the four named values gives a null root, and the next line then throws
      // NullReferenceException.
      var root = RegistryKeyForType(keyType);
      return writable ? root.CreateSubKey(key) : root.OpenSubKey(key);
    }

    /// <summary>
    /// Same as Open with KeyType.CurrentUser.
    /// </summary>
    public static RegistryKey OpenKey(string key, bool writable) {
      key = key.Trim('\\');

      return writable ? Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key) : Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key);
    }

    /// <summary>
    /// Same as Open with KeyType.ClassesRoot.
    /// </summary>
    public static RegistryKey OpenClassesRootKey(string key, bool writable) {
      key = key.Trim('\\');

      return writable ? Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(key) : Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(key);
    }

    /// <summary>
    /// Sets value and returns true only for an existing REG_DWORD; a null key, a missing name or
    /// any other kind returns false and leaves value unchanged.
    /// </summary>
    public static bool GetInt(RegistryKey key, string name, ref int value) {
      if (key == null) return false;
      object v = key.GetValue(name);
      if (v != null) {
        // Custom check to make sure pre-existing REG_SZ value types
        // don't get returned as null.
        if (key.GetValueKind(name) == RegistryValueKind.DWord) {
          value = (int)v;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Same rule as GetInt, applied to REG_SZ; REG_EXPAND_SZ and REG_MULTI_SZ values also return
    /// false.
    /// </summary>
    public static bool GetString(RegistryKey key, string name, ref string value) {
      if (key == null) return false;
      object v = key.GetValue(name);
      if (v != null) {
        // Custom check to make sure pre-existing REG_SZ value types
        // don't get returned as null.
        if (key.GetValueKind(name) == RegistryValueKind.String) {
          value = (string)v;
          return true;
        }
      }
      return false;
    }

    public static bool GetStartupProfile(Guid alias, ref string profile) {
      // Format "B" yields the 38-character braced, hyphenated form that names the value.
      string valueName = alias.ToString("B");
      // The key is opened read-only and is null when the path does not exist; GetString then
      // returns false, and using skips Dispose for null.
      using (RegistryKey key = OpenKey(ProfileEditorStartupProfileKey, false)) {
        return GetString(key, valueName, ref profile);
      }
    }

    public static bool SetStartupProfile(Guid alias, string profile) {
      // An empty GUID is rejected before the key is opened, so nothing is written or broadcast for
      // it.
      if (alias == Guid.Empty)
        return false;
      RegistryKey key = OpenKey(ProfileEditorStartupProfileKey, true);

      string valueName = alias.ToString("B");
      // A string argument is stored as REG_SZ, the kind GetString accepts; an existing value for
      // the alias is overwritten.
      key.SetValue(valueName, profile);
      key.Flush();

      // Listeners are told only after Flush returns.
      ProfileEvents.EventsInstance.Events.StartupProfileChanged.Broadcast(new StartupProfileChangedEventArgs(alias, profile));
      return true;
    }

    public static bool RemoveStartupProfile(Guid alias) {
      if (alias == Guid.Empty)
        return false;
      RegistryKey key = OpenKey(ProfileEditorStartupProfileKey, true);

      string valueName = alias.ToString("B");
      // With throwOnMissingValue false, removing an alias that has no value still flushes and
      // broadcasts, with a null profile.
      key.DeleteValue(valueName, false);
      key.Flush();

      ProfileEvents.EventsInstance.Events.StartupProfileChanged.Broadcast(new StartupProfileChangedEventArgs(alias, null));
      return true;
    }

    /// <summary>
    /// Deletes every value whose string equals filename, ignoring case under the invariant culture,
    /// whatever alias it belongs to; it broadcasts nothing, and a null or empty filename returns at
    /// once.
    /// </summary>
    public static void RemoveStartupProfile(string filename) {
      if (string.IsNullOrEmpty(filename))
        return;
      RegistryKey key = OpenKey(ProfileEditorStartupProfileKey, true);

      string value = null;
      string[] names = key.GetValueNames();
      for (int i = 0; i < names.Length; ++i) {
        // Non-string values fail GetString and are skipped; value is compared only after a true
        // return.
        if (GetString(key, names[i], ref value)) {
          if (string.Compare(value, filename, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
            key.DeleteValue(names[i], false);
            key.Flush();
          }
        }
      }
    }

    #region Private Methods

    private static RegistryKey RegistryKeyForType(KeyType keyType) {
      switch (keyType) {
        case KeyType.LocalMachine:
          return Microsoft.Win32.Registry.LocalMachine;
        case KeyType.CurrentUser:
          return Microsoft.Win32.Registry.CurrentUser;
        case KeyType.ClassesRoot:
          return Microsoft.Win32.Registry.ClassesRoot;
        case KeyType.CurrentConfig:
          return Microsoft.Win32.Registry.CurrentConfig;
      }
      // Reached only for a KeyType outside the four cases.
      return null;
    }

    #endregion

    /// <summary>
    /// The startup profiles and locale settings live under the GalraZo key, not under the
    /// ProfileEditor key.
    /// </summary>
    public const string GalraZoRootKey = @"Software\GalraZo";
    public const string ProfileEditorRegKey = @"Software\Zalvazo\ProfileEditor";
    /// <summary>
    /// Every startup-profile method here opens this path under HKEY_CURRENT_USER through OpenKey.
    /// </summary>
    public const string ProfileEditorStartupProfileKey = @"Software\GalraZo\Configuration\StartupProfiles";
    public const string LocalizationKey = @"Software\GalraZo\Configuration";

    public const string SeedCopyRegString = "AlwaysCopySeedCommand";
    public const string LocalizationRegString = "Locale";

    public enum KeyType {
      LocalMachine,
      CurrentUser,
      ClassesRoot,
      CurrentConfig,
    }
  }
}
