/*
 * Grants level bonuses on Awake from resources kept in the active player's profile. Each entry
 * maps one resource to a list of bonuses. The stored count of that resource is read by the
 * resource asset's name and truncated to an integer, and it picks a single bonus: a count of 1
 * adds Bonuses[0], and a count of 3 adds Bonuses[2]. A count of zero adds nothing for that entry.
 */
using Profile;
using Belmera.Common.Profiles;
using Belmera.Game.Bonuses;
using Belmera.Game.Level;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Level.Bonuses
{
    
    public class BonusActivator: MonoBehaviour
    {
        [SerializeField] 
        private BonusByResource[] _bonusByResources;
        
        
        [System.Serializable]
        public class BonusByResource
        {
            public Resource Resource => _resource;
            public Bonus[] Bonuses => _bonuses;
          
            [SerializeField]
            private Resource _resource;
        
            [SerializeField]
            private Bonus[] _bonuses;
        }


        private void Awake()
        {
            foreach (var bonusByResource in _bonusByResources)
            {
                var resourceCount = (int)SceneSingleton<ProfileManager>.Instance.GetActiveProfile<CountryHeroesPlayerProfile>().GetPersistentResourceCount(bonusByResource.Resource.name);
                if (resourceCount != 0)
                {
                    Belmera.Game.Level.Level.Instance.AddBonus(bonusByResource.Bonuses[resourceCount - 1]);
                }
            }
        }
    }
}
