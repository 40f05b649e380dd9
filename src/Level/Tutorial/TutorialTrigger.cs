/*
 * A trigger asset, created from the editor's asset menu, that accepts a TutorialEvent only when
 * the event's integer target equals the serialized tutorial index. It ignores the subtype and the
 * handler.
 */
using Belmera.Common.Triggers;
using UnityEngine;

namespace Level.Tutorial
{
    [CreateAssetMenu(menuName = "CountryHeroes/Triggers/Tutorial")]
    public class TutorialTrigger : Trigger<TutorialEvent, TutorialEventType, int>
    {
        [SerializeField] private int _tutorialIndex;

        public override bool EventFitsConditions(TutorialEvent triggerEvent, TriggerHandler<TutorialEvent, TutorialEventType, int> triggerHandler)
        {
            return triggerEvent.Target == _tutorialIndex;
        }
    }
}
