// Stand-in for the Unity engine: namespaces the scripts import without using anything in them,
// each with one small type so that it exists. Not Unity's code.
namespace UnityEngine.Animations { public enum Axis { None = 0, X = 1, Y = 2, Z = 4 } }
namespace UnityEngine.Audio { public class AudioMixer : Object { } }
namespace UnityEngine.Events { public class UnityEvent { } }
namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off = 0, On = 1 } }
namespace UnityEngine.SceneManagement { public struct Scene { } }
namespace UnityEngine.UIElements { public class VisualElement { } }
namespace UnityEngine.XR { public enum XRNode { LeftHand = 4, RightHand = 5 } }
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }
}
