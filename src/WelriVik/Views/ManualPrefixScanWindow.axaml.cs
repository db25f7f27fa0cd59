/*
 * Collects network ranges typed one per line, keeps those shaped as address/prefix, and exposes
 * them with a success flag that the caller reads after the window closes. Empty input closes the
 * window with the flag still false, and cancelling resets it to false.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using System;
using System.Collections.Generic;
using System.Net;

namespace WelriVik.Views
{
    public partial class ManualPrefixScanWindow : Window
    {
        public List<string> NetworkRanges { get; private set; } = new List<string>();
        public bool DialogResult { get; private set; } = false;

        public ManualPrefixScanWindow()
        {
            InitializeComponent();
        }

        protected override void OnLoaded(RoutedEventArgs e)
        {
            base.OnLoaded(e);
            
            // Set the window background color
            this.Background = new Avalonia.Media.SolidColorBrush(Avalonia.Media.Color.Parse("#1E1E1E"));
            
            // Focus on the input field
            NetworkRangesTextBox.Focus();
        }

        private void OnStartScanClick(object? sender, RoutedEventArgs e)
        {
            var input = NetworkRangesTextBox.Text?.Trim();
            if (string.IsNullOrEmpty(input))
            {
                Close();
                return;
            }

            // Splitting on both CR and LF covers either line-ending style, and RemoveEmptyEntries
            // drops blank lines.
            var lines = input.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var validRanges = new List<string>();

            foreach (var line in lines)
            {
                var trimmed = line.Trim();
                if (!string.IsNullOrEmpty(trimmed) && IsValidCidr(trimmed))
                {
                    validRanges.Add(trimmed);
                }
            }

            // When no line is valid, the window stays open with nothing changed, so the user can
            // edit the text.
            if (validRanges.Count > 0)
            {
                NetworkRanges = validRanges;
                DialogResult = true;
                Close();
            }
        }

        private void OnCancelClick(object? sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private bool IsValidCidr(string cidr)
        {
            try
            {
                var parts = cidr.Split('/');
                if (parts.Length != 2) return false;

                if (!IPAddress.TryParse(parts[0], out _)) return false;
                if (!int.TryParse(parts[1], out var prefix)) return false;
                // The same 0 to 32 bound applies whatever address family was parsed.
                return prefix >= 0 && prefix <= 32;
            }
            catch
            {
                return false;
            }
        }
    }
}
