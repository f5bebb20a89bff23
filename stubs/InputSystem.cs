// Stand-in for the Input System: an action reads back the value the host set on it. Not the
// Input System's code.
namespace UnityEngine.InputSystem
{
    [System.Serializable]
    public class InputAction
    {
        [System.NonSerialized] internal object value;

        public InputAction() { }

        public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;
    }

    [System.Serializable]
    public struct InputActionProperty
    {
        [SerializeField] InputAction m_Action;

        public InputActionProperty(InputAction action) { m_Action = action; }

        public InputAction action => m_Action;
    }
}
