// Stands in for Unity's UI (UnityEngine.UI), UnityEvent (UnityEngine.Events) and pointer clicks (UnityEngine.EventSystems) as plain holders.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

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
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour { }

    public class PointerEventData {
        public PointerEventData(EventSystem eventSystem = null) { }
        public Vector2 position { get; set; }
    }

    public interface IPointerClickHandler {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI {
    public class Graphic : UIBehaviour {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public class Image : MaskableGraphic {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : MaskableGraphic { }

    public struct SpriteState {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite selectedSprite;
        public Sprite disabledSprite;
    }

    public class Selectable : UIBehaviour {
        public bool interactable = true;
        public SpriteState spriteState;
    }

    public class Button : Selectable {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => clicked; set => clicked = value; }
    }

    public class CanvasScaler : UIBehaviour {
        public float scaleFactor = 1f;
    }
}
