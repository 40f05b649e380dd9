/*
 * Copies the active profile's player name into a TextMeshPro label when the scene singleton
 * initialises. Calling UpdatePlayerName again refreshes the label after the profile changes.
 */
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using Profile;
using TMPro;
using UnityEngine;

namespace Main
{
    public class PlayerName : SceneSingleton<PlayerName>
    {
        [SerializeField] private TextMeshProUGUI _text;

        protected override void Init()
        {
            UpdatePlayerName();
        }

        public void UpdatePlayerName()
        {
            _text.text = ProfileManager.Instance.GetActiveProfile<CountryHeroesPlayerProfile>().PlayerName;
        }
    }
}
