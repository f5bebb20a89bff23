using UnityEngine;
using UnityEngine.XR;
using UnityEngine.InputSystem;
public class AnimateHandOnInput : MonoBehaviour
{
    public InputActionProperty pinchAnimationAction;
    public InputActionProperty gripAnimationAction;

    public Animator handAnimator;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Both values pass straight through to the hand blend parameters.
        float triggerVal = pinchAnimationAction.action.ReadValue<float>();
        float gripVal = gripAnimationAction.action.ReadValue<float>();

        handAnimator.SetFloat("Trigger", triggerVal);
        handAnimator.SetFloat("Grip", gripVal);

    }
}
