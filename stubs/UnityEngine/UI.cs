// Stands in for Unity's UI (UnityEngine.UI), UnityEvent (UnityEngine.Events) and pointer clicks (UnityEngine.EventSystems) as plain holders.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events {
    public delegate void UnityAction();

    /// <summary>Listeners added at run time are not serialized, so a copy made by Instantiate has none.</summary>
    [Serializable]
    public class UnityEvent {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems {
    public class PointerEventData { }

    public interface IPointerClickHandler {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI {
    public class Graphic : MonoBehaviour {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public class Image : Graphic {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic { }

    public struct SpriteState {
        public Sprite highlightedSprite;
        public Sprite disabledSprite;
    }

    public class Selectable : MonoBehaviour {
        public SpriteState spriteState;
    }

    /// <summary>
    /// Unlike Unity's Button, this one is not an IPointerClickHandler and has no interactable flag.
    /// </summary>
    public class Button : Selectable {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => clicked; }
    }

    public class CanvasScaler : MonoBehaviour {
        public float scaleFactor = 1f;
    }
}
