using UnityEngine;

/// <summary>
/// A window whose panel opens on Show and closes on Close. The component's own object stays active.
/// </summary>
public class Window : MonoBehaviour
{
    [SerializeField] protected GameObject _window;

    public virtual void Show()
    {
        _window.SetActive(true);
    }

    public virtual void Close()
    {
        _window.SetActive(false);
    }
}
