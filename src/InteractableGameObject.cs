/*
 * XR interactable that brightens a renderer while hovered and forwards selection to interact and
 * endInteraction for subclasses. In toggle mode each select press calls interact and the release
 * is ignored. In hold mode a press calls interact and the release calls endInteraction.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

[DisallowMultipleComponent]
[AddComponentMenu("Galdatra/XR/Interactable Game Object")]
public class InteractableGameObject : XRSimpleInteractable {
    [Header("Interaction Settings")]
    [Tooltip("If true, the object toggles on each trigger press instead of requiring hold.")]
    public bool toggleInteraction = true;

    [Header("Visual Feedback")]
    public Color hoverColor = Color.yellow;
    public float highlightIntensity = 1.5f;
    public Renderer highlightRenderer;

    private Color originalColor;
    private bool isToggled = false;

    protected override void Awake() {
        base.Awake();

        // With no renderer assigned, the first one found on this object or its children is used.
        if (highlightRenderer == null)
            highlightRenderer = GetComponentInChildren<Renderer>();

        // The original color is read only when the material has a _Color property; otherwise it
        // keeps its default value.
        if (highlightRenderer != null && highlightRenderer.material.HasProperty("_Color"))
            originalColor = highlightRenderer.material.color;
    }

    protected override void OnHoverEntered(HoverEnterEventArgs args) {
        base.OnHoverEntered(args);
        SetHighlight(true);
    }

    protected override void OnHoverExited(HoverExitEventArgs args) {
        base.OnHoverExited(args);
        SetHighlight(false);
    }


    protected override void OnSelectEntered(SelectEnterEventArgs args) {
        base.OnSelectEntered(args);
        if (toggleInteraction) {
            isToggled = !isToggled;
            interact();
        } else {
            interact();
        }
    }

    protected override void OnSelectExited(SelectExitEventArgs args) {
        base.OnSelectExited(args);
        if (!toggleInteraction)
            endInteraction();
    }

    // Hook these from child classes
    public virtual void interact() { }
    public virtual void endInteraction() { }

    private void SetHighlight(bool state) {
        if (highlightRenderer == null)
            return;

        if (state) {
            // Scales the hover color, then restores the original alpha so the multiply does not
            // change transparency. Yellow at 1.5 gives red and green above 1.
            Color brighter = hoverColor * highlightIntensity;
            brighter.a = originalColor.a;
            highlightRenderer.material.color = brighter;
        } else {
            highlightRenderer.material.color = originalColor;
        }
    }
}
