/*
 * Tests the player's movement, its landing outcomes and the grappling rope, always starting from a
 * landed player in Level_01. Input goes through Engine, and results are read from the printed
 * audio lines, the camera noise gain, the player's flags, and the rope's LineRenderer and
 * SpringJoint2D. LandAt forces a landing at a chosen fall speed, and HookAtMouse switches the rope
 * to mouse attach mode and hooks it with one click. Private fields such as runSpeed, reticleObj
 * and ropeSegments are read by reflection through GameTest.Get.
 */
using Cinemachine;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    /// <summary>
    /// Noise amplitude on the virtual camera; tests compare it with 0.8 and 0 to tell whether a
    /// shake is running.
    /// </summary>
    static float Gain => Find<CinemachineVirtualCamera>().GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain;

    /// <summary>
    /// Takes the player off the ground for a step, then lands it 0.05 above the floor at this speed.
    /// </summary>
    static void LandAt(PlayerController player, float fallSpeed)
    {
        // The step at y 5 first takes the player off the ground, so the following step counts as a
        // fresh landing.
        MoveTo(player, player.transform.position.x, 5);
        Engine.Step();
        MoveTo(player, player.transform.position.x, 0.95f);
        // The fall speed is set directly, right before the landing step.
        player.GetComponent<Rigidbody2D>().velocity = new Vector2(0, fallSpeed);
        Engine.Step();
    }

    static SpringJoint2D HookAtMouse(VerletRope rope, Vector2 point)
    {
        // The mode must be set before the click, because the click is what hooks.
        rope.attachMode = VerletRope.AttachMode.AttachToMousePosition;
        Engine.Click(point);
        Engine.Step();
        return rope.player.GetComponent<SpringJoint2D>();
    }

    [Fact]
    public void RunsFlipsAndJumpsOnlyFromTheGround()
    {
        PlayerController player = Landed();
        Engine.Hold(1, 0);
        Engine.Step(20);
        // A positive x scale after moving right and a negative one after moving left show that the
        // sprite flips with direction.
        Assert.True(player.transform.position.x > 1 && player.transform.localScale.x > 0);
        Engine.Hold(-1, 0);
        Engine.Step(40);
        Assert.True(player.transform.position.x < 0 && player.transform.localScale.x < 0);

        Engine.Hold(0, 0);
        Engine.Press("Jump");
        Engine.Step(10);
        Assert.Equal(1, Count("[audio] Jump"));
        Assert.True(player.transform.position.y > 1.5f && !player.IsGrounded());
        // A second Jump while airborne must not add another Jump sound.
        Engine.Press("Jump");
        Engine.Step();
        Assert.Equal(1, Count("[audio] Jump"));
    }

    /// <summary>
    /// Worked thresholds: -30.5 splats and ends the game, -29.5 and -20.5 cripple, and -19.5 lands
    /// normally. So the limits lie between 29.5 and 30.5 and between 19.5 and 20.5.
    /// </summary>
    [Theory]
    [InlineData(-30.5f, "LandingSplat")]
    [InlineData(-29.5f, "LandingCripple")]
    [InlineData(-20.5f, "LandingCripple")]
    [InlineData(-19.5f, "LandingSound")]
    public void LandingSpeedPicksTheOutcome(float fallSpeed, string sound)
    {
        PlayerController player = Landed();
        LandAt(player, fallSpeed);
        Assert.NotEqual(0, Count("[audio] " + sound));
        Assert.Equal(sound == "LandingSplat", GameManager.instance.gameOver);
        Assert.Equal(sound == "LandingCripple", player.anim.GetBool("Hurt"));
    }

    [Fact]
    public void HurtingLandingShakesAndHoldsThePlayerForASecond()
    {
        PlayerController player = Landed();
        // Adds a Ground-layer box at (0, -0.5), below the player, before the forced landing.
        new GameObject("Step", typeof(BoxCollider2D)) { layer = LayerMask.NameToLayer("Ground") }.transform.position = new Vector3(0, -0.5f);
        LandAt(player, -25);
        Assert.Equal(1, Count("[audio] LandingCripple"));
        Assert.Equal(0.8f, Gain);
        // Right after a crippling landing the shake gain is 0.8 and the player can neither move
        // nor jump; 12 steps later the shake is over.
        Assert.False(player.canMove || player.canJump);
        Engine.Step(12);
        Assert.Equal(0, Gain);

        // Held input and Jump during the hold give no jump, and run speed is still below its full
        // 20. After 20 more steps both flags and the full 20 are back, and Hurt is cleared.
        Engine.Hold(1, 0);
        Engine.Press("Jump");
        Engine.Step(30);
        Assert.Equal(0, Count("[audio] Jump"));
        Assert.True(Get<float>(player, "runSpeed") < 20);
        Engine.Step(20);
        Assert.True(player.canMove && player.canJump && !player.anim.GetBool("Hurt"));
        Assert.Equal(20, Get<float>(player, "runSpeed"));
    }

    [Fact]
    public void RopeFliesHooksSwingsAndLetsGo()
    {
        PlayerController player = Landed();
        VerletRope rope = Find<VerletRope>();
        LineRenderer line = rope.GetComponent<LineRenderer>();
        // The first click fires the rope: the reticle turns green and the line shows only its two
        // ends, with the player not yet swinging.
        Engine.Click(new Vector2(5, 8.5f));
        Engine.Step(5);
        Assert.Equal(Color.green, Get<SpriteRenderer>(rope, "reticleObj").color);
        Assert.Equal(2, line.positionCount);
        Assert.False(player.swinging);
        Engine.Click(new Vector2(5, 8.5f));

        // Once hooked, the joint distance is the player-to-anchor distance truncated to an
        // integer, and the line has four points per whole unit; for example, a distance of 7 gives
        // 28 points.
        Engine.Step(15);
        SpringJoint2D joint = player.GetComponent<SpringJoint2D>();
        Assert.True(player.swinging && joint.enabled && rope.ropeParticles.isPlaying);
        Assert.Equal((int)Vector2.Distance(player.transform.position, joint.connectedAnchor), joint.distance);
        Assert.Equal((int)joint.distance * 4, line.positionCount);
        Assert.Equal(0.8f, Gain);

        // While swinging, holding right must leave x unchanged, and the line keeps one point per
        // rope segment.
        float x = player.transform.position.x;
        Engine.Hold(1, 0);
        Engine.Step(20);
        Assert.Equal(x, player.transform.position.x);
        Assert.Equal(line.positionCount, Get<System.Collections.IList>(rope, "ropeSegments").Count);
        // A third click lets go: the joint is disabled and the line is cleared.
        Engine.Click(new Vector2(5, 8.5f));
        Engine.Step();
        Assert.False(player.swinging || joint.enabled);
        Assert.Equal(0, line.positionCount);
    }

    [Fact]
    public void RopeFiresNothingAtAMissAnotherLayerOrBeyondMaxLength()
    {
        PlayerController player = Landed();
        VerletRope rope = Find<VerletRope>();
        // The crate's layer is never set, so it sits on Unity's default layer.
        new GameObject("Crate", typeof(BoxCollider2D)).transform.position = new Vector3(-3, 0.9f);
        // A click on empty space turns the reticle red. The click on the crate and the target
        // beyond a maxLength of 5 must both leave no line and no SpringJoint2D.
        Engine.Click(new Vector2(-5, 3));
        Engine.Step();
        Assert.Equal(Color.red, Get<SpriteRenderer>(rope, "reticleObj").color);
        Engine.Click(new Vector2(-3, 0.9f));
        Engine.Step();
        rope.maxLength = 5;
        Engine.Click(new Vector2(5, 8.5f));
        Engine.Step(30);
        Assert.Equal(0, rope.GetComponent<LineRenderer>().positionCount);
        Assert.Null(player.GetComponent<SpringJoint2D>());
    }

    [Fact]
    public void OtherAttachModesHookAtOnce()
    {
        PlayerController player = Landed();
        VerletRope rope = Find<VerletRope>();
        // In mouse mode the hook lands at once on the clicked point (3, 8), with a joint distance
        // of 7.
        SpringJoint2D joint = HookAtMouse(rope, new Vector2(3, 8));
        Assert.True(player.swinging);
        Assert.Equal(new Vector2(3, 8), joint.connectedAnchor);
        Assert.Equal(7, joint.distance);

        // A click releases the current hook. In target mode the next click hooks at connectedPos,
        // with the joint at maxLength.
        Engine.Click(Vector2.zero);
        Engine.Step();
        rope.attachMode = VerletRope.AttachMode.AttachToTargetPosition;
        rope.connectedPos = new Vector2(-2, 9);
        Engine.Click(Vector2.zero);
        Engine.Step();
        Assert.Equal(new Vector2(-2, 9), joint.connectedAnchor);
        Assert.Equal(rope.maxLength, joint.distance);
    }

    [Fact]
    public void RappelShortensAndLengthensWithinTheLimits()
    {
        Landed();
        VerletRope rope = Find<VerletRope>();
        SpringJoint2D joint = HookAtMouse(rope, new Vector2(3, 8));
        // Holding up for 10 steps shortens the rope from 7 to 6, and during the rappel the line
        // drops to two points.
        Engine.Hold(0, 1);
        Engine.Step(10);
        Assert.Equal(6, joint.distance, 2);
        Assert.Equal(2, rope.GetComponent<LineRenderer>().positionCount);
        Engine.Hold(0, 0);
        // After release the line is rebuilt at four points per whole unit: a length of 6 gives 24
        // points.
        Engine.Step();
        Assert.Equal((int)joint.distance * 4, rope.GetComponent<LineRenderer>().positionCount);

        // Held long enough, the length stops at minLength going up and at maxLength going down.
        Engine.Hold(0, 1);
        Engine.Step(100);
        Assert.Equal(rope.minLength, joint.distance);
        Engine.Hold(0, -1);
        Engine.Step(300);
        Assert.Equal(rope.maxLength, joint.distance);
    }

    [Fact]
    public void FootstepEventPlaysTheStep()
    {
        // The footstep event must print the Footstep6Short clip exactly once.
        Landed().GetComponentInChildren<AnimationEvents>().FootstepSound();
        Assert.Equal(1, Count("[audio] Footstep6Short"));
    }
}
