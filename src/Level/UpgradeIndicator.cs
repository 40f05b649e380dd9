/*
 * Shows an active or inactive sprite for one level object's upgrade icon. The sprite is recomputed
 * when SetLevelObject is called and on every nav graph or resource event while the icon is
 * enabled. It is active only when the first task of the object's current state is available and
 * the work component finds a free waypoint.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Work;
using Belmera.Game.NavGraph;
using Belmera.Game.Resources;
using Belmera.Utils.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Level
{
    public class UpgradeIndicator : MonoBehaviour
    {
        [SerializeField]
        private Image _image;
        [SerializeField]
        private Sprite _activeSprite;
        [SerializeField]
        private Sprite _inactiveSprite;

        private LevelObject _levelObject;
        private WorkComponent _workComponent;

        void OnEnable()
        {
            SceneSingleton<EventManager>.Instance.AddEventListener<NavGraphEvent>(OnNavGraphEvent);
            SceneSingleton<EventManager>.Instance.AddEventListener<ResourceValueEvent>(OnResourceEvent);
        }

        void OnDisable()
        {
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<NavGraphEvent>(OnNavGraphEvent);
            SceneSingleton<EventManager>.Instance?.RemoveEventListener<ResourceValueEvent>(OnResourceEvent);
        }

        private void OnResourceEvent(ResourceValueEvent obj)
        {
            UpdateImage();
        }

        private void OnNavGraphEvent(NavGraphEvent obj)
        {
            UpdateImage();
        }

        /// <summary>
        /// The work component is cached here, so UpdateImage can be evaluated only after this call
        /// has been made.
        /// </summary>
        public void SetLevelObject(LevelObject levelObject)
        {
            _levelObject = levelObject;
            _workComponent = _levelObject.GetComponent<WorkComponent>();
            UpdateImage();
        }

        private void UpdateImage()
        {
            // Only Tasks[0] is checked, so the current state needs at least one task. Item1 is the
            // waypoint found, and null means the base point's affected edges yield no free
            // waypoint.
            if (_levelObject.CurrentState.Tasks[0].IsTaskAvailable(_levelObject) && _workComponent.GetNearestFreeWaypointWithDistance(
                    SceneSingleton<ContextMenu.ContextMenu>.Instance.BasePoint.AffectedEdges, false).Item1 != null)
            {
                _image.sprite = _activeSprite;
            }
            else
            {
                _image.sprite = _inactiveSprite;
            }
        }
    }
}
