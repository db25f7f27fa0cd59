using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Avalonia;
using Avalonia.Headless;
using Avalonia.Threading;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(WelriVik.Tests.TestApp))]
// The messenger's state is static and its deliveries run on the one UI thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelriVik.Tests
{
    public static class TestApp
    {
        public static AppBuilder BuildAvaloniaApp() =>
            AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

        /// <summary>
        /// Settings, users.json, exports and recordings go to a fresh home folder, not the user's.
        /// </summary>
        [ModuleInitializer]
        public static void UseTemporaryHome()
        {
            var home = Path.Combine(Path.GetTempPath(), "welrivik-tests-" + Guid.NewGuid().ToString("N"));
            // Exports and recordings go to the Documents folder.
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        }

        /// <summary>
        /// Runs the dispatcher's jobs until the condition holds or the time is up.
        /// </summary>
        public static bool RunJobsUntil(Func<bool> condition, int timeoutMs = 5000)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.ElapsedMilliseconds > timeoutMs) return false;
                Dispatcher.UIThread.RunJobs();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// The messenger drops the tenth message of one type within one second, so a test that
        /// counts deliveries starts after a second's pause.
        /// </summary>
        public static void Pause() => RunJobsUntil(() => false, 1100);

        /// <summary>
        /// Every view model of every test hears a selection; a disconnect afterwards stops the
        /// dashboards' status-log updates, which would otherwise keep the log's rate limit busy.
        /// </summary>
        public static void Disconnect(IMessengerService messenger)
        {
            messenger.Send(new CameraDisconnectMessage());
            RunJobsUntil(() => false, 100);
        }
    }
}
