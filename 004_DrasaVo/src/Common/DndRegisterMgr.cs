using System;

namespace DrasaVo.Common
{
    /// <summary>
    /// Static helpers that store and read string values under one fixed subkey of the current
    /// user's registry hive. Every method swallows exceptions, so callers see failure only as a
    /// null read or an unchanged value.
    /// </summary>
    class DndRegisterMgr
    {
        /// <summary>
        /// These constants are value names that callers pass as keyName.
        /// </summary>
        public const string DndModeKey = "DndMode";
        public const string DefaultColorKey = "DefaultColor";
        public const string DndNeedSetCheckKey = "DndNeedSetCheck";
        public const string UserInfoKey = "UserInfoKey";

        private const string RegistryPath = @"SOFTWARE\LorvaTec";

        public static void AddRegistryKey(string keyName, string keyValue)
        {
            try
            {
                // CreateSubKey opens the subkey or creates it when absent, so this write also
                // works on first use.
                using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegistryPath))
                {
                    if (key != null)
                        key.SetValue(keyName, keyValue);
                    else
                        System.Console.WriteLine("error");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the stored value's ToString(), or null when the subkey or value is missing or
        /// any exception occurs.
        /// </summary>
        public static string ReadRegistryKey(string keyName)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryPath))
                {
                    if (key != null)
                    {
                        object itemKeyValue = key.GetValue(keyName);
                        if (itemKeyValue != null)
                            return itemKeyValue.ToString();
                        return null;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void CreateNModifyRegistryKey(string keyName, string newValue)
        {
            try
            {
                // A missing value and an empty string both take the add branch.
                if (string.IsNullOrEmpty(ReadRegistryKey(keyName)))
                    AddRegistryKey(keyName, newValue); // add
                else
                {
                    // Opened writable (second argument true) because a read-only key would make
                    // SetValue throw.
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryPath, true))
                    {
                        if (key != null)
                            key.SetValue(keyName, newValue);  // modify
                    }
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
