/*
 * Switches the hardware cursor between a normal and an active texture as level objects and UI
 * buttons are hovered, unless the active player profile asks for the system cursor. Init applies
 * the profile setting once and subscribes both handlers. OnDestroy unsubscribes them and tolerates
 * an event manager that no longer exists. Every hover-driven change goes through ShowCursor, which
 * holds the profile check.
 */
using Profile;
using Belmera.Common.Events;
using Belmera.Common.Profiles;
using Belmera.Game.Level;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace GameCursor
{
    public class CursorManager : ApplicationSingleton<CursorManager>
    {
        [SerializeField]
        private Texture2D _normalCursor;
        
        [SerializeField]
        private Texture2D _activeCursor;

        protected override void Init()
        {
            UpdateSystemCursor();

            EventManager.Instance.AddEventListener<LevelMouseEvent>(OnLevelMouseEvent);
            EventManager.Instance.AddEventListener<CursorButtonEvent>(OnCursorButtonEvent);
        }

        protected override void OnDestroy()
        {
            EventManager.Instance?.RemoveEventListener<LevelMouseEvent>(OnLevelMouseEvent);
            EventManager.Instance?.RemoveEventListener<CursorButtonEvent>(OnCursorButtonEvent);
        }

        private void OnCursorButtonEvent(CursorButtonEvent cursorButtonEvent)
        {
            // Only MouseOut restores the normal cursor; MouseOver, or any other subtype, shows the
            // active one.
            ShowCursor(cursorButtonEvent.EventSubtype == CursorButtonEventType.MouseOut ? _normalCursor : _activeCursor);
        }

        private void OnLevelMouseEvent(LevelMouseEvent levelMouseEvent)
        {
            var levelObject = levelMouseEvent.Target as Belmera.Game.LevelObject.LevelObject;
            if (!levelObject)
                return;
            
            if (levelMouseEvent.EventSubtype == LevelMouseEventType.OnMouseLeave)
            {
                ShowCursor(_normalCursor);
                return;
            }

            // Hovering an object whose current state has no tasks leaves the cursor as it was, so
            // only objects with tasks get the active cursor.
            if (levelObject.CurrentState?.Tasks == null || levelObject.CurrentState.Tasks.Count == 0)
                return;

            ShowCursor(_activeCursor);
        }


        /// <summary>
        /// Reapplies the profile flag. When it is set, a null texture returns the operating system
        /// default; otherwise the normal texture is used, with its hotspot two pixels in from the
        /// top-left corner.
        /// </summary>
        public void UpdateSystemCursor()
        {
            if (ProfileManager.Instance.GetActiveProfile<CountryHeroesPlayerProfile>().SystemCursor)
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(_normalCursor, new Vector2(2,2), CursorMode.Auto);
            }
        }

        private void ShowCursor(Texture2D cursorTexture)
        {
            if (ProfileManager.Instance.GetActiveProfile<CountryHeroesPlayerProfile>().SystemCursor)
                return;
            Cursor.SetCursor(cursorTexture, new Vector2(2,2), CursorMode.Auto);
        }
    }
}
