/*
 * Holds a player's profile: name, sound and music volumes defaulting to 1, cursor and full-screen
 * flags, game mode, per-level results and named resource counts. Lookups never fail. An unknown
 * resource reads as 0, and an unknown level gets a fresh, incomplete, zero-star result that is put
 * into the dictionary before it is returned.
 */
using System.Collections.Generic;

namespace Profile
{
    public class CountryHeroesPlayerProfile
    {
        public string PlayerName { get; set; }
        public float SoundVolume { get; set; } = 1f;
        public float MusicVolume { get; set; } = 1f;
        public bool SystemCursor { get; set; }
        public bool FullScreen { get; set; } = true;
        public GameMode GameMode { get; set; }
        /// <summary>
        /// Keyed by level name; a new profile starts empty, and GetLevelResult adds entries on
        /// first request.
        /// </summary>
        public Dictionary<string, LevelResult> LevelResults { get; set; } = new Dictionary<string, LevelResult>();
        public Dictionary<string, float> PersistentResources { get; set; } = new Dictionary<string, float>();

        public float GetPersistentResourceCount(string resourceName)
        {
            return PersistentResources.TryGetValue(resourceName, out var count) ? count : 0f;
        }

        /// <summary>
        /// The stored result of the level; changes to it are saved with the profile.
        /// </summary>
        public LevelResult GetLevelResult(string levelName)
        {
            if (!LevelResults.TryGetValue(levelName, out var result))
            {
                result = new LevelResult();
                LevelResults[levelName] = result;
            }
            return result;
        }
    }

    public class LevelResult
    {
        public bool Complete { get; set; }
        public int StarsCount { get; set; }
    }
}
