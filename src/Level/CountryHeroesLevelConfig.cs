/*
 * Adds to the framework's level settings a set of inspector fields, each exposed read-only. The
 * fields are triggers for the level's start and end, an array of restricted bonuses, three float
 * times named for three, two and one stars, a level number and a prefix key. The CreateAssetMenu
 * attribute lets these settings be made as assets from the editor's create menu.
 */
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;
using Belmera.Game.Level;
using UnityEngine;

namespace Level
{
    /// <summary>
    /// The path under which the asset shows up in the editor's Create menu.
    /// </summary>
    [CreateAssetMenu(menuName = "CountryHeroes/LevelConfig")]
    public class CountryHeroesLevelConfig : LevelConfig
    {
        [SerializeField] private BaseTrigger _levelStartTrigger;
        [SerializeField] private BaseTrigger _levelEndTrigger;
        [SerializeField] private Bonus[] _restrictedBonuses;
        [SerializeField] private float _threeStarsTime;
        [SerializeField] private float _twoStarsTime;
        [SerializeField] private float _oneStarTime;
        [SerializeField] private int _levelNum;
        [SerializeField] private string _levelPrefixKey;

        public BaseTrigger LevelStartTrigger => _levelStartTrigger;
        public BaseTrigger LevelEndTrigger => _levelEndTrigger;
        public Bonus[] RestrictedBonuses => _restrictedBonuses;
        public float ThreeStarsTime => _threeStarsTime;
        public float TwoStarsTime => _twoStarsTime;
        public float OneStarTime => _oneStarTime;
        public int LevelNum => _levelNum;
        public string LevelPrefixKey => _levelPrefixKey;
    }
}
