/*
 * Reports pointer hover over a UI element by dispatching a CursorButtonEvent on entry and on exit
 * through the shared event manager, where CursorManager swaps the cursor texture; no state is kept
 * here.
 */
using Belmera.Common.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameCursor
{
    public class CursorButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public void OnPointerEnter(PointerEventData eventData)
        {
            EventManager.Instance.DispatchEvent(new CursorButtonEvent(CursorButtonEventType.MouseOver, this));
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            EventManager.Instance.DispatchEvent(new CursorButtonEvent(CursorButtonEventType.MouseOut, this));
        }
    }
}
