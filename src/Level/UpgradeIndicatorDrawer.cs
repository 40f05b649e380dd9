/*
 * Draws upgrade icons over level objects whose current state offers any of the configured tasks
 * that the level config does not restrict. On every state change it either starts ShowIndicator or
 * calls HideIndicator. ShowIndicator waits until the end of the frame, checks the state again,
 * then takes an icon from the prefab cache, binds it to the object and places it in screen space.
 * The dictionary holds one icon per object and lets HideIndicator return it to the cache.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.UIElementsPositions;
using Belmera.Game.TaskManagement;
using Belmera.Utils.Cache;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace Level
{
    public class UpgradeIndicatorDrawer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _icon;
        private CachablePrefab _iconCachable;

        [SerializeField]
        private Task[] _tasks;

        /// <summary>
        /// At most one icon is kept per level object, and the dictionary is the only record used to
        /// free it.
        /// </summary>
        private Dictionary<LevelObject, GameObject> _existingIndicators;

        void Start()
        {
            _iconCachable = _icon.GetComponent<CachablePrefab>();
            _existingIndicators = new Dictionary<LevelObject, GameObject>();
            SceneSingleton<EventManager>.Instance.AddEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        }

        private void OnDestroy()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<LevelObjectEvent>(OnLevelObjectEvent);
        }

        private void OnLevelObjectEvent(LevelObjectEvent levelObjectEvent)
        {
            switch (levelObjectEvent.EventSubtype)
            {
                case LevelObjectEventType.StateChanged:
                    // Intersect keeps only this drawer's tasks. Any then requires at least one of
                    // them to be unrestricted, so a state whose matching tasks are all restricted
                    // hides the icon.
                    if (levelObjectEvent.Target.CurrentState.Tasks.Intersect(_tasks).Any(t => !SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig.RestrictedTasks.Contains(t)))
                    {
                        // A coroutine is used so placement can wait for the end of the frame.
                        StartCoroutine(ShowIndicator(levelObjectEvent.Target));
                    }
                    else
                    {
                        HideIndicator(levelObjectEvent.Target);
                    }
                    break;
            }
        }

        private IEnumerator ShowIndicator(LevelObject levelObject)
        {
            // An object that already has an icon keeps it, and no second icon is made.
            if (_existingIndicators.ContainsKey(levelObject))
            {
                yield break;
            }
            
            yield return new WaitForEndOfFrame();
            // Another event in this frame may have shown the indicator already, or the state may no longer offer the task.
            if (_existingIndicators.ContainsKey(levelObject) || !levelObject.CurrentState.Tasks.Intersect(_tasks).Any(t => !SceneSingleton<Belmera.Game.Level.Level>.Instance.LevelConfig.RestrictedTasks.Contains(t)))
            {
                yield break;
            }
            GameObject upgradeIndicator = SceneSingleton<PrefabsCache>.Instance.GetCachedInstanceForPrefab(_iconCachable);
            // The object is bound first, so the icon's sprite is already right when it appears.
            upgradeIndicator.GetComponent<UpgradeIndicator>().SetLevelObject(levelObject);
            upgradeIndicator.transform.SetParent(transform, false);
            UIElementPosition uiElementPosition = null;
            UIElementsPositionsComponent uiElementsPositionsComponent = levelObject.GetComponent<UIElementsPositionsComponent>();
            Transform levelObjectTransform = levelObject.transform;
            if (uiElementsPositionsComponent != null)
            {
                uiElementPosition = uiElementsPositionsComponent.GetUIElementPositionFor(_icon);
            }

            // Without a configured position, the icon sits one unit up and one unit right of the
            // object's pivot at unit scale.
            if (uiElementPosition == null)
            {
                upgradeIndicator.transform.position = Camera.main.WorldToScreenPoint(levelObjectTransform.position + Vector3.up + Vector3.right);
                upgradeIndicator.transform.localScale = Vector3.one;
            }
            else
            {
                // The offset is rotated by the object and scaled by its x scale only. Example:
                // offset (1,2,0), x scale 0.5, no rotation and the object at (10,0,0) give the
                // world point (10.5,1,0), which is then projected to the screen.
                upgradeIndicator.transform.position = Camera.main.WorldToScreenPoint(
                    (levelObjectTransform.rotation * uiElementPosition.ElementPosition * levelObjectTransform.localScale.x) + levelObjectTransform.position);
                upgradeIndicator.transform.localScale = uiElementPosition.ElementScale;
            }
            // The icon is recorded only after placement, so HideIndicator frees it from then on.
            _existingIndicators.Add(levelObject, upgradeIndicator);
        }
        
        private void HideIndicator(LevelObject levelObject)
        {
            // Objects without an icon, including those still waiting in ShowIndicator, are left
            // alone. The recheck in ShowIndicator then stops an icon that is no longer wanted.
            if (!_existingIndicators.ContainsKey(levelObject))
            {
                return;
            }
            
            SceneSingleton<PrefabsCache>.Instance?.FreeCachedInstance(_existingIndicators[levelObject].GetComponent<CachablePrefab>());
            _existingIndicators.Remove(levelObject);
        }
    }
}
