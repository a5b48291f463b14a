using System;
using UnityEngine;

/// <summary>
/// Persistent singleton that plays the scene's named sounds: effects once on one source, music looping on
/// another.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public Sound[] sounds;

    private AudioSource soundSource;
    private AudioSource musicSource;

    [Serializable]
    public struct Sound
    {
        public string name;
        public AudioClip clip;
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        soundSource = gameObject.AddComponent<AudioSource>();
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
    }

    public void PlaySound(string name)
    {
        AudioClip clip = FindClip(name);
        if (clip != null)
            soundSource.PlayOneShot(clip);
    }

    public void PlayMusic(string name)
    {
        AudioClip clip = FindClip(name);
        if (clip != null)
        {
            musicSource.clip = clip;
            musicSource.Play();
        }
    }

    private AudioClip FindClip(string name)
    {
        foreach (Sound sound in sounds)
        {
            if (sound.name == name)
                return sound.clip;
        }
        Debug.Log("Sound not found: " + name);
        return null;
    }
}
