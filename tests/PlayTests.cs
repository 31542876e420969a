/*
 * Checks the machine in play: validating the build drops it, triggers fire their guns, heat builds
 * to overheat and cools off, and the gatling, laser, hook and grenade behave as each kind should.
 * Levels.Launch places the pieces of a test, with a trigger key or null in the last slot. Holding
 * a key through Engine.SetKey or "hold" and reading Bullets and private gun fields shows what each
 * press did. Unity's == on destroyed objects is used to confirm that chains and bullets are really
 * removed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Queried again on each use, so bullets destroyed since the last read no longer appear.
    /// </summary>
    static GameObject[] Bullets => GameObject.FindGameObjectsWithTag("Bullet");
    /// <summary>
    /// The gun at that position among the machine's GunBloc children, in hierarchy order.
    /// </summary>
    static GunBloc Gun(int index) => GameManager.GUN.GetComponentsInChildren<GunBloc>()[index];
    /// <summary>
    /// Reads a private instance field by reflection. A wrong name leaves GetField with null and
    /// makes the call throw.
    /// </summary>
    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    [Fact]
    public void ValidateDropsTheMachineAndTheCameraFollowsIt()
    {
        var game = Levels.AtGrid(0, 1);
        Levels.PlaceAt(game, 3, 3);
        // Return validates the build, and Space with a 0.6 s wait lets the machine drop into the
        // level.
        game.Do("Return", "wait 0.1", "Space", "wait 0.6");
        string screen = game.Do();
        Assert.Contains("Canvas/InGameUI/HeatState: \"Cool\"", screen);
        Assert.Contains("Canvas/InGameUI/Targets/Count: \"2x\"", screen);
        Assert.DoesNotContain("Canvas/Construction", screen);
        var core = GameManager.GUN.transform.GetChild(0);
        // Gravity is on after validation, the core has fallen below -1, and exactly one root
        // carries the machine's name.
        Assert.True(core.GetComponent<Rigidbody>().useGravity);
        Assert.True(core.position.y < -1);
        Assert.Single(Engine.Roots, r => r.name == GameManager.GUN.name);

        game.Do("wait 0.5");
        var camera = Levels.Find<InGameCamera>().transform.position;
        Assert.Equal("Room", GameManager.currentRoom.name);
        // Half a second later the camera has followed the core down and sits within three units of
        // it.
        Assert.True(camera.y < -1 && Mathf.Abs(camera.y - core.position.y) < 3, "camera at " + camera + ", core at " + core.position);
    }

    [Fact]
    public void ATriggerKeyFiresTheGunsAssignedToItOrToAll()
    {
        // Two guns firing up, so the targets below stay: one on "All", one on E.
        var game = Levels.Launch(1, 1, (3, 1, 0, 2, null), (2, 2, 0, 2, "E"));
        // Velocity before the shot. The recoil of a gun firing up must lower the y velocity by
        // more than 0.5.
        Vector3 velocity = GameManager.GUN.transform.GetChild(0).GetComponent<Rigidbody>().velocity;
        game.Do("Z");
        Assert.Single(Bullets);
        Assert.Same(Gun(0).gameObject, Bullets[0].GetComponent<DefaultBullet>().ownGun);
        Assert.True(Bullets[0].transform.position.y > Gun(0).transform.position.y + 0.5f);
        Assert.True(GameManager.GUN.transform.GetChild(0).GetComponent<Rigidbody>().velocity.y < velocity.y - 0.5f);
        // One shot fills the heat gauge to 0.2.
        Assert.Contains("HeatGauge: image gauge fill 0.2", game.Do());

        // E fires both the E gun and gun 0, which has no key, giving three bullets in all, two of
        // them from gun 0.
        game.Do("wait 0.3", "E");
        Assert.Equal(3, Bullets.Length);
        Assert.Equal(2, Bullets.Count(b => b.GetComponent<DefaultBullet>().ownGun == Gun(0).gameObject));
    }

    [Fact]
    public void HeatTurnsHotThenOverheatsStopsTheGunsAndCoolsDown()
    {
        var game = Levels.Launch(1, 1, (3, 1, 0, 2, null));
        // 0.45 s of firing reaches Hot. Another 0.4 s overheats, and the state text turns red, (1,
        // 0, 0).
        Assert.Contains("HeatState: \"Hot\"", game.Do("hold Z 0.45"));
        game.Do("hold Z 0.4");
        Assert.True(GameManager.overHeat);
        string screen = game.Do();
        Assert.Contains("HeatState: \"Overheating\" (1, 0, 0)", screen);
        Assert.Contains("InGameUI/Overheat: image overheat", screen);

        // Snapshot of the bullets. While overheated, holding Z must add none outside this list.
        var fired = Bullets.ToList();
        game.Do("hold Z 0.5");
        Assert.All(Bullets, b => Assert.Contains(b, fired));
        screen = game.Do("wait 1.5");
        // 1.5 s of rest cools the guns, and the next Z adds a bullet not in the snapshot.
        Assert.Contains("HeatState: \"Cool\"", screen);
        Assert.False(GameManager.overHeat);
        game.Do("Z");
        Assert.Contains(Bullets, b => !fired.Contains(b));
    }

    [Fact]
    public void TheGatlingLoopsItsSoundWhileHeld()
    {
        var game = Levels.Launch(1, 1, (3, 1, 1, 2, null));
        Engine.SetKey(KeyCode.Z, true);
        // The shot sound is still present after a further second of holding, so it loops rather
        // than playing once.
        Assert.Contains("sound GatlingShot volume 0.1", game.Do("wait 0.1"));
        Assert.Contains("sound GatlingShot volume 0.1", game.Do("wait 1"));
        Assert.True(Bullets.Length > 5);
        Engine.SetKey(KeyCode.Z, false);
        // Releasing the key stops the loop within a second.
        Assert.DoesNotContain("GatlingShot", game.Do("wait 1"));

        // Pressed again before the next shot is due, it starts no sound until that shot.
        Assert.DoesNotContain("GatlingShot", game.Do("hold Z 0.1", "Z", "wait 1"));

        // A name played once, then replayed looping, keeps looping.
        var sounds = Field<AudioClip[]>(Gun(0), "m_sounds");
        SoundManager.PlaySound("replayed", sounds, false, 0.1f, false);
        SoundManager.PlaySound("replayed", sounds, true, 0.1f, false);
        Assert.Contains("sound GatlingShot volume 0.1", game.Do("wait 1"));
    }

    [Fact]
    public void TheLaserSizesItsBeamToTheWallAndWearsDownWhatItStaysIn()
    {
        var game = Levels.Launch(0, 0, (3, 3, 2, 0, null));
        Engine.SetKey(KeyCode.Z, true);
        game.Do("wait 0.1");
        var laser = Gun(0);
        var origin = Field<Transform>(laser, "m_laserOrigin").position;
        var beam = Field<GameObject>(laser, "m_laserMesh").transform;
        Assert.True(beam.gameObject.activeInHierarchy);
        // The beam must end at y = -5.5, with scale.y half its length. For an origin at y = 0.5
        // that is 3.0, checked to one decimal place.
        Assert.Equal((origin.y + 5.5f) / 2, beam.localScale.y, 1);
        Engine.SetKey(KeyCode.Z, false);

        game = Levels.Launch(1, 0, (3, 3, 2, 0, null));
        var crate = Levels.Find<Destructible>();
        Engine.SetKey(KeyCode.Z, true);
        game.Do("wait 0.5");
        // Half a second inside the beam takes the crate's health to zero, triggers Die and removes
        // its box collider.
        Assert.True(Field<int>(crate, "m_healthPoints") <= 0);
        Assert.Equal("Die", crate.GetComponent<Animator>().lastTrigger);
        Assert.Null(crate.GetComponent<BoxCollider>());
    }

    [Fact]
    public void TheHookLatchesBuildsItsChainAndLetsGoOnTheNextPressOrOnOverheat()
    {
        var game = Levels.Launch(0, 0, (3, 3, 3, 0, null));
        game.Do("Z");
        var hook = Bullets.Single().GetComponent<DefaultBullet>();
        // Polls up to 60 steps of 0.01 s until the hook has latched and built at least one link.
        for (int i = 0; i < 60 && hook.hookBlocList.Count == 0; i++) game.Do("wait 0.01");
        Assert.True(hook.hookBlocList.Count >= 4);
        // Every link sits on layer 20.
        Assert.All(hook.hookBlocList, link => Assert.Equal(20, link.gameObject.layer));
        var links = hook.hookBlocList.ToList();
        // The chain runs from the gun to the hook: its end link, fixed on the wall, sits on the hook.
        var end = links.Last().transform.position;
        Assert.True(Vector3.Distance(hook.transform.position, end) < 0.01f);
        float length = Vector3.Distance(links[0].transform.position, end);
        game.Do("wait 2");
        Assert.Equal(GameManager.GameState.PLAY, GameManager.currentGameState);
        // Two seconds later the gun stays at the chain's length from the wall end, between 0.1
        // under and 0.05 over.
        Assert.InRange(Vector3.Distance(Gun(0).transform.position, end), length - 0.1f, length + 0.05f);

        // A second Z lets go: the hook bullet is gone and every link compares equal to null.
        game.Do("Z", "wait 0.1");
        Assert.Empty(Bullets);
        Assert.All(links, link => Assert.True(link == null));

        game = Levels.Launch(0, 0, (3, 3, 3, 0, "Z"), (2, 3, 0, 0, "E"));
        game.Do("Z", "wait 0.3");
        Assert.True(Bullets.Single().GetComponent<DefaultBullet>().hookBlocList.Count >= 3);
        // The hook is on Z and a default gun on E. Holding E for 1.2 s overheats, which must also
        // release gun 0's hook.
        game.Do("hold E 1.2");
        Assert.True(GameManager.overHeat);
        Assert.DoesNotContain(Bullets, b => b.GetComponent<DefaultBullet>().ownGun == Gun(0).gameObject);
    }

    [Fact]
    public void ARestartRemovesAHooksChain()
    {
        var game = Levels.Launch(0, 0, (3, 3, 3, 0, null));
        game.Do("Z", "wait 0.3");
        var links = Bullets.Single().GetComponent<DefaultBullet>().hookBlocList.ToList();
        Assert.NotEmpty(links);
        // The pause menu's restart entry must destroy any chain still in the scene.
        game.Do("Escape", "DownArrow", "Space");
        Assert.All(links, link => Assert.True(link == null));
    }

    [Fact]
    public void TheGrenadeDetonatesOnContactAndItsExplosionGoes()
    {
        var game = Levels.Launch(0, 0, (3, 3, 4, 0, null));
        // Within 0.25 s the grenade has hit something and left an explosion at the scene root,
        // which is gone 0.6 s later.
        game.Do("Z", "wait 0.25");
        Assert.Empty(Bullets);
        Assert.Contains(Engine.Roots, r => r.name == "Explosion(Clone)");
        game.Do("wait 0.6");
        Assert.DoesNotContain(Engine.Roots, r => r.name == "Explosion(Clone)");
    }
}
