/*
 * Scene UI controller, reachable through a static instance set in Awake. It shows the shard count,
 * toggles pause with Escape, plays the death screen, and handles the restart, main-menu and quit
 * buttons. Pausing, the death screen and leaving all keep GameManager.gamePaused and
 * Time.timeScale in step, so every path out of a paused or dead state sets timeScale back to 1.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// The last UIManager to run Awake wins; other scripts reach the UI through this field.
    /// </summary>
    public static UIManager instance;

    public Image pauseMenu;
    public Image deathMenu;
    public Image deathPanel;

    public RectTransform deathMenuButtons;

    public ShardUIItem UIShards;

    public TextMeshProUGUI deathText;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        pauseMenu.gameObject.SetActive(false);
        deathMenu.gameObject.SetActive(false);
        
       // This needs GameManager.instance to exist by the time Start runs.
       UIShards.SetText(GameManager.instance.GetShardCount().ToString());
    }

    private void Update()
    {
        // Escape toggles pause. It does nothing after game over.
        if (Input.GetKeyDown(KeyCode.Escape) && !GameManager.instance.gameOver)
        {
            if (GameManager.instance.gamePaused)
            {
                Resume();
            }
            else
            {
               Pause();
            }
        }
    }


    public void AddShards(int amount)
    {
        // GameManager returns the new total, so the display shows the stored count.
        int newAmount = GameManager.instance.AddShard(amount);
        UIShards.SetText(newAmount.ToString());
    }
    
    public void RemoveShards(int amount)
    {
        int newAmount = GameManager.instance.SubtractShard(amount);
        UIShards.SetText(newAmount.ToString());
    }

    public void Pause()
    {
        // Pause is refused after game over, so Escape cannot cover the death screen; Resume has no
        // such check.
        if (!GameManager.instance.gameOver)
        {
            GameManager.instance.gamePaused = true;
            pauseMenu.gameObject.SetActive(true);
            Time.timeScale = 0f;    
        }
        

    }

    public void Resume()
    {
        GameManager.instance.gamePaused = false;
        pauseMenu.gameObject.SetActive(false);
        Time.timeScale = 1f;
    }


    public void ShowDeathMenu()
    {
        //fade in lost ui, do deathMenu when done
        deathMenuButtons.localScale = Vector3.zero;
        
        deathText.color = new Color(0, 0, 0, 0);
        deathPanel.color = new Color(0, 0, 0, 0);
        deathMenu.gameObject.SetActive(true);

        Sequence s = DOTween.Sequence();
        // Unscaled update lets the whole sequence play while timeScale is 0, which is set at the
        // end of this method.
        s.SetUpdate(true);
        // From() makes the menu fade in from transparent to its current color over 4 seconds.
        s.Append(deathMenu.DOColor(new Color(0, 0, 0, 0), 4).From().SetUpdate(true));
        // The timeline starts at 0 with the 2-second panel tween, runs the text pop and red fade
        // at 0.2 s, and scales the buttons up from zero over 0.5 s at 1.2 s.
        s.Insert(0, deathPanel.DOColor(new Color(0, 0, 0, 8), 2).SetUpdate(true));
        s.Insert(0.2f, deathText.rectTransform.DOScale(0, 0.3f)
            .From()); //initial death text animation (scales from 0->1)
        s.Insert(0.2f, deathText.DOColor(new Color(1, 0, 0, 1f), 1f).SetUpdate(true));
        s.Insert(1.2f, deathMenuButtons.DOScale(1, 0.5f).SetUpdate(true));

        s.Play();


        //we want to do the above animations with paused time -1 our TimeScale = 0
        //need to pause timeScale when showing deathMenu and reset when closing,
        //but set so the animation will still play

        GameManager.instance.gamePaused = true;
        Time.timeScale = 0f;
    }

    public void RestartLevel()
    {
        
        // Time must be running again before GameManager reloads the level.
        GameManager.instance.gamePaused = false;
        Time.timeScale = 1f;
        
        GameManager.instance.RestartLevel();
    }

    public void MainMenu()
    {
        GameManager.instance.gamePaused = false;
        // gameOver is also cleared here, so the next scene starts with the pause menu usable
        // again.
        GameManager.instance.gameOver = false;
        Time.timeScale = 1f;
        SceneManager.LoadScene("MainMenu");
    }
    
    public void QuitGame()
    {
        GameManager.instance.QuitGame();
    }
}
