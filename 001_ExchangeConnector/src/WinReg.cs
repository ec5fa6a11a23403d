/*
 * Reads and writes string values under keys in HKEY_LOCAL_MACHINE. A missing key or value is
 * reported as an empty string on read and as false on write, instead of throwing.
 */
using System;

namespace ExchangeConnector
{
    class WinReg
    {
        public static string ReadRegistry(string KeyPath, string KeyName)
        {
            Microsoft.Win32.RegistryKey RegHKLM = Microsoft.Win32.Registry.LocalMachine;
            // The key is opened read-only, and OpenSubKey returns null when the key does not
            // exist.
            Microsoft.Win32.RegistryKey RegistryKeyOpened = RegHKLM.OpenSubKey(KeyPath, false);

            string Value = String.Empty;

            try
            {
                // A missing key or value causes a NullReferenceException here.
                Value = RegistryKeyOpened.GetValue(KeyName).ToString();

                RegistryKeyOpened.Close();
                RegHKLM.Close();
            }
            catch (NullReferenceException)
            {
                //Nothing to do... value null
                if (RegistryKeyOpened != null) RegistryKeyOpened.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            RegistryKeyOpened = null;
            RegHKLM = null;

            return Value;
        }

        public static bool WriteInRegistry(string KeyPath, string KeyName, string Value)
        {
            Microsoft.Win32.RegistryKey RegHKLM = Microsoft.Win32.Registry.LocalMachine;
            // The key is opened writable. A missing key gives null, so SetValue throws
            // NullReferenceException and the method returns false; other exceptions propagate to
            // the caller.
            Microsoft.Win32.RegistryKey RegistryKeyOpened = RegHKLM.OpenSubKey(KeyPath, true);

            try
            {
                // Passing a string stores the value as a registry string, replacing any existing
                // value of that name.
                RegistryKeyOpened.SetValue(KeyName, Value);
            }
            catch (NullReferenceException)
            {
                return false;
            }

            RegistryKeyOpened.Close();
            RegistryKeyOpened = null;
            RegHKLM.Close();
            RegHKLM = null;

            return true;
        }
    }
}
