/*
 * Reads and writes app-wide settings held in the Xamarin.Forms Application.Current.Properties
 * dictionary. Each read falls back to the caller's default when the key is absent or the lookup
 * throws. Writes only change the in-memory dictionary. SaveCurrentPropertiesAsync must be called
 * afterwards for the values to be written to storage.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Jalrevio.Scanner.NeroSimple.Utils
{
    public static class PreferencesManager
    {
        /// <summary>
        /// If the stored value cannot be cast to TValueType, the default is returned. For example,
        /// a boxed int read as double throws InvalidCastException, so the default comes back.
        /// </summary>
        public static TValueType GetKeyValue<TValueType>(string keyName, TValueType defaultValue)
        {
            try { return (TValueType)GetKeyValue(keyName, (object)defaultValue); }
            catch (Exception) { return defaultValue; }
        }

        public static object GetKeyValue(string keyName, object defaultValue = null)
        {
            try
            {
                if (Application.Current.Properties.ContainsKey(keyName))
                    return Application.Current.Properties[keyName];

                return defaultValue;
            }
            catch (Exception) { return defaultValue; }
        }

        /// <summary>
        /// Unlike the getters, this has no try/catch, so any exception from Properties reaches the
        /// caller.
        /// </summary>
        public static void AddOrUpdateKeyValue(string keyName, object value)
        {
            if (!Application.Current.Properties.ContainsKey(keyName))
                Application.Current.Properties.Add(keyName, value);
            else
                Application.Current.Properties[keyName] = value;
        }


        /// <summary>
        /// Writes only when the key is missing, so a value that is already stored, even one saved
        /// earlier, is never overwritten.
        /// </summary>
        public static void InitializeKeyValue(string keyName, object value)
        {
            if (!Application.Current.Properties.ContainsKey(keyName))
            {
                Application.Current.Properties.Add(keyName, value);
            }
        }

        public static async Task SaveCurrentPropertiesAsync()
        {
            await Application.Current.SavePropertiesAsync();
        }
    }
}
