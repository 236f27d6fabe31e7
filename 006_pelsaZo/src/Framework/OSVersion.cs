using Microsoft.Win32;
using System;

namespace pelsaZo.Framework
{
    /// <summary>
    /// The operating system a support ticket reports: its product name and version.
    /// </summary>
    public static class OSVersion
    {
        /// <summary>
        /// The Windows product name (for example "Windows 10 Pro"), else the platform name.
        /// </summary>
        public static string GetOSName
        {
            get
            {
                try
                {
                    using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                    {
                        var name = key == null ? null : key.GetValue("ProductName") as string;
                        if (!string.IsNullOrEmpty(name))
                        {
                            return name;
                        }
                    }
                }
                catch (Exception)
                {
                    // No registry here: the platform name below stands in.
                }
                return Environment.OSVersion.Platform.ToString();
            }
        }

        public static string GetOSVersion
        {
            get { return Environment.OSVersion.Version.ToString(); }
        }
    }
}
