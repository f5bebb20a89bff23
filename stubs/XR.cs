// Stand-in for the XR Interaction Toolkit: interactables receive hover and select events from an
// interaction manager that the host drives as a VR rig would. Not the toolkit's code.
namespace UnityEngine.XR.Interaction.Toolkit
{
    public interface IXRInteractor { Transform transform { get; } }
    public interface IXRHoverInteractor : IXRInteractor { }
    public interface IXRSelectInteractor : IXRInteractor { }

    /// <summary>A hand that hovers and selects.</summary>
    public class XRDirectInteractor : MonoBehaviour, IXRHoverInteractor, IXRSelectInteractor { }

    public class HoverEnterEventArgs { public IXRHoverInteractor interactorObject { get; set; } }
    public class HoverExitEventArgs { public IXRHoverInteractor interactorObject { get; set; } }
    public class SelectEnterEventArgs { public IXRSelectInteractor interactorObject { get; set; } }
    public class SelectExitEventArgs { public IXRSelectInteractor interactorObject { get; set; } }

    public abstract class XRBaseInteractable : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnHoverEntered(HoverEnterEventArgs args) { }
        protected virtual void OnHoverExited(HoverExitEventArgs args) { }
        protected virtual void OnSelectEntered(SelectEnterEventArgs args) { }
        protected virtual void OnSelectExited(SelectExitEventArgs args) { }

        internal void HoverEntered(HoverEnterEventArgs args) => OnHoverEntered(args);
        internal void HoverExited(HoverExitEventArgs args) => OnHoverExited(args);
        internal void SelectEntered(SelectEnterEventArgs args) => OnSelectEntered(args);
        internal void SelectExited(SelectExitEventArgs args) => OnSelectExited(args);
    }

    public class XRSimpleInteractable : XRBaseInteractable { }

    public class XRGrabInteractable : XRBaseInteractable
    {
        public Transform attachTransform { get; set; }
    }

    public class XRInteractionManager : MonoBehaviour
    {
        /// <summary>
        /// Only the interactable's OnHoverEntered runs here, with no checks. The toolkit's manager
        /// also calls the interactor's side and the hover-entering hooks, and the toolkit's base
        /// OnHoverEntered raises the hoverEntered event. This stub's empty base raises nothing, and
        /// the other three calls below behave the same way.
        /// </summary>
        public void HoverEnter(IXRHoverInteractor interactor, XRBaseInteractable interactable)
            => interactable.HoverEntered(new HoverEnterEventArgs { interactorObject = interactor });
        public void HoverExit(IXRHoverInteractor interactor, XRBaseInteractable interactable)
            => interactable.HoverExited(new HoverExitEventArgs { interactorObject = interactor });
        public void SelectEnter(IXRSelectInteractor interactor, XRBaseInteractable interactable)
            => interactable.SelectEntered(new SelectEnterEventArgs { interactorObject = interactor });
        public void SelectExit(IXRSelectInteractor interactor, XRBaseInteractable interactable)
            => interactable.SelectExited(new SelectExitEventArgs { interactorObject = interactor });
    }
}
