using System.IO;
using WelriVik.Services;
using Xunit;

namespace WelriVik.Tests
{
    public class VlcServiceTests
    {
        [Fact]
        public void CreateMediaPlayer_ForALocalFile_EscapesTheCredentialsIntoTheAddress()
        {
            Assert.NotNull(VlcService.Instance.LibVLC);
            var file = Path.Combine(Path.GetTempPath(), "welrivik-clip.mp4");

            using var player = VlcService.Instance.CreateMediaPlayer(new System.Uri(file).AbsoluteUri, "admin", "p@ss");

            Assert.NotNull(player);
            Assert.Contains("admin:p%40ss@", player.Media!.Mrl);

            // rtsp has no default port that the address could fill in.
            using var stream = VlcService.Instance.CreateMediaPlayer("rtsp://127.0.0.1/stream", "admin", "secret");
            Assert.Equal("rtsp://admin:secret@127.0.0.1/stream", stream!.Media!.Mrl);
        }

        [Fact]
        public void RecordingPaths_UseTheCameraNameAndKeepTheDirectoryWhenItCantBeMade()
        {
            var vlc = VlcService.Instance;
            var blocker = Path.GetTempFileName();

            Assert.False(vlc.SetRecordingDirectory(Path.Combine(blocker, "recordings")));

            var path = vlc.GetRecordingFilePath("Gate/North");
            Assert.Equal(vlc.RecordingDirectory, Path.GetDirectoryName(path));
            Assert.Matches(@"^GateNorth_\d{8}_\d{6}\.mp4$", Path.GetFileName(path));
            Assert.StartsWith("Camera_", Path.GetFileName(vlc.GetRecordingFilePath()));
        }

        [Fact]
        public void TakeSnapshot_OnAPlayerThatIsNotPlaying_ReturnsNull()
        {
            using var player = VlcService.Instance.CreateMediaPlayer("rtsp://127.0.0.1:8554/stream");

            Assert.Null(VlcService.Instance.TakeSnapshot(player, "Gate"));
        }
    }
}
