/*
 * Drives torches, footsteps, explosions, lighting, movement, props and skills one scene at a time.
 * Each test checks what they leave in transforms, lights, particles, rigidbodies and the log.
 * Builders such as Make, Torch, Trigger, Ground, Walker and Body assemble objects before
 * Host.Load; tests then advance with Host.Frame or Host.Play and read the result. Triggers rest 5
 * m down z until Touch moves them onto the origin, so each touch is a fresh enter and each move
 * away is an exit.
 */
using System.Collections.Generic;
using System.Linq;
using AQUAS;
using UnityEngine;
using Xunit;

public class WorldTests : SceneTest
{
    /// <summary>
    /// The parent is set first, then the world position, so the given position is in world space
    /// whatever the parent. A null parent leaves the object at the root.
    /// </summary>
    static GameObject Make(string name, Vector3 position, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent?.transform);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Compares by distance, with a 1 cm tolerance unless another is given.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) => Assert.InRange(Vector3.Distance(expected, actual), 0f, tolerance);

    // Torch: 10 durability points at most, 5 s each; lit by a "Fire" trigger, put out by "Water".

    static torch Torch(float durability)
    {
        // The torch starts unlit: light, ignite collider and flames are off, and durability is out
        // of a maximum of 10.
        GameObject go = Make("Torch", Vector3.zero);
        go.AddComponent<BoxCollider>();
        torch t = go.AddComponent<torch>();
        t.ourItem = go.AddComponent<Item>();
        t.ourItem.data = new itemData { cur_durability = durability, max_durability = 10 };
        t.torchLight = Make("Light", Vector3.zero, go).AddComponent<Light>();
        t.torchLight.enabled = false;
        t.fireSystems = new List<ParticleSystem> { Make("Flame", Vector3.zero, go).AddComponent<ParticleSystem>(), Make("Embers", Vector3.zero, go).AddComponent<ParticleSystem>() };
        // A disabled trigger that the tests expect to be switched on while lit and off once put
        // out.
        t.igniteCollider = Make("Ignite", Vector3.zero, go).AddComponent<SphereCollider>();
        t.igniteCollider.isTrigger = true;
        t.igniteCollider.enabled = false;
        t.extinguishEffect = Make("Steam", Vector3.zero, go).AddComponent<ParticleSystem>();
        return t;
    }

    static Collider Trigger(string tag)
    {
        // Parked 5 m down z, out of reach of the torch at the origin.
        SphereCollider c = Make(tag, new Vector3(0, 0, 5)).AddComponent<SphereCollider>();
        c.isTrigger = true;
        c.tag = tag;
        return c;
    }

    static void Touch(Collider trigger, bool touching)
    {
        // Moving onto or off the origin and then running one frame lets the physics step deliver
        // the enter or exit.
        trigger.transform.position = touching ? Vector3.zero : new Vector3(0, 0, 5);
        Host.Frame();
    }

    [Fact]
    public void TorchLitByFireBurnsItsFuelAndWaterPutsItOut()
    {
        torch t = Torch(10);
        Collider fire = Trigger("Fire"), water = Trigger("Water");
        Host.Load();
        Host.Frame();
        Touch(fire, true);
        Assert.All(t.fireSystems, p => Assert.True(p.isPlaying));
        Assert.True(t.torchLight.enabled && t.igniteCollider.enabled);
        Touch(fire, false);

        // 12 s at 5 s per point burns two points, taking durability from 10 to 8.
        Host.Play(12);
        Assert.Equal(8, t.ourItem.data.cur_durability);
        // Unity's Mathf.SmoothStep(from, to, t) is from + (to − from)(3t² − 2t³). For fuel 0.8, t
        // = √0.8 ≈ 0.894, which smooths to ≈ 0.978; times the base of 1.5 gives ≈ 1.4674.
        Assert.Equal(1.4674f, t.torchLight.intensity, 3);
        // Particle lifetime follows durability / 10, so 8 gives 0.8.
        Assert.Equal(0.8f, t.fireSystems[1].main.startLifetime.constant, 4);

        Touch(water, true);
        Assert.All(t.fireSystems, p => Assert.False(p.isPlaying));
        Assert.True(t.extinguishEffect.isPlaying && !t.igniteCollider.enabled);
        // After water the light fades rather than cutting off. At 0.1 s it is still on and between
        // 0.5 and 1; by 0.3 s it is off and at most 0.15.
        Host.Play(0.1f);
        Assert.True(t.torchLight.enabled);
        Assert.InRange(t.torchLight.intensity, 0.5f, 1f);
        Host.Play(0.2f);
        Assert.False(t.torchLight.enabled);
        Assert.InRange(t.torchLight.intensity, 0f, 0.15f);

        // Unlit, it ignores water.
        t.extinguishEffect.Stop();
        // Leaving and re-entering gives a fresh water enter while the torch is unlit.
        Touch(water, false);
        Touch(water, true);
        Assert.False(t.extinguishEffect.isPlaying);
    }

    [Fact]
    public void TorchBurntDownGoesOutAndCannotBeLitAgain()
    {
        torch t = Torch(1);
        // With no light at all, burning out must still raise no error, as the last assert checks.
        t.torchLight = null;
        Collider fire = Trigger("Fire");
        Host.Load();
        Touch(fire, true);
        // Durability 1 lasts 5 s. The torch is still burning at 4.9 s, then out at 5.1 s with
        // durability 0 and the steam effect playing.
        Host.Play(4.9f);
        Assert.True(t.fireSystems[0].isPlaying);
        Host.Play(0.2f);
        Assert.Equal(0, t.ourItem.data.cur_durability);
        Assert.False(t.fireSystems[0].isPlaying);
        Assert.True(t.extinguishEffect.isPlaying);
        Touch(fire, false);
        // Fire touching a burnt-out torch again leaves it unlit.
        Touch(fire, true);
        Assert.False(t.fireSystems[0].isPlaying || t.igniteCollider.enabled);
        Assert.DoesNotContain(log, l => l.type == LogType.Error);
    }

    /// <summary>Brightness is SmoothStep(0.3, 1, sqrt(fuel)) of the base; under 20% fuel it flickers by up to 0.1.</summary>
    [Theory]
    [InlineData(10f, 1.5f, 8f, 0f)]
    [InlineData(2.5f, 0.975f, 5.2f, 0f)]
    [InlineData(1f, 0.6986f, 3.7258f, 0.1f)]
    public void TorchBrightnessFollowsTheFuelLeft(float durability, float intensity, float range, float flicker)
    {
        torch t = Torch(durability);
        Host.Load();
        Host.Frame();
        t.lightTorch();
        List<float> seen = new List<float>();
        // 30 frames sample the flicker. When none is expected, every value sits within 1e-3 of the
        // target.
        for (int i = 0; i < 30; i++)
        {
            Host.Frame();
            seen.Add(t.torchLight.intensity);
        }
        Assert.All(seen, i => Assert.InRange(i, intensity - flicker - 1e-3f, intensity + flicker + 1e-3f));
        // Flicker is expected only at fuel 1 of 10, which is under 20%; 2.5 of 10 is 25% and
        // steady.
        Assert.Equal(flicker > 0, seen.Max() - seen.Min() > 0.05f);
        // Range follows the same factor on a base of 8: 0.65 × 8 = 5.2 at fuel 0.25, and ≈ 0.4657
        // × 8 ≈ 3.7258 at fuel 0.1.
        Assert.Equal(range, t.torchLight.range, 3);
        Assert.All(t.fireSystems, p => Assert.Equal(durability / 10, p.main.startLifetime.constant, 4));
    }

    // Footsteps: a creature drops 1 m onto the ground at x, z.

    static void Ground(string kind, float x, float z)
    {
        if (kind.StartsWith("terrain"))
        {
            // A 100 × 100 m terrain with a 4 × 4 alphamap, so each texel covers 25 m.
            TerrainData data = new TerrainData { size = new Vector3(100, 600, 100) };
            data.terrainLayers = new[] { "dirt", "grass" }.Select(n => new TerrainLayer { diffuseTexture = new Texture2D(1, 1) { name = n } }).ToArray();
            data.alphamapResolution = 4;
            float[,,] weights = new float[4, 4, 2];
            // Every texel starts fully on layer 0, dirt.
            for (int j = 0; j < 4; j++)
                for (int i = 0; i < 4; i++)
                    weights[j, i, 0] = 1;
            // Texel x 2, z 1, under (60, 30), is mostly grass.
            weights[1, 2, 0] = 0.3f;
            // weights is indexed [z, x, layer]. (60, 30) falls in texel x = ⌊60/25⌋ = 2, z =
            // ⌊30/25⌋ = 1. (10, 10) stays in pure dirt, which has no footstep profile, so the
            // default clip is expected there.
            weights[1, 2, 1] = 0.7f;
            data.SetAlphamaps(0, 0, weights);
            // Tiles: the weighted one lies east of an empty one, which is the active terrain.
            if (kind == "terrain tiles") Make("Empty", Vector3.zero).AddComponent<Terrain>().terrainData = new TerrainData();
            // The tiled variant moves the weighted terrain to x = 100, so (160, 30) lands on the
            // same grass texel at local (60, 30).
            GameObject terrain = Make("Terrain", kind == "terrain tiles" ? new Vector3(100, 0, 0) : Vector3.zero);
            terrain.AddComponent<Terrain>().terrainData = data;
            terrain.AddComponent<TerrainCollider>().terrainData = data;
            return;
        }
        // A centre at −0.5 with height 1 puts the box's top at y = 0, where the walker lands.
        GameObject box = Make("Box", new Vector3(x, -0.5f, z));
        box.AddComponent<BoxCollider>().size = new Vector3(4, 1, 4);
        // Only the wood case carries a Ground component; a plain box gets the default clip.
        if (kind == "wood") box.AddComponent<Ground>().groundType = "wood";
    }

    static GameObject Walker(float x, float z, int hp)
    {
        GameObject go = Make("Walker", new Vector3(x, 1, z));
        CreatureBase creature = go.AddComponent<CreatureBase>();
        // curHP and maxHP share hp, so passing 0 gives a dead creature.
        creature.curHP = creature.maxHP = hp;
        creature.agent = go.AddComponent<UnityEngine.AI.NavMeshAgent>();
        TerrainFootstepGenerator steps = go.AddComponent<TerrainFootstepGenerator>();
        steps.myCreature = creature;
        steps.debugMode = true;
        // One profile per floor material, each holding a single 2 s clip (88200 samples at 44100
        // Hz) named after that material.
        steps.footstepSounds = new[] { "wood", "grass", "default" }.Select(n => new footstepProfile
            { floorMaterial = n, footstepSounds = new List<AudioClip> { AudioClip.Create(n, 88200, 1, 44100, false) } }).ToList();
        steps.footstepAudioPrefab = Host.Prefab("Footstep");
        steps.footstepAudioPrefab.AddComponent<tempAudioSource>();
        return go;
    }

    static void Drop(GameObject walker)
    {
        Host.Load();
        Host.Frame();
        // Twenty 5 cm steps, one frame each, lower the walker the full metre onto y = 0; then one
        // more second passes.
        for (int i = 0; i < 20; i++)
        {
            walker.transform.position += Vector3.down * 0.05f;
            Host.Frame();
        }
        Host.Play(1);
    }

    [Theory]
    [InlineData("wood", 5f, 5f, "wood")]
    [InlineData("box", 5f, 5f, "default")]
    [InlineData("terrain", 60f, 30f, "grass")]
    [InlineData("terrain", 10f, 10f, "default")]
    [InlineData("terrain tiles", 160f, 30f, "grass")]
    public void LandingPlaysOneFootstepOfTheGroundUnderIt(string ground, float x, float z, string clip)
    {
        Ground(ground, x, z);
        Drop(Walker(x, z, 10));
        // Exactly one log line mentions a footstep for the single landing.
        Assert.Single(log, l => l.text.Contains("footstep on"));
        // The spawned sound is found by its clip's name and must sit at the landing point on the
        // ground.
        GameObject sound = GameObject.Find(clip);
        Assert.True(sound.GetComponent<AudioSource>().isPlaying);
        Near(new Vector3(x, 0, z), sound.transform.position);
        Host.Play(1.1f);
        // A further 1.1 s is expected to remove it.
        Assert.Null(GameObject.Find(clip));
    }

    [Fact]
    public void DeadCreatureLandsSilently()
    {
        Ground("wood", 0, 0);
        // hp 0 makes the walker dead, so there is no footstep log and no spawned sound.
        Drop(Walker(0, 0, 0));
        Assert.DoesNotContain(log, l => l.text.Contains("footstep on"));
        Assert.Null(GameObject.Find("wood"));
    }

    // Explosions.

    static Rigidbody Body(float x, string tag = "Untagged")
    {
        GameObject go = Make("Body " + x, new Vector3(x, 0, 0));
        go.tag = tag;
        go.AddComponent<SphereCollider>();
        return go.AddComponent<Rigidbody>();
    }

    [Fact]
    public void ExplosionWithForcePushesBodiesInReachOnceWithFalloff()
    {
        // With radius 5 and force 500, the body at 2 m gets 500 × 0.6 = 300, which is 300 × 0.02 =
        // 6 m/s on a default 1 kg body. The body at 4 m gets 100, giving 2 m/s. The bodies at 5.3
        // m and 7 m are out of reach.
        Rigidbody[] bodies = new[] { 2f, 4f, 5.3f, 7f }.Select(x => Body(x)).ToArray();
        ExplosionWithForce blast = Make("Blast", Vector3.zero).AddComponent<ExplosionWithForce>();
        blast.explosionForce = 500;
        blast.radius = 5;
        blast.explosionGraphic = Host.Prefab("Boom");
        Host.Load();
        Host.Frame();
        // 500 * (1 - distance / 5), as a force over one physics step of 0.02 s.
        Assert.Equal(new[] { 6f, 2f, 0f, 0f }, bodies.Select(b => (float)System.Math.Round(b.velocity.x, 4)));
        Host.Play(2.9f);
        // Velocities are unchanged after 2.9 s, so the push is applied once.
        Assert.Equal(new[] { 6f, 2f, 0f, 0f }, bodies.Select(b => (float)System.Math.Round(b.velocity.x, 4)));
        Assert.NotNull(GameObject.Find("Boom(Clone)"));
        Host.Play(0.2f);
        // The explosion graphic lasts between 2.9 s and 3.1 s.
        Assert.Null(GameObject.Find("Boom(Clone)"));
    }

    [Fact]
    public void PhysicalExplosionPushesCanDestroyCollidersEachFrameUntilItGoes()
    {
        // The crate is inside radius 4 and tagged CanDestroy; the wall is in range but untagged;
        // far is tagged but 6 m out.
        GameObject crate = Make("Crate", new Vector3(2, 0, 0)), wall = Make("Wall", new Vector3(0, 2, 0)), far = Make("Far", new Vector3(6, 0, 0));
        crate.tag = far.tag = "CanDestroy";
        foreach (GameObject go in new[] { crate, wall, far }) go.AddComponent<BoxCollider>();
        PhysicalExplosion blast = Make("Blast", Vector3.zero).AddComponent<PhysicalExplosion>();
        blast.Radius = 4;
        blast.Force = 300;
        Host.Load();
        Host.Frame();
        // The crate was given no Rigidbody, so this one is expected to be added by the explosion.
        Rigidbody rb = crate.GetComponent<Rigidbody>();
        float first = rb.velocity.x;
        Assert.True(first > 0);
        Host.Frame();
        // A second frame doubles the velocity, so the same push lands on each frame.
        Assert.Equal(2 * first, rb.velocity.x, 4);
        Assert.Null(wall.GetComponent<Rigidbody>());
        Assert.Null(far.GetComponent<Rigidbody>());
        Host.Play(0.2f);
        // Within 0.2 s the explosion component is gone, and the crate's velocity stops changing.
        Assert.True(blast == null);
        float last = rb.velocity.x;
        Host.Frame();
        Assert.Equal(last, rb.velocity.x);
    }

    [Fact]
    public void ExplosionControlKeysTurnOnExplosionsAndSwapTheWalls()
    {
        ExplosionControl control = Make("Control", Vector3.zero).AddComponent<ExplosionControl>();
        control.explosion1 = Make("Explosion 1", Vector3.zero);
        control.explosion2 = Make("Explosion 2", Vector3.zero);
        control.wall1 = Make("Wall 1", Vector3.zero);
        control.wall2 = Make("Wall 2", Vector3.zero);
        // Start state: only wall 1 is active.
        foreach (GameObject go in new[] { control.explosion1, control.explosion2, control.wall2 }) go.SetActive(false);
        Host.Load();
        Host.Key(KeyCode.Q, true);
        Host.Frame();
        Assert.True(control.explosion1.activeSelf && control.wall1.activeSelf);
        Assert.False(control.explosion2.activeSelf || control.wall2.activeSelf);
        Host.Key(KeyCode.Q, false);
        // W stays held while E is pressed below.
        Host.Key(KeyCode.W, true);
        Host.Frame();
        Assert.True(control.wall2.activeSelf && !control.wall1.activeSelf && !control.explosion2.activeSelf);
        Host.Key(KeyCode.E, true);
        Host.Frame();
        Assert.True(control.explosion2.activeSelf);
    }

    // Day, night and lights.

    [Theory]
    [InlineData(3600f, 900f, 0f, 90f, 0.7071f)]
    [InlineData(60f, 0f, 30f, 180f, 1f)]
    [InlineData(60f, 50f, 20f, 60f, 0.5f)]
    public void TimeKeeperTurnsTheSunsThroughTheDay(float secondsInADay, float startTime, float seconds, float angle, float intensity)
    {
        TimeKeeper keeper = Make("Sky", Vector3.zero).AddComponent<TimeKeeper>();
        keeper.secondsInADay = secondsInADay;
        keeper.startTime = startTime;
        keeper.suns = new List<Light> { Make("Sun", Vector3.zero).AddComponent<Light>(), Make("Moon", Vector3.zero).AddComponent<Light>() };
        Host.Load();
        Host.Frame();
        // The angle is the fraction of the day times 360: 900/3600 = 0.25 → 90°; 30/60 = 0.5 →
        // 180°; (50 + 20)/60 wraps to 10/60 → 60°. Each expected intensity equals the sine of half
        // the angle: 0.7071, 1 and 0.5.
        Host.Play(seconds);
        Assert.InRange(Quaternion.Angle(keeper.transform.rotation, Quaternion.Euler(angle, 0, 0)), 0f, 0.5f);
        Assert.All(keeper.suns, s => Assert.Equal(intensity, s.intensity, 2));
    }

    [Fact]
    public void GuiButtonTogglesNightAndDay()
    {
        Light sun = Make("sun", Vector3.zero).AddComponent<Light>();
        gui button = Make("Menu", Vector3.zero).AddComponent<gui>();
        button.mat = new Material("Night sky");
        button.mat1 = new Material("Day sky");
        Host.Load();
        // A click at (200, 50) hits no button, so no skybox is set and the sun stays at 1.
        Host.Click(new Vector2(200, 50));
        Host.Frame();
        Assert.Null(RenderSettings.skybox);
        Assert.Equal(1, sun.intensity);
        // A click at (20, 20) picks night: the skybox becomes a copy of mat with the same name,
        // and the light drops to 0.1.
        Host.Click(new Vector2(20, 20));
        Host.Frame();
        Assert.Equal("Night sky", RenderSettings.skybox.name);
        Assert.NotSame(button.mat, RenderSettings.skybox);
        Assert.Equal(0.1f, sun.intensity);
        // A click at (150, 100) picks day and turns the light to 0.
        Host.Click(new Vector2(150, 100));
        Host.Frame();
        Assert.Equal("Day sky", RenderSettings.skybox.name);
        Assert.Equal(0, sun.intensity);
    }

    [Fact]
    public void FlickeringStaysWithinAFifthOfItsStartingIntensity()
    {
        Light lamp = Make("Lamp", Vector3.zero).AddComponent<Light>();
        lamp.intensity = 2;
        lamp.gameObject.AddComponent<flickering>();
        Host.Load();
        List<float> seen = new List<float>();
        for (int i = 0; i < 180; i++)
        {
            Host.Frame();
            seen.Add(lamp.intensity);
        }
        // Starting from 2, every sample stays within 20%, that is 1.6 to 2.4, and the spread over
        // 180 frames must exceed 0.3.
        Assert.All(seen, i => Assert.InRange(i, 1.6f, 2.4f));
        Assert.True(seen.Max() - seen.Min() > 0.3f);
    }

    [Fact]
    public void LightControlKeepsItsRangeFor0Point4Seconds()
    {
        light_control control = Make("Flash", Vector3.zero).AddComponent<light_control>();
        control.Light = control.gameObject.AddComponent<Light>();
        Host.Load();
        // The range is still 15 at 0.35 s and has dropped to 0 by 0.45 s.
        Host.Play(0.35f);
        Assert.Equal(15, control.Light.range);
        Host.Play(0.1f);
        Assert.Equal(0, control.Light.range);
    }

    [Theory]
    [InlineData(RenderingPath.Forward, DepthTextureMode.None, DepthTextureMode.Depth)]
    [InlineData(RenderingPath.Forward, DepthTextureMode.DepthNormals, DepthTextureMode.DepthNormals)]
    [InlineData(RenderingPath.DeferredShading, DepthTextureMode.None, DepthTextureMode.None)]
    public void DepthEnablerGivesAnUnsetForwardCameraDepth(RenderingPath path, DepthTextureMode mode, DepthTextureMode expected)
    {
        Camera camera = Make("Camera", Vector3.zero).AddComponent<Camera>();
        camera.renderingPath = path;
        camera.depthTextureMode = mode;
        // Only a forward camera with no depth mode set is switched to Depth; a camera with a mode
        // already set, or on the deferred path, is left alone.
        camera.gameObject.AddComponent<DepthEnabler>();
        Host.Load();
        Assert.Equal(expected, camera.depthTextureMode);
    }

    // Movement and look controls.

    [Theory]
    [InlineData(KeyCode.W, 5f, 0f)]
    [InlineData(KeyCode.S, -5f, 0f)]
    [InlineData(KeyCode.A, 0f, 5f)]
    [InlineData(KeyCode.D, 0f, -5f)]
    public void PanWMMovesFiveMetresASecondAlongItsFacing(KeyCode key, float x, float z)
    {
        // Facing +x, so its right is -z.
        PanWM pan = Make("Camera", Vector3.zero).AddComponent<PanWM>();
        // Turned 90° about Y so that forward is +x. With the mouse at screen centre, no turning is
        // expected.
        pan.transform.rotation = Quaternion.Euler(0, 90, 0);
        Host.Mouse(new Vector2(Screen.width / 2, Screen.height / 2));
        Host.Load();
        Host.Key(key, true);
        // Holding the key for one second gives 5 m along that key's direction.
        Host.Play(1);
        Near(new Vector3(x, 0, z), pan.transform.position);
    }

    [Fact]
    public void PanWMRunsWithShiftAndTurnsTowardTheMouse()
    {
        PanWM pan = Make("Camera", Vector3.zero).AddComponent<PanWM>();
        Host.Mouse(new Vector2(Screen.width / 2, Screen.height / 2));
        Host.Load();
        Host.Key(KeyCode.LeftShift, true);
        Host.Key(KeyCode.W, true);
        Host.Play(1);
        // Shift makes the speed tenfold: 50 m in one second.
        Assert.Equal(50, pan.transform.position.z, 2);
        Host.Key(KeyCode.LeftShift, false);
        Host.Key(KeyCode.W, false);
        Host.Frame();
        // 200 px right of the centre turns 20 degrees a second.
        Host.Mouse(new Vector2(Screen.width / 2 + 200, Screen.height / 2));
        Host.Play(1);
        Near(Quaternion.Euler(0, 20, 0) * Vector3.forward, pan.transform.forward, 1e-3f);
        // The turn stays about Y, so up is unchanged.
        Near(Vector3.up, pan.transform.up, 1e-3f);
    }

    [Fact]
    public void AquasWalkMovesItsControllerByTheAxes()
    {
        GameObject walker = Make("Walker", Vector3.zero);
        walker.AddComponent<CharacterController>();
        // At speed 4, vertical 1 gives 4 m along z and horizontal -0.5 gives -2 m along x in one
        // second.
        walker.AddComponent<AQUAS_Walk>().m_moveSpeed = 4;
        Host.Axis("Vertical", 1);
        Host.Axis("Horizontal", -0.5f);
        Host.Load();
        Host.Play(1);
        Near(new Vector3(-2, 0, 4), walker.transform.position);
    }

    [Fact]
    public void LookAtFacesItsPlayer()
    {
        Transform player = Make("Player", new Vector3(3, 0, 4)).transform;
        lookAt looker = Make("Statue", Vector3.zero).AddComponent<lookAt>();
        looker.player = player;
        Host.Load();
        Host.Frame();
        // (3, 0, 4) has length 5, so the normalised direction is (0.6, 0, 0.8).
        Near(new Vector3(0.6f, 0, 0.8f), looker.transform.forward, 1e-4f);
        player.position = new Vector3(-2, 0, 0);
        Host.Frame();
        // Moving the player re-aims the statue on the next frame.
        Near(Vector3.left, looker.transform.forward, 1e-4f);
    }

    [Fact]
    public void WindRotTurnsAFixedStepAboutYEachFrame()
    {
        wind_rot mill = Make("Mill", Vector3.zero).AddComponent<wind_rot>();
        Host.Load();
        Host.Play(1);
        // One second of frames adds up to 3° about Y.
        Near(Quaternion.Euler(0, 3, 0) * Vector3.forward, mill.transform.forward, 1e-4f);
    }

    [Fact]
    public void ForceAnimationPlaysTheNamedState()
    {
        GameObject dancer = Make("Dancer", Vector3.zero);
        Animator animator = dancer.AddComponent<Animator>();
        ForceAnimation force = dancer.AddComponent<ForceAnimation>();
        Host.Load();
        force.playAnimation("Wave");
        // No frame is run, so the state is expected right after playAnimation.
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Wave"));
    }

    [Fact]
    public void AnimateHandOnInputPassesPinchAndGripToTheHand()
    {
        AnimateHandOnInput hand = Make("Hand", Vector3.zero).AddComponent<AnimateHandOnInput>();
        hand.handAnimator = hand.gameObject.AddComponent<Animator>();
        Host.Load();
        Host.SetValue(hand.pinchAnimationAction.action, 0.3f);
        Host.SetValue(hand.gripAnimationAction.action, 0.8f);
        Host.Frame();
        // The pinch value goes to the Trigger parameter and the grip value to Grip, unchanged.
        Assert.Equal(0.3f, hand.handAnimator.GetFloat("Trigger"));
        Assert.Equal(0.8f, hand.handAnimator.GetFloat("Grip"));
    }

    // Props.

    [Fact]
    public void BookSpawnerLinesUpItsBooksAlongX()
    {
        HashSet<int> counts = new HashSet<int>();
        for (int seed = 1; seed <= 30; seed++)
        {
            Host.NewScene();
            // 30 seeds give the spread of book counts checked at the end.
            Random.InitState(seed);
            GameObject shelf = Make("Shelf", new Vector3(1, 2, 3));
            shelf.transform.rotation = Quaternion.Euler(0, 40, 0);
            MultiBookSpawner spawner = shelf.AddComponent<MultiBookSpawner>();
            spawner.spawn = true;
            spawner.minNumBooks = 3;
            spawner.maxNumBooks = 7;
            spawner.books = new[] { "Red", "Green", "Blue" }.Select(Host.Prefab).ToList();
            Host.Load();
            Host.Frame();
            counts.Add(shelf.transform.childCount);
            for (int i = 0; i < shelf.transform.childCount; i++)
            {
                Vector3 p = shelf.transform.GetChild(i).position;
                // Books step 0.055 m along world x from the shelf's x of 1, ignoring the 40° yaw.
                // y stays at 2, and z is jittered within 2.5 cm.
                Assert.Equal(1 + 0.055f * i, p.x, 4);
                Assert.Equal(2, p.y, 4);
                Assert.InRange(p.z, 2.975f, 3.025f);
                Assert.Contains(shelf.transform.GetChild(i).name, new[] { "Red(Clone)", "Green(Clone)", "Blue(Clone)" });
            }
        }
        // Counts 3 to 6 appear but never 7, so maxNumBooks is exclusive.
        Assert.Equal(new[] { 3, 4, 5, 6 }, counts.OrderBy(c => c));
    }

    static List<Material> Materials(params string[] names) => names.Select(n => new Material(n)).ToList();

    [Fact]
    public void StructureBuildingSwapsMatchingSlotsForTheManagersWood()
    {
        TextureManager manager = Make("Textures", Vector3.zero).AddComponent<TextureManager>();
        woodTexture gum = new woodTexture { name = "Gum", woodFace = Materials("Face A", "Face B"), woodBark = Materials("Bark A"), endGrain = Materials("End A") };
        manager.woodTextureMap.Add(gum);
        GameObject second = Make("More textures", Vector3.zero);
        second.AddComponent<TextureManager>();
        MeshRenderer renderer = Make("Hut", Vector3.zero).AddComponent<MeshRenderer>();
        // The first two slot names differ in case from the map entries, and one also carries an "
        // (Instance)" suffix. All three wood slots are still expected to swap, while Glass matches
        // no wood and stays.
        Material[] original = { new Material("gumface"), new Material("GUMBARK (Instance)"), new Material("GumEnd"), new Material("Glass") };
        renderer.sharedMaterials = original;
        structureBuilding building = renderer.gameObject.AddComponent<structureBuilding>();
        building.woodPrefabMap = new List<prefabWoodMaterialMap> { new prefabWoodMaterialMap
            { materialType = "gum", renderer = renderer, face = Materials("GumFace"), bark = Materials("GumBark"), end = Materials("GumEnd") } };
        Host.Load();
        Host.Frame();
        // The second TextureManager is expected to be destroyed, and the first kept as Instance.
        Assert.True(second == null);
        Assert.Same(manager, TextureManager.Instance);
        void Swapped()
        {
            Material[] slots = renderer.sharedMaterials;
            // The face slot may hold either of the two face materials.
            Assert.Contains(slots[0], gum.woodFace);
            Assert.Same(gum.woodBark[0], slots[1]);
            Assert.Same(gum.endGrain[0], slots[2]);
            Assert.StartsWith("Glass", slots[3].name);
        }
        Swapped();
        // Restoring the original materials and calling RefreshAllMaterials must repeat the swap.
        renderer.sharedMaterials = original;
        building.RefreshAllMaterials();
        Swapped();
    }

    [Fact]
    public void StructureBuildingWithoutATextureManagerLogsAnError()
    {
        Make("Hut", Vector3.zero).AddComponent<structureBuilding>();
        Host.Load();
        Host.Frame();
        // With no TextureManager in the scene, this exact error text is logged.
        Assert.Contains((LogType.Error, "TextureManager not found in scene!"), log);
    }

    // Skills.

    [Fact]
    public void WeaponSkillsGainLevelsFromExperience()
    {
        Weapon sword = Make("Sword", Vector3.zero).AddComponent<Weapon>();
        Host.Load();
        Host.Frame();
        sword.competencySkills.gainExpInSkill("Swords", 1200);
        // An unknown skill gains nothing: its level is 0, and the set still has its 26 entries.
        sword.competencySkills.gainExpInSkill("Juggling", 1200);
        // 1200 exp falls in 1000–1499, which is level 3.
        Assert.Equal(3, sword.competencySkills.getSkillLevel("Swords"));
        Assert.Equal(0, sword.competencySkills.getSkillLevel("Juggling"));
        Assert.Equal(26, sword.competencySkills.currentSkillSet.Count);
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(499, 1)]
    [InlineData(500, 2)]
    [InlineData(999, 2)]
    [InlineData(1000, 3)]
    [InlineData(1499, 3)]
    [InlineData(1500, 4)]
    [InlineData(2499, 4)]
    [InlineData(2500, 5)]
    [InlineData(3999, 5)]
    [InlineData(4000, 6)]
    public void SkillLevelsStartAtTheirThresholds(int exp, int level)
    {
        skillSet skills = new skillSet();
        skills.gainExpInSkill("Bows", exp);
        // Levels start at 500, 1000, 1500, 2500 and 4000 exp. Each threshold is inclusive, and one
        // point less stays on the previous level.
        Assert.Equal(level, skills.getSkillLevel("Bows"));
    }
}
