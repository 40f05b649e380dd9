/*
 * Drives the start and end of a level through trigger handlers taken from its
 * CountryHeroesLevelConfig. Init subscribes to trigger events, then either starts the configured
 * start trigger or, when none is set, starts the level after a one-second delay; it always starts
 * the end trigger. When the start trigger activates, the level becomes startable and is started.
 * When the end trigger activates, a COMPLETED LevelEvent is dispatched and the win menu is shown.
 * OnDestroy removes the listener.
 */
using System.Collections;
using Belmera.Common;
using Belmera.Common.Events;
using Belmera.Common.Triggers;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components;
using Belmera.Utils.Singleton;
using Level.Dialogs;
using UnityEngine;

namespace Level
{
    public class CountryHeroesLevel : Belmera.Game.Level.Level
    {
        public bool CanStart
        {
            get { return _canStart; }
        }

        #region Lifecycle callbacks

        protected override void Init()
        {
            base.Init();
            // Cheats are switched on only when running in the editor.
            if (Application.isEditor)
            {
                Cheats.Enabled = true;
            }
            Paused = false;
            AdvancedHighlight.ConcurrentGlows = 0;
            // Subscribed before either trigger is started. If a handler activates during Start(),
            // this order lets OnTriggerHandlerEvent still see it.
            SceneSingleton<EventManager>.Instance.AddEventListener<TriggerHandlerEvent>(OnTriggerHandlerEvent);
            if (((CountryHeroesLevelConfig)LevelConfig).LevelStartTrigger != null)
            {
                _startTrigger = ((CountryHeroesLevelConfig)LevelConfig).LevelStartTrigger.GetHandler();
                _startTrigger.Start();
            }
            else
            {
                StartCoroutine(StartLevel());
            }

            // Unlike the start trigger, LevelEndTrigger is not null-checked, so the config must
            // set it.
            _endTrigger = ((CountryHeroesLevelConfig)LevelConfig).LevelEndTrigger.GetHandler();

            _endTrigger.Start();
        }

        #endregion

        #region Private methods

        private void OnTriggerHandlerEvent(TriggerHandlerEvent triggerHandlerEvent)
        {
            // Only activations matter; every other subtype is ignored.
            if(triggerHandlerEvent.EventSubtype != TriggerHandlerEventType.HandlerActivated)
                return;

            // Compared by reference against the handler instances stored in Init.
            if (triggerHandlerEvent.Target == _startTrigger)
            {
                _canStart = true;
                Started = true;
            }
            else if (triggerHandlerEvent.Target == _endTrigger)
            {
                SceneSingleton<EventManager>.Instance.DispatchEvent(new Belmera.Game.Level.LevelEvent(Belmera.Game.Level.LevelEventType.COMPLETED));
                FindObjectOfType<WinMenu>().Show();
            }
        }

        private IEnumerator StartLevel()
        {
            // Without a start trigger, CanStart becomes true only after this one-second wait.
            yield return new WaitForSeconds(1f);
            _canStart = true;
            // A dialog still open keeps the level waiting: closing it starts the level.
            var dialogsUI = FindObjectOfType<DialogsUI>();
            if (dialogsUI == null || !dialogsUI.IsShowing)
                Started = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The null-conditional skips removal when no EventManager instance is returned.
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<TriggerHandlerEvent>(OnTriggerHandlerEvent);
        }

        #endregion

        #region Private members

        private ITriggerHandler _startTrigger;
        private ITriggerHandler _endTrigger;
        private bool _canStart;

        #endregion
    }
}
