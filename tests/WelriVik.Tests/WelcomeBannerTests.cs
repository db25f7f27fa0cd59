using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using WelriVik.Services;
using WelriVik.Views;
using Xunit;

namespace WelriVik.Tests
{
    public class WelcomeBannerTests
    {
        [AvaloniaFact]
        public void CloseButton_ShowsFromTheSecondStart_AndClosesTheBanner()
        {
            // The tests' home folder starts with no settings file.
            var first = new WelcomeBannerWindow(new SettingsService());
            Assert.False(first.FindControl<Button>("CloseButton")!.IsVisible);
            first.Show();
            first.Close();

            // A new SettingsService reads the run count back from the settings file.
            var second = new WelcomeBannerWindow(new SettingsService());
            var closeButton = second.FindControl<Button>("CloseButton")!;
            Assert.True(closeButton.IsVisible);
            second.Show();
            closeButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Assert.False(second.IsVisible);
        }
    }
}
