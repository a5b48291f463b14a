/*
 * Loads WinScene when an object tagged Player enters this object's 2D trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WinCollisionTrigger : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    { 
        if (collision.gameObject.CompareTag("Player"))
            SceneManager.LoadScene("WinScene");
    }
}
