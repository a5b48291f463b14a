using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// The game's three scenes, built in code as the scene files would hold them, in build order.
/// </summary>
public static class Scenes
{
    static readonly string[] soundNames =
    {
        "Footstep6Short", "MonsterScream", "MonsterScream2", "ShardPickup", "LandingSplat", "LandingCripple",
        "LandingSound", "Jump", "ShardThrow", "ShardImpact", "MainLoop"
    };

    public static void Register()
    {
        Engine.AddScene("MainMenu", MainMenu);
        Engine.AddScene("Level_01", Level01);
        Engine.AddScene("WinScene", WinScene);
    }

    /// <summary>
    /// Sets a field as the scene file would, private [SerializeField] ones included.
    /// </summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static GameObject Make(string name, float x, float y, Transform parent, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    static BoxCollider2D Block(string name, float x, float y, float width, float height, bool trigger = false, params Type[] types)
    {
        GameObject go = Make(name, x, y, null, types.Prepend(typeof(BoxCollider2D)).ToArray());
        go.layer = trigger ? 0 : LayerMask.NameToLayer("Ground");
        BoxCollider2D box = go.GetComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    static void Managers()
    {
        Make("GameManager", 0, 0, null, typeof(GameManager));
        Make("AudioManager", 0, 0, null, typeof(AudioManager)).GetComponent<AudioManager>().sounds =
            soundNames.Select(n => new AudioManager.Sound { name = n, clip = new AudioClip { name = n } }).ToArray();
    }

    static void MainMenu()
    {
        MainMenu menu = Make("Menu", 0, 0, null, typeof(MainMenu)).GetComponent<MainMenu>();
        menu.logo = Make("Logo", 0, 200, menu.transform, typeof(Image)).GetComponent<Image>();
        Managers();
    }

    static void Level01()
    {
        Managers();
        Block("Floor", 25, -0.5f, 80, 1);
        Block("HookRock", 4, 9, 8, 1);

        GameObject player = Make("Player", 0, 3, null, typeof(PlayerController));
        player.tag = "Player";
        player.GetComponent<CapsuleCollider2D>().size = new Vector2(0.8f, 1.8f);
        PlayerController controller = player.GetComponent<PlayerController>();
        Set(controller, "whatIsGround", (LayerMask)LayerMask.GetMask("Ground"));
        Set(controller, "groundCheck", Make("GroundCheck", 0, -0.8f, player.transform).transform);
        Make("Sprite", 0, 0, player.transform, typeof(SpriteRenderer), typeof(Animator), typeof(AnimationEvents));

        VerletRope rope = Make("Rope", 0, 0, null, typeof(VerletRope)).GetComponent<VerletRope>();
        rope.player = player;
        rope.ropeParticles = Make("RopeParticles", 0, 0, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        rope.minLength = 2;
        rope.maxLength = 20;
        rope.ropeCollisionLayer = LayerMask.GetMask("Ground");
        rope.throwSettings = new VerletRope.ThrowSettings { throwBeforeAttach = true, throwHasGravity = true, gravityAmount = 1, throwReachTime = 0.3f };
        rope.rappelSettings = new VerletRope.RappelSettings { canRappel = true, rappelSpeed = 5 };
        rope.reticle = new VerletRope.ReticleSettings { drawReticleAroundTarget = true, reticleSprite = new Sprite { name = "Reticle" }, reticleDistance = 2, reticleSize = 0.5f };

        foreach (float x in new[] { 4f, 14f })
            Make("Shard", x, 2, null, typeof(PickupItem), typeof(SpriteRenderer)).GetComponent<CircleCollider2D>().isTrigger = true;
        Block("AmbientZone", 8, 1.5f, 1, 3, true, typeof(AudioSource), typeof(AmbientSoundTrigger))
            .GetComponent<AmbientSoundTrigger>().ambientSound = new AudioClip { name = "CaveAmbience" };
        Rotate rotate = Make("Orbiter", 13, 6, null, typeof(Rotate), typeof(SpriteRenderer)).GetComponent<Rotate>();
        rotate.rotateAround = Make("OrbitCentre", 12, 6, null);
        rotate.rotateAroundSpeed = 45;
        rotate.rotateSpeed = 90;
        Block("Trap", 20, 0.25f, 1, 0.5f, true, typeof(Trap));
        Block("Spikes", 28, 0.5f, 1, 1, false, typeof(DamageHitBox)).gameObject.layer = 0;
        Block("WinGate", -10, 1.5f, 1, 3, true, typeof(WinCollisionTrigger));

        EnemyAmbusher ambusher = Block("Ambusher", 24, -0.5f, 1, 1, true, typeof(EnemyAmbusher)).GetComponent<EnemyAmbusher>();
        Make("Sprite", 0, 0, ambusher.transform, typeof(Animator));
        ambusher.mySpriteMask = Make("AmbushMask", 24, 0.5f, null, typeof(SpriteRenderer));
        ambusher.ambushDistance = 3;
        ambusher.moveUpDistance = 1.5f;
        ambusher.playSound = true;

        Block("CageLeft", 31, 6, 1, 4);
        Block("CageRight", 39, 6, 1, 4);
        EnemyFlier flier = Make("Flier", 35, 6, null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(EnemyFlier)).GetComponent<EnemyFlier>();
        flier.GetComponent<Rigidbody2D>().gravityScale = 0;
        flier.wallDetector = Make("WallDetector", 0.55f, 0, flier.transform).transform;
        flier.horizontalForce = 3;
        flier.canCharge = true;
        flier.chargeDistance = 4;
        flier.chargeForce = 6;
        flier.chargeInterval = 3;

        Block("Platform", 46, 2.5f, 10, 1);
        Block("PlatformWall", 50.5f, 4, 1, 2);
        EnemyMain enemy = Make("Enemy", 45, 3.5f, null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(EnemyMain)).GetComponent<EnemyMain>();
        Make("Sprite", 0, 0, enemy.transform, typeof(Animator));
        enemy.groundDetection = Make("GroundDetection", 0.6f, -0.45f, enemy.transform).transform;
        enemy.wallDetection = Make("WallDetection", 0.55f, 0, enemy.transform).transform;
        GameObject fireball = Make("Fireball", 0, 0, null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(DamageHitBox));
        fireball.GetComponent<CircleCollider2D>().isTrigger = true;
        fireball.SetActive(false);
        enemy.projectile = fireball;
        GameObject burst = Make("AmbushParticles", 0, 0, null, typeof(ParticleSystem));
        burst.SetActive(false);
        enemy.myParticles = burst.GetComponent<ParticleSystem>();
        enemy.moveSpeed = 2;
        enemy.canShoot = true;
        enemy.shootInterval = 4;
        enemy.canLandCharge = true;
        enemy.chargeDistance = 5;
        enemy.chargeForce = 4;
        enemy.chargeInterval = 3;

        GameObject thrown = Make("ThrowableShard", -4, 0.25f, null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(ThrowableShard));
        thrown.GetComponent<CircleCollider2D>().radius = 0.25f;
        Set(thrown.GetComponent<ThrowableShard>(), "whatIsGround", (LayerMask)LayerMask.GetMask("Ground"));

        Tilemap tiles = Make("Tiles", 0, 0, null, typeof(Tilemap), typeof(EditorTools)).GetComponent<Tilemap>();
        foreach (Vector3Int cell in new[] { new Vector3Int(-3, 0, 0), new Vector3Int(-2, 0, 0), new Vector3Int(-2, 1, 0) })
            tiles.SetTile(cell, new Tile { name = "Moss" });

        GameObject mainCamera = Make("Main Camera", 0, 3, null, typeof(Camera));
        mainCamera.tag = "MainCamera";
        mainCamera.GetComponent<Camera>().orthographicSize = 8;
        CinemachineVirtualCamera vcam = Make("CM vcam", 0, 3, null, typeof(CinemachineVirtualCamera)).GetComponent<CinemachineVirtualCamera>();
        vcam.m_Lens.OrthographicSize = 5;
        vcam.AddCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        vcam.gameObject.AddComponent<LittleCamController>();
        vcam.gameObject.AddComponent<CameraShake>();

        UI(player);
    }

    static void UI(GameObject player)
    {
        UIManager ui = Make("Canvas", 0, 0, null, typeof(RectTransform), typeof(UIManager)).GetComponent<UIManager>();
        ui.pauseMenu = Make("PauseMenu", 0, 0, ui.transform, typeof(Image)).GetComponent<Image>();
        ui.deathMenu = Make("DeathMenu", 0, 0, ui.transform, typeof(Image)).GetComponent<Image>();
        ui.deathMenu.color = new Color(0, 0, 0, 0.6f);
        ui.deathPanel = Make("DeathPanel", 0, 0, ui.deathMenu.transform, typeof(Image)).GetComponent<Image>();
        ui.deathText = Make("DeathText", 0, 100, ui.deathMenu.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        ui.deathText.text = "You are lost";
        ui.deathMenuButtons = (RectTransform)Make("DeathButtons", 0, -100, ui.deathMenu.transform, typeof(RectTransform)).transform;

        ui.UIShards = Make("Shards", -800, 450, ui.transform, typeof(ShardUIItem)).GetComponent<ShardUIItem>();
        ui.UIShards.iconImage = Make("Icon", 0, 0, ui.UIShards.transform, typeof(Image)).GetComponent<Image>();
        ui.UIShards.text = Make("Count", 40, 0, ui.UIShards.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();

        UIFloater floater = Make("Floater", 0, 0, ui.transform, typeof(RectTransform), typeof(UIFloater)).GetComponent<UIFloater>();
        Make("Text", 0, 0, floater.transform, typeof(TextMeshProUGUI));
        floater.target = player;
        floater.randomTextAppearMinTime = 6;
        floater.randomTextAppearMaxTime = 10;
        floater.startTutorialTexts = new List<UIFloater.FlavourText>
        {
            new UIFloater.FlavourText { text = "Left and right to walk", delay = 4 },
            new UIFloater.FlavourText { text = "Jump to leap", delay = 4 },
            new UIFloater.FlavourText { text = "Click to throw the rope, click again to let go", delay = 4 },
        };
        floater.FoundFirstShardText = new UIFloater.FlavourText { text = "A shard! There must be more", delay = 4 };
        floater.RandomFlavourTexts = new List<UIFloater.FlavourText>
        {
            new UIFloater.FlavourText { text = "It is so dark down here", delayIsRandom = true },
            new UIFloater.FlavourText { text = "Something is watching", delayIsRandom = true },
            new UIFloater.FlavourText { text = "Keep moving", delayIsRandom = true },
        };
    }

    static void WinScene()
    {
        WinPlayerAnimEvents win = Make("WinPlayer", 0, 0, null, typeof(WinPlayerAnimEvents)).GetComponent<WinPlayerAnimEvents>();
        Make("Sprite", 0, 0, win.transform, typeof(Animator));
        win.TVOn = Make("TVOn", 3, 0, null, typeof(SpriteRenderer));
        win.credits = (RectTransform)Make("Credits", 0, -600, null, typeof(RectTransform)).transform;
    }
}
