/*
 * Opens registry keys in one of three hives, chosen through a local enum. OpenRegistryKey,
 * GetFirstSubKey and CreateRegistryKey pick the registry view from the OS bitness, so a 32-bit
 * process on 64-bit Windows still reaches the 64-bit keys. OpenRegistryKey86 always uses the
 * 32-bit view. Keys returned to callers are theirs to close.
 */
using System;
using Microsoft.Win32;

namespace FineReader.Setup.UI
{
    internal static class RegistryWrap
    {
        public enum KeyLocation
        {
            LocalMachine,
            CurrentUser,
            ClassesRoot
        }

        /// <summary>
        /// Returns null when subKey does not exist, which is how RegistryKey.OpenSubKey reports a
        /// missing key. With writable false the key is read-only.
        /// </summary>
        public static RegistryKey OpenRegistryKey(KeyLocation location, string subKey, bool writable = false)
        {
            return OpenBaseKey(location).OpenSubKey(subKey, writable);
        }

        public static RegistryKey OpenRegistryKey86(KeyLocation location, string subKey, bool writable = false)
        {
            return OpenBaseKey86(location).OpenSubKey(subKey, writable);
        }

        /// <summary>
        /// Returns the first name GetSubKeyNames yields, or the empty string when the key has no
        /// subkeys. The subKey must exist, because the opened key is used without a null check.
        /// </summary>
        public static string GetFirstSubKey(KeyLocation location, string subKey)
        {
            RegistryKey key = OpenBaseKey(location).OpenSubKey(subKey, false);
            var keys = key.GetSubKeyNames();
            // The key is closed before returning; the names array it produced stays usable
            // afterwards.
            key.Close();

            return keys.Length == 0 ? "" : keys[0];
        }

        public static RegistryKey CreateRegistryKey(KeyLocation location, string subKey, bool writable = false)
        {
            // Opens the key if it exists and creates it, along with any missing parents, if it
            // does not.
            return OpenBaseKey(location).CreateSubKey(subKey, writable);
        }

        private static RegistryKey OpenBaseKey(KeyLocation location)
        {
            RegistryHive hive;
            switch (location)
            {
                case KeyLocation.LocalMachine:
                    hive = RegistryHive.LocalMachine;
                    break;
                case KeyLocation.CurrentUser:
                    hive = RegistryHive.CurrentUser;
                    break;
                case KeyLocation.ClassesRoot:
                    hive = RegistryHive.ClassesRoot;
                    break;                
                default:
                    // Reached only for a value cast into KeyLocation that none of the three cases
                    // names.
                    throw new ArgumentOutOfRangeException(nameof(location), location, null);
            }

            // On a 64-bit OS the native 64-bit view is used even from a 32-bit process. On a
            // 32-bit OS, Registry32 is the only view there is.
            return RegistryKey.OpenBaseKey(hive, System.Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
        }

        private static RegistryKey OpenBaseKey86(KeyLocation location)
        {
            RegistryHive hive;
            switch (location)
            {
                case KeyLocation.LocalMachine:
                    hive = RegistryHive.LocalMachine;
                    break;
                case KeyLocation.CurrentUser:
                    hive = RegistryHive.CurrentUser;
                    break;
                case KeyLocation.ClassesRoot:
                    hive = RegistryHive.ClassesRoot;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(location), location, null);
            }

            // Always the 32-bit view, so on 64-bit Windows a path under HKLM\SOFTWARE resolves to
            // the WOW6432Node branch.
            return RegistryKey.OpenBaseKey(hive, RegistryView.Registry32);
        }
    }
}
