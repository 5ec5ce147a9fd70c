using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test builds the ship scene anew and plays typed commands through the example's
/// Program, as a player would; the engine's state is reset by the scene's Load.</summary>
public class GameTests
{
    /// <summary>
    /// Tests run one at a time because they share the console and the engine's static state.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance per test, so each test gets a fresh log and a freshly loaded
    /// scene. The sound stub prints each Play and Stop, so tests can assert on sounds and on the
    /// absence of exception text.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(log);
        ShipScene.Load();
    }

    static void Play(params string[] lines)
    {
        foreach (var line in lines) Program.Execute(line);
    }

    /// <summary>Past the title: the player is free.</summary>
    static void Begin() => Play("130", "Return", "60");

    /// <summary>Turns right by that many ring slots, 20 degrees each.</summary>
    static void Turn(int slots) => Play($"{slots * 4} MouseX=1");

    /// <summary>An angle in -180..180.</summary>
    static float Signed(float degrees) => (degrees + 180) % 360 - 180;

    /// <summary>
    /// Only active objects are found; a missing or inactive one makes this throw.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    static PlayerMovement Move => PlayerMovement.Instance;
    static ShipController Ship => ShipController.Instance;
    static UIManager UI => UIManager.Instance;
    static SpawnAsteroids Field => UnityEngine.Object.FindObjectsOfType<SpawnAsteroids>()[0];
    static Transform Earth => UnityEngine.Object.FindObjectsOfType<MapControl>()[0].Earth;

    [Fact]
    public void TitleFadesAndTheFirstKeyFreesThePlayer()
    {
        Play("130");
        Assert.Equal(Player.inputState.worldMenus, Player.Instance.playerState);
        Assert.Equal((1f, 0f, 1f), (UI.TitleUIGroup.alpha, UI.WakeupUIGroup.alpha, UI.GameUIGroup.alpha));
        Play("Return", "60");
        Assert.Equal(Player.inputState.free, Player.Instance.playerState);
        Assert.Equal(0f, UI.GameUIGroup.alpha);
    }

    [Fact]
    public void WalkLookAndFootsteps()
    {
        Begin();
        Play("30 Vertical=1", "4 MouseX=1", "2 MouseY=1");
        Assert.InRange(Move.transform.position.z, 2.5f, 3.5f);
        Assert.Equal(20f, Move.newLook.y, 3);
        Assert.Equal(-10f, Move.newLook.x, 3);
        Assert.Contains("Sound Footstep", log.ToString());
    }

    [Fact]
    public void CrouchAndStandAgainAndAgain()
    {
        Begin();
        Play("LeftShift", "30");
        Assert.Equal((true, 0.8f), (Move.crouching, Move.myCol.height));
        Play("LeftShift", "30");
        Assert.Equal((false, 1.8f), (Move.crouching, Move.myCol.height));
        Play("LeftShift", "30");
        Assert.True(Move.crouching);
    }

    [Fact]
    public void JumpAndLandOnTheFloor()
    {
        Begin();
        Play("Space");
        float top = 0;
        for (int i = 0; i < 60; i++)
        {
            Play("");
            top = Math.Max(top, Move.transform.position.y);
        }
        Assert.InRange(top, 0.5f, 2f);
        Assert.True(Move.grounded);
        Assert.Equal(0f, Move.transform.position.y, 3);
    }

    [Fact]
    public void PickUpTurnAndThrowHarderWithTheSquareOfTheCharge()
    {
        Begin();
        Turn(11);
        Play("E");
        var crate = Actions.Instance.currentMove;
        Assert.Equal("Crate", crate.name);
        // Using a held body that is no Entity does nothing.
        Play("E");
        Assert.Same(crate, Actions.Instance.currentMove);
        Assert.DoesNotContain("Exception", log.ToString());
        var before = crate.rotation;
        Play("10 Mouse1 MouseX=1");
        Assert.NotEqual(before, crate.rotation);
        // The look stays near the 220 degrees of Turn(11), so the ten frames with Mouse1 held
        // turned the crate, not the view.
        Assert.InRange(Move.newLook.y, 220f, 226f);
        // After an E-grab the first click's hold and release throw: power 0.5 gives 55 * (4 / 2) * 0.25.
        Play("26 Mouse0");
        Assert.Null(Actions.Instance.currentMove);
        // 55 * 2 * 0.25 / 4 = 6.875.
        Assert.Equal(55 * 2 * 0.25f / 4, crate.velocity.magnitude, 3);
        Assert.False(crate.isKinematic);
    }

    [Fact]
    public void SwitchesRunTheirResultAfterTheirAnimation()
    {
        Begin();
        var lever = Find<InteractableLever>("Forward Lever");
        Play("Mouse0");
        Assert.False(Ship.MoveForward);
        Play("20");
        Assert.True(Ship.MoveForward && lever.On && !lever.InUse);
        Assert.Equal(40f, lever.AnimateTarget.transform.localEulerAngles.x, 2);
        Assert.Contains("Sound Engine Forward", log.ToString());
        // The backward lever stops the forward engines, and the forward lever the backward ones.
        Turn(1);
        Play("Mouse0", "20");
        // The count runs over the whole log, so four after the second pull means it added two
        // more.
        Assert.Equal(2, EngineStops());
        // Turning back 20 degrees faces the forward lever again.
        Play("4 MouseX=-1", "Mouse0", "20");
        Assert.Equal(4, EngineStops());

        // This faces slot 2. The Turn(5) below reaches slot 7 for the hatch, and the Turn(1) after
        // it reaches slot 8 for the vent.
        Turn(2);
        var button = Find<InteractableButton>("Turn Left Button");
        Play("Mouse0", "40");
        Assert.True(Ship.TurnLeft);
        Assert.False(button.On || button.InUse);
        Assert.Equal(0f, button.AnimateTarget.transform.localPosition.z, 3);

        var hatch = GameObject.Find("Hatch").transform;
        Turn(5);
        Play("Mouse0", "80");
        Assert.Equal(-4.5f, hatch.localPosition.z, 2);

        var vent = GameObject.Find("Vent Cover").transform;
        Turn(1);
        Play("Mouse0", "40");
        // The hiss starts before the cover moves: after 40 frames it sounds while the angle is
        // still 0. After 80 more frames it has stopped and the cover stands at 90.
        Assert.Contains("Sound Vent Hiss at", log.ToString());
        Assert.Equal(0f, vent.localEulerAngles.z, 2);
        Play("80");
        Assert.Contains("Sound Vent Hiss stopped", log.ToString());
        Assert.Equal(90f, vent.localEulerAngles.z, 2);

        int EngineStops() => log.ToString().Split('\n').Count(l => l.StartsWith("Sound Engine Forward stopped"));
    }

    [Fact]
    public void ASwitchRefusesUseWhileAnimating()
    {
        Begin();
        Turn(2);
        // The second click comes 5 frames into the press. The check is that TurnLeft still ends
        // true.
        Play("Mouse0", "5", "Mouse0", "60");
        Assert.True(Ship.TurnLeft);
    }

    [Fact]
    public void AResultWithNoTargetDoesNothing()
    {
        // Cleared before Begin, so the lever's result has nothing to call from the start.
        Find<InteractionResult>("Forward Lever").InvokeTarget = null;
        Begin();
        Play("Mouse0", "20");
        Assert.True(Find<InteractableLever>("Forward Lever").On);
        Assert.False(Ship.MoveForward);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void FlyTurnAndRollTheWorldAroundTheShip()
    {
        // No asteroid to knock the world while it turns.
        Field.asteroidCount = 0;
        Begin();
        Play("UpArrow LeftArrow Less", "50");
        Assert.True(Earth.position.z < 1960);
        var world = Ship.WorldBody.rotation.eulerAngles;
        // The ship stays put and WorldBody turns: 15 degrees of yaw and 15 of roll after these
        // frames.
        Assert.Equal(15f, world.y, 1);
        Assert.Equal(15f, world.z, 1);
        Assert.Equal(-world.y, Ship.SkyBox.GetFloat("_RotationY"), 3);
        var engine = Ship.MovementParticles[0];
        Assert.True(engine.emission.enabled && engine.main.startSpeed.constantMax > 0);
        Play("UpArrow DownArrow");
        Play("");
        // Reversing makes the particles' start speed negative on the next frame, and it stays
        // negative.
        Assert.True(engine.main.startSpeed.constantMax < 0);
        Play("");
        Assert.True(engine.main.startSpeed.constantMax < 0);
    }

    [Fact]
    public void EatTheHeldFood()
    {
        Begin();
        Turn(12);
        // The first E picks the food up and the second eats it, so nothing is held.
        Play("E", "E");
        Assert.Null(Actions.Instance.currentMove);
        Play("60");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Food>());
        Assert.Contains("Sound Munch", log.ToString());
    }

    [Fact]
    public void TheDispenserSpawnsOneFood()
    {
        Begin();
        Turn(6);
        Play("Mouse0", "80");
        // EatTheHeldFood shows that the scene starts with exactly one Food, so two means one was
        // spawned.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Food>().Length);
    }

    [Fact]
    public void FlushTheToiletOnceAtATime()
    {
        Begin();
        Turn(10);
        var toilet = Find<Toilet>("Toilet");
        Play("E", "50");
        // The ranges let the blend weight overshoot its end by a few units.
        Assert.InRange(toilet.Skin.GetBlendShapeWeight(0), 99f, 103f);
        Assert.NotNull(GameObject.Find("Splash(Clone)"));
        Play("E", "100");
        Assert.InRange(toilet.Skin.GetBlendShapeWeight(0), -3f, 0f);
        Assert.Contains("Sound Flush stopped", log.ToString());
        // The second E came while the first flush still ran and started none. The E after it
        // stopped starts a second flush.
        Assert.Single(Flushes());
        Play("E");
        Assert.Equal(2, Flushes().Count());

        // Counts only Play lines, because "Flush at" excludes "Flush stopped".
        System.Collections.Generic.IEnumerable<string> Flushes() => log.ToString().Split('\n').Where(l => l.StartsWith("Sound Flush at"));
    }

    [Fact]
    public void PauseFreezesPlayerAndShipThenResumeAndQuit()
    {
        Begin();
        Play("UpArrow", "Escape");
        float z = Earth.position.z;
        // Clicked straight after Escape, Resume is ignored. The next 20 frames leave the state,
        // Earth and the player unchanged.
        Play("click Resume");
        Play("20 Vertical=1");
        Assert.Equal(Player.inputState.pause, Player.Instance.playerState);
        Assert.Equal((z, 0f), (Earth.position.z, Move.transform.position.z));
        Assert.True(Cursor.visible && UI.PauseUIGroup.alpha > 0.5f);
        Play("click Resume", "5");
        Assert.Equal(Player.inputState.free, Player.Instance.playerState);
        Assert.True(Earth.position.z < z);
        Play("Escape", "30", "click Quit");
        Assert.True(Application.quitting);
    }

    [Fact]
    public void NearEarthTheWinScreenFadesInAndAKeyRestarts()
    {
        Begin();
        var map = UnityEngine.Object.FindObjectsOfType<MapControl>()[0];
        float start = map.EarthProxy.localPosition.magnitude;
        Play("UpArrow", "100");
        Assert.True(map.EarthProxy.localPosition.magnitude < start);
        Play("1400", "160");
        Assert.Equal((1f, 1f), (UI.WakeupUIGroup.alpha, UI.WinUIGroup.alpha));
        Assert.StartsWith("You Win!", UI.WinText.text);
        var old = Player.Instance;
        // Return rebuilds the scene with a new Player, and Earth is back at z 2000.
        Play("Return", "");
        Assert.NotSame(old, Player.Instance);
        Assert.Equal(2000f, Earth.position.z);
    }

    [Fact]
    public void TheAirlockKills()
    {
        Begin();
        Turn(9);
        Play("Mouse0", "200");
        Assert.Equal("You Died.", UI.WinText.text);
        Assert.Equal(Player.inputState.worldMenus, Player.Instance.playerState);
        Play("Return", "");
        Assert.Equal("", UI.WinText.text);
    }

    [Fact]
    public void AsteroidFieldLeavesThePathToEarthClear()
    {
        // A dense field, so that some asteroids stand on the path.
        Field.asteroidCount = 3000;
        // No Begin here: one frame after load is enough for the field to fill.
        Play("");
        int asteroids = Ship.WorldBody.transform.Cast<Transform>().Count(t => t.gameObject.layer == ShipScene.AsteroidLayer);
        // Fewer than 3000 are left, and none of them lie on the 4500-unit line forward from the
        // origin.
        Assert.InRange(asteroids, 1, 2999);
        Assert.Empty(Physics.RaycastAll(Vector3.zero, Vector3.forward, 4500, 1 << ShipScene.AsteroidLayer));
    }

    [Fact]
    public void ACollisionKnocksTheWorld()
    {
        Begin();
        var prefab = Field.prefabs[0];
        // Placed 25 ahead and 2 up under WorldBody, so flying forward for 20 frames runs into it.
        // The knock shows as roll of WorldBody.
        UnityEngine.Object.Instantiate(prefab, new Vector3(0, 2, 25), Quaternion.identity, Ship.WorldBody.transform);
        Play("UpArrow", "20");
        Assert.NotEqual(0f, Ship.WorldBody.rotation.eulerAngles.z);
    }

    [Fact]
    public void TheMapFacesThePlayerAndEarthSpins()
    {
        Begin();
        var map = GameObject.Find("Map").transform;
        var earth = Earth.rotation;
        Play("");
        var yaw = map.eulerAngles.y;
        Play("30 Horizontal=1", "");
        Assert.NotEqual(yaw, map.eulerAngles.y);
        var toPlayer = Player.Instance.transform.position - map.position;
        // The yaw that faces the player, plus 90. A player straight along +x gives atan2 = 90 and
        // a yaw of 180; the +360 keeps the % result non-negative.
        Assert.Equal((MathF.Atan2(toPlayer.x, toPlayer.z) * 180 / MathF.PI + 90 + 360) % 360, map.eulerAngles.y, 1);
        Assert.NotEqual(earth, Earth.rotation);
    }

    [Fact]
    public void VCyclesVSync()
    {
        Begin();
        Play("V");
        Assert.Equal(1, QualitySettings.vSyncCount);
        Play("V", "V");
        // Three presses bring it back to 0.
        Assert.Equal(0, QualitySettings.vSyncCount);
    }

    [Fact]
    public void SprintDrainsStaminaUntilItStops()
    {
        Begin();
        Move.Sprint(true);
        Play("10 Vertical=1");
        Assert.Equal(9.5f, Move.moveSpeed);
        Assert.True(Move.stamina < Move.maxStamina);
        Move.stamina = 0.1f;
        // Stamina of 0.1 runs out within these three frames.
        Play("3 Vertical=1");
        Assert.False(Move.sprinting);
    }

    [Fact]
    public void RollTiltsTheViewUnlessAWallIsNear()
    {
        Begin();
        Move.Roll(1);
        Play("50");
        Assert.Equal(-15f, Signed(Move.cam.eulerAngles.z), 1);
        // A thin floor-layer wall 1 unit along x from the origin cancels the roll tilt.
        var wall = new GameObject("Wall") { layer = ShipScene.FloorLayer };
        wall.AddComponent<BoxCollider>().size = new Vector3(0.2f, 3, 3);
        wall.transform.position = new Vector3(1, 1.5f, 0);
        Play("50");
        Assert.Equal(0f, Signed(Move.cam.eulerAngles.z), 1);
    }

    [Fact]
    public void KickJoltsTheViewAndSettles()
    {
        Begin();
        Move.Kick();
        Play("");
        Assert.True(Move.cam.eulerAngles.x > 0.1f);
        Play("20");
        Assert.Equal(0f, Signed(Move.cam.eulerAngles.x), 3);
    }
}
