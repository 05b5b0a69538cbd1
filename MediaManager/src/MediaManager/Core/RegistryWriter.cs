using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MediaManager.Core
{
    // Reads and writes the string values under BaseRegistryKey\SubKey
    public class RegistryWriter
    {
        public bool ShowError { get; set; }

        public RegistryKey BaseRegistryKey { get; set; }

        public string SubKey { get; set; }

        // null when the value is not there
        public string Read(string keyName)
        {
            try
            {
                using (RegistryKey key = BaseRegistryKey.OpenSubKey(SubKey))
                {
                    return key == null ? null : (string)key.GetValue(keyName.ToUpper());
                }
            }
            catch (Exception e)
            {
                ReportError(e, "Reading registry " + keyName.ToUpper());
                return null;
            }
        }

        public bool Write(string keyName, object value)
        {
            try
            {
                using (RegistryKey key = BaseRegistryKey.CreateSubKey(SubKey))
                {
                    key.SetValue(keyName.ToUpper(), value);
                }
                return true;
            }
            catch (Exception e)
            {
                ReportError(e, "Writing registry " + keyName.ToUpper());
                return false;
            }
        }

        private void ReportError(Exception e, string title)
        {
            if (ShowError)
            {
                MessageBox.Show(e.Message, title);
            }
        }
    }
}
