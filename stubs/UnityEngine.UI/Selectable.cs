// Stand-in for UnityEngine.UI Selectable, Button and Toggle (engine not present); the host clicks them with Click().
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>Interactable UI control; also the host-side click gate.</summary>
    public class Selectable : MonoBehaviour
    {
        /// <summary>Host/framework-set: says a control is blocked (e.g. under an input-guard overlay). Null: nothing blocked.</summary>
        public static Func<Selectable, bool> IsBlocked;

        public bool interactable = true;

        public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;

        /// <summary>interactable, and no enabled CanvasGroup above (up to one ignoring its parents) says otherwise.</summary>
        public virtual bool IsInteractable() => interactable && WalkGroups(false);

        /// <summary>Whether a host pointer click reaches this control now.</summary>
        public bool CanClick() => IsActive() && IsInteractable() && WalkGroups(true) && (IsBlocked == null || !IsBlocked(this));

        private bool WalkGroups(bool raycasts)
        {
            for (var tr = transform; tr != null; tr = tr.parent)
            {
                var g = tr.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!(raycasts ? g.blocksRaycasts : g.interactable)) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        // Runtime listeners are not copied by Instantiate (as in Unity): each instance gets its own event.
        [NonSerialized] private ButtonClickedEvent _onClick;
        public ButtonClickedEvent onClick { get => _onClick ??= new ButtonClickedEvent(); set => _onClick = value; }

        /// <summary>Host-side click: invokes onClick and returns true only if CanClick().</summary>
        public bool Click()
        {
            if (!CanClick()) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [NonSerialized] private ToggleEvent _onValueChanged;
        public ToggleEvent onValueChanged { get => _onValueChanged ??= new ToggleEvent(); set => _onValueChanged = value; }

        /// <summary>Setting a different value invokes onValueChanged.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }

        /// <summary>Host-side click: flips isOn and returns true only if CanClick().</summary>
        public bool Click()
        {
            if (!CanClick()) return false;
            isOn = !isOn;
            return true;
        }
    }
}
