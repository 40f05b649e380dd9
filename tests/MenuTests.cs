using System.IO;
using Xunit;
using static Tests.Player;

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void ChoosingAnotherPlayerAppliesTheirSettings()
        {
            var home = NewHome();
            Play(home);
            WriteProfile(home, "Anna", "{\"PlayerName\":\"Anna\",\"SoundVolume\":0.5,\"MusicVolume\":0.25,\"SystemCursor\":true,\"FullScreen\":false}");
            var output = Play(home, "click ProfilesButton", "show", "click Player0", "click ChoosePlayer", "show");
            Assert.Contains("Player1 on", output);
            Assert.Contains("sound volume: 0.5\nmusic volume: 0.25\ncursor: system\nscreen: window", output);
            Assert.Contains("PlayerName \"Anna\"", output.Substring(output.LastIndexOf("-- scene")));
            Assert.DoesNotContain("ProfilesPanel", output.Substring(output.LastIndexOf("-- scene")));
            Assert.Equal("Anna", File.ReadAllText(Path.Combine(home, ".config", "Game", "active")));
        }
    }
}
