/*
 * Reads, updates and removes named string settings, with a separate call to save them.
 */
namespace pelsaZo.Framework.Services.Interfaces {
    public interface IConfigurationService {
        string GetSetting(string name);
        void UpdateSetting(string name, string value);
        void SaveSettings();
        void RemoveSetting(string setting);
    }
}
