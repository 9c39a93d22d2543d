// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.EventSystems) and TextMeshPro (TMPro): the fields the scripts use; nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public class PointerEventData { }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public ButtonClickedEvent onClick = new();
        public bool interactable = true;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Ignores the pointer button and whether the button is active, both of which the real
            // Button checks first.
            if (interactable) onClick.Invoke();
        }

        public class ButtonClickedEvent
        {
            Action listeners;
            public void AddListener(Action call) => listeners += call;
            public void Invoke() => listeners?.Invoke();
        }
    }

    public class Image : MonoBehaviour { public Sprite sprite; }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour { public string text = ""; }

    public class TMP_InputField : UnityEngine.MonoBehaviour { public string text = ""; }
}
