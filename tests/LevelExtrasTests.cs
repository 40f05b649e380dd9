/*
 * Plays whole levels through the Player helper with text commands (click, enter, exit, wait, show,
 * scene) and checks the printed log for bonus cooldowns, queued dialogs, tutorials, mouse holds,
 * highlights and UI placement. Each fact builds or loads a profile, replays its command list, then
 * asserts on the full output and on Screen(output, n), and no fact reads more screen indices than
 * it issues show commands. The profile's persistent counts, tutorial and QuickLevel, choose which
 * tutorials and bonuses the level adds.
 */
using System.Linq;
using Xunit;
using static Tests.Player;

namespace Tests
{
    public class LevelExtrasTests
    {
        /// <summary>
        /// The persistent text is spliced raw inside the PersistentResources object, so it must be
        /// comma-separated JSON pairs such as "\"tutorial\":0"; an empty string leaves that object
        /// empty.
        /// </summary>
        private static string PlayLevel(string persistent, params string[] commands) =>
            Player.PlayLevel("{\"PlayerName\":\"Zed\",\"PersistentResources\":{" + persistent + "}}", commands);

        [Fact]
        public void ABonusButtonCoolsDownActivatesForItsDurationAndCoolsDownAgain()
        {
            // The first click Quick comes while the bonus is still cooling, so it logs an error;
            // wait 10 outlasts the cooldown, the second click starts 5 s of activity, and wait 5
            // ends it and restarts cooling with the fill at 0.0.
            var output = PlayLevel("\"tutorial\":0", "click DialogClose", "enter Quick", "show", "exit Quick", "click Quick", "wait 10", "show",
                "click Quick", "show", "wait 5", "show");
            var cooling = Screen(output, 0);
            Assert.Contains("TooltipText \"<b>Quick</b>\\nHeroes work faster for a while.\"", cooling);
            Assert.Contains("Quick image bonus_disabled disabled", cooling);
            Assert.DoesNotContain("Shield", cooling);
            Assert.Contains("error: Quick is not interactable", output);
            Assert.Contains("sound: bonus_ready", output);
            Assert.Contains("Quick image bonus_disabled\n", Screen(output, 1));
            Assert.Contains("> click Quick\nbonus: Quick for 5 s\nsound: bonus_on", output);
            Assert.Contains("Quick image bonus_active disabled", Screen(output, 2));
            Assert.Contains("sound: bonus_off", output);
            Assert.Contains("Quick image bonus_disabled disabled\n    QuickFill image bonus fill 0.0", Screen(output, 3));
        }

        [Fact]
        public void TheProfilesPersistentCountChoosesTheBonusAdded()
        {
            // A QuickLevel of 2 adds Quick2, while 0 adds no bonus; neither call passes any
            // commands.
            Assert.Contains("bonus added: Quick2", PlayLevel("\"QuickLevel\":2"));
            Assert.DoesNotContain("bonus added", PlayLevel("\"QuickLevel\":0"));
        }

        [Fact]
        public void DialogsQueueAndHoldTheLevelUntilTheLastIsClosed()
        {
            // Farm is clicked while a dialog is still open, and the level reports not started
            // until the last queued dialog is closed; each later dialog replaces the earlier text.
            var output = PlayLevel("\"tutorial\":1", "show", "click DialogClose", "click TutorialClose", "click Farm", "show",
                "click DialogClose", "show", "click DialogClose", "show");
            Assert.Contains("DialogText0 \"Robin: The village needs us. Let's get to work!\"", Screen(output, 0));
            Assert.Contains("level: not started", Screen(output, 0));
            Assert.Contains("DialogText1 \"Robin: The house is on fire!\"", Screen(output, 1));
            Assert.DoesNotContain("The village needs us", Screen(output, 1));
            Assert.Contains("level: not started", Screen(output, 1));
            Assert.Contains("DialogText0 \"King: Send the heroes, quickly!\"", Screen(output, 2));
            Assert.DoesNotContain("DialogWindow", Screen(output, 3));
            Assert.Contains("level: started", Screen(output, 3));
        }

