/*
 * Calls PlayerDeathEvent on an object tagged Player that touches this object, through either a
 * solid collision or a trigger overlap; that object must carry a PlayerController.
 */
using UnityEngine;

public class DamageHitBox : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            collision.gameObject.GetComponent<PlayerController>().PlayerDeathEvent();
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            collision.gameObject.GetComponent<PlayerController>().PlayerDeathEvent();
        }
    }
}
