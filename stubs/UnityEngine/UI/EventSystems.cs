// Stand-in for UnityEngine.EventSystems: the event system (current one, selected object), the pointer event data and the
// handler interfaces. Nothing is ray-cast: a test (or the game) hands the events to the handlers it means.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            currentInputModule = eventSystem;
        }

        /// <summary>
        /// Here this gives the event system passed in; Unity's gives that system's current input
        /// module.
        /// </summary>
        public EventSystem currentInputModule { get; private set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public GameObject pointerEnter { get; set; }
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        /// <summary>
        /// The last enabled system is current here; Unity's current is the first enabled one.
        /// </summary>
        public static EventSystem current
        {
            get { return systems.Count == 0 ? null : systems[systems.Count - 1]; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        void OnEnable()
        {
            systems.Add(this);
        }

        void OnDisable()
        {
            systems.Remove(this);
        }

        // Deselects the old object (OnDeselect) and selects the new one (OnSelect), as Unity's event system does.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject)
                return;
            var data = new BaseEventData(this);
            if (currentSelectedGameObject != null)
                foreach (IDeselectHandler h in currentSelectedGameObject.GetComponents<IDeselectHandler>())
                    h.OnDeselect(data);
            currentSelectedGameObject = selected;
            if (selected != null)
                foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>())
                    h.OnSelect(data);
        }
    }
}
