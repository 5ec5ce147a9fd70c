// The ship scene, built in code as Unity would load it: the objects, their components, the field
// values an inspector would hold, and the references between them.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class ShipScene
{
    public const int FloorLayer = 6, PlayerLayer = 7, PickableLayer = 8, InteractableLayer = 10, AsteroidLayer = 11;
    static Transform cabin;

    /// <summary>Clears the engine, registers the builder for scene reloads and builds the scene.</summary>
    public static void Load()
    {
        Engine.Reset();
        SceneManager.builder = Build;
        Build(0);
    }

    static void Build(int sceneIndex)
    {
        // Prefab templates stand under an inactive root: they neither run nor get hit.
        var prefabs = Make("Prefabs", null, Vector3.zero);
        prefabs.SetActive(false);
        var crumbs = Effect("Crumbs", prefabs);
        var splash = Effect("Splash", prefabs);
        var foods = new[] { Food("Apple", prefabs.transform, Vector3.zero, crumbs), Food("Bread", prefabs.transform, Vector3.zero, crumbs) };
        var asteroids = new[] { Asteroid("Asteroid A", prefabs, 20), Asteroid("Asteroid B", prefabs, 30) };

        var ship = Make("Ship", null, Vector3.zero);
        cabin = ship.transform;
        Body(ship, 1, true);
        // The hull's collider is the nose ahead of the cabin: the cabin itself is free to walk and throw in.
        Box(ship, new Vector3(8, 5, 6)).center = new Vector3(0, 2.5f, 8);
        Box(Make("Floor", cabin, new Vector3(0, -0.25f, 0), FloorLayer), new Vector3(10, 0.5f, 10));

        var playerObject = Make("Player", cabin, Vector3.zero, PlayerLayer);
        // Actions first, so that its grab ray follows the view of the frame before.
        var actions = playerObject.AddComponent<Actions>();
        var player = playerObject.AddComponent<Player>();
        var move = playerObject.AddComponent<PlayerMovement>();
        var capsule = playerObject.AddComponent<CapsuleCollider>();
        capsule.height = 1.8f;
        capsule.radius = 0.4f;
        capsule.center = new Vector3(0, 0.9f, 0);
        var cam = Make("Camera", playerObject.transform, new Vector3(0, 1.4f, 0)).transform;
        var proxy = Make("Rotation Proxy", null, Vector3.zero).transform;
        player.move = move;
        player.actions = actions;
        actions.cameraDirection = cam;
        actions.core = player;
        actions.move = move;
        actions.Proxy = proxy;
        actions.grabMask = 1 << PickableLayer | 1 << InteractableLayer;
        move.move = Body(playerObject, 1, false);
        move.myCol = capsule;
        move.actions = actions;
        move.Core = player;
        move._groundRayMask = 1 << FloorLayer;
        move.HeadMask = 1 << FloorLayer | 1 << InteractableLayer;
        move.surfaceRays = new[] { Point("Surface Ray Front", playerObject, 0, 0.2f), Point("Surface Ray Back", playerObject, 0, -0.2f) };
        move.feetPos = new[] { Point("Left Foot", playerObject, -0.15f, 0), Point("Right Foot", playerObject, 0.15f, 0) };
        move.cam = cam;
        move.RotationProxy = proxy;
        move.jumpCurve = new AnimationCurve(new Keyframe(0, 8), new Keyframe(1, 0));
        move.FallingSound = Sound("Falling");
        move.FootstepSFX = Sound("Footstep");
        move.HardLandingSFX = Sound("Hard Landing");

        // The ship stays put: the world body holds Earth and the asteroids, and moves around it.
        var world = Make("World", null, Vector3.zero);
        var earth = Make("Earth", world.transform, new Vector3(0, 0, 2000));
        earth.AddComponent<Spinner>().Speed = 5;
        var field = Make("Asteroid Field", null, Vector3.zero).AddComponent<SpawnAsteroids>();
        field.world = world.transform;
        field.Earth = earth.transform;
        field.prefabs = asteroids;
        field.Mask = 1 << AsteroidLayer;

        var controller = ship.AddComponent<ShipController>();
        controller.PlayerMovement = move;
        controller.WorldBody = Body(world, 1, true);
        controller.SkyBox = new Material { name = "Skybox" };
        controller.MoveSpeed = 50;
        controller.TurnSpeed = 15;
        controller.RollSpeed = 15;
        controller.LeftEngine = Make("Left Engine", cabin, new Vector3(-2, 1, -5)).transform;
        controller.RightEngine = Make("Right Engine", cabin, new Vector3(2, 1, -5)).transform;
        controller.MovementParticles = new[]
        {
            controller.LeftEngine.gameObject.AddComponent<ParticleSystem>(), controller.RightEngine.gameObject.AddComponent<ParticleSystem>()
        };
        controller.EngineForwardSound = Sound("Engine Forward");
        controller.EnigineTurnSound = Sound("Engine Turn");
        controller.EngineRollSound = Sound("Engine Roll");

        var canvas = Make("Canvas", null, Vector3.zero);
        var ui = canvas.AddComponent<UIManager>();
        ui.TitleUIGroup = Group("Title", canvas, 1);
        ui.WakeupUIGroup = Group("Wakeup", canvas, 1);
        ui.GameUIGroup = Group("Game", canvas, 1);
        ui.PauseUIGroup = Group("Pause", canvas, 0);
        ui.WinUIGroup = Group("Win", canvas, 0);
        ui.WinText = Make("Win Text", ui.WinUIGroup.transform, Vector3.zero).AddComponent<Text>();
        ui.ResumeBut = Button("Resume", ui.PauseUIGroup, ui.PauseUI);
        Button("Quit", ui.PauseUIGroup, ui.QuitGame);
        Make("EventSystem", null, Vector3.zero).AddComponent<EventSystem>();

        var hologram = Make("Map", cabin, Ring(15, 2));
        hologram.AddComponent<Map>();
        var pivot = Make("Goal Pivot", hologram.transform, Vector3.zero).transform;
        var map = Make("Map Control", cabin, Vector3.zero).AddComponent<MapControl>();
        map.Ship = cabin;
        map.World = world.transform;
        map.Earth = earth.transform;
        map.GoalPivot = pivot;
        map.ShipProxy = Make("Ship Proxy", pivot, Vector3.zero).transform;
        map.EarthProxy = Make("Earth Proxy", pivot, Vector3.zero).transform;

        // The ring of usable things at eye height, 20 degrees apart, 0 straight ahead.
        Target(Switch<InteractableLever>(0, "Forward Lever", InteractionResult.Methods.InvokeMethodOnObject), ship, "ShipController", "ToggleForward");
        Target(Switch<InteractableLever>(1, "Backward Lever", InteractionResult.Methods.InvokeMethodOnObject), ship, "ShipController", "ToggleBackward");
        Switch<InteractableButton>(2, "Turn Left Button", InteractionResult.Methods.ShipControllerToggleTurnLeft);
        Switch<InteractableButton>(3, "Turn Right Button", InteractionResult.Methods.ShipControllerToggleTurnRight);
        Switch<InteractableButton>(4, "Roll Left Button", InteractionResult.Methods.ShipControllerToggleRollLeft);
        Switch<InteractableButton>(5, "Roll Right Button", InteractionResult.Methods.ShipControllerToggleRollRight);

        var dispenser = Switch<InteractableButton>(6, "Food Button", InteractionResult.Methods.InvokeMethodOnObject);
        var spawner = dispenser.gameObject.AddComponent<FoodSpawner>();
        spawner.Food = foods;
        spawner.SpawnLocation = Make("Food Spawn", dispenser.transform, new Vector3(0, 0, -0.7f)).transform;
        Target(dispenser, dispenser.gameObject, "FoodSpawner", "SpawnFood");

        var hatch = Switch<InteractableLever>(7, "Hatch Lever", InteractionResult.Methods.TweenMoveObjectToggle);
        hatch.TweenTarget = Make("Hatch", cabin, new Vector3(0, 3, -3));
        hatch.TweenFrom = new Vector3(0, 3, -3);
        hatch.TweenTo = new Vector3(0, 3, -4.5f);
        hatch.TweenDuration = 1;

        var vent = Switch<InteractableButton>(8, "Vent Button", InteractionResult.Methods.ExecuteAfterDelay);
        vent.DelayForSound = Sound("Vent Hiss");
        vent.DelaySoundOrigin = vent.transform;
        vent.DelayLength = 1;
        vent.DelayMethod = InteractionResult.Methods.TweenRotateObjectToggle;
        vent.TweenTarget = Make("Vent Cover", cabin, new Vector3(3, 3, 0));
        vent.TweenTo = new Vector3(0, 0, 90);
        vent.TweenDuration = 1;

        Target(Switch<InteractableButton>(9, "Airlock Button", InteractionResult.Methods.InvokeMethodOnObject), playerObject, "Player", "Kill");

        var toiletObject = Make("Toilet", cabin, Ring(10), InteractableLayer);
        Box(toiletObject, new Vector3(0.6f, 0.6f, 0.6f));
        var toilet = toiletObject.AddComponent<Toilet>();
        toilet.FlushPar = splash;
        toilet.FlushSound = Sound("Flush");
        toilet.Skin = toiletObject.AddComponent<SkinnedMeshRenderer>();

        var crate = Make("Crate", cabin, Ring(11), PickableLayer);
        Box(crate, new Vector3(0.5f, 0.5f, 0.5f));
        Body(crate, 4, false);
        Food("Apple", cabin, Ring(12), crumbs);
    }

    static InteractionResult Switch<T>(int slot, string name, InteractionResult.Methods method) where T : Interactable, new()
    {
        var item = Make(name, cabin, Ring(slot));
        item.transform.rotation = Quaternion.Euler(0, slot * 20, 0);
        var result = item.AddComponent<InteractionResult>();
        result.Method = method;
        var handle = Make(name + " Handle", item.transform, Vector3.zero, InteractableLayer);
        Box(handle, new Vector3(0.4f, 0.4f, 0.4f));
        var switchPart = item.AddComponent<T>();
        bool button = switchPart is InteractableButton;
        switchPart.AnimateTarget = handle;
        switchPart.AnimateDuration = 0.3f;
        switchPart.SoundEffect = Sound(button ? "Button" : "Lever");
        switchPart.AnimateType = button ? Interactable.AnimationType.Move : Interactable.AnimationType.Rotate;
        switchPart.AnimatePosTo = new Vector3(0, 0, 0.1f);
        switchPart.AnimateRotationTo = new Vector3(40, 0, 0);
        // A button springs back without running its result a second time.
        switchPart.InstaToggle = switchPart.InstaToggleSkipExecute = button;
        return result;
    }

    static void Target(InteractionResult result, GameObject target, string typeName, string methodName)
    {
        result.InvokeTarget = target;
        result.InvokeTypeName = typeName;
        result.InvokeMethodName = methodName;
    }

    static GameObject Food(string name, Transform parent, Vector3 position, GameObject effect)
    {
        var item = Make(name, parent, position, PickableLayer);
        Box(item, new Vector3(0.3f, 0.3f, 0.3f));
        Body(item, 1, false);
        var food = item.AddComponent<Food>();
        food.ConsumeEffect = effect;
        food.ConsumeSound = Sound("Munch");
        return item;
    }

    static GameObject Asteroid(string name, GameObject prefabs, float size)
    {
        var asteroid = Make(name, prefabs.transform, Vector3.zero, AsteroidLayer);
        Box(asteroid, new Vector3(size, size, size));
        return asteroid;
    }

    static GameObject Effect(string name, GameObject prefabs)
    {
        var effect = Make(name, prefabs.transform, Vector3.zero);
        effect.AddComponent<ParticleSystem>();
        return effect;
    }

    static CanvasGroup Group(string name, GameObject canvas, float alpha)
    {
        var group = Make(name, canvas.transform, Vector3.zero).AddComponent<CanvasGroup>();
        group.alpha = alpha;
        return group;
    }

    static Button Button(string name, CanvasGroup group, Action click)
    {
        var button = Make(name, group.transform, Vector3.zero).AddComponent<Button>();
        button.onClick.AddListener(click);
        return button;
    }

    static Rigidbody Body(GameObject owner, float mass, bool kinematic)
    {
        var body = owner.AddComponent<Rigidbody>();
        body.mass = mass;
        body.isKinematic = kinematic;
        return body;
    }

    static BoxCollider Box(GameObject owner, Vector3 size)
    {
        var box = owner.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    static Transform Point(string name, GameObject owner, float x, float z) => Make(name, owner.transform, new Vector3(x, 0, z)).transform;

    static ZObject Sound(string name) => new ZObject { name = name };

    /// <summary>A place at eye height (1.4 plus the 0.3 head offset) on the ring around the start: slot 1 is
    /// 20 degrees to the right.</summary>
    public static Vector3 Ring(int slot, float radius = 2.5f)
    {
        float angle = slot * 20 * MathF.PI / 180;
        return new Vector3(MathF.Sin(angle) * radius, 1.7f, MathF.Cos(angle) * radius);
    }

    static GameObject Make(string name, Transform parent, Vector3 localPosition, int layer = 0)
    {
        var item = new GameObject(name) { layer = layer };
        item.transform.parent = parent;
        item.transform.localPosition = localPosition;
        return item;
    }
}
