using System;
using System.IO;
using System.Text.Json;

namespace WelriVik.Services
{
    /// <summary>
    /// Application settings that the windows read and change
    /// </summary>
    public interface ISettingsService
    {
        bool CanCloseBanner { get; }
        void IncrementBannerRunCount();
    }

    /// <summary>
    /// Keeps the settings in settings.json in the user's application-data folder, so they survive a
    /// restart.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Holds settings.json and users.json.
        /// </summary>
        public static string SettingsFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "WelriVik");

        private static string SettingsPath => Path.Combine(SettingsFolder, "settings.json");

        private readonly AppSettings _settings;

        public SettingsService()
        {
            _settings = File.Exists(SettingsPath)
                ? JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(SettingsPath)) ?? new AppSettings()
                : new AppSettings();
        }

        /// <summary>
        /// The first start sits through the banner's countdown; once it has been shown it may be
        /// closed.
        /// </summary>
        public bool CanCloseBanner => _settings.BannerRunCount > 0;

        public void IncrementBannerRunCount()
        {
            _settings.BannerRunCount++;
            Directory.CreateDirectory(SettingsFolder);
            File.WriteAllText(SettingsPath, JsonSerializer.Serialize(_settings));
        }

        private class AppSettings
        {
            public int BannerRunCount { get; set; }
        }
    }
}
