// Stand-in for Unity's UI (UnityEngine.UI), its pointer interfaces (UnityEngine.EventSystems), its scene
// management (UnityEngine.SceneManagement) and TextMeshPro's text (TMPro): only what the game's scripts use,
// plus the onClick / onValueChanged hooks through which the host wires buttons and toggles.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        private float _fillAmount = 1f;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool preserveAspect { get; set; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp(value, 0f, 1f); }

        public void SetNativeSize()
        {
            if (sprite != null && transform is RectTransform rect)
                rect.size = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public struct SpriteState { }

    public class Button : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }
        public Action onClick;
    }

    public class Toggle : MonoBehaviour
    {
        private bool _isOn;
        public ToggleGroup group;
        public bool interactable { get; set; } = true;
        public Action<bool> onValueChanged;

        /// <summary>As in Unity: turning a toggle on turns the others of its group off.</summary>
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                if (value && group != null)
                    foreach (var other in group.Toggles().Where(t => t != this && t.isOn).ToList())
                        other.isOn = false;
                onValueChanged?.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal IEnumerable<Toggle> Toggles() => Object.FindObjectsOfType<Toggle>().Where(t => t.group == this);
        public IEnumerable<Toggle> ActiveToggles() => Toggles().Where(t => t.isOn);
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.SceneName };

        /// <summary>As in Unity, the scene is switched at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.PendingScene = sceneName;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
