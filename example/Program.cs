using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: loads MainMenu, then reads one line a step, a frame count with what is held or pressed
/// ("30 right jump", "20 click 5 8.5") or a button ("start"), and prints what the screen shows.
/// </summary>
public static class Program
{
    static int sceneFrame;

    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Engine.Step();
        Console.WriteLine(Status());
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            if (int.TryParse(words[0], out int frames))
                Play(frames, words);
            else if (!Button(words[0]))
                Console.WriteLine("no " + words[0] + " button here");
            Console.WriteLine(Status());
        }
    }

    static void Play(int frames, string[] words)
    {
        float horizontal = 0, vertical = 0;
        for (int i = 1; i < words.Length; i++)
        {
            switch (words[i])
            {
                case "left": horizontal = -1; break;
                case "right": horizontal = 1; break;
                case "up": vertical = 1; break;
                case "down": vertical = -1; break;
                case "jump": Engine.Press("Jump"); break;
                case "escape": Engine.Press("Escape"); break;
                case "click":
                    Engine.Click(new Vector2(float.Parse(words[i + 1], CultureInfo.InvariantCulture), float.Parse(words[i + 2], CultureInfo.InvariantCulture)));
                    i += 2;
                    break;
            }
        }
        Engine.Hold(horizontal, vertical);
        for (int f = 0; f < frames && !Engine.quit; f++)
        {
            string scene = SceneManager.GetActiveScene().name;
            Engine.Step();
            sceneFrame = scene == SceneManager.GetActiveScene().name ? sceneFrame + 1 : 0;
            AnimationEventsOfThisFrame();
        }
        Engine.Hold(0, 0);
    }

    /// <summary>
    /// Calls the animation events at the frames their clips would: a footstep every 20 frames of the run
    /// cycle, and the win scene's timeline.
    /// </summary>
    static void AnimationEventsOfThisFrame()
    {
        PlayerController player = UnityEngine.Object.FindObjectOfType<PlayerController>();
        if (player && Time.timeScale > 0 && player.IsGrounded() && player.anim.GetFloat("HorizontalSpeed") > 1 && sceneFrame % 20 == 0)
            player.GetComponentInChildren<AnimationEvents>().FootstepSound();
        WinPlayerAnimEvents win = UnityEngine.Object.FindObjectOfType<WinPlayerAnimEvents>();
        if (win)
        {
            switch (sceneFrame)
            {
                case 1: win.SetRun(); break;
                case 100: win.SetIdle(); break;
                case 120: win.SetBling(); break;
                case 150: win.TurnTVOn(); break;
                case 200: win.RollCredits(); break;
            }
        }
    }

    /// <summary>
    /// Presses a button the screen shows; false when it shows none of that name.
    /// </summary>
    static bool Button(string name)
    {
        MainMenu menu = UnityEngine.Object.FindObjectOfType<MainMenu>();
        UIManager ui = UnityEngine.Object.FindObjectOfType<UIManager>();
        bool paused = ui && ui.pauseMenu.gameObject.activeSelf, dead = ui && ui.deathMenu.gameObject.activeSelf;
        if (menu && name == "start")
            menu.StartGame();
        else if (menu && name == "quit")
            menu.QuitGame();
        else if ((paused || dead) && name == "restart")
            ui.RestartLevel();
        else if ((paused || dead) && name == "menu")
            ui.MainMenu();
        else if ((paused || dead) && name == "quit")
            ui.QuitGame();
        else if (paused && name == "resume")
            ui.Resume();
        else
            return false;
        Engine.Step(2);
        return true;
    }

    static string Status()
    {
        string status = SceneManager.GetActiveScene().name + string.Format(CultureInfo.InvariantCulture, " t={0:0.00}", Time.time);
        PlayerController player = UnityEngine.Object.FindObjectOfType<PlayerController>();
        UIManager ui = UnityEngine.Object.FindObjectOfType<UIManager>();
        WinPlayerAnimEvents win = UnityEngine.Object.FindObjectOfType<WinPlayerAnimEvents>();
        if (UnityEngine.Object.FindObjectOfType<MainMenu>())
            status += " menu: start, quit";
        if (player && ui)
        {
            Vector3 p = player.transform.position;
            status += string.Format(CultureInfo.InvariantCulture, " player=({0:0.0},{1:0.0}) {2} shards={3} deaths={4}{5}{6} rope={7} hint=\"{8}\"",
                p.x, p.y, player.IsGrounded() ? "grounded" : "airborne", ui.UIShards.text.text, GameManager.instance.GetDeathCount(),
                ui.pauseMenu.gameObject.activeSelf ? " PAUSED (resume, restart, menu, quit)" : "",
                ui.deathMenu.gameObject.activeSelf ? " DEATH MENU (restart, menu, quit)" : "",
                player.swinging ? "attached" : "none", UnityEngine.Object.FindObjectOfType<UIFloater>().GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        }
        if (win)
            status += $" tv={(win.TVOn.activeSelf ? "on" : "off")} credits y={win.credits.position.y:0}";
        return status;
    }
}