        [Fact]
        public void TutorialsShowTheirArrowsAndCloseByButtonQueueStateChangeAndTrigger()
        {
            // The House and Farm clicks push the tutorial on, and the two wait steps carry it
            // through later steps; each step places Arrow0 at its own target, and the Quick bonus
            // step has no close button.
            var output = PlayLevel("\"tutorial\":1", "click DialogClose", "show", "click TutorialClose", "show", "click House", "click Farm",
                "click DialogClose", "click DialogClose", "show", "wait 4.5", "show", "wait 6", "click Quick", "show");
            Assert.Contains("TutorialText \"Welcome to the village! Close this to begin.\"", Screen(output, 0));
            Assert.Contains("TutorialText \"Click the farm to build it.\"\n    Arrow0 at (1210, 540, 0)", Screen(output, 1));
            Assert.Contains("TutorialText \"Put out the fire.\"\n    Arrow0 at (1210, 840, 0)", Screen(output, 2));
            var bonus = Screen(output, 3);
            Assert.Contains("TutorialText \"Use the Quick bonus when it is ready.\"\n    Arrow0 at (960, 440, 0)", bonus);
            Assert.DoesNotContain("TutorialClose", bonus);
            Assert.Contains("TutorialText \"Clear the road and rebuild the castle.\"\n    Arrow0 at (1610, 840, 0)", Screen(output, 4));
        }

        [Fact]
        public void TheMouseStaysHeldUnderDialogsAndUnderTutorialsWithoutTasks()
        {
            // Every click made under a dialog, or under a tutorial that has no task, is swallowed:
            // only the Farm click, made under the farm tutorial, queues a task, and no highlight,
            // StartGizborn or SetTrap follows.
            var output = PlayLevel("\"tutorial\":1", "click DialogClose", "click Gizborn", "click TutorialClose", "click Farm", "enter Guard1",
                "click DialogClose", "click DialogClose", "click House", "wait 10", "click Trap");
            Assert.Contains("task queued: BuildFarm at Farm", output);
            Assert.DoesNotContain("StartGizborn", output);
            Assert.DoesNotContain("highlight", output);
            Assert.DoesNotContain("SetTrap", output);
        }

        [Fact]
        public void ATutorialShownOverAnotherTakesOverItsMouseHoldAndCloseTrigger()
        {
            // Shared prefix for both runs: after it, clicking Farm still queues the farm task, and
            // clicking Quick leaves the farm tutorial text on screen.
            string[] farmOverBonus = { "scene Level2", "click DialogClose", "wait 12" };
            Assert.Contains("task queued: BuildFarm at Farm", Play(NewHome(), farmOverBonus.Append("click Farm").ToArray()));
            var output = Play(NewHome(), farmOverBonus.Concat(new[] { "click Quick", "show" }).ToArray());
            Assert.Contains("TutorialText \"Click the farm to build it.\"", Screen(output, 0));
        }

        [Fact]
        public void NoTutorialShowsWhenTheProfilesTutorialCountIsZero()
        {
            var output = PlayLevel("\"tutorial\":0", "click DialogClose", "show", "click Gizborn");
            Assert.DoesNotContain("TutorialWindow", Screen(output, 0));
            Assert.Contains("task queued: StartGizborn at Gizborn", output);
        }

        [Fact]
        public void TheGuardGroupIsHighlightedOnlyWhileTheTrapHasATask()
        {
            // Only the first enter Guard2, before the trap is clicked, highlights the whole group;
            // after exit, and again after the trap gets its task and wait 5, no highlight is
            // shown.
            var output = PlayLevel("\"tutorial\":0", "click DialogClose", "enter Guard2", "show", "exit Guard2", "show", "click Trap", "wait 5", "enter Guard2", "show");
            Assert.Contains("> enter Guard2\nhighlight: Guard1, Guard2, Attractor, Trap", output);
            Assert.Contains("Guard1 [Idle] highlighted", Screen(output, 0));
            Assert.Contains("Trap [Ready] highlighted", Screen(output, 0));
            Assert.DoesNotContain("highlighted", Screen(output, 1));
            Assert.DoesNotContain("highlighted", Screen(output, 2));
        }

        [Fact]
        public void RobinsArrowFliesFromRobinToItsPlace()
        {
            // Before any wait, RobinArrow sits at (-4, 2.5, 0); after 2.5 s it is at (3, 1, 0).
            var output = PlayLevel("\"tutorial\":0", "show", "wait 2.5", "show");
            Assert.Contains("RobinArrow at (-4, 2.5, 0)", Screen(output, 0));
            Assert.Contains("RobinArrow at (3, 1, 0)", Screen(output, 1));
        }

        [Fact]
        public void TheUiLoaderPutsItsPrefabBesideItselfOnTheMainCamera()
        {
            // The pattern requires HintsUI(Clone) at the same indent as UILoader, tagged with
            // camera MainCamera, and HintText one level deeper.
            var output = PlayLevel("\"tutorial\":0", "show");
            Assert.Matches("\n  UILoader\n  HintsUI\\(Clone\\) camera MainCamera[^\n]*\n    HintText \"hint_text\"", Screen(output, 0));
        }
    }
}
