// The level assets of GameAssets: the core, structure and gun blocs with their bullets, the
// explosion, and two worlds of two levels (blank placeholder art). Layers: 9 bullets, 11 the
// machine's centre, 12 rooms, 15 the machine's door trigger, 20 hook chains, 24 the machine, and
// 2 (as in Unity, ignored by raycasts) for the switch and the sign.
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public static partial class Scenes
{
    const int BulletLayer = 9;

    /// <summary>The project's layer collision settings: bullets pass through rooms, the switch and sign, the machine's helpers, chains and each other; rooms do not press the switch.</summary>
    static void LayerSettings()
    {
        foreach (int layer in new[] { BulletLayer, 2, 11, 12, 15, 20 }) Physics.IgnoreLayerCollision(BulletLayer, layer);
        Physics.IgnoreLayerCollision(2, 12);
    }

    static GameObject Explosion(string name)
    {
        var explosion = Obj(name);
        explosion.AddComponent<DestroyAfterSpawn>().m_timeBeforeDeath = 0.5f;
        explosion.AddComponent<Animator>();
        return explosion;
    }

    static GameObject Bloc<T>(string name, bool up, bool down, bool left, bool right) where T : BlocBehaviour
    {
        var bloc = Obj(name);
        var rb = bloc.AddComponent<Rigidbody>();
        rb.useGravity = false;
        bloc.AddComponent<BoxCollider>();
        var behaviour = bloc.AddComponent<T>();
        behaviour.m_jointUp = up;
        behaviour.m_jointDown = down;
        behaviour.m_jointLeft = left;
        behaviour.m_jointRight = right;
        // Blocs only act once launched: GameManager enables them.
        behaviour.enabled = false;
        return bloc;
    }

    static GameObject Bullet(string name, float speed, int damage, GameObject explosion, bool grenade = false, bool hook = false)
    {
        var bullet = Obj(name);
        bullet.tag = "Bullet";
        bullet.layer = BulletLayer;
        var box = bullet.AddComponent<BoxCollider>();
        box.size = Vector3.one * 0.3f;
        box.enabled = false;
        var script = bullet.AddComponent<DefaultBullet>();
        Set(script, "m_speed", speed);
        script.damage = damage;
        Set(script, "m_collider", box);
        Set(script, "m_explosion", explosion);
        Set(script, "m_trails", new TrailRenderer[0]);
        Set(script, "m_sounds", new[] { Clip(name + "Hit", 0.3f) });
        Set(script, "m_volume", 0.1f);
        if (grenade || hook) bullet.AddComponent<Rigidbody>().useGravity = grenade;
        Set(script, "m_physic", grenade);
        Set(script, "m_grenade", grenade);
        Set(script, "m_hook", hook);
        if (hook)
        {
            Add<MeshRenderer>("Head", bullet.transform);
            var link = Obj("ChainLink");
            var linkBody = link.AddComponent<Rigidbody>();
            linkBody.useGravity = false;
            linkBody.mass = 0.1f;
            link.AddComponent<MeshRenderer>();
            Set(script, "m_hookBloc", linkBody);
        }
        return bullet;
    }

    static GameObject Gun(string name, GameObject bullet, float rate, float heat, float strength, float precision = 0)
    {
        var bloc = Bloc<GunBloc>(name, true, false, true, true);
        var gun = bloc.GetComponent<GunBloc>();
        Set(gun, "m_bullet", bullet);
        Set(gun, "m_animator", bloc.AddComponent<Animator>());
        Set(gun, "m_sounds", new[] { Clip(name + "Shot", 0.4f) });
        Set(gun, "m_volume", 0.1f);
        Set(gun, "m_rateOfFire", rate);
        Set(gun, "m_heatValue", heat);
        Set(gun, "m_strength", strength);
        Set(gun, "m_precision", precision);
        gun.inputCanvas = Obj("InputCanvas", bloc.transform).transform;
        Set(gun, "m_inputIcon", Add<Image>("Icon", gun.inputCanvas, false));
        Set(gun, "m_inputText", Label("Key", gun.inputCanvas, "All"));
        return bloc;
    }

    static void BuildBlocs()
    {
        var explosion = Explosion("Explosion");
        assets.targetExplosion = Explosion("TargetExplosion");
        assets.coreBloc = Bloc<BlocBehaviour>("Core", true, true, true, true);
        assets.coreBloc.tag = "CoreBloc";
        assets.coreBloc.AddComponent<Animator>();
        assets.structureBlocs = new[]
        {
            new GameAssets.StructureBloc { bloc = Bloc<StructureBloc>("Block", true, true, true, true), weight = 5 },
            new GameAssets.StructureBloc { bloc = Bloc<StructureBloc>("Bar", true, true, false, false), weight = 3 },
        };

        var bullet = Bullet("Bullet", 2, 1, explosion);
        var laser = Gun("Laser", null, 0, 0.01f, 0.05f);
        Set(laser.GetComponent<GunBloc>(), "m_isLaser", true);
        var origin = Obj("LaserOrigin", laser.transform).transform;
        origin.localPosition = new Vector3(0, -0.5f, 0);
        Set(laser.GetComponent<GunBloc>(), "m_laserOrigin", origin);
        var beam = Obj("AllLaserEffect", laser.transform, false);
        Set(laser.GetComponent<GunBloc>(), "m_allLaserEffect", beam);
        var mesh = Obj("LaserMesh", beam.transform);
        mesh.tag = "Laser";
        // A little longer than the drawn beam, so it reaches into what it hits.
        mesh.AddComponent<BoxCollider>().size = new Vector3(1, 2.2f, 1);
        Set(laser.GetComponent<GunBloc>(), "m_laserMesh", mesh);
        var after = Obj("LaserAfterEffect", laser.transform);
        Obj("Mesh", after.transform);
        Set(laser.GetComponent<GunBloc>(), "m_laserAfterEffect", after);

        var gatlingBullet = Bullet("GatlingBullet", 3, 1, explosion);
        var gatling = Gun("Gatling", gatlingBullet, 0.08f, 0.06f, 0.3f, 5);
        Set(gatling.GetComponent<GunBloc>(), "m_isGatling", true);
        var hookBullet = Bullet("HookBullet", 2, 0, explosion, hook: true);
        var hook = Gun("Hook", hookBullet, 0.2f, 0.2f, 0.2f);
        Set(hook.GetComponent<GunBloc>(), "m_isHook", true);
        var grenadeBullet = Bullet("GrenadeBullet", 8, 2, explosion, grenade: true);
        var grenade = Gun("Grenade", grenadeBullet, 0.5f, 0.25f, 1f);
        Set(grenade.GetComponent<GunBloc>(), "m_physicalBullet", true);

        assets.gunBlocs = new[]
        {
            new GameAssets.GunBloc { bloc = Gun("Gun", bullet, 0.2f, 0.3f, 1f), weight = 10, ammo = bullet },
            new GameAssets.GunBloc { bloc = gatling, weight = 15, ammo = gatlingBullet },
            new GameAssets.GunBloc { bloc = laser, weight = 20 },
            new GameAssets.GunBloc { bloc = hook, weight = 12, ammo = hookBullet },
            new GameAssets.GunBloc { bloc = grenade, weight = 12, ammo = grenadeBullet },
        };
    }

    /// <summary>A box on the level: a trigger, a wall or a room.</summary>
    static GameObject Box(string name, Transform level, Vector3 position, Vector3 size, int layer = 0)
    {
        var box = Obj(name, level);
        box.transform.localPosition = position;
        box.AddComponent<BoxCollider>().size = size;
        box.layer = layer;
        return box;
    }

    static void Room(Transform level, string name, Vector3 center, Vector2 size, bool centerCamera)
    {
        var room = Box(name, level, center, new Vector3(size.x * 7, size.y * 7, 10), 12).AddComponent<RoomInfos>();
        room.roomCenter = center;
        room.roomSize = size;
        room.centerCamera = centerCamera;
    }

    static void TargetAt(Transform level, string name, Vector3 position) =>
        Box(name, level, position, new Vector3(1, 1, 10)).AddComponent<Target>();

    static GameObject LevelPrefab(string name, System.Action<Transform> fill)
    {
        var level = Obj(name);
        fill(level.transform);
        return level;
    }

    static void BuildWorlds()
    {
        BuildBlocs();
        // Levels: the machine starts around the origin (grid column 3 is x 0, column 6 is x -3) and falls.
        var levels = new[]
        {
            new GameAssets.Level { name = "First fall", firstMission = GameAssets.missionType.GOTO,
                secondaryMission = GameAssets.secondaryMissionType.WITHOUT, bonusMissionBloc = assets.gunBlocs[2].bloc,
                prefab = LevelPrefab("Level1-1", level =>
                {
                    Room(level, "Room", new Vector3(0, -6, 0), new Vector2(4, 4), false);
                    Box("Wall", level, new Vector3(0, -6, 0), new Vector3(40, 1, 10));
                    Box("FinishLine", level, new Vector3(0, -20, 0), new Vector3(40, 2, 10)).AddComponent<FinishLine>();
                }) },
            new GameAssets.Level { name = "Targets", firstMission = GameAssets.missionType.KILL, mainMissiontargetNumber = 2,
                secondaryMission = GameAssets.secondaryMissionType.ONLYWITH, bonusMissionBloc = assets.gunBlocs[0].bloc,
                prefab = LevelPrefab("Level1-2", level =>
                {
                    Room(level, "Room", new Vector3(0, -6, 0), new Vector2(4, 4), false);
                    TargetAt(level, "Target1", new Vector3(0, 5, 0));
                    TargetAt(level, "Target2", new Vector3(0, 8, 0));
                }) },
            new GameAssets.Level { name = "The switch", firstMission = GameAssets.missionType.GOTO,
                secondaryMission = GameAssets.secondaryMissionType.ONETRIGGER, bonusMissionBloc = assets.gunBlocs[4].bloc,
                prefab = LevelPrefab("Level2-1", level =>
                {
                    Room(level, "Hall", new Vector3(0, -5, 0), new Vector2(3, 2), true);
                    Room(level, "Shaft", new Vector3(0, -22, 0), new Vector2(3, 2), false);
                    var door = Box("Door", level, new Vector3(5, -10, 0), Vector3.one).AddComponent<ObjectToActivate>();
                    Set(door, "m_animator", door.gameObject.AddComponent<Animator>());
                    var button = Box("Switch", level, new Vector3(0, -3, 0), new Vector3(3, 1, 10), 2).AddComponent<BlocSwitch>();
                    Set(button, "m_objectToActivate", door);
                    Set(button, "m_animator", button.gameObject.AddComponent<Animator>());
                    var crate = Obj("Crate", level);
                    var destructible = Box("Destructible", crate.transform, new Vector3(0, -7, 0), new Vector3(2, 1, 10));
                    destructible.tag = "Destructible";
                    Set(destructible.AddComponent<Destructible>(), "m_healthPoints", 2);
                    Set(destructible.GetComponent<Destructible>(), "m_animator", destructible.AddComponent<Animator>());
                    var sign = Box("Sign", level, new Vector3(0, -10, 0), new Vector3(6, 2, 10), 2).AddComponent<Interactable>();
                    Set(sign, "m_name", "Old sign");
                    Set(sign, "m_description", "Keep falling");
                    Box("FinishLine", level, new Vector3(0, -25, 0), new Vector3(40, 2, 10)).AddComponent<FinishLine>();
                }) },
            new GameAssets.Level { name = "Last targets", firstMission = GameAssets.missionType.KILL, mainMissiontargetNumber = 2,
                secondaryMission = GameAssets.secondaryMissionType.LOWCOST, bonusMissionBloc = assets.gunBlocs[3].bloc,
                prefab = LevelPrefab("Level2-2", level =>
                {
                    Room(level, "Room", new Vector3(0, -6, 0), new Vector2(4, 4), false);
                    TargetAt(level, "Target1", new Vector3(-3, -5, 0));
                    TargetAt(level, "Target2", new Vector3(-3, -9, 0));
                }) },
        };

        assets.worldList = new GameAssets.World[2];
        for (int w = 0; w < assets.worldList.Length; w++)
        {
            assets.worldList[w] = new GameAssets.World
            {
                name = "World " + (w + 1),
                music = w,
                postProcessProfile = ScriptableObject.CreateInstance<PostProcessProfile>(),
                worldMapIcon = Obj("World" + (w + 1) + "Icon"),
                levelList = new[] { levels[w * 2], levels[w * 2 + 1] },
            };
            Label("Name", assets.worldList[w].worldMapIcon.transform, assets.worldList[w].name);
        }
    }
}
