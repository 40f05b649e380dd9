/*
 * Lets level triggers react to bonus button events. The trigger asset hands out a handler built
 * from its needed count and event type. It accepts an event only when the event's bonus is among
 * the configured bonuses.
 */
using System.Collections.Generic;
using Belmera.Common.Triggers;
using Belmera.Game.Bonuses;
using UnityEngine;

namespace Level.Bonuses
{
    public class BonusButtonTriggerHandler : TriggerHandler<BonusButtonEvent, BonusButtonEventType, Bonus>
    {
        public BonusButtonTriggerHandler(
            int neededCount,
            BonusButtonEventType eventType,
            Trigger<BonusButtonEvent, BonusButtonEventType, Bonus> trigger
        ) : base(neededCount, eventType, trigger)
        {
        }
    }
    
    [CreateAssetMenu(menuName = "CountryHeroes/Trigger/Bonus trigger", fileName = "BonusTrigger")]
    public class BonusButtonTrigger: Trigger<BonusButtonEvent, BonusButtonEventType, Bonus>
    {
        [SerializeField] 
        private List<Bonus> _possibleBonuses;
        
        /// <summary>
        /// Each call returns a new handler bound to this trigger.
        /// </summary>
        public override ITriggerHandler GetHandler()
        {
            return new BonusButtonTriggerHandler(NeededCount, EventType, this);
        }

        public override bool EventFitsConditions(BonusButtonEvent triggerEvent, TriggerHandler<BonusButtonEvent, BonusButtonEventType, Bonus> triggerHandler)
        {
            return ContainsBonus(triggerEvent.Target);
        }
        
        public bool ContainsBonus(Bonus bonus)
        {
            // An empty list accepts every bonus; otherwise the bonus must appear in the list.
            return _possibleBonuses.Count == 0 || _possibleBonuses.Contains(bonus);
        }
    }
}
