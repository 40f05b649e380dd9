/*
 * Confirmation dialog for saving a wallpaper. Show stores the target folder and puts it into the
 * localized text in place of %PATH%. Ok has Wallpapers copy its current image there, then closes.
 */
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using TMPro;
using UnityEngine;

namespace Main
{
    public class WallpaperConfirmation : Window
    {
        #region Unity members

        [SerializeField] private Wallpapers _wallpapers;
        [SerializeField] private TextMeshProUGUI _text;
        [Belmera.Common.Localization.LocalizationKey]
        [SerializeField] private string _localeKey;

        #endregion

        #region Public methods

        public void Show(string path)
        {
            Show();
            _documentPath = path;
            var confirmationText = SceneSingleton<LocalizationManager>.Instance.GetString(_localeKey);
            confirmationText = confirmationText.Replace("%PATH%", path);
            _text.text = confirmationText;
        }

        public void Ok()
        {
            // No index is stored here, so the copy uses whichever wallpaper Wallpapers shows when
            // Ok is pressed.
            _wallpapers.SaveWallpaper(_documentPath);
            Close();
        }

        #endregion

        #region Private members

        private string _documentPath;

        #endregion
    }
}
