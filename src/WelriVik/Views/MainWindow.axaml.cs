using Avalonia.Controls;
using Avalonia.Interactivity;
using WelriVik.ViewModels;

namespace WelriVik.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private async void OnManualPrefixScanClick(object? sender, RoutedEventArgs e)
        {
            var dialog = new ManualPrefixScanWindow();
            await dialog.ShowDialog(this);
            if (dialog.DialogResult && DataContext is MainWindowViewModel viewModel)
            {
                await viewModel.ScanRangesAsync(dialog.NetworkRanges);
            }
        }

        private void OnDiscoveryHelpClick(object? sender, RoutedEventArgs e)
        {
            new DiscoveryHelpWindow().ShowDialog(this);
        }
    }
}
