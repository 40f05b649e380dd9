/*
 * Browses the JPG images in StreamingAssets/Wallpapers and lets the player save the one shown to a
 * folder under the user's documents. Awake lists the files and starts LoadImages, which loads each
 * file through WWW one at a time into the sprite slot with the same index. Scroll moves the index
 * with wrap-around, and ShowCurrent shows that slot. Saving takes two steps, like the soundtracks:
 * SaveWallpaper() opens the confirmation window, and its Ok calls SaveWallpaper(path).
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
    public class Wallpapers : Window
    {
        #region Unity members

        [SerializeField] private Image _image;
        [SerializeField] private WallpaperConfirmation _confirmationWindow;

        #endregion

        #region Unity methods

        private void Awake()
        {
            string path = Path.Combine(Application.streamingAssetsPath, "Wallpapers");
            // Names are lowercased before the "jpg" suffix test, so ".JPG" files are kept but
            // ".jpeg" files are not.
            _wallpapersNames = Directory.GetFiles(path, "*.*").Where(file => file.ToLower().EndsWith("jpg")).ToArray();
            // Slots stay null until their image finishes loading, so showing the window early
            // displays no sprite.
            _wallpapers = new Sprite[_wallpapersNames.Length];
            StartCoroutine(LoadImages());
        }

        #endregion

        #region Private methods

        IEnumerator LoadImages()
        {
            for (int i = 0; i < _wallpapersNames.Length; i++)
            {
                var wallpaperName = _wallpapersNames[i];
                WWW localFile = new WWW("file://" + wallpaperName);
                yield return localFile;
                // A 1x1 placeholder; LoadImageIntoTexture resizes it to the image's size.
                var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                localFile.LoadImageIntoTexture(texture);
                localFile.Dispose();
                // The rect covers the whole loaded texture, and the pivot is the bottom-left
                // corner.
                var sprite = Sprite.Create(texture,
                    new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero);
                _wallpapers[i] = sprite;
                // This event is dispatched after each image finishes loading, not once at the end.
                SceneSingleton<EventManager>.Instance.DispatchEvent(new LocalizationEvent(LocalizationEventType.TranslationChanged));
            }
        }
        #endregion

        #region Public methods

        public override void Show()
        {
            base.Show();
            ShowCurrent();
        }

        public void Scroll(int direction)
        {
            // The index wraps at both ends. For example, with 3 wallpapers, -1 from 0 gives 2 and
            // +1 from 2 gives 0.
            _currentIndex += direction;
            if (_currentIndex < 0)
            {
                _currentIndex = _wallpapersNames.Length - 1;
            }
            else if (_currentIndex > _wallpapersNames.Length - 1)
            {
                _currentIndex = 0;
            }

            ShowCurrent();
        }

        public void SaveWallpaper()
        {
            string mainDocumentFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            if (Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.OSXEditor)
            {
                mainDocumentFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Documents");
            }

            string documentsPath = Path.Combine(mainDocumentFolder, Application.productName);
            _confirmationWindow.Show(documentsPath);
        }

        public void SaveWallpaper(string documentsPath)
        {
            if (!Directory.Exists(documentsPath))
            {
                Directory.CreateDirectory(documentsPath);
            }

            // The copy keeps the source file name and overwrites an existing file of that name.
            File.Copy(_wallpapersNames[_currentIndex],
                Path.Combine(documentsPath, Path.GetFileName(_wallpapersNames[_currentIndex])), true);
        }

        #endregion

        #region Private methods

        private void ShowCurrent()
        {
            _image.preserveAspect = true;
            _image.sprite = _wallpapers[_currentIndex];
        }

        #endregion

        #region Private members

        private string[] _wallpapersNames;
        private Sprite[] _wallpapers;
        /// <summary>
        /// Starts at 0, the first listed wallpaper.
        /// </summary>
        private int _currentIndex;

        #endregion
    }
}
