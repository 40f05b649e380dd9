/*
 * Drives the host's menu scene end to end through Player's Play and WriteProfile. Several tests
 * run the host more than once in the same home, writing profile and active files between runs, and
 * then check that settings, deletions and results last from one run to the next. LastScreen picks
 * out the final printed screen, so a check can look at the state after the last command without
 * counting shows. File checks read the Profiles folder under .config and the Documents folder
 * under the temporary home.
 */
using System.IO;
using Xunit;
using static Tests.Player;

namespace Tests
{
    /// <summary>
    /// Every test starts from NewHome, so profiles and saved files begin empty.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// The text is cut from the last "-- scene" marker; if the output has no marker,
        /// LastIndexOf returns -1 and Substring throws.
        /// </summary>
        private static string LastScreen(string output) => output.Substring(output.LastIndexOf("-- scene"));

        /// <summary>
        /// The host's first run sets up its own profile before Anna's is added beside it.
        /// </summary>
        [Fact]
        public void ChoosingAnotherPlayerAppliesTheirSettings()
        {
            var home = NewHome();
            // A run with no commands lets the host set up the fresh home before a second profile
            // is written into it.
            Play(home);
            // Every setting here differs from the defaults, so each applied line is visible.
            WriteProfile(home, "Anna", "{\"PlayerName\":\"Anna\",\"SoundVolume\":0.5,\"MusicVolume\":0.25,\"SystemCursor\":true,\"FullScreen\":false}");
            // Profiles are chosen by list index, and the list is shown first so the Player1 entry
            // can be checked.
            var output = Play(home, "click ProfilesButton", "show", "click Player0", "click ChoosePlayer", "show");
            Assert.Contains("Player1 on", output);
            // The settings are applied in one block, in order: sound volume, music volume, cursor,
            // then screen.
            Assert.Contains("sound volume: 0.5\nmusic volume: 0.25\ncursor: system\nscreen: window", output);
            // After the choice, the last screen names Anna and the profiles panel is closed.
            Assert.Contains("PlayerName \"Anna\"", LastScreen(output));
            Assert.DoesNotContain("ProfilesPanel", LastScreen(output));
            // A new run still starts with Anna, so the choice is stored.
            Assert.Contains("PlayerName \"Anna\"", Play(home, "show"));
        }

        /// <summary>
        /// Two profiles exist while deleting, and one remains afterwards.
        /// </summary>
        [Fact]
        public void DeletingThePlayerRemovesTheFileAndTheLastOneCannotBeDeleted()
        {
            // The Anna.json file is checked to be gone from the Profiles folder after the
            // deletion.
            var home = NewHome();
            Play(home);
            WriteProfile(home, "Anna", "{\"PlayerName\":\"Anna\"}");
            var output = Play(home, "click ProfilesButton", "show", "click Player0", "click DeletePlayer", "show");
            // While two profiles exist, the Add and Delete buttons both print without "disabled".
            Assert.Contains("AddPlayer image button\n", output);
            Assert.Contains("DeletePlayer image button\n", output);
            Assert.Contains("profile deleted: Anna", output);
            Assert.False(File.Exists(Path.Combine(home, ".config", "Game", "Profiles", "Anna.json")));
            // With one profile left, Delete is disabled and the list holds no second entry.
            Assert.Contains("DeletePlayer image button disabled", LastScreen(output));
            Assert.DoesNotContain("Player1", LastScreen(output));
        }

        /// <summary>
        /// Bob's file holds text that is not valid JSON.
        /// </summary>
        [Fact]
        public void ADamagedProfileOpensTheErrorWindowNamingThePlayer()
        {
            var home = NewHome();
            Play(home);
            // The text written here is deliberately invalid JSON, so loading the profile fails.
            WriteProfile(home, "Bob", "{ not json");
            // The active file names Bob, so the host loads his broken profile at start.
            File.WriteAllText(Path.Combine(home, ".config", "Game", "active"), "Bob");
            // The short wait gives the error window time to appear before the first show.
            var output = Play(home, "wait 0.05", "show", "click ProfileErrorOk", "show");
            Assert.Contains("ProfileErrorText \"The profile of Bob is damaged and was reset.\"", output);
            Assert.DoesNotContain("ProfileErrorPanel", LastScreen(output));
            // After the player confirms, the active file is left empty.
            Assert.Equal("", File.ReadAllText(Path.Combine(home, ".config", "Game", "active")));
        }

        /// <summary>
        /// Track2 is played then paused, Track1 is played, and the panel is closed and reopened
        /// before Track3 is saved.
        /// </summary>
        [Fact]
        public void SoundtracksPlayPauseAndSaveAfterConfirmation()
        {
            var home = NewHome();
            // The closing click on SoundtrackOk is what writes the file.
            var output = Play(home, "click SoundtracksButton", "click Play2", "show", "click Play2", "click Play1",
                "click SoundtracksClose", "click SoundtracksButton", "click Save3", "show", "click SoundtrackOk");
            Assert.Contains("music: Track2\n", output);
            Assert.Contains("Play2 image pause", output);
            Assert.Contains("music: Track2\n> show", output);
            // Pausing Track2 returns the main theme, and closing the panel restores it after
            // Track1.
            Assert.Contains("> click Play2\nmusic: main_theme\n> click Play1\nmusic: Track1\n> click SoundtracksClose\nmusic: main_theme", output);
            // Saved tracks go to the Game folder under Documents in the home, which the
            // confirmation text names.
            var folder = Path.Combine(home, "Documents", "Game");
            Assert.Contains($"SoundtrackConfirmationText \"Save the track to {folder}?\"", output);
            Assert.Contains("file written: " + Path.Combine(folder, "Track3.wav"), output);
            Assert.True(File.Exists(Path.Combine(folder, "Track3.wav")));
        }

