/*
 * Starts the "MainLoop" music and provides menu actions: loading a scene by build index, loading
 * "Level_01" asynchronously through a coroutine, and quitting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public Image logo;

    void Start()
    {
        AudioManager.instance.PlayMusic("MainLoop");
    }

    private void Update()
    {
    }

    public void LoadByIndex(int sceneIndex)
    {
        SceneManager.LoadScene(sceneIndex);
    }

    IEnumerator LoadNewScene(string sceneName)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);
        // Yielding once per frame lets frames keep running while Level_01 loads in the background.
        while (!asyncLoad.isDone)
        {
            yield return 0;
        }
    }

    public void StartGame()
    {
        StartCoroutine(LoadNewScene("Level_01"));
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
