using System.Threading.Tasks;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using WelriVik.Services;
using Xunit;

namespace WelriVik.Tests
{
    public class MessengerServiceTests
    {
        // Each test has its own message type, so the static subscriber lists and rate counters of
        // one test don't reach another.
        private class FromWorker { }
        private class Repeated { }
        private class Burst { }
        private class Steady { }

        [AvaloniaFact]
        public void Send_FromAWorkerThread_DeliversOnTheUiThread()
        {
            var messenger = new MessengerService();
            bool? onUiThread = null;
            messenger.Subscribe<FromWorker>(_ => onUiThread = Dispatcher.UIThread.CheckAccess());

            Task.Run(() => messenger.Send(new FromWorker())).Wait();

            Assert.Null(onUiThread);
            Assert.True(TestApp.RunJobsUntil(() => onUiThread != null));
            Assert.True(onUiThread);
        }

        [AvaloniaFact]
        public void Subscribe_TheSameHandlerTwice_DeliversOnce()
        {
            var messenger = new MessengerService();
            var count = 0;
            void Handler(Repeated _) => count++;
            messenger.Subscribe<Repeated>(Handler);
            messenger.Subscribe<Repeated>(Handler);

            messenger.Send(new Repeated());
            TestApp.RunJobsUntil(() => false, 200);

            Assert.Equal(1, count);
        }

        [AvaloniaFact]
        public void Send_TenInARow_DropsTheTenth()
        {
            var messenger = new MessengerService();
            var count = 0;
            messenger.Subscribe<Burst>(_ => count++);

            for (int i = 0; i < 10; i++)
            {
                messenger.Send(new Burst());
            }
            TestApp.RunJobsUntil(() => false, 200);

            Assert.Equal(9, count);
        }

        [AvaloniaFact]
        public void Send_SteadilyUnderTenASecond_DeliversEveryMessage()
        {
            var messenger = new MessengerService();
            var count = 0;
            messenger.Subscribe<Steady>(_ => count++);

            for (int i = 0; i < 11; i++)
            {
                messenger.Send(new Steady());
                TestApp.RunJobsUntil(() => false, 120);
            }

            Assert.Equal(11, count);
        }
    }
}
