/*
 * Describes one walkthrough entry: its level config, the level that must be complete to unlock it,
 * and a screenshot. The description key is built from the level number. On Awake, its label is set
 * to the localized prefix followed by that number.
 */
using Level;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
    public class WalkthroughLevel : MonoBehaviour
    {
        #region Unity members

        [SerializeField] private CountryHeroesLevelConfig _levelConfig;
        /// <summary>
        /// An empty value keeps the entry always unlocked. Otherwise Walkthrough checks
        /// GetLevelResult on it for completion.
        /// </summary>
        [SerializeField] private string _activateAfterLevel;

        [SerializeField] private Sprite _screenshot;

        #endregion

        #region Properties

        public CountryHeroesLevelConfig LevelConfig { get { return _levelConfig; } }

        public Sprite Screenshot
        {
            get { return _screenshot; }
        }

        /// <summary>
        /// For example, LevelNum 5 gives the localization key "Walkthrough_5".
        /// </summary>
        public string Description { get { return "Walkthrough_" + _levelConfig.LevelNum; } }

        public Toggle Toggle
        {
            get
            {
                // Fetched on first access and cached, so callers need not wait for Awake.
                if (_toggle == null)
                {
                    _toggle = GetComponent<Toggle>();
                }
                return _toggle;
            }
        }

        public string ActivateAfterLevel
        {
            get { return _activateAfterLevel; }
        }

        #endregion

        #region Unity callbacks
        private void Awake()
        {
            GetComponentInChildren<TextMeshProUGUI>().text = SceneSingleton<LocalizationManager>.Instance.GetString(_levelConfig.LevelPrefixKey) + " " + _levelConfig.LevelNum;
        }

        #endregion

        #region Private members

        private Toggle _toggle;

        #endregion
    }
}
