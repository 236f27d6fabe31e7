/*
 * Reads and writes appSettings entries in the executable's config file through one Configuration
 * object that all instances share. Changes made by UpdateSetting stay in memory until SaveSettings
 * writes the file, but RemoveSetting writes the file immediately. After each write the section is
 * refreshed, so later ConfigurationManager reads see the new values.
 */
using System.Configuration;
using System.Linq;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Framework.Services {
	public class ConfigurationService : IConfigurationService {
		static Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

		static Configuration GetAppConfig() {
			if (config == null) {
				config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			}
			return config;
		}

		public string GetSetting(string name) {
			var config = GetAppConfig();
			// A missing key returns string.Empty, which looks the same as a key stored with an
			// empty value.
			if (config.AppSettings.Settings.AllKeys.Contains(name)) {
				return config.AppSettings.Settings[name].Value;
			}
			return string.Empty;
		}

		public void UpdateSetting(string name, string value) {
			var config = GetAppConfig();
			if (config.AppSettings.Settings.AllKeys.Contains(name)) {
				config.AppSettings.Settings[name].Value = value;
			} else {
				config.AppSettings.Settings.Add(new KeyValueConfigurationElement(name, value));
			}
		}

		public void SaveSettings() {
			GetAppConfig().Save();
			ConfigurationManager.RefreshSection("appSettings");
		}

		public void RemoveSetting(string setting) {
			Configuration config = GetAppConfig();
			config.AppSettings.Settings.Remove(setting);
			config.Save();
			ConfigurationManager.RefreshSection("appSettings");
		}
	}
}
