/*
 * Checks the game's flow end to end through the GameTest base. Each test loads a scene, advances
 * the engine with Engine.Step and simulated input, then asserts on UI text, the save file,
 * Time.timeScale, the active scene, and the "[audio]" and "game saved" lines the game prints. Hint
 * reads the floating hint text and Shows polls it, so hint tests wait for text changes rather than
 * a fixed number of steps. Several tests write save.data themselves or reset the engine mid-test
 * to check that saved state carries into the next start.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameFlowTests : GameTest
{
    /// <summary>
    /// Reads the text of the first TextMeshProUGUI under the scene's UIFloater, so it returns
    /// whatever hint is showing when it is called.
    /// </summary>
    static string Hint => Find<UIFloater>().GetComponentInChildren<TextMeshProUGUI>().text;

    static bool Shows(string hint)
    {
        // Steps at most 500 times and stops as soon as the hint matches; the final comparison
        // tells a timeout apart from a match.
        for (int i = 0; i < 500 && Hint != hint; i++)
            Engine.Step();
        return Hint == hint;
    }

    [Fact]
    public void ShardBobsThenFliesToThePlayerAndIsCountedOnce()
    {
        Load("Level_01");
        PickupItem shard = Find<PickupItem>();
        float low = float.MaxValue, high = float.MinValue;
        for (int i = 0; i < 100; i++)
        {
            Engine.Step();
            low = System.MathF.Min(low, shard.transform.position.y);
            high = System.MathF.Max(high, shard.transform.position.y);
        }
        // Over 100 steps the shard's height must span exactly 1 to 1.4, to two decimals, so it
        // bobs 0.2 either side of 1.2.
        Assert.Equal(1, low, 2);
        Assert.Equal(1.4f, high, 2);

        // Holding right walks the player into the shard. Afterwards the destroyed shard compares
        // false, and both the pickup sound and the counter must register exactly one pickup.
        Engine.Hold(1, 0);
        Engine.Step(60);
        Assert.False(shard);
        Assert.Equal(1, Count("[audio] ShardPickup"));
        Assert.Equal("1", UIManager.instance.UIShards.text.text);
    }

    [Fact]
    public void ShardCountChangesButNeverGoesBelowZero()
    {
        Load("Level_01");
        UIManager.instance.AddShards(3);
        UIManager.instance.RemoveShards(1);
        Assert.Equal("2", UIManager.instance.UIShards.text.text);
        // Removing 5 from 2 stops at zero, in both the UI text and the GameManager count.
        UIManager.instance.RemoveShards(5);
        Assert.Equal("0", UIManager.instance.UIShards.text.text);
        Assert.Equal(0, GameManager.instance.GetShardCount());
    }

    [Fact]
    public void DeathSavesAndTheNextStartReadsItBack()
    {
        Load("Level_01");
        UIManager.instance.AddShards(2);
        Find<PlayerController>().PlayerDeathEvent();
        // The exact JSON pins both the field order and the values: the 2 added shards and the
        // single death.
        Assert.Equal("{\"shards\":2,\"deaths\":1}", SaveFile);

        // The engine is reset and the level reloaded within the same test, so the values below can
        // only come from the save written above.
        Engine.Reset();
        Load("Level_01");
        Assert.Equal("2", UIManager.instance.UIShards.text.text);
        Assert.Equal(1, GameManager.instance.GetDeathCount());
    }

    [Fact]
    public void MalformedSaveStartsFromZeros()
    {
        // Content that is not JSON must still let the level start, with both counters at zero.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "save.data"), "not json");
        Load("Level_01");
        Assert.Equal(0, GameManager.instance.GetShardCount());
        Assert.Equal(0, GameManager.instance.GetDeathCount());
    }

    [Theory]
    [InlineData(19.5f)]
    [InlineData(27.2f)]
    public void TouchingATrapOrSpikesKillsAndFadesInTheDeathMenu(float x)
    {
        // The two x values are the trap and spike spots; the player is placed there at y 0.9, and
        // one step is enough to die.
        MoveTo(Landed(), x, 0.9f);
        Engine.Step();
        Assert.Equal(1, Count("[audio] LandingSplat"));
        Assert.Equal(1, GameManager.instance.GetDeathCount());
        Assert.Contains("\"deaths\":1", SaveFile);
        // Time is stopped right after the death, yet within the next 90 steps the death menu still
        // reaches red text, full button scale and an active state.
        Assert.Equal(0, Time.timeScale);
        Engine.Step(90);
        Assert.Equal(Color.red, UIManager.instance.deathText.color);
        Assert.Equal(1, UIManager.instance.deathMenuButtons.localScale.x);
        Assert.True(UIManager.instance.deathMenu.gameObject.activeSelf);
    }

    [Fact]
    public void EscapePausesAndResumes()
    {
        PlayerController player = Landed();
        Engine.Press("Escape");
        Engine.Hold(1, 0);
        Engine.Step(10);
        // While the game is paused, held input must not move the player, who stays at x 0.
        Assert.True(UIManager.instance.pauseMenu.gameObject.activeSelf && Time.timeScale == 0);
        Assert.Equal(0, player.transform.position.x);
        Engine.Press("Escape");
        Engine.Step(10);
        Assert.True(!UIManager.instance.pauseMenu.gameObject.activeSelf && player.transform.position.x > 0);
    }

    [Fact]
    public void NoPauseAfterGameOverUntilANewGame()
    {
        // After a death, neither the Pause call nor Escape may open the pause menu, and time stays
        // stopped.
        Landed().PlayerDeathEvent();
        UIManager.instance.Pause();
        Engine.Press("Escape");
        Engine.Step();
        Assert.False(UIManager.instance.pauseMenu.gameObject.activeSelf);
        Assert.Equal(0, Time.timeScale);
        // Going through the main menu and starting a new game lifts that block, so Escape opens
        // the pause menu again.
        UIManager.instance.MainMenu();
        Engine.Step(2);
        Find<MainMenu>().StartGame();
        Engine.Step(3);
        Engine.Press("Escape");
        Engine.Step();
        Assert.True(UIManager.instance.pauseMenu.gameObject.activeSelf);
    }

    [Fact]
    public void DeathMenuRestartsGoesToTheMenuAndQuits()
    {
        Landed().PlayerDeathEvent();
        GameManager manager = GameManager.instance;
        UIManager ui = UIManager.instance;
        ui.RestartLevel();
        Engine.Step(2);
        Assert.Equal("Level_01", SceneManager.GetActiveScene().name);
        // The old UIManager reference compares false once it is gone. A fresh UIManager exists,
        // the same GameManager object remains with gameOver cleared, and time runs again.
        Assert.True(Time.timeScale == 1 && !ui && UIManager.instance && GameManager.instance == manager && !manager.gameOver);

        UIManager.instance.MainMenu();
        Engine.Step();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        UIManager.instance.QuitGame();
        Assert.True(Engine.quit);
        // Over the death, restart, main menu and quit, the game must print "game saved" exactly
        // three times.
        Assert.Equal(3, Count("game saved"));
    }

    [Fact]
    public void MainMenuPlaysMusicStartsAndQuits()
    {
        Load("MainMenu");
        Assert.Equal(1, Count("[audio] MainLoop"));
        Find<MainMenu>().StartGame();
        Engine.Step(2);
        Assert.Equal("Level_01", SceneManager.GetActiveScene().name);
        // Moving from the menu into the level must leave exactly one AudioManager and one
        // GameManager among all live components.
        Assert.Single(Engine.objects.SelectMany(o => o.components).OfType<AudioManager>());
        Assert.Single(Engine.objects.SelectMany(o => o.components).OfType<GameManager>());
        Find<UIManager>().QuitGame();
        Assert.True(Engine.quit);
    }

    [Fact]
    public void LoadByIndexLoadsThatBuildIndex()
    {
        Load("MainMenu");
        // Build index 1 must be Level_01.
        Find<MainMenu>().LoadByIndex(1);
        Engine.Step();
        Assert.Equal("Level_01", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HintsFadeInAndOutAndTheTutorialShowsOnce()
    {
        Load("Level_01");
        Assert.Equal("Left and right to walk", Hint);
        // After 98 steps the first tutorial hint is fully opaque, to two decimals.
        Engine.Step(98);
        Assert.Equal(1, Find<UIFloater>().GetComponentInChildren<TextMeshProUGUI>().color.a, 2);
        while (Hint == "Left and right to walk")
            Engine.Step();
        // Between hints the text is cleared to empty before the next hint appears.
        Assert.Equal("", Hint);
        Assert.True(Shows("Jump to leap"));
        UIManager.instance.AddShards(1);
        Assert.True(Shows("A shard! There must be more"));

        // A save with 3 shards and 2 deaths must suppress the tutorial hints, and the flavour
        // texts must quote those counts.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "save.data"), "{\"shards\":3,\"deaths\":2}");
        Engine.Reset();
        Load("Level_01");
        Assert.DoesNotContain(Find<UIFloater>().startTutorialTexts, t => t.text == Hint);
        Assert.Contains(Find<UIFloater>().RandomFlavourTexts, t => t.text == "I've been lost 2 times already...");
        Assert.Contains(Find<UIFloater>().RandomFlavourTexts, t => t.text == "I have found 3 shards already");
    }

    [Fact]
    public void HintFollowsThePlayerOnScreenWithinTheClamps()
    {
        PlayerController player = Landed();
        Transform floater = Find<UIFloater>().transform;
        // Worked: 2.1 * 1080 / 16 = 141.75, so the expected y is 540 - 141.75 + 120 = 518.25, with
        // x at 960.
        Assert.Equal(new Vector3(960, 540 - 2.1f * 1080 / 16 + 120), floater.position);
        MoveTo(player, 100, 0.9f);
        Engine.Step();
        // Far to the right at x 100, the position is held at (1820, 540), the clamp limits.
        Assert.Equal(new Vector3(1820, 540), floater.position);
    }

    [Fact]
    public void AmbientSoundPlaysOnTheFirstEntryOnly()
    {
        // Entering at x 8, leaving to x 2 and entering again must still produce only one
        // CaveAmbience line.
        PlayerController player = Landed();
        MoveTo(player, 8, 0.9f);
        Engine.Step(2);
        MoveTo(player, 2, 0.9f);
        Engine.Step(2);
        MoveTo(player, 8, 0.9f);
        Engine.Step(2);
        Assert.Equal(1, Count("[audio] CaveAmbience"));
    }

    [Fact]
    public void ReachingTheGoalLoadsTheWinSceneWhoseEventsPlayOut()
    {
        // Touching the goal at x -10 loads WinScene within three steps.
        MoveTo(Landed(), -10, 0.9f);
        Engine.Step(3);
        Assert.Equal("WinScene", SceneManager.GetActiveScene().name);
        WinPlayerAnimEvents win = Find<WinPlayerAnimEvents>();
        Animator anim = win.GetComponentInChildren<Animator>();
        Assert.False(win.TVOn.activeSelf);
        // Each animation event method is called directly, one after another.
        win.SetRun();
        Assert.True(anim.GetFloat("HorizontalSpeed") == 1 && anim.speed == 0.7f);
        win.SetIdle();
        win.SetBling();
        win.TurnTVOn();
        Assert.True(anim.GetFloat("HorizontalSpeed") == 0 && anim.GetBool("TurnTVOn") && win.TVOn.activeSelf);
        win.RollCredits();
        Engine.Step(1000);
        // After 1000 steps the credits are still rising; after 1001 more they rest at exactly
        // 1143.
        Assert.InRange(win.credits.position.y, 0, 1142);
        Engine.Step(1001);
        Assert.Equal(1143, win.credits.position.y);
    }

    [Fact]
    public void AudioManagerPlaysNamedClipsAndLivesAcrossScenes()
    {
        Load("MainMenu");
        AudioManager audio = AudioManager.instance;
        Find<MainMenu>().StartGame();
        Engine.Step(2);
        Assert.Same(audio, AudioManager.instance);
        Assert.True(audio);
        audio.PlaySound("Jump");
        audio.PlaySound("Nothing");
        Assert.Equal(1, Count("[audio] Jump"));
        Assert.Equal(1, Count("Sound not found: Nothing"));
        // Only two "[audio]" lines are allowed, MainLoop from the menu and Jump; the missing clip
        // prints only its not-found line.
        Assert.Equal(2, Output.Split('\n').Count(l => l.StartsWith("[audio]")));
        // The music source is read by reflection from its non-public field and must be looping
        // MainLoop.
        AudioSource music = Get<AudioSource>(audio, "musicSource");
        Assert.True(music.loop && music.clip.name == "MainLoop");
    }
}
