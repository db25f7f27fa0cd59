/*
 * A window that serves as its own binding source, closes from a click handler, and sets a fixed
 * dark background once loaded.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Interactivity;
using Avalonia.Media;

namespace WelriVik.Views
{
    public partial class DiscoveryHelpWindow : Window
    {
        public DiscoveryHelpWindow()
        {
            InitializeComponent();
            // Bindings on this window resolve against the window's own members.
            DataContext = this;
        }

        private void OnCloseClick(object? sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnLoaded(RoutedEventArgs e)
        {
            // The base handler runs first, and the background is assigned after it.
            base.OnLoaded(e);

            // Ensure dark background for help window
            Background = new SolidColorBrush(Color.Parse("#1E1E1E"));
        }
    }
}
