/*
 * Ties a level object to a timed charge that starts when work starts on that same object. Each
 * start resets a 0-to-1 ratio, and each frame adds the frame time over the charge time. Charge
 * events go out while the ratio is filling, and one Fire event goes out when it reaches full,
 * after which the mechanism idles until the next start. It needs a LevelObject on the same
 * GameObject, fetched in Awake. It uses the global EventManager both to hear work events and to
 * announce its own.
 */
using Belmera.Common.Events;
using Belmera.Game.LevelObject;
using Belmera.Game.LevelObject.Components.Work;
using UnityEngine;

namespace Level
{
    /// <summary>
    /// A level object's mechanism: once work on the object starts it charges over _chargeTime, raising
    /// an event each step, then fires.
    /// </summary>
    public class GizbornMechanism : MonoBehaviour
    {
        public enum GizbornMechanismState
        {
            Idle,
            Processing
        }

        [SerializeField] private float _chargeTime;

        private LevelObject _levelObject;

        public GizbornMechanismState State { get; private set; }

        public float Ratio { get; private set; }

        private void Awake()
        {
            _levelObject = GetComponent<LevelObject>();
            // Subscribes to every WorkComponentEvent in the game; the handler filters out those
            // for other objects.
            EventManager.Instance.AddEventListener<WorkComponentEvent>(OnWorkComponentEvent);
        }

        private void OnDestroy()
        {
            // Uses ?. so that destruction does not call into a manager that is already gone.
            EventManager.Instance?.RemoveEventListener<WorkComponentEvent>(OnWorkComponentEvent);
        }

        private void OnWorkComponentEvent(WorkComponentEvent workComponentEvent)
        {
            // Only WorkStarted for this object's own LevelObject counts; a new start while
            // processing restarts the charge from 0.
            if (workComponentEvent.Target.LevelObject != _levelObject || workComponentEvent.EventSubtype != WorkComponentEventType.WorkStarted)
                return;
            State = GizbornMechanismState.Processing;
            Ratio = 0f;
        }

        private void Update()
        {
            if (State != GizbornMechanismState.Processing)
                return;
            // With _chargeTime 2 and a 0.02 s frame the ratio grows by 0.01 a frame, reaching 1
            // after 100 frames; the clamp keeps overshoot at 1, and a zero _chargeTime gives
            // infinity for any positive frame time, so it fires on the first processed frame.
            Ratio = Mathf.Clamp(Ratio + Time.deltaTime / _chargeTime, 0f, 1f);
            // Charge goes out on every frame below full but not on the full frame; that frame
            // sends Fire once and drops to Idle, so Update stops advancing.
            if (Ratio < 1f)
            {
                EventManager.Instance.DispatchEvent(new GizbornMechanismEvent(GizbornMechanismEventType.Charge, _levelObject));
                return;
            }
            State = GizbornMechanismState.Idle;
            Debug.Log(name + " fires");
            EventManager.Instance.DispatchEvent(new GizbornMechanismEvent(GizbornMechanismEventType.Fire, _levelObject));
        }
    }
}
