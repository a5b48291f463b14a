/*
 * Tests enemies, the camera, moving props, the throwable shard and the tile list in Level_01.
 * Enemy tests turn off the behaviours they are not checking through public flags such as canShoot
 * and canLandCharge. They set the player's gravityScale to 0 so that a placed player stays put,
 * then count scream lines and read facing, velocity and animator flags. Turns are detected by
 * comparing the facing angle before and after each step.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class WorldTests : GameTest
{
    [Fact]
    public void GroundEnemyWalksAndTurnsAtTheWallAndTheLedge()
    {
        Load("Level_01");
        EnemyMain enemy = Find<EnemyMain>();
        // Shooting and land charges are switched off so that only walking changes the enemy's
        // facing.
        enemy.canShoot = enemy.canLandCharge = false;
        bool turnedAtWall = false, turnedAtLedge = false;
        for (int i = 0; i < 500; i++)
        {
            // A change from 0 to 180 degrees past x 49 counts as the wall turn, and a change from
            // 180 to 0 below x 42 counts as the ledge turn.
            float facing = enemy.transform.eulerAngles.y;
            Engine.Step();
            turnedAtWall |= facing == 0 && enemy.transform.eulerAngles.y == 180 && enemy.transform.position.x > 49;
            turnedAtLedge |= facing == 180 && enemy.transform.eulerAngles.y == 0 && enemy.transform.position.x < 42;
        }
        Assert.True(turnedAtWall && turnedAtLedge);
    }

    [Fact]
    public void GroundEnemyShootsProjectilesThatLiveFiveSeconds()
    {
        Load("Level_01");
        // By step 200 there is exactly one fireball, rising faster than 8; it still exists 240
        // steps later and is gone 20 steps after that.
        Engine.Step(200);
        Rigidbody2D fireball = Engine.objects.Single(o => o.name == "Fireball(Clone)").GetComponent<Rigidbody2D>();
        Assert.True(fireball.velocity.y > 8);
        Engine.Step(240);
        Assert.True(fireball);
        Engine.Step(20);
        Assert.False(fireball);
    }

    [Fact]
    public void GroundEnemyChargesAtAPlayerInSightOncePerInterval()
    {
        PlayerController player = Landed();
        EnemyMain enemy = Find<EnemyMain>();
        enemy.canShoot = false;
        // With gravity off, the player stays at (49, 3.9), in sight of the enemy placed at (45,
        // 3.5).
        player.GetComponent<Rigidbody2D>().gravityScale = 0;
        MoveTo(player, 49, 3.9f);
        MoveTo(enemy, 45, 3.5f);
        Engine.Step(70);
        // A single scream in 70 steps shows that the charge fires once per interval.
        Assert.Equal(1, Count("[audio] MonsterScream"));
        Assert.True(enemy.GetComponentInChildren<Animator>().GetBool("Charge"));
        // Once the player is destroyed, the enemy must drop the Charge flag within two steps.
        Object.Destroy(player.gameObject);
        Engine.Step(2);
        Assert.False(enemy.GetComponentInChildren<Animator>().GetBool("Charge"));
    }

    [Fact]
    public void GroundEnemyFlapsAndAirChargesOncePerInterval()
    {
        PlayerController player = Landed();
        EnemyMain enemy = Find<EnemyMain>();
        Rigidbody2D body = enemy.GetComponent<Rigidbody2D>();
        enemy.canShoot = enemy.canLandCharge = false;
        enemy.canFlap = true;
        enemy.flapForce = 3;
        enemy.flapInterval = 1;
        // One step after flapping is enabled with force 3, the enemy's vertical speed is exactly
        // 3.
        Engine.Step();
        Assert.Equal(3, body.velocity.y, 3);

        enemy.canAirCharge = true;
        enemy.chargeInterval = 1;
        player.GetComponent<Rigidbody2D>().gravityScale = 0;
        // The player is placed 2 left of and 3 above the enemy, so the air charge must head left,
        // and upward faster than the flap alone.
        MoveTo(player, enemy.transform.position.x - 2, enemy.transform.position.y + 3);
        Engine.Step(10);
        Assert.Equal(1, Count("[audio] MonsterScream"));
        Assert.True(body.velocity.x < 0 && body.velocity.y > 3);
    }

    [Fact]
    public void GroundEnemyAmbushesOnceThenWalks()
    {
        PlayerController player = Landed();
        EnemyMain enemy = Find<EnemyMain>();
        enemy.canShoot = enemy.canLandCharge = false;
        enemy.canAmbush = true;
        enemy.ambushDistance = 3;
        MoveTo(enemy, 45, 3.5f);
        enemy.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        player.GetComponent<Rigidbody2D>().gravityScale = 0;
        // At x 38 the player is 7 from the enemy at 45, beyond the ambush distance of 3, so the
        // enemy stays still. At x 43 the player is 2 away and the ambush fires.
        MoveTo(player, 38, 4);
        Engine.Step(10);
        Assert.Equal(0, enemy.GetComponent<Rigidbody2D>().velocity.x);
        MoveTo(player, 43, 4);
        Engine.Step();
        // The ambush lifts the enemy from 3.5 to 5.5; afterwards it screams, shows its particles
        // and walks right.
        Assert.Equal(5.5f, enemy.transform.position.y, 2);
        Engine.Step(10);
        Assert.Equal(1, Count("[audio] MonsterScream"));
        Assert.Contains(Engine.objects, o => o.name == "AmbushParticles(Clone)" && o.activeSelf);
        Assert.True(enemy.GetComponent<Rigidbody2D>().velocity.x > 0);
    }

    [Fact]
    public void FlierTurnsAtWallsLungesOncePerIntervalAndKills()
    {
        PlayerController player = Landed();
        EnemyFlier flier = Find<EnemyFlier>();
        // After 60 steps the flier has turned to face 180 degrees.
        Engine.Step(60);
        Assert.Equal(180, flier.transform.eulerAngles.y);
        player.GetComponent<Rigidbody2D>().gravityScale = 0;
        MoveTo(player, 35, 3);
        // A player held at (35, 3) is lunged at and killed once, and MonsterScream2 appears once.
        Engine.Step(20);
        Assert.Equal(1, Count("[audio] MonsterScream2"));
        Assert.Equal(1, GameManager.instance.GetDeathCount());
    }

    [Fact]
    public void AmbusherRisesOnceWhenThePlayerComesNearAndKillsOnTouch()
    {
        PlayerController player = Landed();
        EnemyAmbusher ambusher = Find<EnemyAmbusher>();
        Engine.Step();
        // The ambusher's animator stays disabled until the player comes near.
        Assert.False(ambusher.GetComponentInChildren<Animator>().enabled);
        MoveTo(player, 22, 0.9f);
        Engine.Step(150);
        MoveTo(player, 22.5f, 0.9f);
        Engine.Step();
        // Once risen, the ambusher sits at y 1 with its sprite mask at y -0.5, and the scream has
        // played once.
        Assert.Equal(1, ambusher.transform.position.y, 3);
        Assert.Equal(-0.5f, ambusher.mySpriteMask.transform.position.y, 3);
        Assert.True(ambusher.GetComponentInChildren<Animator>().enabled);
        Assert.Equal(1, Count("[audio] MonsterScream"));
        // Moving to x 23.2 touches the ambusher and ends the game.
        MoveTo(player, 23.2f, 0.9f);
        Engine.Step();
        Assert.True(GameManager.instance.gameOver);
    }

    [Fact]
    public void CameraFollowsAfterLandingZoomsAndShakes()
    {
        Load("Level_01");
        CinemachineVirtualCamera cam = Find<CinemachineVirtualCamera>();
        // The camera has no follow target until the player lands, 90 steps in.
        Assert.Null(cam.Follow);
        Engine.Step(90);
        Assert.Same(Find<PlayerController>().transform, cam.Follow);
        float size = cam.m_Lens.OrthographicSize;
        Engine.Step(100);
        // After 100 more steps the lens has grown by exactly one unit.
        Assert.Equal(size + 1, cam.m_Lens.OrthographicSize, 3);

        CinemachineBasicMultiChannelPerlin noise = cam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        // A shake with gain 0.8 for 0.5 is still at 0.8 after 20 steps and back to 0 six steps
        // later.
        CameraShake.instance.ShakeCamera(0.8f, 0.5f);
        Engine.Step(20);
        Assert.Equal(0.8f, noise.m_AmplitudeGain);
        Engine.Step(6);
        Assert.Equal(0, noise.m_AmplitudeGain);
    }

    [Fact]
    public void RotateOrbitsClockwiseWhileSpinning()
    {
        Load("Level_01");
        Rotate orbiter = Find<Rotate>();
        // After 99 steps the orbiter is at (12, 5) and rotated 90 degrees about z.
        Engine.Step(99);
        Assert.Equal(12, orbiter.transform.position.x, 2);
        Assert.Equal(5, orbiter.transform.position.y, 2);
        Assert.Equal(90, orbiter.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void ThrownShardSoundsOnThrowAndOnceOnAFastLanding()
    {
        Load("Level_01");
        ThrowableShard shard = Find<ThrowableShard>();
        Engine.Step(10);
        // Over one throw and 200 steps, the throw and impact sounds each appear exactly once.
        shard.Throw(new Vector2(200, 400));
        Engine.Step(200);
        Assert.Equal(1, Count("[audio] ShardThrow"));
        Assert.Equal(1, Count("[audio] ShardImpact"));
    }

    [Fact]
    public void TileListHoldsTheWorldPositionsOfOccupiedCells()
    {
        Load("Level_01");
        EditorTools tools = Find<EditorTools>();
        // The list must hold each occupied cell's world position, in exactly this order.
        tools.TileMapTest();
        Assert.Equal(new[] { new Vector3(-3, 0), new Vector3(-2, 0), new Vector3(-2, 1) }, Get<List<Vector3>>(tools, "tileWorldLocations"));
    }
}
