/*
 * Shows walkthrough entries for the game's levels. Each WalkthroughLevel toggle is enabled once
 * its prerequisite level is complete in the active profile, and the checked entry's screenshot and
 * localized description are displayed. Show preselects the last unlocked entry. ShowFromLevel
 * preselects the entry whose config matches the running level, provided it is unlocked.
 */
using Level;
using Belmera.Common.Localization;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Profile;
using Belmera.Game.Level;

namespace Main
{
    public class Walkthrough : Window
    {
        #region Unity members

        [SerializeField] private Image _levelImage;
        [SerializeField] private TextMeshProUGUI _levelDescription;
        [SerializeField] private WalkthroughLevel[] _walkthroughLevels;

        #endregion

        #region Public methods

        public override void Show()
        {
            base.Show();
            UpdateToggles();
            ShowSelectedLevel();
        }

        public void ShowFromLevel()
        {
            base.Show();
            UpdateToggles((CountryHeroesLevelConfig)SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig);
            ShowSelectedLevel();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// With a null config, each unlocked entry overwrites level, so the last unlocked one in
        /// array order wins. With a config, only the matching entry can be picked, and if it is
        /// locked nothing ends up checked.
        /// </summary>
        private void UpdateToggles(CountryHeroesLevelConfig levelConfig = null)
        {
            WalkthroughLevel level = null;
            foreach (var walkthroughLevel in _walkthroughLevels)
            {
                if (string.IsNullOrEmpty(walkthroughLevel.ActivateAfterLevel) || SceneSingleton<ProfileManager>.Instance.GetActiveProfile<CountryHeroesPlayerProfile>().GetLevelResult(walkthroughLevel.ActivateAfterLevel).Complete)
                {
                    walkthroughLevel.Toggle.interactable = true;
                    if (levelConfig == null || levelConfig == walkthroughLevel.LevelConfig)
                    {
                        level = walkthroughLevel;
                    }
                }
                else
                {
                    walkthroughLevel.Toggle.interactable = false;
                }

                // Every toggle is unchecked here, and at most one is checked after the loop.
                walkthroughLevel.Toggle.isOn = false;
            }

            if (level != null)
            {
                level.Toggle.isOn = true;
            }
        }

        public void ShowSelectedLevel()
        {
            // Cleared first so that an empty, transparent panel remains when no toggle is on.
            _levelImage.sprite = null;
            _levelImage.color = Color.clear;
            _levelDescription.text = "";
            foreach (var walkthroughLevel in _walkthroughLevels)
            {
                if (walkthroughLevel.Toggle.isOn)
                {
                    _levelImage.sprite = walkthroughLevel.Screenshot;
                    _levelImage.color = Color.white;
                    _levelDescription.text = SceneSingleton<LocalizationManager>.Instance.GetString(walkthroughLevel.Description);
                    // Turns literal backslash-n sequences in the localized text into real line
                    // breaks.
                    _levelDescription.text = _levelDescription.text.Replace("\\n", "\n");
                    break;
                }
            }
        }

        #endregion
    }
}
