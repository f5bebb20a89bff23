/*
 * Burns a torch item down while it is lit. Elapsed time removes whole durability points from
 * ourItem.data, and the fraction of durability left sets the light's intensity and range and the
 * flame particles' lifetime each frame. Triggers tagged Fire call lightTorch, and triggers tagged
 * Water call extinguishTorch. extinguishTorch stops emission and fades the light out through a
 * coroutine. Start must cache the particle main modules before UpdateTorchVisuals can resize the
 * flames.
 */
using System.Collections.Generic;
using UnityEngine;
public class torch : MonoBehaviour
{
    [Header("Torch Components")]
    [Tooltip("Assign all flame/ember particle systems here.")]
    public List<ParticleSystem> fireSystems = new List<ParticleSystem>();
    public Collider igniteCollider;
    public ParticleSystem extinguishEffect;
    public Light torchLight;
    [Header("Torch Settings")]
    [Tooltip("Seconds of burn per durability point.")]
    public float burnTimePerDurability = 5f;
    public float baseLightIntensity = 1.5f;
    public float baseLightRange = 8f;
    [Range(0.2f, 1f)]
    public float brightnessFalloff = 0.5f;

    public Item ourItem;

    /// <summary>
    /// Filled once in Start from fireSystems. Main modules are structs whose setters write through
    /// to their particle system, so a copy taken from this list still changes the flame.
    /// </summary>
    private List<ParticleSystem.MainModule> fireMains = new List<ParticleSystem.MainModule>();
    private bool isLit = false;
    private float burnTimer = 0f;

    void Start()
    {
        foreach (var ps in fireSystems)
            if (ps != null) fireMains.Add(ps.main);
        UpdateTorchVisuals();
    }

    void Update()
    {
        if (!isLit || ourItem == null) return;

        burnTimer += Time.deltaTime;

        // Time is spent in whole durability points and the remainder is kept. With 5 s per point
        // and burnTimer at 11.2, two points are removed and 1.2 s carry over.
        if (burnTimer >= burnTimePerDurability)
        {
            int intervals = Mathf.FloorToInt(burnTimer / burnTimePerDurability);
            burnTimer -= intervals * burnTimePerDurability;
            ourItem.data.cur_durability = Mathf.Max(0f, ourItem.data.cur_durability - intervals);

            if (ourItem.data.cur_durability <= 0f)
            {
                extinguishTorch();
                return;
            }
        }

        // Visuals refresh only while the torch is lit. After it is put out, the light is left to
        // the fade coroutine.
        UpdateTorchVisuals();
    }

    float getFuelRemaining()
    {
        if (ourItem == null || ourItem.data.max_durability <= 0f) return 0f;
		return Mathf.Clamp01(ourItem.data.cur_durability / ourItem.data.max_durability); // 0..1
    }

    public void lightTorch()
    {
        // Does nothing when the torch is already lit, has no item, or has no durability left, so
        // an empty torch cannot be relit.
        if (isLit || ourItem == null || ourItem.data.cur_durability <= 0f) return;

        igniteCollider.enabled = true;
        isLit = true;
        // A partial interval left from an earlier burn is dropped when the torch is relit.
        burnTimer = 0f;

        foreach (var ps in fireSystems)
        {
            if (ps != null && !ps.isPlaying)
                ps.Play();
        }

        if (torchLight != null)
            torchLight.enabled = true;
    }

    public void extinguishTorch()
    {
        if (!isLit) return;

        igniteCollider.enabled = false;
        isLit = false;

        foreach (var ps in fireSystems)
        {
            if (ps != null && ps.isPlaying)
                ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        if (torchLight != null)
            StartCoroutine(SmoothExtinguish());
        if (extinguishEffect != null)
            extinguishEffect.Play();
    }

    System.Collections.IEnumerator SmoothExtinguish()
    {
        float fadeTime = 0.25f;
        float startIntensity = torchLight.intensity;
        // Fades from the current intensity to zero over 0.25 s, then disables the light. Relighting
        // the torch ends the fade and leaves the light on.
        for (float t = 0; t < fadeTime && !isLit; t += Time.deltaTime)
        {
            torchLight.intensity = Mathf.Lerp(startIntensity, 0f, t / fadeTime);
            yield return null;
        }
        torchLight.enabled = isLit;
    }

    void UpdateTorchVisuals()
    {
        float fuel = getFuelRemaining(); // 0 = no fuel, 1 = full

        // Non-linear brightness falloff
        float brightness = Mathf.SmoothStep(0.3f, 1f, Mathf.Pow(fuel, brightnessFalloff)); // e.g. pow(fuel, 0.5) = exaggerate mid-burn, pow(fuel, 2) = linger at the end

        // Brightness stays between 0.3 and 1. For example, fuel 0.25 with falloff 0.5 gives pow
        // 0.5, which SmoothStep turns into 0.65, so an intensity of 1.5 becomes 0.975.
        if (torchLight != null)
        {
            torchLight.intensity = baseLightIntensity * brightness;
            torchLight.range = baseLightRange * brightness;
        }

        for (int i = 0; i < fireMains.Count; i++)
        {
            var main = fireMains[i];
            // Particle lifetime in seconds equals the fuel fraction, so the flames shrink to
            // nothing as durability runs out.
            float targetLifetime = Mathf.Lerp(0f, 1f, fuel);
            main.startLifetime = new ParticleSystem.MinMaxCurve(targetLifetime);
        }

        // Flicker as fuel low
        if (fuel < 0.2f && torchLight != null && torchLight.enabled)
            torchLight.intensity += Mathf.Sin(Time.time * 20f) * 0.1f;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Fire"))
        {
            lightTorch();
        }
        else if (other.CompareTag("Water"))
        {
            extinguishTorch();
        }
    }
}
