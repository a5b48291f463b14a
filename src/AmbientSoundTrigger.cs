/*
 * Plays the assigned clip once through this object's AudioSource the first time an object tagged
 * Player enters its 2D trigger; later entries stay silent.
 */
using UnityEngine;

public class AmbientSoundTrigger : MonoBehaviour
{
    AudioSource soundSource;

    public AudioClip ambientSound;
    bool played;

    void Start()
    {
        soundSource = GetComponent<AudioSource>();
    }

    private void Update()
    {

    }


    private void OnTriggerEnter2D(Collider2D collision)
    {

        if (collision.gameObject.tag == "Player")
        {
            if (played == false)
            {
                soundSource.PlayOneShot(ambientSound);
            }
            played = true;
        }

    }
}
