using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class LevelTests : Game
{
    private static MenuController Menu => Object.FindFirstObjectByType<MenuController>();

    [Fact]
    public void PlayLoadsThePendingLevelOnceElseTheFirst()
    {
        Load(0);
        Menu.Play();
        Frames(1);
        Assert.Equal(1, Scene);

        GameManager.I.SetPendingNextLevel(2);
        Load(0);
        Menu.Play();
        Frames(1);
        Assert.Equal(2, Scene);

        // Level 1 again: the pending 2 was used up by the Play before.
        Load(0);
        Menu.Play();
        Frames(1);
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void RestartResetsTheRunAndReloadsTheLastLevel()
    {
        StartLevel(2);
        Controller.KillInstant();
        Frames(1);
        Menu.Restart();
        Frames(1);
        Assert.Equal(2, Scene);
        Assert.Equal(5, GameManager.I.Lives);
    }

    [Fact]
    public void RestartWithoutGameManagerUsesTheControllersRecord()
    {
        Load(2);
        Load(4);
        Menu.Restart();
        Frames(1);
        Assert.Equal(2, Scene);
    }

    [Fact]
    public void CrystalIsCountedOncePlayedAndDestroyed()
    {
        StartLevel(1);
        GameObject crystal = Find("Crystal");
        Hold(1f, 40);
        Assert.Equal(1, GameManager.I.Crystals);
        Assert.Equal(1, Printed("[sound] Player: one shot pickup"));
        // The engine's fake-null == is needed here, since Assert.Null sees only the reference,
        // which stays non-null after destruction.
        Assert.True(crystal == null);

        var collider = Player.GetComponent<Collider2D>();
        // No frame passes between these calls and Destroy only queues its object, so both Find
        // calls reach the same crystal; the count rising from 1 to 2, not 3, shows the repeat is
        // ignored.
        Find("Crystal").SendMessage("OnTriggerEnter2D", collider);
        Find("Crystal").SendMessage("OnTriggerEnter2D", collider);
        Assert.Equal(2, GameManager.I.Crystals);
    }

    [Fact]
    public void LevelStartSetsTheGoalRefillsLivesAndOpensThePortalAtTheGoal()
    {
        Load(0);
        GameManager.I.LoseLife(3);
        Load(1);
        Frames(1);
        Animator portal = Find("Portal").GetComponent<Animator>();
        Assert.Equal(2, GameManager.I.CrystalsGoal);
        Assert.Equal(5, GameManager.I.Lives);
        Assert.False(portal.GetBool("IsOpen"));

        Hold(1f, 60);
        Assert.True(GameManager.I.PortalOpen);
        Assert.True(portal.GetBool("IsOpen"));

        // A goal of 0 never opens the portal.
        GameManager.I.SetCrystalsGoal(0);
        GameManager.I.AddCrystals(3);
        Assert.False(portal.GetBool("IsOpen"));
    }

    [Fact]
    public void ClosedPortalOnlyLogsTheEntry()
    {
        StartLevel(1);
        Player.transform.position = new Vector3(10f, 1f, 0f);
        Frames(2);
        Assert.Equal(1, Printed("[Portal] Trigger enter by: Player tag=Player isOpen=False"));
        Assert.Equal(1, Scene);
        Assert.False(GameManager.I.TryConsumePendingNextLevel(out _));
    }

    [Fact]
    public void OpenPortalsLeadThroughTheMenuToLevel2AndThenYouWon()
    {
        StartLevel(1);
        // Passing the open portal leads to the menu, scene 0, not straight to level 2; Play then
        // takes the queued level.
        Hold(1f, 100);
        Assert.Equal(0, Scene);
        Menu.Play();
        Frames(3);
        Assert.Equal(2, Scene);

        GameManager.I.AddCrystals(1);
        Player.transform.position = new Vector3(9f, 1f, 0f);
        Frames(2);
        Menu.Play();
        Frames(1);
        Assert.Equal(3, Scene);
    }

    [Fact]
    public void HudBindsWhenGameManagerAppearsAndFollowsIt()
    {
        Load(1);
        Frames(3);
        new GameObject("GameManager").AddComponent<GameManager>();
        Frames(1);
        GameManager.I.LoseLife(2);
        GameManager.I.AddCrystals(1);

        GameObject hud = Find("HUD");
        // Only hearts active in the hierarchy count, 5 − 2 = 3; with no frame stepped, a heart
        // given to Destroy would still count, so the lost hearts must be inactive.
        Assert.Equal(3, hud.GetComponentsInChildren<Transform>(false).Count(t => t.name.StartsWith("Heart")));
        // Inactive texts are included, in the depth-first order of Tree, which puts the collected
        // text first.
        Assert.Equal(new[] { "Collected: 1", "Portal: CLOSED" }, hud.GetComponentsInChildren<TMP_Text>(true).Select(t => t.text));
        // Find sees only live objects, so the icon stays inactive until the portal opens.
        Assert.Null(Find("PortalOpenIcon"));

        GameManager.I.SetPortalOpen(true);
        Assert.Equal("Portal: OPEN", hud.GetComponentsInChildren<TMP_Text>(true)[1].text);
        Assert.NotNull(Find("PortalOpenIcon"));
    }

    [Fact]
    public void PauseStopsTimePhysicsAndAttacksUntilResumed()
    {
        StartLevel(1);
        Press(KeyCode.Escape, 1);
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(Find("PauseOverlay"));
        Hold(1f, 10);
        Click();
        // Exact 0: the held frames and the click neither moved the player nor played slash
        // particles while paused.
        Assert.Equal(0f, Player.transform.position.x);
        Assert.Equal(0, Printed("particles play"));

        Press(KeyCode.Escape, 1);
        Assert.Equal(1f, Time.timeScale);
        Press(KeyCode.Escape, 1);
        Object.FindFirstObjectByType<PauseMenuManager>().Resume();
        Assert.False(PauseMenuManager.IsPaused);
        Assert.Null(Find("PauseOverlay"));
    }

    [Fact]
    public void MeleeHitsEnemiesInRangeAfterTheDelayThenCoolsDown()
    {
        StartLevel(1);
        var enemy = Find("Enemy").GetComponent<Enemy>();
        Object.Destroy(Find("ThrowableWeapon"));
        Player.transform.position = new Vector3(-4.3f, 1f, 0f);
        // Holding left for 2 frames turns the player to face left before the baseline life is
        // read.
        Hold(-1f, 2);
        float life = Field<float>(enemy, "life");

        Click(1);
        Assert.True(Player.GetComponent<Animator>().GetBool("Attack"));
        Assert.Equal(1, Printed("[vfx] Slash: particles play"));
        // The attack starts on the click frame, but its damage lands only within the next 5
        // frames.
        Assert.Equal(life, Field<float>(enemy, "life"));
        Frames(5);
        Assert.Equal(life - 1f, Field<float>(enemy, "life"));

        // This click comes 6 frames (0.12 s) after the first and does nothing, inside the
        // cooldown; the next, 26 frames (0.52 s) after the first, hits again.
        Click(10);
        Assert.Equal(life - 1f, Field<float>(enemy, "life"));
        Frames(10);
        Click(10);
        Assert.Equal(life - 2f, Field<float>(enemy, "life"));
    }

    [Fact]
    public void SlashVfxShowsRestartsAndHidesOrClonesUnderTheTracker()
    {
        StartLevel(1);
        var follow = Child("SlashTracker").GetComponent<SlashVFXFollow>();
        GameObject slash = Child("Slash");
        Assert.False(slash.activeSelf);

        follow.Play();
        Assert.True(slash.activeSelf);
        Assert.True(slash.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(5, slash.GetComponent<Renderer>().sortingOrder);
        Frames(10);
        // The effect is still shown 20 frames after the first Play but hidden 20 frames after this
        // one, so Play restarts it; it stays up more than 10 and at most 20 frames.
        follow.Play();
        Frames(10);
        Assert.True(slash.activeSelf);
        Frames(10);
        Assert.False(slash.activeSelf);

        Scenes.Set(follow, "instantiateEachPlay", true);
        Scenes.Set(follow, "vfxObject", Engine.Prefab(new GameObject("Spark")));
        follow.Play();
        GameObject clone = Child("Spark(Clone)");
        Assert.Equal(follow.transform, clone.transform.parent);
        Assert.True(clone.activeSelf);
        Frames(18);
        Assert.True(clone == null);
    }

    [Fact]
    public void AttackStateSpawnsAMirroredSlashAtTheSlashPoint()
    {
        StartLevel(2);
        Hold(-1f, 2);
        Frames(20);
        Click();
        Click();
        GameObject slash = Find("Slash(Clone)");
        Assert.Equal(Child("SlashPoint").transform.position.x, slash.transform.position.x);
        Assert.Equal(-1f, slash.transform.localScale.x);
        Assert.Single(Object.FindObjectsByType<ParticleSystem>(FindObjectsSortMode.None));
        Frames(50);
        Assert.True(slash == null);
    }

    [Fact]
    public void AttackStatePlaysItsSoundUntilExit()
    {
        StartLevel(2);
        Click();
        AudioSource source = Player.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.Equal("slash", source.clip.name);
        Frames(16);
        Assert.False(source.isPlaying);
        Assert.Equal(1, Printed("[sound] Player: stop slash"));
    }

    [Fact]
    public void ThrownWeaponDamagesTheEnemyAndIgnoresThePlayer()
    {
        StartLevel(1);
        GameObject weapon = Find("ThrowableWeapon");
        Frames(20);
        Assert.True(weapon == null);
        Assert.Equal(3f, Field<float>(Find("Enemy").GetComponent<Enemy>(), "life"));

        Load(1);
        weapon = Find("ThrowableWeapon");
        // A fresh weapon sent from (−1, 1) along (0.5, 0.5) passes the player and must still exist
        // 10 frames later.
        weapon.GetComponent<ThrowableWeapon>().direction = Vector2.one * 0.5f;
        weapon.transform.position = new Vector3(-1f, 1f, 0f);
        Frames(10);
        Assert.True(weapon != null);
    }

    [Fact]
    public void EnemyDiesByAbsoluteDamageStopsBlinksAndIsDeactivated()
    {
        StartLevel(1);
        GameObject go = Find("Enemy");
        var enemy = go.GetComponent<Enemy>();
        enemy.ApplyDamage(0.0001f);
        // Damage counts by its size, so −4 takes 4 off; the exact 1 expects the 0.0001 hit to
        // leave no trace.
        enemy.ApplyDamage(-4f);
        Assert.Equal(1f, Field<float>(enemy, "life"));

        enemy.ApplyDamage(1f);
        Assert.False(enemy.enabled);
        Assert.False(go.GetComponent<Rigidbody2D>().simulated);
        Assert.False(go.GetComponent<Collider2D>().enabled);
        Assert.True(go.GetComponent<Animator>().GetBool("IsDead"));
        Assert.False(go.GetComponent<Renderer>().enabled);
        // The renderer is back on after 6 frames of blinking; 36 frames after death the object is
        // deactivated with the renderer off.
        Frames(6);
        Assert.True(go.GetComponent<Renderer>().enabled);
        Frames(30);
        Assert.False(go.activeSelf);
        Assert.False(go.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void EnemyWithDestroyOnDeathIsDestroyed()
    {
        StartLevel(1);
        GameObject go = Find("Enemy");
        Scenes.Set(go.GetComponent<Enemy>(), "destroyOnDeath", true);
        go.GetComponent<Enemy>().ApplyDamage(5f);
        Frames(35);
        Assert.True(go == null);
    }

    [Fact]
    public void ParallaxLayerFollowsTheCameraByItsFactor()
    {
        StartLevel(1);
        Hold(1f, 30);
        // Comparing with the player's x relies on the camera sitting there after 30 frames;
        // precision 3 rounds both values to three decimals.
        Assert.Equal(Player.transform.position.x * 0.5f, Find("Background").transform.position.x, 3);
    }

    [Fact]
    public void LevelMusicLoopsAndSetMusicSwapsIt()
    {
        StartLevel(1);
        GameObject music = Child("Music");
        AudioSource source = music.GetComponent<AudioSource>();
        Assert.True(source.isPlaying && source.loop);
        Assert.Equal("level1 music", source.clip.name);

        var player = music.GetComponent<PlayerMusic>();
        var boss = new AudioClip("boss");
        // The source is stopped by hand, so that playing afterwards can only come from
        // PlayLevelMusic starting the new clip.
        player.SetMusic(boss, false);
        source.Stop();
        player.PlayLevelMusic();
        Assert.Equal(boss, source.clip);
        Assert.True(source.isPlaying);
    }

    [Fact]
    public void GameManagerKeepsTheRunStateAndRaisesItsEvents()
    {
        Load(0);
        GameManager gm = GameManager.I;
        var events = new List<string>();
        gm.OnLivesChanged += v => events.Add("lives " + v);
        gm.OnCrystalsChanged += v => events.Add("crystals " + v);
        gm.OnPortalChanged += v => events.Add("portal " + v);

        // From 5 lives, LoseLife(0) raises nothing, LoseLife(2) gives 3 and AddLife(9) stops at 5;
        // SetCrystalsGoal raises crystals 0, and the second crystal, reaching the goal of 2,
        // raises portal True.
        gm.LoseLife(0);
        gm.LoseLife(2);
        gm.AddLife(9);
        gm.SetCrystalsGoal(2);
        gm.AddCrystals(1);
        gm.AddCrystals(1);
        Assert.Equal(new[] { "lives 3", "lives 5", "crystals 0", "crystals 1", "crystals 2", "portal True" }, events);

        gm.SetPendingNextLevel(2);
        gm.ResetRunNow();
        Assert.False(gm.TryConsumePendingNextLevel(out _));
        Assert.Equal((5, 0, 0, false), (gm.Lives, gm.Crystals, gm.CrystalsGoal, gm.PortalOpen));
    }
}
