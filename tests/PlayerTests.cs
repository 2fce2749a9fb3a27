/*
 * Tests for player movement, damage and feedback: each one starts or loads a level, feeds input
 * for a counted number of frames, then checks the rigidbody, controller flags, lives, the loaded
 * scene and counts of printed log lines. Sounds, scene loads and gizmo drawing are observed only
 * through those printed lines. Lives come from GameManager.I, and one test lowers them with
 * LoseLife before dealing damage.
 */
using UnityEngine;
using Xunit;

public class PlayerTests : Game
{
    [Fact]
    public void RunSmoothsTowardAxisSpeedAndFlipsGraphics()
    {
        StartLevel(1);
        Hold(1f, 30);
        // After 30 held frames the speed must already equal 6 to two decimals, so smoothing has to
        // settle within that window.
        Assert.Equal(6f, Body.linearVelocity.x, 2);
        Assert.True(Player.transform.position.x > 2f);

        // Two frames of negative axis are enough to flip facing and mirror the Graphics child to
        // an x scale of -1.
        Hold(-1f, 2);
        Assert.False(Controller.FacingRight);
        Assert.Equal(-1f, Child("Graphics").transform.localScale.x);
    }

    [Fact]
    public void WithoutAirControlAirborneSpeedIsKept()
    {
        StartLevel(1);
        // Turned off before take-off, so the held axis cannot change the zero horizontal speed
        // from the standstill jump.
        Controller.airControl = false;
        Press(KeyCode.Space);
        Hold(1f, 10);
        Assert.False(Controller.IsGrounded);
        Assert.Equal(0f, Body.linearVelocity.x);
    }

    [Fact]
    public void JumpGivesGroundJumpPlusOneAirJumpAndRaisesFallAndLand()
    {
        StartLevel(1);
        int fell = 0, landed = 0;
        Controller.OnFallEvent.AddListener(() => fell++);
        Controller.OnLandEvent.AddListener(() => landed++);

        Press(KeyCode.Space);
        // The first press is the ground jump and the second, ten frames later, is the air jump. A
        // third press must add no upward speed.
        Assert.True(Body.linearVelocity.y > 10f);
        Frames(10);
        Press(KeyCode.Space);
        Assert.True(Body.linearVelocity.y > 10f);
        Frames(10);
        float before = Body.linearVelocity.y;
        Press(KeyCode.Space);
        Assert.True(Body.linearVelocity.y < before);

        Frames(80);
        Assert.True(Controller.IsGrounded);
        // Fall and land each fire only once across the whole flight, despite the air jump.
        Assert.Equal(1, fell);
        Assert.Equal(1, landed);
    }

    [Fact]
    public void FallSpeedIsClamped()
    {
        StartLevel(1);
        // Dropping from a height of 30 gives 40 frames of falling, enough to reach the clamp.
        Player.transform.position = new Vector3(0f, 30f, 0f);
        Frames(40);
        // Clamped in the script's step, before the physics step adds one step of gravity.
        Assert.InRange(Body.linearVelocity.y, -15.6f, -15f);
    }

    [Fact]
    public void DashIsLevelAlongFacingThenGravityReturns()
    {
        StartLevel(1);
        Press(KeyCode.F);
        Assert.True(Controller.IsDashing);
        // The speed is +25 because the player starts facing right. Gravity is zero during the dash
        // and back to 3 within seven frames.
        Assert.Equal(25f, Body.linearVelocity.x);
        Assert.Equal(0f, Body.gravityScale);
        Assert.Equal(1, Printed("one shot dash"));

        Frames(7);
        Assert.False(Controller.IsDashing);
        Assert.Equal(3f, Body.gravityScale);
    }

    [Fact]
    public void WallSlidesOnlyWhileFallingAgainstAWall()
    {
        StartLevel(2);
        // The player is set beside the level 2 wall and holds toward it. The slide flag clears
        // once the player is grounded.
        Player.transform.position = new Vector3(-3f, 3f, 0f);
        Hold(-1f, 5);
        Assert.True(Controller.IsWallSliding);

        Hold(-1f, 60);
        Assert.True(Controller.IsGrounded);
        Assert.False(Controller.IsWallSliding);
    }

    [Fact]
    public void TouchingTheEnemyCostsAHeartWithKnockbackAndInvincibility()
    {
        StartLevel(2);
        // Walks right one frame at a time until a life is lost, stopping after 100 frames.
        for (int i = 0; i < 100 && GameManager.I.Lives == 5; i++) Hold(1f, 1);

        Assert.Equal(4, GameManager.I.Lives);
        Assert.True(Body.linearVelocity.x < 0f);
        Assert.True(Controller.invincible);
        Assert.Equal(1, Printed("one shot hit"));

        // A second hit while invincible is ignored; invincibility runs out in unscaled time.
        Controller.ApplyDamage(1f);
        Assert.Equal(4, GameManager.I.Lives);
        Press(KeyCode.Escape, 31);
        Assert.False(Controller.invincible);
    }

    [Fact]
    public void LethalHitOrKillInstantLoadsGameOverOnce()
    {
        StartLevel(1);
        // Lives drop to 1, so this hit is lethal. The later kill and hit must not load game over a
        // second time.
        GameManager.I.LoseLife(4);
        Controller.ApplyDamage(1f);
        Controller.KillInstant();
        Controller.ApplyDamage(1f);
        Frames(1);

        Assert.Equal(4, Scene);
        Assert.Equal(0, GameManager.I.Lives);
        Assert.Equal(1, Printed("[scene] loaded 4"));

        // After reloading, a kill still reaches scene 4, so the once-only guard does not block a
        // new level.
        Load(2);
        Frames(2);
        Controller.KillInstant();
        Frames(1);
        Assert.Equal(4, Scene);
    }

    [Fact]
    public void WithoutGameManagerLocalLivesAreUsedAndWarnedOnce()
    {
        // Load without StartLevel leaves GameManager.I null. The 31 frames between hits outlast
        // invincibility, yet the warning prints once.
        Load(1);
        Frames(2);
        Controller.ApplyDamage(1f);
        Frames(31);
        Controller.ApplyDamage(1f);
        Assert.Equal(1, Controller.localLives);
        Assert.Equal(1, Printed("[warning] GameManager.I == null"));
    }

    [Fact]
    public void SoundsFollowTakeOffLandingAndRunning()
    {
        StartLevel(1);
        // Landings are counted first, since starting the level may already have played one.
        int lands = Printed("one shot land");
        Press(KeyCode.Space);
        Frames(60);
        Assert.Equal(1, Printed("one shot jump"));
        Assert.Equal(lands + 1, Printed("one shot land"));

        // Leaving the ground without a Space press is silent.
        Player.transform.position = new Vector3(0f, 3f, 0f);
        Frames(60);
        Assert.Equal(1, Printed("one shot jump"));

        Hold(1f, 30);
        // Thirty running frames give two or three step sounds, allowing for frame timing.
        Assert.InRange(Printed("one shot step"), 2, 3);
    }

    [Fact]
    public void GizmosDrawTheGroundBoxAndWallCircle()
    {
        StartLevel(1);
        Player.SendMessage("OnDrawGizmosSelected");
        // Positions print to two decimals, so these strings pin the check offsets and sizes
        // exactly.
        Assert.Equal(1, Printed("[gizmo] wire cube at (0.00, 0.01) size (0.60, 0.08)"));
        Assert.Equal(1, Printed("[gizmo] wire sphere at (0.55, 1.00) radius 0.15"));
    }
}
