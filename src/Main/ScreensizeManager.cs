/*
 * Applies the active profile's full-screen setting to the window when the scene singleton
 * initialises, and again whenever CheckScreenSize is called. Screen.fullScreen is written only
 * when it differs from the profile's value.
 */
using Belmera.Common.Profiles;
using Belmera.Utils.Singleton;
using Profile;
using UnityEngine;

namespace Main
{
    public class ScreensizeManager : SceneSingleton<ScreensizeManager>
    {
        protected override void Init()
        {
            CheckScreenSize();
        }

        public void CheckScreenSize()
        {
            var fullScreen = ProfileManager.Instance.GetActiveProfile<CountryHeroesPlayerProfile>().FullScreen;
            if (Screen.fullScreen != fullScreen)
            {
                Screen.fullScreen = fullScreen;
            }
        }
    }
}
