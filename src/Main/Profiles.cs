/*
 * Lists player profiles from ProfileManager in a fixed set of toggle rows, where row i shows the
 * i-th name and the active profile's row is checked. The add and delete buttons are enabled
 * according to how many profiles exist. DeleteSelectedPlayer removes the checked row's profile and
 * redraws the list. ChangeSelectedPlayer activates the checked profile, applies its sound and
 * music volumes, cursor and screen size, then closes the window.
 */
using TMPro;
using UnityEngine;
using Profile;
using Belmera.Common.Audio;
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using UnityEngine.UI;
using System;

namespace Main
{
    public class Profiles : Window
    {
        [SerializeField] private GameObject[] _playerStrings;
        [SerializeField] private Button _addPlayer;
        [SerializeField] private Button _deletePlayer;
        [SerializeField] private ToggleGroup _toggleGroup;

        #region Unity callbacks

        public override void Show()
        {
            base.Show();
            UpdateUI();
        }

        #endregion

        #region Public methods

        public void UpdateUI()
        {
            var playerNames = ProfileManager.Instance.GetProfileNames();

            // Adding is allowed only while a free row exists, for example 3 profiles with 4 rows.
            // Deleting needs at least two profiles, so the last one cannot be removed.
            _addPlayer.interactable = playerNames.Count < _playerStrings.Length;
            _deletePlayer.interactable = playerNames.Count > 1;

            for (int i = 0; i < _playerStrings.Length; i++)
            {
                var playerString = _playerStrings[i];
                if (i < playerNames.Count)
                {
                    playerString.SetActive(true);
                    playerString.GetComponentInChildren<TextMeshProUGUI>().text = playerNames[i];
                    // A row is checked when its name equals the active profile's PlayerName.
                    playerString.GetComponent<Toggle>().isOn = ProfileManager.Instance.GetActiveProfile<CountryHeroesPlayerProfile>().PlayerName == playerNames[i];
                }
                else
                {
                    // Unused rows are unchecked before they are hidden, because
                    // DeleteSelectedPlayer scans every row, hidden ones included.
                    playerString.GetComponent<Toggle>().isOn = false;
                    playerString.SetActive(false);
                }
            }
        }

        public void DeleteSelectedPlayer()
        {
            foreach (var player in _playerStrings)
            {
                if (player.GetComponent<Toggle>().isOn)
                {
                    // The row's label text is used as the profile name, and only the first checked
                    // row is deleted.
                    ProfileManager.Instance.DeleteProfile<CountryHeroesPlayerProfile>(player.GetComponentInChildren<TextMeshProUGUI>().text);
                    break;
                }
            }
            SceneSingleton<PlayerName>.Instance.UpdatePlayerName();
            UpdateUI();
        }

        public void ChangeSelectedPlayer()
        {
            // Only the first active toggle is used. If none is on, the active profile stays as it
            // was, but its settings are still applied below.
            foreach (var toggle in _toggleGroup.ActiveToggles())
            {
                ProfileManager.Instance.SetActiveProfile<CountryHeroesPlayerProfile>(toggle.GetComponentInChildren<TextMeshProUGUI>().text);
                break;
            }

            SceneSingleton<AudioManager>.Instance.SetSoundVolume(ProfileManager.Instance.GetActiveProfile<CountryHeroesPlayerProfile>().SoundVolume);
            SceneSingleton<AudioManager>.Instance.SetMusicVolume(ProfileManager.Instance.GetActiveProfile<CountryHeroesPlayerProfile>().MusicVolume);
            SceneSingleton<GameCursor.CursorManager>.Instance.UpdateSystemCursor();
            SceneSingleton<ScreensizeManager>.Instance.CheckScreenSize();
            Close();
            // The shown name is refreshed only when the switch did not flag the profile as
            // corrupted. In that case ProfileErrorWindow takes over.
            if (!ProfileManager.CurrentProfileCorrupted)
            {
                SceneSingleton<PlayerName>.Instance.UpdatePlayerName();
            }
        }

        #endregion
    }
}
