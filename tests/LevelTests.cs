/*
 * Drives the host's Level scenes end to end: each test pipes a command list through Player, then
 * checks the printed log and the screens printed by each show, which Screen picks out by their
 * order. Most tests use the local PlayLevel, which starts a profile for Zed in the Level scene
 * with the intro dialog already closed. A few tests call Play directly so they keep the intro or
 * the profile the host makes in a fresh home. Win is a command script that finishes the first
 * level; other tests reuse parts of it or add waits to it.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.Player;

namespace Tests
{
    /// <summary>
    /// Each test runs in its own temporary home, so no profile or result carries over from one test
    /// to another.
    /// </summary>
    public class LevelTests
    {
        /// <summary>A player who has switched the tutorials off, in the level with its intro dialog closed.</summary>
        private static string PlayLevel(string profile, params string[] commands) =>
            Player.PlayLevel(profile ?? "{\"PlayerName\":\"Zed\",\"PersistentResources\":{\"tutorial\":0}}", commands.Prepend("click DialogClose").ToArray());

        /// <summary>
        /// The order matters: the House and Rubble clicks each follow waits long enough for earlier
        /// work to finish, and the Castle click comes last so its task ends the level.
        /// </summary>
        private static readonly string[] Win =
        {
            "click TutorialClose", "click Farm", "click DialogClose", "click DialogClose", "wait 0.2", "click House", "wait 10", "click Quick",
            "click Rubble", "wait 7", "click Castle", "wait 0.2",
        };

        /// <summary>
        /// The screens here are indexed by show: 0 is before the intro closes, 1 is after it
        /// closes, and 2 is after the win.
        /// </summary>
        [Fact]
        public void TheLevelStartsWhenTheIntroClosesAndIsWonWhenItsEndTriggerFires()
        {
            // The home is kept in a variable because the saved profile is read back from it after
            // the run.
            var home = NewHome();
            // No profile is written, so the intro dialog, the tutorial and the profile named
            // Player come from the host itself.
            var output = Play(home, new[] { "scene Level", "show", "click DialogClose", "show" }.Concat(Win).Concat(new[] { "show", "click ToTheMap" }).ToArray());
            Assert.Contains("level: not started", Screen(output, 0));
            Assert.Contains("level: started", Screen(output, 1));
            // Nothing may be logged between queuing the castle task and the win sound and menu.
            Assert.Contains("task queued: BuildCastle at Castle\nsound: win\nanimation: WinMenu Show", output);
            // After the win, the level reports itself not started again, and all three stars stay
            // visible.
            var won = Screen(output, 2);
            Assert.Contains("level: not started", won);
            Assert.Contains("Star3 image none", won);
            Assert.Contains("ToTheMap", won);
            // ToTheMap leads straight to the Menu scene.
            Assert.Contains("> click ToTheMap\nscene: Menu", output);
            // The result is stored in the profile the host created, under the scene name, with the
            // star count shown on the win screen.
            Assert.Contains("\"Level\":{\"Complete\":true,\"StarsCount\":3}", File.ReadAllText(Path.Combine(home, ".config", "Game", "Profiles", "Player.json")));
        }

        /// <summary>
        /// Level2 is played with no profile written, and its intro is not closed by a helper.
        /// </summary>
        [Fact]
        public void ALevelWithoutAStartTriggerStartsAfterASecondOnceItsDialogIsClosedAndItsWinOpensTheNextLevel()
        {
            // The two shows fall at 0.8 and 1.2 seconds after the dialog closes, one on each side
            // of the one-second start.
            var output = Play(NewHome(), "scene Level2", "click DialogClose", "wait 0.8", "show", "wait 0.4", "show", "wait 10", "click Quick",
                "click ToTheMap", "click WalkthroughButton", "show");
            Assert.Contains("level: not started", Screen(output, 0));
            Assert.Contains("level: started", Screen(output, 1));
            // Here the click on Quick is the one that wins, with no task logged before the win
            // sound.
            Assert.Contains("> click Quick\nsound: win\nanimation: WinMenu Show", output);
            // The walkthrough screen after the win has Level3 switched on.
            Assert.Contains("Level3 on", Screen(output, 2));
            // With the dialog left open for 1.2 seconds the level still has not started; closing
            // the dialog starts it by the very next show.
            var dialogOpen = Play(NewHome(), "scene Level2", "wait 1.2", "show", "click DialogClose", "show");
            Assert.Contains("level: not started", Screen(dialogOpen, 0));
            Assert.Contains("level: started", Screen(dialogOpen, 1));
        }

        /// <summary>
        /// The only screen here is the one printed after the win, so index 0 is the win screen in
        /// both runs.
        /// </summary>
        [Fact]
        public void StarsFollowTheLevelTimeExceptInTimerMode()
        {
            // Take(10) ends right after "wait 7", so the 125-second wait falls just before the
            // Castle click, and Skip(10) then adds the Castle click and the final wait.
            var slow = Win.Take(10).Append("wait 125").Concat(Win.Skip(10)).Append("show").ToArray();
            // This profile sets tutorial to 1 rather than the helper's default 0. The extra 60
            // seconds after the win check that no star is lost once the level is over.
            var output = PlayLevel("{\"PlayerName\":\"Zed\",\"PersistentResources\":{\"tutorial\":1}}", slow.Append("wait 60").ToArray());
            // Only the part of the output from the win sound onward is searched, so star losses
            // before the win do not count.
            Assert.DoesNotContain("star_off", output.Substring(output.IndexOf("sound: win")));
            var won = Screen(output, 0);
            Assert.DoesNotContain("Star3", won);
            Assert.DoesNotContain("Star2", won);
            Assert.Contains("Star1 image none", won);
            // The same slow run with GameMode 1 still earns three stars.
            var timer = PlayLevel("{\"PlayerName\":\"Zed\",\"GameMode\":1,\"PersistentResources\":{\"tutorial\":1}}", slow);
            Assert.Contains("Star3 image none", Screen(timer, 0));
        }

        /// <summary>
        /// A null profile makes the local PlayLevel use its default profile, where the tutorial is
        /// off.
        /// </summary>
        [Fact]
        public void TheTimerBarEmptiesAndDropsStarsWithWarningsButNotInTutorialMode()
        {
            // The first show comes at 29 seconds. The next two waits reach 31 and then 61 seconds,
            // passing the warning and then the loss of a star.
            var output = PlayLevel(null, "wait 29", "show", "wait 2", "wait 30", "show");
            // At 29 seconds the bar still shows a fill of 0.7.
            Assert.Contains("TimerBar image none fill 0.7", Screen(output, 0));
            Assert.Contains("> wait 2\nsound: time_is_up\n", output);
            // Only the output after the last "wait 30" is checked: the warning sound stops, a
            // timer star plays its Disappear animation, and star_off sounds, in that order.
            Assert.Contains("sound stopped: time_is_up\nanimation: TimerStar(Clone) Disappear\nsound: star_off", output.Substring(output.LastIndexOf("> wait 30")));
            // For a GameMode 2 profile, no LevelTimer appears anywhere in the output.
            var tutorial = PlayLevel("{\"PlayerName\":\"Zed\",\"GameMode\":2,\"PersistentResources\":{\"tutorial\":0}}", "show");
            Assert.DoesNotContain("LevelTimer", tutorial);
        }

        /// <summary>
        /// The counters are checked before and after the second click to prove the cost is paid
        /// back.
        /// </summary>
        [Fact]
        public void ClickingAnObjectQueuesItsTaskAndClickingAgainBeforeWorkCancelsIt()
        {
            // OldTower is clicked as an object that offers no task.
            var output = PlayLevel(null, "click Farm", "show", "click Farm", "show", "click OldTower", "show");
            Assert.Contains("sound: click\ntask queued: BuildFarm at Farm", output);
            // The start counters are Food 10, Wood 30 and Heroes 3, so queuing the farm takes 5
            // wood and 1 hero.
            Assert.Contains("resources: Food 10, Wood 25, Heroes 2", Screen(output, 0));
            Assert.Contains("task cancelled: BuildFarm at Farm", output);
            // Cancelling puts back exactly the 5 wood and 1 hero.
            Assert.Contains("resources: Food 10, Wood 30, Heroes 3", Screen(output, 1));
            // Clicking OldTower only changes the cursor: no sound and no task are logged before
            // the next command.
            Assert.Contains("> click OldTower\ncursor: cursor_active\n> show", output);
        }

        /// <summary>
        /// The Castle is clicked at the start, when no free path to it exists yet.
        /// </summary>
        [Fact]
        public void AnObjectWithNoFreePathIsRefusedAndThePathIsDrawn()
        {
            // The second show, 0.7 seconds later, is where the path icons are checked.
            var output = PlayLevel(null, "click Castle", "show", "wait 0.7", "show");
            // The refusal plays right after the cursor change, and no task is queued at any point.
            Assert.Contains("> click Castle\ncursor: cursor_active\nsound: refused", output);
            Assert.Contains("TooltipText \"There is no free path there.\"", Screen(output, 0));
            var path = Screen(output, 1);
            Assert.Contains("FreeIcon(Clone)", path);
            // The path shows exactly one cross among its free and blocked icons.
            Assert.Single(Regex.Matches(path, "CrossIcon\\(Clone\\)"));
            Assert.Contains("BlockedIcon(Clone)", path);
            Assert.DoesNotContain("task queued", output);
        }

        /// <summary>
        /// Each run is checked on its own: a blinking counter shows as a color entry on that
        /// counter's line.
        /// </summary>
        [Fact]
        public void AShortWorkerAndAShortResourceAreToldApartAndTheirCountersBlink()
        {
            // House, Gizborn and Rubble take the heroes, so Rubble is refused for want of workers.
            // The Farm click gives a second screen, on which the blink has ended.
            var heroes = PlayLevel(null, "click House", "click Gizborn", "click Rubble", "wait 0.2", "show", "click Farm", "show");
            Assert.Contains("TooltipText \"Not enough heroes.\"", Screen(heroes, 0));
            // Only the Heroes counter blinks on a hero shortage; Food stays unmarked.
            Assert.Matches("ResourceHeroes [^\n]* color #", Screen(heroes, 0));
            Assert.DoesNotMatch("ResourceFood [^\n]* color #", Screen(heroes, 0));
            Assert.DoesNotMatch("ResourceHeroes [^\n]* color #", Screen(heroes, 1));
            // The farm is built twice and Rubble is cleared, so the Castle is short of wood rather
            // than of heroes.
            var wood = PlayLevel(null, "click Farm", "wait 5", "click Farm", "click Rubble", "wait 7", "click Castle", "wait 0.2", "show");
            Assert.Contains("TooltipText \"Not enough resources.\"", wood);
            Assert.Matches("ResourceWood [^\n]* color #", wood);
        }

        /// <summary>
        /// Play is called without PlayLevel, so the host's own profile keeps the tutorial running.
        /// </summary>
        [Fact]
        public void ATaskOutsideTheRunningTutorialIsIgnored()
        {
            // Only TutorialClose is clicked, so the tutorial text stays and a task outside it can
            // be tested.
            var output = Play(NewHome(), "scene Level", "click DialogClose", "click TutorialClose", "click Gizborn", "click Farm", "show");
            // The Gizborn click changes only the cursor and queues nothing, while the Farm click
            // that follows queues its task.
            Assert.Contains("> click Gizborn\ncursor: cursor_active\n> click Farm", output);
            Assert.Contains("task queued: BuildFarm at Farm", output);
            Assert.Contains("TutorialText \"Put out the fire.\"", output);
        }

        /// <summary>
        /// The show screens in order are: over Farm, after leaving it, over Castle while the farm
        /// runs, then over Guard1, Attractor and OldTower.
        /// </summary>
        [Fact]
        public void TooltipsShowTheTaskCostsAndRewardsAndHideOnLeaving()
        {
            // The Castle tooltip is read after the farm has been queued a second time and 4.5
            // seconds of work have passed.
            var output = PlayLevel(null, "enter Farm", "show", "exit Farm", "show", "click Farm", "wait 4.5", "enter Castle", "click Farm", "show",
                "enter Guard1", "show", "enter Attractor", "show", "enter OldTower", "show");
            // The tooltip reads: the heroes sprite for workers, then the wood cost of 5, then a
            // green +10 food reward.
            Assert.Contains("TooltipText \"Build the farm <sprite=\"Heroes\" index=0>\\n<sprite=\"Wood\" index=0><color=#45240c>5</color>\\n+<sprite=\"Food\" index=0><color=#2B8E05>10</color>\"", Screen(output, 0));
            Assert.DoesNotContain("Tooltip", Screen(output, 1));
            // The castle's cost of 20 wood is shown in #C81200, where the farm's cost of 5 was
            // shown in #45240c.
            Assert.Contains("TooltipText \"Rebuild the castle <sprite=\"Heroes\" index=0>\\n<sprite=\"Wood\" index=0><color=#C81200>20</color>\"", Screen(output, 2));
            Assert.Contains("TooltipText \"A guard. Lure him away first.\"", Screen(output, 3));
            Assert.Contains("TooltipText \"Something to lure the guards with.\"", Screen(output, 4));
            Assert.Contains("TooltipText \"The old tower can't be repaired yet.\"", Screen(output, 5));
        }

        /// <summary>
        /// Counters are drawn with the BigWood sprite, and hovering a counter shows the resource
        /// name.
        /// </summary>
        [Fact]
        public void ResourceCountersFollowChangesAndShowTheirTooltip()
        {
            // Screen 0 shows the start value and screen 1 shows it after the farm takes 5, so 30
            // becomes 25.
            var output = PlayLevel(null, "show", "click Farm", "show", "enter ResourceWood", "show", "exit ResourceWood", "show");
            Assert.Contains("ResourceWood \"<sprite=\"BigWood\" index=0>30\"", Screen(output, 0));
            Assert.Contains("ResourceWood \"<sprite=\"BigWood\" index=0>25\"", Screen(output, 1));
            Assert.Contains("TooltipText \"Wood\"", Screen(output, 2));
            Assert.DoesNotContain("Tooltip", Screen(output, 3));
        }

        /// <summary>
        /// Costs fly in #C81200 with a minus sign, refunds and deliveries in #2B8E05 with a plus
        /// sign.
        /// </summary>
        [Fact]
        public void FlyingNumbersShowCostsRefundsAndDeliveriesOfListedResources()
        {
            // The farm is queued, cancelled, then built twice with 4.3-second waits so each
            // delivery can be read in flight.
            var output = PlayLevel(null, "click Farm", "show", "wait 0.2", "click Farm", "show", "wait 1.5", "show", "click Farm", "wait 4.3", "show",
                "click Farm", "wait 4.3", "show");
            Assert.Contains("ResourceValue(Clone) \"<color=#C81200>-<sprite=\"Wood\" index=0>5</color>\"", Screen(output, 0));
            // Heroes are never shown as a flying number, even though the farm takes one.
            Assert.DoesNotContain("Heroes\" index=0>1</color>", output);
            Assert.Contains("ResourceValue(Clone) \"<color=#2B8E05>+<sprite=\"Wood\" index=0>5</color>\"", Screen(output, 1));
            // After 1.5 seconds the refund number has gone.
            Assert.DoesNotContain("ResourceValue(Clone)", Screen(output, 2));
            Assert.Contains("ResourceValue(Clone) \"<color=#2B8E05>+<sprite=\"Food\" index=0>10</color>\"", Screen(output, 3));
            Assert.Contains("ResourceValue(Clone) \"<color=#2B8E05>+<sprite=\"Food\" index=0>20</color>\"", Screen(output, 4));
        }

        /// <summary>
        /// The work point is checked before the task starts, while it runs, and after it ends.
        /// </summary>
        [Fact]
        public void ACheckMarkStandsAtTheWorkPointWhileTheTaskRuns()
        {
            // The shows fall at 0, 1.5 and 5.5 seconds after the farm is queued.
            var output = PlayLevel(null, "click Farm", "show", "wait 1.5", "show", "wait 4", "show");
            Assert.DoesNotContain("CheckIcon(Clone)", Screen(output, 0));
            // The icon is set at a fixed scene position, not at the farm's upgrade position.
            Assert.Contains("CheckIcon(Clone) image CheckIcon at (1160, 520, 0)", Screen(output, 1));
            Assert.DoesNotContain("CheckIcon(Clone)", Screen(output, 2));
        }

        /// <summary>
        /// The two positions tell the farm's icon from the castle's.
        /// </summary>
        [Fact]
        public void AnUpgradeIconFollowsTheOfferedTaskAndItsAvailability()
        {
            // These strings are added to the image name so each check also pins where the icon
            // stands.
            const string farm = " at (1310, 590, 0)", castle = " at (1710, 890, 0)";
            // The screens are: at the start, after one farm, after Rubble and Gizborn take the
            // workers, after Rubble's 7 seconds, and after a second farm.
            var output = PlayLevel(null, "show", "click Farm", "wait 5", "show", "click Rubble", "click Gizborn", "show", "wait 7", "show",
                "click Farm", "wait 5", "show");
            // At the start, only the castle shows an inactive upgrade.
            Assert.Contains("UpgradeIcon(Clone) image upgrade_inactive" + castle, Screen(output, 0));
            Assert.Contains("UpgradeIcon(Clone) image upgrade_active" + farm, Screen(output, 1));
            Assert.Contains("UpgradeIcon(Clone) image upgrade_inactive" + farm, Screen(output, 2));
            Assert.Contains("UpgradeIcon(Clone) image upgrade_active" + castle, Screen(output, 3));
            // Once the second farm is built, no icon stands at the farm at all.
            Assert.DoesNotContain(farm, Screen(output, 4));
        }

        /// <summary>
        /// The screens are: while hovering Sawmill, after leaving it, and twice while hovering
        /// Gizborn.
        /// </summary>
        [Fact]
        public void TheWorkBarShowsOnHoverWhileWorkProducerOrMechanismRuns()
        {
            // Gizborn is clicked, then hovered 1.2 seconds later; the two shows come 1 and 2
            // seconds into the hover.
            var output = PlayLevel(null, "enter Sawmill", "wait 2", "show", "exit Sawmill", "show", "click Gizborn", "wait 1.2",
                "enter Gizborn", "wait 1", "show", "wait 1", "show");
            // The pattern requires a nonzero first decimal, so a fill of 0 or below 0.1 fails the
            // check.
            Assert.Matches("WorkProgressBar image none fill 0\\.[1-9]", Screen(output, 0));
            // Hovering a running producer must not make the host print an exception.
            Assert.DoesNotContain("exception", output);
            Assert.DoesNotContain("WorkProgress", Screen(output, 1));
            // Partway through Gizborn's work the bar is between 0.4 and 0.6 full.
            Assert.Matches("WorkProgressBar image none fill 0\\.[4-6]", Screen(output, 2));
            Assert.Contains("debug: Gizborn fires", output);
            // After Gizborn fires, its bar is gone even though it is still hovered.
            Assert.DoesNotContain("WorkProgress", Screen(output, 3));
        }

        /// <summary>
        /// The same shortage script as in the wood-shortage test is used, checked here for the
        /// dialog it opens.
        /// </summary>
        [Fact]
        public void AContextMenuTriggerFiresWhenTheCastleIsShortOfWood()
        {
            // The show comes right after the Castle click, with no wait before it.
            var output = PlayLevel(null, "click Farm", "wait 5", "click Farm", "click Rubble", "wait 7", "click Castle", "show");
            Assert.Contains("DialogText1 \"King: We need more wood for the castle.\"", Screen(output, 0));
        }
    }
}
