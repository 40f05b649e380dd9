/*
 * Polls every frame for the corrupted-profile flag. When the flag is set, it fills the localized
 * message with the corrupted profile's name, switches to the profile named by an empty string,
 * clears the flag and shows the window.
 */
using Belmera.Common.Localization;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;
using Profile;

namespace Main
{
    public class ProfileErrorWindow : Window
    {
        [SerializeField] private TextMeshProUGUI _text;
        [Belmera.Common.Localization.LocalizationKey]
        [SerializeField] private string _textKey;

        private void Update()
        {
            if (!ProfileManager.CurrentProfileCorrupted)
            {
                return;
            }

            var errorText = SceneSingleton<LocalizationManager>.Instance.GetString(_textKey);
            errorText = errorText.Replace("%PLAYER_NAME%", ProfileManager.CorruptedProfileName);
            _text.text = errorText;
            ProfileManager.Instance.SetActiveProfile<CountryHeroesPlayerProfile>("");
            // Clearing the flag makes the window appear once per corruption instead of repeating
            // every frame.
            ProfileManager.CurrentProfileCorrupted = false;
            Show();
        }
    }
}
