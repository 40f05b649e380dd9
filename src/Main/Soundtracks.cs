/*
 * Lets the player preview the game's soundtrack tracks and copy track files from
 * StreamingAssets/Soundtrack into a per-product folder under the user's documents. PlayPause
 * switches between a track and the main theme and records the playing index in _currentPlaying.
 * UpdateIcons then sets each button's play or pause sprites to match. Saving takes two steps: the
 * one-argument SaveTrack works out the folder and opens the confirmation window, whose Ok calls
 * the two-argument overload to do the copy. Closing the window returns to the main theme.
 */
using System;
using System.IO;
using Belmera.Common.Audio;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
    public class Soundtracks : Window
    {
        #region Unity members

        [SerializeField] private AudioClip _mainTrack;
        /// <summary>
        /// _tracks, _playPauseButtons and _trackNames are all indexed by the same track index.
        /// </summary>
        [SerializeField] private AudioClip[] _tracks;
        [SerializeField] private Button[] _playPauseButtons;
        [SerializeField] private string[] _trackNames;
        [SerializeField] private ButtonState _playsSpriteState;
        [SerializeField] private ButtonState _pauseSpriteState;
        [SerializeField] private SoundtrackConfirmation _confirmationWindow;

        /// <summary>
        /// Pairs the sprite shown at rest with the SpriteState for a Button's other visual states.
        /// </summary>
        [Serializable]
        private struct ButtonState
        {
            public Sprite NormalSprite;
            public SpriteState SpriteState;
        }

        #endregion

        #region Unity callbacks

        public override void Close()
        {
            base.Close();
            // Reset so that no button keeps its pause icon after closing.
            _currentPlaying = -1;
            SceneSingleton<AudioManager>.Instance.PlayMusic(_mainTrack, MusicSwitchType.Instant, 1f);
            UpdateIcons();
        }

        #endregion

        #region Public methods

        public void PlayPause(int trackIndex)
        {
            // Pressing the playing track's button again stops it and restores the main theme.
            if (_currentPlaying == trackIndex)
            {
                _currentPlaying = -1;
                SceneSingleton<AudioManager>.Instance.PlayMusic(_mainTrack, MusicSwitchType.Instant, 1f);
            }
            else
            {
                _currentPlaying = trackIndex;
                SceneSingleton<AudioManager>.Instance.PlayMusic(_tracks[trackIndex], MusicSwitchType.Instant, 1f);
            }

            UpdateIcons();
        }

        public void SaveTrack(int trackIndex)
        {
            string mainDocumentFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // On the macOS player or editor, "Documents" is appended to the Personal folder path.
            // Other platforms use that path as is.
            if (Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.OSXEditor)
            {
                mainDocumentFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Documents");
            }

            string documentsPath = Path.Combine(mainDocumentFolder, Application.productName);
            _confirmationWindow.Show(documentsPath, trackIndex);
        }

        public void SaveTrack(int trackIndex, string documentsPath)
        {
            if (!Directory.Exists(documentsPath))
            {
                Directory.CreateDirectory(documentsPath);
            }

            // The source and destination share the file name from _trackNames, and an existing
            // copy is overwritten.
            File.Copy(Path.Combine(Application.streamingAssetsPath, "Soundtrack", _trackNames[trackIndex]),
                Path.Combine(documentsPath, _trackNames[trackIndex]), true);
        }

        #endregion

        #region Private methods

        private void UpdateIcons()
        {
            for (int i = 0; i < _playPauseButtons.Length; i++)
            {
                var button = _playPauseButtons[i];
                button.GetComponent<Image>().sprite = i == _currentPlaying ? _pauseSpriteState.NormalSprite : _playsSpriteState.NormalSprite;
                button.spriteState = i == _currentPlaying ? _pauseSpriteState.SpriteState : _playsSpriteState.SpriteState;
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// -1 means no track is playing. It matches no button index, so every button shows the play
        /// icon.
        /// </summary>
        private int _currentPlaying = -1;

        #endregion
    }
}
