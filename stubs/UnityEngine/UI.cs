// Stand-in for the Unity engine, not Unity itself: events, UI graphics and buttons, and the event
// system's selection with keyboard navigation (up and down arrows, Return or Space to click).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>Its calls are cloned with their objects, as the editor's persistent calls are.</summary>
    [Serializable]
    public class UnityEvent
    {
        [SerializeField] private List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (var call in calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Component
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic { }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { Select }

    /// <summary>Calls its Select entries when its object becomes selected.</summary>
    public class EventTrigger : Component
    {
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public UnityEvent callback = new UnityEvent();
        }

        public List<Entry> triggers = new List<Entry>();
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable() => current = this;

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            currentSelectedGameObject = selected;
            var trigger = selected ? selected.GetComponent<EventTrigger>() : null;
            if (trigger == null) return;
            foreach (var entry in trigger.triggers) {
                if (entry.eventID == EventTriggerType.Select) entry.callback.Invoke();
            }
        }

        /// <summary>Arrows move the selection among the active buttons beside it; Return or Space clicks.</summary>
        private void Update()
        {
            var selected = currentSelectedGameObject;
            if (selected == null || !selected.activeInHierarchy) return;

            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space)) {
                selected.GetComponent<Button>()?.onClick.Invoke();
                return;
            }
            int step = Input.GetKeyDown(KeyCode.DownArrow) ? 1 : Input.GetKeyDown(KeyCode.UpArrow) ? -1 : 0;
            if (step == 0) return;

            var buttons = new List<GameObject>();
            foreach (var sibling in selected.transform.parent.children) {
                if (sibling.gameObject.activeInHierarchy && sibling.GetComponent<Button>() != null) buttons.Add(sibling.gameObject);
            }
            int index = buttons.IndexOf(selected) + step;
            if (index >= 0 && index < buttons.Count) SetSelectedGameObject(buttons[index]);
        }
    }
}
