using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace EduUtils.Events
{
    /// <summary>CLICK is also named Clicked and CLICK_RELEASED; ENTER is also named OVER.</summary>
    public enum MouseEventType
    {
        MouseDown,
        MOUSE_UP,
        CLICK,
        Clicked = CLICK,
        CLICK_RELEASED = CLICK,
        ENTER,
        OVER = ENTER,
        EXIT,
    }

    /// <summary>What MouseEventProccessor sends its events to, whatever the target's type.</summary>
    interface IMouseEventReceiver
    {
        void Raise(MouseEventType type);
    }

    /// <summary>Raises MouseEvent with the T on its own object, for the events that MouseEventProccessor sends it.</summary>
    public abstract class GenericMouseEvent<T> : MonoBehaviour, IMouseEventReceiver
    {
        public delegate void MouseDelegate(T target, MouseEventType type);
        public event MouseDelegate MouseEvent;

        void Awake()
        {
            // Makes sure a processor turns input into events.
            var processor = MouseEventProccessor.Instance;
        }

        protected virtual T Target => GetComponent<T>();

        void IMouseEventReceiver.Raise(MouseEventType type) => MouseEvent?.Invoke(Target, type);
    }

    public class MouseEventSystem : GenericMouseEvent<GameObject>
    {
        protected override GameObject Target => gameObject;
    }

    public class SequenceMouseEvent : GenericMouseEvent<Visual.ObjectSequence> { }

    public class SpriteMouseEvent : GenericMouseEvent<SpriteRenderer> { }

    /// <summary>
    /// Turns the engine's mouse input into events for the frontmost enabled collider under the
    /// pointer whose object has a mouse event component: a press gives MouseDown; a release gives
    /// MOUSE_UP, then CLICK when it was pressed on the same object; with captureMouseMouveEvents,
    /// ENTER and EXIT as the pointer moves on and off an object.
    /// </summary>
    public class MouseEventProccessor : MonoBehaviour
    {
        static MouseEventProccessor instance;
        public bool captureMouseMouveEvents;
        GameObject pressed, hovered;

        public static MouseEventProccessor Instance
        {
            get
            {
                if (instance == null) instance = new GameObject("MouseEventProccessor").AddComponent<MouseEventProccessor>();
                return instance;
            }
        }

        void Update()
        {
            var camera = Camera.main;
            if (camera == null) return;
            GameObject under = ObjectAt(camera.ScreenToWorldPoint(Input.mousePosition));
            if (captureMouseMouveEvents && under != hovered)
            {
                var left = hovered;
                hovered = under;
                if (left != null) Send(left, MouseEventType.EXIT);
                if (under != null) Send(under, MouseEventType.ENTER);
            }
            if (Input.GetMouseButtonDown(0))
            {
                pressed = under;
                if (under != null) Send(under, MouseEventType.MouseDown);
            }
            if (Input.GetMouseButtonUp(0))
            {
                var down = pressed;
                pressed = null;
                if (under == null) return;
                Send(under, MouseEventType.MOUSE_UP);
                if (under == down) Send(under, MouseEventType.CLICK);
            }
        }

        static void Send(GameObject target, MouseEventType type)
        {
            foreach (var receiver in target.GetComponents<IMouseEventReceiver>()) receiver.Raise(type);
        }

        /// <summary>The frontmost object with a mouse event under the point: highest sorting order, then nearest z.</summary>
        static GameObject ObjectAt(Vector3 point)
        {
            return FindObjectsOfType<Collider2D>()
                .Where(c => c.OverlapPoint(point) && c.GetComponent<IMouseEventReceiver>() != null)
                .OrderByDescending(c => c.GetComponentsInChildren<SpriteRenderer>().Select(r => r.sortingOrder).DefaultIfEmpty(0).Max())
                .ThenBy(c => c.transform.position.z)
                .Select(c => c.gameObject)
                .FirstOrDefault();
        }
    }

    public class ParticleSystemEvent : MonoBehaviour
    {
        public delegate void ParticlySystemDoneDelegate(ParticleSystemEvent sender);
        public event ParticlySystemDoneDelegate ParticleSystemDone;

        protected void RaiseDone() => ParticleSystemDone?.Invoke(this);
    }

    /// <summary>Raises TriggerEntered(itself, other) from OnTriggerEnter2D.</summary>
    public class ColliderEventSystem : MonoBehaviour
    {
        public delegate void ColliderDelegate(ColliderEventSystem sender, Collider2D other);
        public event ColliderDelegate TriggerEntered;

        void OnTriggerEnter2D(Collider2D other) => TriggerEntered?.Invoke(this, other);
    }

    /// <summary>Raises Done(gameObject) when an animation event calls TriggerDone.</summary>
    public class ArbitraryEvent : MonoBehaviour
    {
        public event UnityAction<GameObject> Done;

        public void TriggerDone() => Done?.Invoke(gameObject);
    }
}
