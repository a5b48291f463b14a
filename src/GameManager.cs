/*
 * Keeps one manager alive across scene loads. It holds shard and death counts in memory, loads
 * them from a JSON file under the persistent data path on Awake, and writes them back when the
 * player dies, the level restarts or the game quits. Other scripts reach it through the static
 * instance.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    private SaveData runtimeSaveData;
    public bool gameOver;
    public bool gamePaused;

    private const string fileName = "save.data";

    private void Awake()
    {
        // The first manager to wake becomes the instance and survives scene changes; any later
        // copy destroys its own object.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        runtimeSaveData = LoadGame();

        RenderSettings.ambientLight = new Color(0, 0, 0);
    }

    private void Update()
    {
    }

    public int AddShard(int amount)
    {
        runtimeSaveData.shards += amount;
        return runtimeSaveData.shards;
    }

    public int GetShardCount()
    {
        return runtimeSaveData.shards;
    }

    public int GetDeathCount()
    {
        return runtimeSaveData.deaths;
    }

    public int SubtractShard(int amount)
    {
        runtimeSaveData.shards -= amount;
        // Clamping keeps the count from going negative: with 3 shards, subtracting 5 leaves 0.
        runtimeSaveData.shards = Mathf.Clamp(runtimeSaveData.shards, 0, int.MaxValue);

        return runtimeSaveData.shards;
    }

    public void RestartLevel()
    {
        SaveGame();
        gameOver = false;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    public void QuitGame()
    {
        SaveGame();
        Application.Quit();
    }


    private void SaveGame()
    {
        // FileMode.Create overwrites any existing file, so each save fully replaces the previous
        // record.
        FileStream filestream = new FileStream(Application.persistentDataPath + "/" + fileName, FileMode.Create);

        SaveData currentSaveData = new SaveData(runtimeSaveData.shards, runtimeSaveData.deaths);
        StreamWriter writer = new StreamWriter(filestream);
        writer.Write(JsonUtility.ToJson(currentSaveData));
        Debug.Log("game saved");
        writer.Close();
    }

    private SaveData LoadGame()
    {
        string filePath = Application.persistentDataPath + "/" + fileName;
        if (File.Exists(filePath))
        {
            FileStream filestream = new FileStream(filePath, FileMode.Open);
            StreamReader reader = new StreamReader(filestream);
            SaveData data = new SaveData(0, 0);
            try
            {
                // FromJsonOverwrite fills the preset zeros, so fields missing from the file stay
                // 0; malformed JSON throws ArgumentException and falls back to a fresh zeroed
                // record.
                JsonUtility.FromJsonOverwrite(reader.ReadToEnd(), data);
            }
            catch (System.ArgumentException)
            {
                data = new SaveData(0, 0);
            }

            reader.Close();

            Debug.Log("loaded save, shardCount = " + data.shards);

            return data;
        }
        else
        {
            Debug.Log("Save file not found in " + filePath + ". Creating new save data");
            return new SaveData(0, 0);
        }
    }

    public void PlayerDeath()
    {
        gameOver = true;
        // The count goes up before SaveGame, so each death reaches disk at once.
        runtimeSaveData.deaths += 1;

        SaveGame();
    }

    [System.Serializable]
    class SaveData
    {
        public int shards;
        public int deaths;

        public SaveData(int shardCount, int deathCount)
        {
            shards = shardCount;
            deaths = deathCount;
        }
    }
}
