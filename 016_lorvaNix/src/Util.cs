using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace lorvaNix
{
    /// <summary>
    /// Settings read from a program's config file, and work folders and files built from a root, a sub path and a name. Paths may
    /// be written with backslashes; they are turned into this system's separator.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Returns the appSettings value of key in configFile, or null when the file or the key is missing.
        /// </summary>
        public static string GetAppSetting(string configFile, string key)
        {
            return FindSetting(Load(configFile), key)?.Attribute("value")?.Value;
        }

        /// <summary>
        /// Returns the value of key, or defaultValue when it is missing; with addMissing the default is written to the file.
        /// </summary>
        public static string GetAppSetting(string configFile, string key, string defaultValue, bool addMissing)
        {
            return GetAppSetting(configFile, key, key, defaultValue, addMissing);
        }

        /// <summary>
        /// Same as the four-argument form; description is written as a comment above a setting that is added.
        /// </summary>
        public static string GetAppSetting(string configFile, string key, string description, string defaultValue, bool addMissing)
        {
            XDocument doc = Load(configFile);
            XElement setting = FindSetting(doc, key);
            if (setting != null)
            {
                return setting.Attribute("value")?.Value;
            }

            if (addMissing && doc != null && defaultValue != null)
            {
                XElement appSettings = doc.Root.Element("appSettings");
                if (appSettings == null)
                {
                    appSettings = new XElement("appSettings");
                    doc.Root.Add(appSettings);
                }
                appSettings.Add(new XComment(description), new XElement("add", new XAttribute("key", key), new XAttribute("value", defaultValue)));
                doc.Save(configFile);
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the value of key as a number, or defaultValue when it is missing or not a whole number.
        /// </summary>
        public static int GetAppIntSetting(string configFile, string key, int defaultValue)
        {
            int value;
            return int.TryParse(GetAppSetting(configFile, key), out value) ? value : defaultValue;
        }

        private static XDocument Load(string configFile)
        {
            if (string.IsNullOrWhiteSpace(configFile) || !File.Exists(configFile))
            {
                return null;
            }
            return XDocument.Load(configFile);
        }

        private static XElement FindSetting(XDocument doc, string key)
        {
            return doc?.Root?.Element("appSettings")?.Elements("add").FirstOrDefault(e => (string)e.Attribute("key") == key);
        }

        /// <summary>
        /// Joins root, subPath and fileName; the folder is created unless createFolder is false. With an empty fileName the
        /// folder itself is returned.
        /// </summary>
        public static string CreatePath(string root, string subPath, string fileName, bool createFolder = true)
        {
            string folder = Local(Path.Combine(root ?? string.Empty, Local(subPath ?? string.Empty)));
            if (createFolder && !string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return string.IsNullOrEmpty(fileName) ? folder : Path.Combine(folder, Local(fileName));
        }

        /// <summary>
        /// Makes path an empty folder, deleting what it holds, and returns it.
        /// </summary>
        public static string ClearPath(string path)
        {
            path = Local(path);
            DirectoryInfo folder = new DirectoryInfo(path);
            if (folder.Exists)
            {
                folder.Delete(true);
            }
            folder.Create();
            return path;
        }

        /// <summary>
        /// Makes root\subPath an empty folder and returns it.
        /// </summary>
        public static string ClearPath(string root, string subPath)
        {
            return ClearPath(CreatePath(root, subPath, string.Empty, false));
        }

        /// <summary>
        /// Returns folder\fileName after deleting any file of that name; the folder is created.
        /// </summary>
        public static string ClearFile(string folder, string fileName)
        {
            return ClearFile(CreatePath(folder, string.Empty, fileName));
        }

        /// <summary>
        /// Deletes the file at path if it exists and returns the path.
        /// </summary>
        public static string ClearFile(string path)
        {
            path = Local(path);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            return path;
        }

        /// <summary>
        /// Returns the environment variable, or an empty string when it is not set.
        /// </summary>
        public static string GetEnv(string name)
        {
            return Environment.GetEnvironmentVariable(name) ?? string.Empty;
        }

        private static string Local(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }
}
