/*
 * Declares AI behaviour states, a combinable AI category mask, and vision anchor and vision tag
 * settings that the Unity inspector can edit.
 */
using UnityEngine;

public enum AIState { seekCover, seekTargets, engageTargets, forageFood, recover, runFromThreats, walkAround, hide, berserk }
/// <summary>
/// Each value is a distinct power of two, so several categories can be OR-ed into one mask; none is
/// zero and sets no bit.
/// </summary>
[System.Flags] public enum AItype {none = 0, domesticatedAnimal = 1, wildPassiveAnimal = 2, wildAgressiveAnimal = 4, humanoidPassive = 8, humanoidPassiveAggressive = 16, numanoidHostile = 32, genericPassive = 64, genericAggressive = 128};
[System.Serializable] public struct visionAnchor {
    public GameObject anchorObject;
    public float visionRadius;
    public float visionAngle;
}
[System.Serializable] public struct visionTag {
    public string tag;
    public bool isThreat;
    public bool isTarget;
    public bool blocksVision;
}
