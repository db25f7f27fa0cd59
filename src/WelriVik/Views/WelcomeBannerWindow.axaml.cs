/*
 * Shows a banner window that closes itself fifteen seconds after opening, while a one-second UI
 * timer counts down on screen and a separate delayed task performs the close. Opening records a
 * run through the settings service. A shared cancellation source lets the close button or window
 * closing stop the pending close. Buttons open web pages.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using WelriVik.Services;

namespace WelriVik.Views;

public partial class WelcomeBannerWindow : Window
{
    private readonly ISettingsService _settingsService;
    private readonly DispatcherTimer _countdownTimer;
    /// <summary>
    /// Matches the 15-second auto-close delay; the first tick shows 14.
    /// </summary>
    private int _remainingSeconds = 15;
    private CancellationTokenSource? _cancellationTokenSource;

    public WelcomeBannerWindow(ISettingsService settingsService)
    {
        _settingsService = settingsService;
        
        InitializeComponent();
        
        // Setup countdown timer
        _countdownTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(1)
        };
        _countdownTimer.Tick += OnCountdownTick;
        
        // Setup event handlers
        Opened += OnWindowOpened;
    }

    /// <summary>
    /// The close button appears only when the settings service allows it; any missing control is
    /// skipped.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        
        var visitWebsiteButton = this.FindControl<Button>("VisitWebsiteButton");
        if (visitWebsiteButton != null)
            visitWebsiteButton.Click += OnVisitWebsiteClick;
        
        var closeButton = this.FindControl<Button>("CloseButton");
        if (closeButton != null)
        {
            closeButton.Click += OnCloseButtonClick;
            closeButton.IsVisible = _settingsService.CanCloseBanner;
        }
        
        // Setup solution link handlers
        var genetecButton = this.FindControl<Button>("GenetecButton");
        if (genetecButton != null)
            genetecButton.Click += (s, e) => OpenUrl("https://www.zentra.example/genetec-integration");
            
        var trafficButton = this.FindControl<Button>("TrafficButton");
        if (trafficButton != null)
            trafficButton.Click += (s, e) => OpenUrl("https://www.zentra.example/ai-traffic");
            
        var publicEyeButton = this.FindControl<Button>("PublicEyeButton");
        if (publicEyeButton != null)
            publicEyeButton.Click += (s, e) => OpenUrl("https://www.zentra.example/public-eye");
            
        var secureBridgeButton = this.FindControl<Button>("SecureBridgeButton");
        if (secureBridgeButton != null)
            secureBridgeButton.Click += (s, e) => OpenUrl("https://www.zentra.example/secure-bridge");
    }

    private void OnWindowOpened(object? sender, EventArgs e)
    {
        // Created on open so the close button and OnClosed can cancel the pending delayed close.
        _cancellationTokenSource = new CancellationTokenSource();
        _countdownTimer.Start();
        
        // Increment run count
        _settingsService.IncrementBannerRunCount();
        
        // Auto-close after 15 seconds
        Task.Delay(TimeSpan.FromSeconds(15), _cancellationTokenSource.Token)
            .ContinueWith(_ =>
            {
                if (!_cancellationTokenSource.Token.IsCancellationRequested)
                {
                    // The continuation runs off the UI thread, so Close is marshalled back to it.
                    Dispatcher.UIThread.Invoke(() => Close());
                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
    }

    private void OnCountdownTick(object? sender, EventArgs e)
    {
        _remainingSeconds--;
        var countdownText = this.FindControl<TextBlock>("CountdownText");
        if (countdownText != null)
        {
            // After 15 ticks the count reaches 0, which shows "Closing..." and stops the timer.
            if (_remainingSeconds > 0)
            {
                countdownText.Text = $"This window will close in {_remainingSeconds} seconds";
            }
            else
            {
                countdownText.Text = "Closing...";
                _countdownTimer.Stop();
            }
        }
    }

    private void OnCloseButtonClick(object? sender, RoutedEventArgs e)
    {
        _cancellationTokenSource?.Cancel();
        Close();
    }

    private void OnVisitWebsiteClick(object? sender, RoutedEventArgs e)
    {
        OpenUrl("https://www.zentra.example");
    }
    
    private void OpenUrl(string url)
    {
        try
        {
            // Shell execute hands the URL to the system's default handler.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });
        }
        catch (Exception ex)
        {
            // Failures are only written to the console.
            Console.WriteLine($"Failed to open URL {url}: {ex.Message}");
        }
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        _countdownTimer.Stop();
        _cancellationTokenSource?.Cancel();
        _cancellationTokenSource?.Dispose();
    }
}
