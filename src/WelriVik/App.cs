using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using CompiledAvaloniaXaml;
using WelriVik.Converters;
using WelriVik.Services;
using WelriVik.ViewModels;
using WelriVik.Views;

namespace WelriVik
{
    public class App : Application
    {
        public override void Initialize()
        {
            RequestedThemeVariant = ThemeVariant.Dark;
            Styles.Add(new FluentTheme());
            var modernTheme = new Styles();
            // The generated builder does not use its service provider.
            ModernThemeBuilder.PopulateTheme(null!, modernTheme);
            Styles.Add(modernTheme);
            Resources["BoolToColorConverter"] = new BoolToColorConverter();
        }

        public override void OnFrameworkInitializationCompleted()
        {
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                // One messenger and one settings service for the whole program.
                var messenger = new MessengerService();
                var settings = new SettingsService();
                var mainWindow = new MainWindow { DataContext = new MainWindowViewModel(messenger) };
                mainWindow.Opened += (_, _) => new WelcomeBannerWindow(settings).Show(mainWindow);
                desktop.MainWindow = mainWindow;
            }

            base.OnFrameworkInitializationCompleted();
        }
    }
}