        /// <summary>
        /// The shows are: the start, one step back, one step forward, then three more steps back.
        /// </summary>
        [Fact]
        public void WallpapersScrollBothWaysAroundAndSaveTheShownOne()
        {
            var home = NewHome();
            // Saving happens on the image shown after the last three steps.
            var output = Play(home, "click WallpapersButton", "show", "click WallpaperPrevious", "show", "click WallpaperNext", "show",
                "click WallpaperPrevious", "click WallpaperPrevious", "click WallpaperPrevious", "show", "click WallpaperSave", "click WallpaperOk");
            // The image name of each show is captured so the steps can be compared.
            var shown = System.Text.RegularExpressions.Regex.Matches(output, @"WallpaperImage image (\S+)");
            // The four captures line up with the four shows.
            Assert.Equal(4, shown.Count);
            Assert.NotEqual(shown[0].Groups[1].Value, shown[1].Groups[1].Value);
            Assert.Equal(shown[0].Groups[1].Value, shown[2].Groups[1].Value);
            // Stepping back three times from the first image returns to it, and one step back gave
            // a different image, so the list wraps with exactly three wallpapers.
            Assert.Equal(shown[0].Groups[1].Value, shown[3].Groups[1].Value);
            // The saved file in Documents/Game carries the shown image's name.
            Assert.True(File.Exists(Path.Combine(home, "Documents", "Game", shown[3].Groups[1].Value)));
        }

        /// <summary>
        /// The same home is reused, so progress written between runs is carried forward.
        /// </summary>
        [Fact]
        public void WalkthroughOpensALevelOnlyOnceTheOneBeforeIsComplete()
        {
            // In a fresh home only Level1 is open.
            var home = NewHome();
            var first = Play(home, "click WalkthroughButton", "show");
            Assert.Contains("Level1 on\n        Level1Label \"Level 1\"", first);
            Assert.Contains("Level2 off disabled", first);
            Assert.Contains("LevelDescription \"The village: build the farm, save the house and reach the castle.\"", first);
            // Marking Level complete with 2 stars should unlock Level2 on the next run.
            WriteProfile(home, "Player", "{\"PlayerName\":\"Player\",\"LevelResults\":{\"Level\":{\"Complete\":true,\"StarsCount\":2}}}");
            // The walkthrough first shows Level2, the newest open level; clicking Level1 switches
            // the picture to Level1's.
            var second = Play(home, "click WalkthroughButton", "show", "click Level1", "show");
            Assert.Contains("Level2 on", second);
            Assert.Contains("Level3 off disabled", second);
            Assert.Contains("LevelImage image screenshot_level2", second);
            Assert.Contains("LevelImage image screenshot_level1", LastScreen(second));
            // Opened from the Level scene, the walkthrough selects Level1, and Level2 is off but
            // not disabled.
            var fromLevel = Play(home, "scene Level", "click WalkthroughButton", "show");
            Assert.Contains("Level1 on", fromLevel);
            Assert.Contains("Level2 off\n", fromLevel);
        }

        /// <summary>
        /// Buttons and level objects are hovered, and then the same buttons are hovered with the
        /// system cursor chosen.
        /// </summary>
        [Fact]
        public void TheCursorTurnsActiveOverButtonsUnlessTheSystemCursorIsChosen()
        {
            var home = NewHome();
            // Entering a button sets cursor_active and leaving it sets cursor_normal.
            var output = Play(home, "enter WalkthroughButton", "exit WalkthroughButton");
            Assert.Contains("> enter WalkthroughButton\ncursor: cursor_active\n> exit WalkthroughButton\ncursor: cursor_normal", output);
            // Guard1 logs a highlight where Farm logged a cursor change.
            output = Play(home, "scene Level", "click DialogClose", "click TutorialClose", "enter Farm", "exit Farm", "enter Guard1");
            Assert.Contains("> enter Farm\ncursor: cursor_active\n> exit Farm\ncursor: cursor_normal\n> enter Guard1\nhighlight", output);
            // This overwrites the host's own Player profile with one that chooses the system
            // cursor.
            WriteProfile(home, "Player", "{\"PlayerName\":\"Player\",\"SystemCursor\":true}");
            output = Play(home, "enter WalkthroughButton", "exit WalkthroughButton");
            // The system cursor is set before any command is echoed, and hovering no longer
            // changes it.
            Assert.StartsWith("cursor: system", output);
            Assert.DoesNotContain("cursor_active", output);
        }
    }
}
