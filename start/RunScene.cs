/*
 * Builds the run's objects in code and wires them into GameManager and into each other, setting
 * serialized fields by name through SceneKit. Build is the one public entry: it lays out the lane
 * tracks first, then makes the runner, the camera rig, the input and manager components, the
 * street with its obstacle pools, the scenery and a second canvas with its panels. The runner,
 * blocks and spawn points all take their x from Lanes. Most helpers below Build make one part and
 * return the component that Build stores; prefabs come from kit.Prefab, scene objects from kit.Go
 * and kit.Add. Positions are local, so objects parented to the runner root keep their offsets from
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lean.Touch;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The run's part of the Gameplay scene: the runner, the camera, input, the street (starter block,
/// block generator, the obstacle pools and their prefabs), the moving obstacles, the in-run UI,
/// the continue and result panels, and the menu's tappable tiles. The runner goes along +z; lanes
/// differ in x: three footpath lanes, the road lane by the kerb and the far road lane.
/// </summary>
public static class RunScene
{
    /// <summary>
    /// Lane x values, indexed 0 to 4: three footpath lanes 1.5 apart and centred on 0, then 4.5 and
    /// 8 for the two road lanes. The track, column and spawn lists take their first n entries from
    /// it.
    /// </summary>
    static readonly float[] Lanes = { -1.5f, 0f, 1.5f, 4.5f, 8f };
    /// <summary>
    /// The runner root's starting z. The camera rig is placed from it at PlayerZ - 70 = -50, and
    /// the relax tiles from PlayerZ + 10 = 30.
    /// </summary>
    const float PlayerZ = 20f;

    /// <summary>
    /// Order matters here. The tracks come before Runner, which copies the track list. The runner
    /// comes before the tutorial, the camera rig and the moving obstacles' spawn points, which all
    /// refer to it.
    /// </summary>
    public static void Build(SceneKit kit)
    {
        var game = kit.Find<GameManager>();
        var tracks = kit.Go("Tracks", null).transform;
        // Five empty objects, Track0 to Track4, one at each lane's x and at z 0, under a shared
        // Tracks parent.
        game.trackList = Lanes.Select((x, i) => At(kit.Go("Track" + i, tracks), x, 0, 0)).ToList();

        game.player = Runner(kit, game.trackList, out GameObject group);
        // The tutorial view is optional; when the scene has none, its wiring is skipped.
        var tutorial = kit.Find<TutorialView>();
        if (tutorial != null)
        {
            SceneKit.Set(tutorial, "playerObj", group);
            // The pages are held hidden; the view shows one at a time.
            SceneKit.Hide(tutorial, "tutorial1", "tutorial2", "tutorial3");
        }

        var rig = kit.Go("CameraRig", null, typeof(CameraFollow));
        // The rig sits 2 to the right of the runner's start, 22 up and 70 behind it. The camera
        // under it is pitched 17 degrees down with a narrow 20 degree field of view.
        At(rig, 2, 22, PlayerZ - 70);
        // CameraFollow gets the runner root, the object that moves along z, not the group that
        // changes lanes.
        rig.GetComponent<CameraFollow>().player = game.player.transform;
        var cam = kit.Go("Main Camera", rig.transform, typeof(Camera), typeof(CameraShaker));
        cam.tag = "MainCamera";
        cam.GetComponent<Camera>().fieldOfView = 20;
        cam.transform.rotation = Quaternion.Euler(17, 0, 0);
        // The shaker moves this camera's local x and y around its place under the rig and leaves
        // its z as it is.
        game.cameraShaker = cam.GetComponent<CameraShaker>();

        game.inputCtrl = kit.Add<InputController>("InputController");
        kit.Add<LeanTouch>("LeanTouch");
        game.staminaCharacter = kit.Add<StaminaCharacter>("StaminaCharacter");
        game.optimizer = kit.Add<Optimizer>("Optimizer");

        // The starter block at z 0 is the first end block: the generated blocks follow it.
        game.blockStarter = kit.Add<StarterBlock>("StarterBlock");
        game.blockGenerator = kit.Add<BlockGenerator>("BlockGenerator");
        // The block prefab comes from BlockPrefab below; the end block is the starter block
        // already in the scene.
        SceneKit.Set(game.blockGenerator, "_blockPrefab", BlockPrefab(kit));
        SceneKit.Set(game.blockGenerator, "_endBlockObj", game.blockStarter.gameObject);
        game.obstacleListManager = ObstacleLists(kit);
        var spawn = kit.Add<SpawnBuildingView>("SpawnBuilding");
        // Buildings start at local (-5, 0, -20) under the spawn view, left of lane 0 at -1.5.
        SceneKit.Set(spawn, "_buildingStartPos", At(kit.Go("BuildingStartPos", spawn.transform), -5, 0, -20));
        // The moving obstacles' spawn points are made as children of the runner root, so they keep
        // their distance from it as it runs.
        game.obstacleGenerator = MovingObstacles(kit, game.player.transform);
        Scenery(kit);

        // A second canvas, made after GameManager so that the StaminaViews' OnEnable finds it.
        var canvas = RunCanvas(kit);
        // The continue panel stays active, as its view subscribes in Awake, and waits off screen.
        var cont = kit.Go("ContinuePanel", canvas, typeof(ContinuePanelUIView), typeof(ContinuePanelUI));
        // Both components get their references filled before the panel is parked off screen.
        kit.Fill(cont.GetComponent<ContinuePanelUI>());
        kit.Fill(cont.GetComponent<ContinuePanelUIView>());
        // Parked returns the same object, so continuePanel is the ContinuePanelUI on the parked
        // panel.
        SceneKit.Set(game, "continuePanel", Parked(cont).GetComponent<ContinuePanelUI>());
        // Each result panel gets its own stamina display and starts parked, like the continue
        // panel.
        game.resultView = Result<ResultView>(kit, canvas, "ResultPanel");
        game.resultDailyView = Result<ResultDailyView>(kit, canvas, "ResultDailyPanel");
    }

    /// <summary>
    /// The runner: Player and PlayerView on the root, which moves along z; the group child, tagged
    /// "Player", slides between lanes and holds the trigger box, the 19 character models and the
    /// front and back ray points; the moving obstacles' spawn points and despawn areas ride along.
    /// </summary>
    static Player Runner(SceneKit kit, List<Transform> tracks, out GameObject group)
    {
        var root = kit.Go("Player", null, typeof(Player), typeof(PlayerView));
        At(root, 0, 0, PlayerZ);
        group = kit.Go("PlayerGroup", root.transform, typeof(PlayerTrigger));
        group.tag = "Player";
        // The group, not the root, carries the lane x; it starts in lane 1, at x 0.
        At(group, Lanes[1], 0, 0);
        // The runner's trigger box is 0.8 by 2 by 0.8, centred at y 1 so that its bottom rests on
        // the ground.
        var box = Box(group, new Vector3(0, 1, 0), new Vector3(0.8f, 2, 0.8f), true);
        var view = root.GetComponent<PlayerView>();
        var trigger = group.GetComponent<PlayerTrigger>();
        // The three events are created here before listeners are added, since AddListener needs an
        // instance. Each one forwards to the PlayerView handler of the same kind.
        trigger.OnTriggerItem = new PlayerTrigger.TriggerEvent();
        trigger.OnTriggerObstalce = new PlayerTrigger.TriggerEvent();
        trigger.OnTriggerExitObstacle = new PlayerTrigger.TriggerEvent();
        trigger.OnTriggerItem.AddListener(view.TriggerItem);
        trigger.OnTriggerObstalce.AddListener(view.TriggerObstacle);
        trigger.OnTriggerExitObstacle.AddListener(view.TriggerExitObstacle);

        var anims = new PlayerView.CharacterAnimators();
        Animator first = null;
        // Makes one model for each Player.Character value, all under the group, each with walking,
        // stumble and several fall triggers.
        foreach (Player.Character c in Enum.GetValues(typeof(Player.Character)))
        {
            var anim = Model(kit, c.ToString(), group.transform, "walking", "Walk", "fallFront", "fallBack", "fallPipe", "lose", "stumble");
            // SetActive runs before first is assigned, so only the first model made is active, and
            // it becomes PlayerView's _anim.
            anim.gameObject.SetActive(first == null);
            first ??= anim;
            // Finds the CharacterAnimators field named after the character plus "Anim", ignoring
            // case; for a value X it fills XAnim or xAnim. First throws if a character has no such
            // field.
            typeof(PlayerView.CharacterAnimators).GetFields()
                .First(f => f.Name.Equals(c + "Anim", StringComparison.OrdinalIgnoreCase)).SetValue(anims, anim);
        }
        SceneKit.Set(view, "_characterAnims", anims);
        SceneKit.Set(view, "_anim", first);
        SceneKit.Set(view, "_boxCollider", box);
        SceneKit.Set(view, "_playerGroupTrf", group.transform);
        SceneKit.Set(view, "_frontPosTrf", At(kit.Go("FrontPos", group.transform), 0, 0, 0.5f));
        SceneKit.Set(view, "_backPosTrf", At(kit.Go("BackPos", group.transform), 0, 0, -0.5f));
        // Only the first four tracks are passed: the footpath lanes and the road lane by the kerb.
        // The far road lane at x 8 is left out.
        SceneKit.Set(view, "_trackList", tracks.Take(4).ToList());
        SceneKit.Set(view, "_particlesDeadByDrainList", new List<ParticleSystem> { Particle(kit, "DrainParticle", group.transform) });

        // Moving obstacles are removed when they reach the area behind or far ahead of the runner.
        foreach (var z in new[] { -22f, 65f })
        {
            var area = kit.Go("DestroyObstacleArea", root.transform);
            area.tag = "DestroyObstacleArea";
            // Each area is 16 wide and centred at x 3, so it spans x -5 to 11 and covers all five
            // lanes. At z -22 and 65 from the root, it lies behind and ahead of every spawn point,
            // which sit at -12 and 40.
            At(area, 3, 0, z);
            Box(area, new Vector3(0, 2, 0), new Vector3(16, 4, 2), true);
        }
        return root.GetComponent<Player>();
    }

    /// <summary>A block: Block and BlockView with the tile group and the column, road and bar markers.</summary>
    static Block BlockPrefab(SceneKit kit)
    {
        var block = kit.Prefab("Block", typeof(Block), typeof(BlockView));
        var view = block.GetComponent<BlockView>();
        SceneKit.Set(view, "_tileGroup", kit.Go("TileGroup", block.transform).transform);
        string[] columns = { "_columnOnePos", "_columnTwoPos", "_columnThreePos", "_columnFourPos" };
        for (int i = 0; i < columns.Length; i++)
            SceneKit.Set(view, columns[i], At(kit.Go("Column" + (i + 1), block.transform), Lanes[i], 0, 0));
        // The road marker lies midway between the two road lanes: (4.5 + 8) / 2 = 6.25.
        SceneKit.Set(view, "_roadPos", At(kit.Go("RoadPos", block.transform), (Lanes[3] + Lanes[4]) / 2, 0, 0));
        // The bar marker at x 3 lies between the last footpath lane (1.5) and the kerb road lane
        // (4.5).
        SceneKit.Set(view, "_barfootpathPos", At(kit.Go("BarFootpathPos", block.transform), 3, 0, 0));
        return block.GetComponent<Block>();
    }

    /// <summary>The pools' prefabs: one static obstacle per type the blocks ask for, items, roads, bars and buildings.</summary>
    static ObstacleListManager ObstacleLists(SceneKit kit)
    {
        var om = kit.Add<ObstacleListManager>("ObstacleListManager");
        SceneKit.Set(om, "_obstacleGroupTrf", kit.Go("ObstacleGroup", null).transform);
        // Four materials, Footpath0 to Footpath3, on the Standard shader; only their names set
        // them apart.
        SceneKit.Set(om, "_obstacleMaterialList", Enumerable.Range(0, 4).Select(i => new Material(Shader.Find("Standard")) { name = "Footpath" + i }).ToList());

        var list = new List<BaseObstacle>();
        // The plain footpath tile is a NORMAL obstacle with no damage and no box. Its
        // FootpathView's renderer list holds its single Tile mesh.
        var tile = Obstacle(kit, typeof(BaseObstacle), ObstacleType.NORMAL, "Untagged", DamageData.Type.NONE, 0, typeof(FootpathView));
        SceneKit.Set(tile.GetComponent<FootpathView>(), "_meshRenList", new List<MeshRenderer> { kit.Go("Tile", tile.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>() });
        list.Add(tile);
        // Small street furniture is 1 long, the carts 2.5, and the bus-stop chairs 6.
        foreach (var t in new[] { ObstacleType.ELECTRICPOLE, ObstacleType.TRASH, ObstacleType.POSTBOX, ObstacleType.BUSSTOPSIGN, ObstacleType.MAINTAINFOOTPATH })
            list.Add(Solid(kit, t, 1));
        foreach (var t in new[] { ObstacleType.FRUITCARTMALE, ObstacleType.PAPAYACARTMALE, ObstacleType.GRILLEDPORKCARTMALE, ObstacleType.FRUITCARTFEMALE, ObstacleType.PAPAYACARTFEMALE, ObstacleType.GRILLEDPORKCARTFEMALE })
            list.Add(Solid(kit, t, 2.5f));
        list.Add(Solid(kit, ObstacleType.BUSSTOPCHAIRS, 6));
        list.Add(ParkedCar(kit));

        // Ground hazards: drains and broken tiles use DIE with time 0, while water and puddles use
        // SLOW with time 2.
        list.Add(Flat(kit, ObstacleType.DRAIN, DamageData.Type.DIE, 0));
        var broke = Flat(kit, ObstacleType.BROKE, DamageData.Type.DIE, 0, typeof(Animator), typeof(BrokeFootpathObstacleView));
        // Broke starts in Idle, and the "broke" trigger leads from any state to Broke.
        broke.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Idle").State("Idle", 1, true).State("Broke", 1, true).Transition(null, "broke", null, "Broke");
        list.Add(broke);
        var water = Flat(kit, ObstacleType.WATERFOOTPATH, DamageData.Type.SLOW, 2, typeof(WaterFootpathObstacleView));
        SceneKit.Set(water.GetComponent<WaterFootpathObstacleView>(), "_particle", Particle(kit, "Particle", water.transform));
        list.Add(water);
        var puddle = Flat(kit, ObstacleType.PUDDLE, DamageData.Type.SLOW, 2, typeof(PuddleObstacleView));
        // The splash is a child of the puddle with its own BaseObstacle. It is also PUDDLE with
        // SLOW 2, but its interaction is marked SPLASH, and its trigger box is 1 high against the
        // puddle's 0.2.
        var splash = kit.Go("Splash", puddle.transform, typeof(BaseObstacle), typeof(SplashObstacleView));
        Damage(splash, ObstacleType.PUDDLE, "ObstacleTrigger", DamageData.Type.SLOW, 2).interectData.type = InterectData.Type.SPLASH;
        Box(splash, new Vector3(0, 0.5f, 0), new Vector3(1.2f, 1, 1.2f), true);
        SceneKit.Set(splash.GetComponent<SplashObstacleView>(), "_targetPos", new Vector3(-3, 0, 0));
        SceneKit.Set(puddle.GetComponent<PuddleObstacleView>(), "_splash", splash.GetComponent<BaseObstacle>());
        SceneKit.Set(puddle.GetComponent<PuddleObstacleView>(), "_particle", Particle(kit, "Particle", puddle.transform));
        list.Add(puddle);

        // Coins are worth 10 and time items 5, each with one type with FOOTPATH in its name and
        // one without.
        list.Add(ItemPrefab(kit, ObstacleType.COINFOOTPATH, ItemData.Type.COIN, 10));
        list.Add(ItemPrefab(kit, ObstacleType.COIN, ItemData.Type.COIN, 10));
        list.Add(ItemPrefab(kit, ObstacleType.TIMEFOOTPATH, ItemData.Type.TIME, 5));
        list.Add(ItemPrefab(kit, ObstacleType.TIME, ItemData.Type.TIME, 5));
        // Every entry in this list has a different ObstacleType, and that type's name is also the
        // name of its prefab.
        SceneKit.Set(om, "_prefabList", list);
        // NORMALOBSTACLE is kept in its own list, apart from _prefabList; it is a solid 1 long,
        // like the street furniture.
        SceneKit.Set(om, "_normalObstaclePrefabList", new List<BaseObstacle> { Solid(kit, ObstacleType.NORMALOBSTACLE, 1) });

        // Road n is found by the digit in its name; caged bars by "Cage".
        SceneKit.Set(om, "_roadPrefabList", Enumerable.Range(1, 3).Select(i => kit.Prefab("Road" + i).transform).ToList());
        SceneKit.Set(om, "_barfootpathPrefabList", new List<Transform> { kit.Prefab("BarFootpath").transform });
        SceneKit.Set(om, "_barfootpathWithCagePrefabList", new List<Transform> { kit.Prefab("BarFootpathCage").transform });

        // Each size keeps a type without a delay, so a size is never all on cooldown.
        var buildings = new (BuildingType type, float gap)[]
        {
            (BuildingType.NORMAL, 36), (BuildingType.MRT, 36), (BuildingType.NORMAL, 18), (BuildingType.MINIMART3, 18),
            (BuildingType.BRIDGE1, 18), (BuildingType.MINIMART1, 12), (BuildingType.MINIMART2, 12),
            (BuildingType.NORMAL, 6), (BuildingType.SIMPLEWALL, 6)
        };
        // Prefab names join the type and the gap; NORMAL with 36 gives "BuildingNORMAL36", so the
        // three NORMAL sizes stay distinct. Each building carries its gap in _gap.
        SceneKit.Set(om, "_buildingPrefabList", buildings.Select(b =>
        {
            var building = kit.Prefab("Building" + b.type + b.gap, typeof(Building)).GetComponent<Building>();
            building.type = b.type;
            SceneKit.Set(building, "_gap", b.gap);
            return building;
        }).ToList());
        // Only MRT and BRIDGE1 get a delay, of 3; the other types have no entry here.
        SceneKit.Set(om, "_buildingDelayList", new List<BuildingDelayData>
        {
            new BuildingDelayData { type = BuildingType.MRT, delay = 3 },
            new BuildingDelayData { type = BuildingType.BRIDGE1, delay = 3 }
        });
        return om;
    }

    /// <summary>The generator, its spawn points (ahead and behind the runner, by lane) and the moving obstacles' prefabs.</summary>
    static ObstacleGenerator MovingObstacles(SceneKit kit, Transform runner)
    {
        var og = kit.Add<ObstacleGenerator>("ObstacleGenerator", typeof(ObstacleGeneratorView));
        // The two crossing chances add up to 1: 0.8 for the stun type and 0.2 for the lethal type.
        SceneKit.Set(og, "_chanceOfGenTypeStunCross", 0.8f);
        SceneKit.Set(og, "_chanceOfGenTypeLethalCross", 0.2f);
        var view = og.GetComponent<ObstacleGeneratorView>();
        // Top points are the three footpath lanes, 40 ahead of the runner. Bottom points are those
        // lanes plus the kerb road lane, 12 behind. Both sets are children of the runner root, so
        // these z values are relative to it.
        SceneKit.Set(view, "_generateTrfTopList", Enumerable.Range(0, 3).Select(i => At(kit.Go("SpawnTop" + i, runner), Lanes[i], 0, 40)).ToList());
        SceneKit.Set(view, "_generateTrfBottomList", Enumerable.Range(0, 4).Select(i => At(kit.Go("SpawnBottom" + i, runner), Lanes[i], 0, -12)).ToList());
        SceneKit.Set(view, "_rootInactiveObstacles", kit.Go("InactiveMovingObstacles", null).transform);

        var cross = BaseMovingObstacle.DirectionMoving.CROSS;
        var same = BaseMovingObstacle.DirectionMoving.SAMEPLAYER;
        // The box shared by the motorcycle and the bicycle: 0.8 wide, 1.6 high and 2 long.
        var bike = new Vector3(0.8f, 1.6f, 2);
        // Walkers going the runner's way use STOP, and crossers use STUN. The phone users move
        // slower than the plain walkers of their kind: 1.5 against 2, and 1 against 1.5. Riders
        // use DIE, at speed 8 for the motorcycle and 4 for the bicycle.
        var prefabs = new ObstacleGeneratorView.PrefabsData
        {
            humanMoveSameDirect = Human<HumanMoveSameDirection, HumanMoveSameDirectionView>(kit, "HumanMoveSameDirection", same, DamageData.Type.STOP, 2, "_animatorModelList"),
            humanPlayMobileSameDirect = Human<HumanMoveSameDirection, HumanMoveSameDirectionView>(kit, "HumanPlayMobileSameDirection", same, DamageData.Type.STOP, 1.5f, "_animatorModelList"),
            humanCross = Human<HumanCross, HumanCrossView>(kit, "HumanCross", cross, DamageData.Type.STUN, 1.5f, "_animatorModelList"),
            humanPlayMobileCross = Human<HumanCross, HumanCrossView>(kit, "HumanPlayMobileCross", cross, DamageData.Type.STUN, 1, "_animatorModelList"),
            considerateHumanCross = Human<ConsiderateHumanCross, ConsiderateHumanCrossView>(kit, "ConsiderateHumanCross", cross, DamageData.Type.STUN, 1.5f, "_animModelList"),
            motorcycle = Mover<Motorcycle>(kit, "Motorcycle", typeof(MotorcycleView), ObstacleType.MOTORCYCLE, DamageData.Type.DIE, cross, bike, "_speedCar", 8),
            bicycle = Mover<Bicycle>(kit, "Bicycle", typeof(BicycleView), ObstacleType.MOTORCYCLE, DamageData.Type.DIE, cross, bike, "_speedCar", 4),
            carPF = new ObstacleGeneratorView.CarPrefabs
            {
                blueCar = CarPrefab(kit, Car.TypeCar.BLUE), redCar = CarPrefab(kit, Car.TypeCar.RED),
                whiteCar = CarPrefab(kit, Car.TypeCar.WHITE), greyCar = CarPrefab(kit, Car.TypeCar.GREY),
                blackCar = CarPrefab(kit, Car.TypeCar.BLACK), taxi = CarPrefab(kit, Car.TypeCar.TAXI), bus = CarPrefab(kit, Car.TypeCar.BUS)
            }
        };
        // These prefabs share their logic types with other prefabs, so typeObstacle is set after
        // creation to tell them apart.
        prefabs.humanPlayMobileSameDirect.typeObstacle = ObstacleGenerator.ObstacleSameDirection.HUMANPLAYMOBILE;
        prefabs.humanPlayMobileCross.typeObstacle = ObstacleGenerator.ObstacleCross.HUMANPLAYMOBILE;
        prefabs.considerateHumanCross.typeObstacle = ObstacleGenerator.ObstacleCross.CONSIDERATEHUMAN;
        // Each rider gets a Rider model as its view's _animator; the view type is chosen by
        // whether the rider is a Motorcycle.
        foreach (var rider in new Component[] { prefabs.motorcycle, prefabs.bicycle })
            SceneKit.Set(rider.GetComponent(rider is Motorcycle ? typeof(MotorcycleView) : typeof(BicycleView)), "_animator",
                Model(kit, "Rider", rider.transform, "moving", "Ride", "turnLeft", "turnRight"));
        SceneKit.Set(view, "_prefabs", prefabs);
        return og;
    }

    /// <summary>A pedestrian: its logic and view, a trigger box, and two models of which one shows.</summary>
    static T Human<T, TView>(SceneKit kit, string name, BaseMovingObstacle.DirectionMoving dir, DamageData.Type damage, float speed, string modelsField)
        where T : Component where TView : BaseMovingObstacle
    {
        // Every pedestrian is typed HUMANCROSS, whatever its direction, with a 0.8 by 2 by 0.8
        // trigger box.
        var human = Mover<T>(kit, name, typeof(TView), ObstacleType.HUMANCROSS, damage, dir, new Vector3(0.8f, 2, 0.8f), "_speedMove", speed);
        var models = Enumerable.Range(0, 2).Select(i => Model(kit, "Model" + i, human.transform, "walking", "Walk", "fallSit", "fallFront", "fallBack")).ToList();
        // Model1 starts hidden. The view gets Model0 as its current animator and both models in
        // its list, whose field name differs by view, hence modelsField.
        models[1].gameObject.SetActive(false);
        var view = human.GetComponent<TView>();
        SceneKit.Set(view, "_animator", models[0]);
        SceneKit.Set(view, modelsField, models);
        return human;
    }

    static Car CarPrefab(SceneKit kit, Car.TypeCar type)
    {
        bool bus = type == Car.TypeCar.BUS;
        // Cars move in the runner's direction at speed 12 and use DIE. A bus box is 2.4 by 3 by
        // 10; other cars are 2 by 2 by 4.5.
        var car = Mover<Car>(kit, "Car" + type, typeof(CarView), ObstacleType.CARMOVING, DamageData.Type.DIE, BaseMovingObstacle.DirectionMoving.SAMEPLAYER,
            bus ? new Vector3(2.4f, 3, 10) : new Vector3(2, 2, 4.5f), "_speedCar", 12);
        car.typeCar = type;
        var anim = car.gameObject.AddComponent<Animator>();
        // Straight is the start state. Either turn trigger leads from any state to a short Turn
        // state that leads back to Straight.
        anim.runtimeAnimatorController = new RuntimeAnimatorController("Straight").State("Straight", 1, true).State("Turn", 0.1f, false, "Straight")
            .Transition(null, "turnleft", null, "Turn").Transition(null, "turnright", null, "Turn");
        return car;
    }

    /// <summary>A moving obstacle prefab tagged "ObstacleMoving" with its logic T, its view and a trigger box.</summary>
    static T Mover<T>(SceneKit kit, string name, Type viewType, ObstacleType type, DamageData.Type damage, BaseMovingObstacle.DirectionMoving dir, Vector3 size, string speedField, float speed)
        where T : Component
    {
        var go = kit.Prefab(name, typeof(T), viewType);
        // The view type is the component that Damage casts to BaseObstacle, so every view type
        // passed here must derive from it, or the cast throws.
        var view = (BaseMovingObstacle)Damage(go, type, "ObstacleMoving", damage, 1, viewType);
        view.directionMoving = dir;
        SceneKit.Set(view, speedField, speed);
        // Centring the box at half its height puts its bottom on the ground; a bus of height 3 is
        // centred at y 1.5.
        Box(go, new Vector3(0, size.y / 2, 0), size, true);
        return go.GetComponent<T>();
    }

    /// <summary>An obstacle that stops the runner in front of it ("Obstacle"), depth rows of 1.5 long from its row.</summary>
    static BaseObstacle Solid(SceneKit kit, ObstacleType type, float depth)
    {
        var obs = Obstacle(kit, typeof(BaseObstacle), type, "Obstacle", DamageData.Type.STOP, 0);
        // The box runs from z -0.5 to depth - 0.5, so it starts at the obstacle's row and extends
        // forward. Depth 6 gives centre 2.5, spanning -0.5 to 5.5. The box is solid, not a
        // trigger.
        Box(obs.gameObject, new Vector3(0, 1, depth / 2 - 0.5f), new Vector3(0.9f, 2, depth), false);
        return obs;
    }

    /// <summary>An obstacle in the ground that acts when stepped on ("ObstacleTrigger").</summary>
    static BaseObstacle Flat(SceneKit kit, ObstacleType type, DamageData.Type damage, int time, params Type[] more)
    {
        var obs = Obstacle(kit, typeof(BaseObstacle), type, "ObstacleTrigger", damage, time, more);
        // A thin trigger slab, 1.2 square and 0.2 high, lying on the ground.
        Box(obs.gameObject, new Vector3(0, 0.1f, 0), new Vector3(1.2f, 0.2f, 1.2f), true);
        return obs;
    }

    /// <summary>A coin or time item: Item and ItemView, the model ItemView hides, a trigger box.</summary>
    static Item ItemPrefab(SceneKit kit, ObstacleType type, ItemData.Type kind, int amount)
    {
        var item = (Item)Obstacle(kit, typeof(Item), type, "Item", DamageData.Type.NONE, 0);
        item.itemData = new ItemData { type = kind, amount = amount };
        var view = item.GetComponent<ItemView>();
        SceneKit.Set(view, "_itemObj", kit.Go("Model", item.transform));
        SceneKit.Set(view, "_timeRotate", 0.5f);
        SceneKit.Set(view, "_speedRotate", 720f);
        SceneKit.Set(view, "_particlesList", new List<ParticleSystem> { Particle(kit, "Particle", item.transform) });
        // A 0.8 cube trigger centred at y 0.5.
        Box(item.gameObject, new Vector3(0, 0.5f, 0), new Vector3(0.8f, 0.8f, 0.8f), true);
        return item;
    }

    /// <summary>A parked car or bus on the road: CarStill and CarStillView with one model per car type.</summary>
    static BaseObstacle ParkedCar(SceneKit kit)
    {
        // CarStill and a BoxCollider are added beside BaseObstacle; Box is not called for this
        // collider, so its size is not set here.
        var obs = Obstacle(kit, typeof(BaseObstacle), ObstacleType.CAR, "Obstacle", DamageData.Type.STOP, 0, typeof(CarStill), typeof(BoxCollider), typeof(CarStillView));
        var view = obs.GetComponent<CarStillView>();
        string[] fields = { "_blueCar", "_redCar", "_whiteCar", "_greyCar", "_blackCar", "_bus", "_taxi" };
        foreach (var field in fields)
        {
            var model = kit.Go(field.TrimStart('_'), obs.transform);
            // Only the first model, blueCar, starts active, and _currentCarActive is set to that
            // same object.
            model.SetActive(field == fields[0]);
            SceneKit.Set(view, field, model);
        }
        SceneKit.Set(view, "_currentCarActive", SceneKit.Get(view, fields[0]));
        return obs;
    }

    static BaseObstacle Obstacle(SceneKit kit, Type main, ObstacleType type, string tag, DamageData.Type damage, int time, params Type[] more)
    {
        // The prefab is named after the ObstacleType (DRAIN gives "DRAIN") and gets main first,
        // then the extra component types.
        var go = kit.Prefab(type.ToString(), new[] { main }.Concat(more).ToArray());
        return Damage(go, type, tag, damage, time, main);
    }

    /// <summary>Tags the object and gives its BaseObstacle (of the given type) the obstacle type and damage.</summary>
    static BaseObstacle Damage(GameObject go, ObstacleType type, string tag, DamageData.Type damage, int time, Type main = null)
    {
        go.tag = tag;
        // main defaults to BaseObstacle. Callers pass a subtype, such as Item or a view type, so
        // the right component is found when several are present.
        var obs = (BaseObstacle)go.GetComponent(main ?? typeof(BaseObstacle));
        obs.type = type;
        obs.damageData = new DamageData { type = damage, time = time };
        // The interaction data starts new; the puddle's splash is the only one here whose type is
        // changed afterwards.
        obs.interectData = new InterectData();
        return obs;
    }

    /// <summary>The scenery around the start: the tappable tiles in front of the runner and a traffic light.</summary>
    static void Scenery(SceneKit kit)
    {
        var relax = kit.Add<TileRelax>("TileRelax", typeof(TileRelaxListView));
        // Nine tiles: three footpath lanes by three rows 1.5 apart, starting 10 ahead of the
        // runner, at z 30, 31.5 and 33.
        for (int lane = 0; lane < 3; lane++)
            for (int row = 0; row < 3; row++)
            {
                var tile = kit.Go("Tile" + lane + row, relax.transform, typeof(TileRelaxInfoView));
                At(tile, Lanes[lane], 0, PlayerZ + 10 + row * 1.5f);
                // A solid slab 0.1 high, not a trigger.
                Box(tile, new Vector3(0, 0.05f, 0), new Vector3(1.4f, 0.1f, 1.4f), false);
                var models = new[] { "Plain", "Cracked", "Flowers" }.Select(n => kit.Go(n, tile.transform)).ToList();
                // Plain shows first; Cracked and Flowers start hidden, and _currentTileActive
                // points at Plain.
                models[1].SetActive(false);
                models[2].SetActive(false);
                var info = tile.GetComponent<TileRelaxInfoView>();
                SceneKit.Set(info, "_tileModelsList", models);
                SceneKit.Set(info, "_currentTileActive", models[0]);
                SceneKit.Set(info, "particle", Particle(kit, "Particle", tile.transform));
            }

        var light = kit.Go("TrafficLight", null, typeof(MeshRenderer), typeof(TrafficLight));
        // At x 3, on the bar line between footpath and road, and 45 along z.
        At(light, 3, 0, 45);
        Material Lamp(string name) => new Material(Shader.Find("Standard")) { name = name };
        // Four material slots: one for the pole and three for the lamps.
        light.GetComponent<MeshRenderer>().sharedMaterials = new[] { Lamp("Pole"), Lamp("Lamp"), Lamp("Lamp"), Lamp("Lamp") };
        // The materials the lamps can take, in this order: Off, Red, Yellow, Green.
        SceneKit.Set(light.GetComponent<TrafficLight>(), "mat_color_lights", new[] { Lamp("Off"), Lamp("Red"), Lamp("Yellow"), Lamp("Green") });
    }

    /// <summary>The run's canvas with MainUIView: the gameplay panel with the clock, distance, money and speed meter.</summary>
    static Transform RunCanvas(SceneKit kit)
    {
        // Named "Canvas" with no parent. Commands lists its direct children as panels and starts
        // object paths below it.
        var ui = kit.Go("Canvas", null, typeof(MainUIView)).GetComponent<MainUIView>();
        var panel = kit.Go("GamePlayPanel", ui.transform);
        var main = kit.Go("GamePlayMainPanel", panel.transform);
        SceneKit.Set(ui, "_gamePlayPanel", panel);
        SceneKit.Set(ui, "_gamePlayMainPanel", main);
        SceneKit.Set(ui, "_timeSlider", kit.Go("TimeSlider", main.transform, typeof(Slider)).GetComponent<Slider>());
        foreach (var field in new[] { "_distanceText", "_totalDistanceText", "_moneyText" })
            SceneKit.Set(ui, field, kit.Go(field.Trim('_'), main.transform, typeof(Text)).GetComponent<Text>());
        SceneKit.Set(ui, "_speedMeterRTrf", kit.Go("SpeedMeter", main.transform).transform);
        SceneKit.Set(ui, "_loadingPanel", kit.Go("LoadingPanel", ui.transform).transform);
        return ui.transform;
    }

    /// <summary>A result panel, parked off screen until Open, with its StaminaView.</summary>
    static T Result<T>(SceneKit kit, Transform canvas, string name) where T : Component
    {
        var result = kit.Go(name, canvas, typeof(T)).GetComponent<T>();
        var stamina = kit.Go("Stamina", result.transform, typeof(StaminaView)).GetComponent<StaminaView>();
        var marker = kit.Go("StaminaMarker", stamina.transform, typeof(Image));
        // The marker is made inactive before it is handed to the view as its _staminaCloneTemp.
        marker.SetActive(false);
        SceneKit.Set(stamina, "_staminaCloneTemp", marker.GetComponent<Image>());
        SceneKit.Set(stamina, "_gridStamina", kit.Go("Grid", stamina.transform, typeof(HorizontalLayoutGroup)).transform);
        SceneKit.StaminaColors(stamina);
        kit.Fill(result);
        Parked(result.gameObject);
        return result;
    }

    /// <summary>Off screen, as the panels that hide by position are held in the scene.</summary>
    static GameObject Parked(GameObject panel)
    {
        ((RectTransform)panel.transform).anchoredPosition = Vector2.up * 10000;
        // A y of 10000 is past the 5000 that Commands.OnScreen checks, so show counts the panel as
        // off screen.
        return panel;
    }

    /// <summary>
    /// A model with its animator: the bool leads to the move state and back to Idle, each trigger
    /// to its own short state, "reset" back to Idle.
    /// </summary>
    static Animator Model(SceneKit kit, string name, Transform parent, string moveBool, string moveState, params string[] triggers)
    {
        var go = kit.Go(name, parent, typeof(Animator), typeof(SkinnedMeshRenderer));
        // Each model gets its own Standard material.
        go.GetComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        // Idle is the start state; the "reset" trigger leads from any state back to Idle.
        var controller = new RuntimeAnimatorController("Idle").State("Idle", 1, true).State(moveState, 1, true)
            .Transition("Idle", moveBool, true, moveState).Transition(moveState, moveBool, false, "Idle")
            .Transition(null, "reset", null, "Idle");
        foreach (var t in triggers)
            controller.State(t, 1, false, "Idle").Transition(null, t, null, t);
        var anim = go.GetComponent<Animator>();
        anim.runtimeAnimatorController = controller;
        return anim;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        var box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static ParticleSystem Particle(SceneKit kit, string name, Transform parent)
    {
        return kit.Go(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
    }

    static Transform At(GameObject go, float x, float y, float z)
    {
        // Returns the transform, so a call can be passed straight to SceneKit.Set for a Transform
        // field.
        go.transform.localPosition = new Vector3(x, y, z);
        return go.transform;
    }
}
