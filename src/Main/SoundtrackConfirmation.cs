/*
 * Asks the player to confirm copying a soundtrack file to a folder. Show stores the target folder
 * and track index and puts the folder into the localized text in place of %PATH%. Ok passes both
 * values back to Soundtracks.SaveTrack and closes, so it relies on Show having run first.
 */
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;

namespace Main
{
    public class SoundtrackConfirmation : Window
    {
        #region Unity members

        [SerializeField] private Soundtracks _soundtracks;
        [SerializeField] private TextMeshProUGUI _text;
        [Belmera.Common.Localization.LocalizationKey]
        [SerializeField] private string _localeKey;

        #endregion

        #region Public methods

        public void Show(string path, int trackIndex)
        {
            Show();
            _documentPath = path;
            _trackIndex = trackIndex;
            var confirmationText = SceneSingleton<LocalizationManager>.Instance.GetString(_localeKey);
            confirmationText = confirmationText.Replace("%PATH%", path);
            _text.text = confirmationText;
        }

        public void Ok()
        {
            // Calls the two-argument overload, which does the copy. The one-argument overload only
            // opens this window.
            _soundtracks.SaveTrack(_trackIndex, _documentPath);
            Close();
        }

        #endregion

        #region Private members

        private string _documentPath;
        private int _trackIndex;

        #endregion
    }
}
