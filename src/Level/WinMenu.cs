/*
 * A results window that plays the win sound and starts its Show animation. It awards up to three
 * stars by comparing the level's elapsed time with the star thresholds in the level config, hiding
 * one star image for each threshold that is exceeded. It then marks the current scene's level
 * result as complete in the active profile, keeps the higher of the stored and new star counts,
 * and selects the active profile again by its own player name. GoToTheMap leaves through the scene
 * switcher.
 */
using Belmera.Common.Audio;
using Belmera.Common.Profiles;
using Belmera.Common.SceneManagement;
using Belmera.Game.Level;
using UnityEngine;
using Profile;
using Belmera.Utils.Singleton;
using UnityEngine.UI;

namespace Level
{
    public class WinMenu : Window
    {
        [SerializeField] private Image _star1;
        [SerializeField] private Image _star2;
        [SerializeField] private Image _star3;
        [SerializeField] private AudioData _winSound;

        public override void Show()
        {
            base.Show();
            SceneSingleton<AudioManager>.Instance.PlaySound(null, _winSound);
            _window.transform.localScale = Vector3.one;
            var levelConfig = (CountryHeroesLevelConfig)SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig;
            gameObject.GetComponent<Animator>().Play("Show");
            // In Timer mode the time is forced to 0, so no star is removed unless a threshold is
            // negative.
            var currentLevelTime = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<CountryHeroesPlayerProfile>().GameMode == GameMode.Timer ? 0 : SceneSingleton<Belmera.Game.Level.Level>.Instance.CurrentLevelTime;
            int starsCount = 3;

            // Each check runs on its own and removes one star. For example, with ThreeStarsTime
            // 60, TwoStarsTime 90, OneStarTime 120 and a time of 100, stars 3 and 2 are hidden and
            // starsCount ends at 1. A time above all three thresholds leaves 0.
            if (currentLevelTime > levelConfig.ThreeStarsTime)
            {
                _star3.gameObject.SetActive(false);
                starsCount--;
            }
            if (currentLevelTime > levelConfig.TwoStarsTime)
            {
                _star2.gameObject.SetActive(false);
                starsCount--;
            }
            if (currentLevelTime > levelConfig.OneStarTime)
            {
                _star1.gameObject.SetActive(false);
                starsCount--;
            }
            var levelName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            var result = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<CountryHeroesPlayerProfile>().GetLevelResult(levelName);
            result.Complete = true;
            // The stored count is only ever raised, so a slower replay never lowers an earlier
            // best.
            if (result.StarsCount < starsCount)
            {
                result.StarsCount = starsCount;
            }

            SceneSingleton<ProfileManager>.Instance.SetActiveProfile<CountryHeroesPlayerProfile>
                (SceneSingleton<ProfileManager>.Instance.GetActiveProfile<CountryHeroesPlayerProfile>().PlayerName);

        }

        public void GoToTheMap()
        {
            SwitchScene();
        }

        private void SwitchScene()
        {
            SceneSingleton<SceneSwitcher>.Instance.SwitchScene(null);
        }
    }
}
