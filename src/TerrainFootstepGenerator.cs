using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one landing sound at the ground hit point when the creature goes from not grounded to
/// close to the ground while moving down.
/// </summary>
public class TerrainFootstepGenerator : MonoBehaviour
{
    [Header("References")]
    public CreatureBase myCreature;
    public List<footstepProfile> footstepSounds;
    public float volume = 0.55f;

    public GameObject footstepAudioPrefab;
    public bool debugMode = false;

    [Header("Footstep Detection")]
    public float raycastOffset = 0.2f;
    public float raycastDistance = 0.5f;
    public float minDownSpeed = 0.1f;
    public float groundedThreshold = 0.08f;

    private Vector3 lastPos;
    private bool isGrounded = false;

    void Start()
    {
        lastPos = transform.position;
    }

    void Update()
    {
        if (myCreature==null || myCreature.isDead()) return;

        // Downward velocity check
        Vector3 verticalVelocity = (transform.position - lastPos)/Time.deltaTime;
        lastPos = transform.position;
        bool isFalling = verticalVelocity.y < -minDownSpeed;

        // Raycast downward
        bool grounded = Physics.Raycast(
            transform.position + Vector3.up * raycastOffset,
            Vector3.down,
            out RaycastHit hit,
            raycastDistance
        );

        if (grounded)
        {
            // hit.distance includes the start offset, so it is subtracted to measure from the
            // pivot.
            float distanceToGround = hit.distance - raycastOffset;
            bool closeToGround = distanceToGround < groundedThreshold;

            // Trigger once when landing
            if (!isGrounded && closeToGround && isFalling)
            {
                PlayFootstep(hit);
            }

            isGrounded = closeToGround;
        }
        else
        {
            isGrounded = false;
        }
    }

    void PlayFootstep(RaycastHit hit)
    {
        // Detect ground type
        string groundType = DetectGroundType(hit);

        if(debugMode)
            Debug.Log(string.Format("{0} footstep on {1} at {2}",name,groundType,hit.point));
        // Get appropriate footstep clips for this ground type
        AudioClip clip = GetClipFromProfile(groundType);

        // Silent when neither a matching profile nor a "default" profile has clips.
        if (clip == null)
            return;

        // Create footstep sound at landing position
        GameObject footstepSound = Instantiate(footstepAudioPrefab, hit.point, Quaternion.identity);
        // The prefab must carry tempAudioSource. It starts playing once it sees the clip assigned
        // here.
        var fstasrc = footstepSound.GetComponent<tempAudioSource>();
        fstasrc.volume=volume;
        fstasrc.clip=clip;
    }

    /// <summary>
    /// Order of precedence: terrain texture name, then the Ground component's type, then "default".
    /// </summary>
    string DetectGroundType(RaycastHit hit)
    {
        // Check if we hit terrain
        if (hit.collider is TerrainCollider)
        {
            return GetTerrainTextureName(hit.point, hit.collider.GetComponent<Terrain>());
        }

        // Check if we have a Ground component
        Ground ground = hit.collider.GetComponent<Ground>();
        if (ground != null)
            return ground.groundType;

        return "default";
    }

    string GetTerrainTextureName(Vector3 worldPos, Terrain terrain)
    {
        // The terrain tile that was hit, which need not be the active terrain.
        if (terrain == null)
            return "default";

        TerrainData terrainData = terrain.terrainData;
        
        // Convert world position to terrain-local position
        Vector3 terrainPos = worldPos - terrain.transform.position;
        
        // Convert to normalized coordinates (0-1) across terrain
        float normalizedX = terrainPos.x / terrainData.size.x;
        float normalizedZ = terrainPos.z / terrainData.size.z;

        // Convert to alphamap coordinates
        int mapX = Mathf.FloorToInt(normalizedX * terrainData.alphamapWidth);
        int mapZ = Mathf.FloorToInt(normalizedZ * terrainData.alphamapHeight);

        // Get texture weights at this position
        float[,,] alphamaps = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);
        
        // Find dominant texture layer
        int maxIndex = 0;
        float maxWeight = 0;
        
        // The highest weight wins. Ties keep the lower index, and if every weight is 0, layer 0 is
        // used.
        for (int i = 0; i < terrainData.terrainLayers.Length; i++)
        {
            if (alphamaps[0, 0, i] > maxWeight)
            {
                maxWeight = alphamaps[0, 0, i];
                maxIndex = i;
            }
        }

        // This yields the diffuse texture's name, so a profile's floorMaterial must equal that
        // texture name exactly.
        return terrainData.terrainLayers[maxIndex].diffuseTexture.name;
    }

    AudioClip GetClipFromProfile(string groundType)
    {
        // Find matching sound profile
        foreach (var profile in footstepSounds)
        {
            if (profile.floorMaterial == groundType && profile.footstepSounds.Count > 0)
            {
                // Return random clip from matching profile
                return profile.footstepSounds[Random.Range(0, profile.footstepSounds.Count)];
            }
        }

        // Fallback to default profile
        foreach (var profile in footstepSounds)
        {
            if (profile.floorMaterial == "default" && profile.footstepSounds.Count > 0)
                return profile.footstepSounds[Random.Range(0, profile.footstepSounds.Count)];
        }

        return null;
    }
}
