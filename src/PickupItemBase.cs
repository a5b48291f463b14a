using UnityEngine;

// Ensure all pickup items have a CircleCollider2D component to detect trigger events
[RequireComponent(typeof(CircleCollider2D))]
public abstract class PickupItemBase : MonoBehaviour
{
    protected bool pickedUp;
    protected Transform player;

    // Virtual method to be overridden by derived classes for specific pick-up functionalities
    protected virtual void OnPickUp()
    {
        // Later triggers are ignored once this is set.
        pickedUp = true;
    }

    // Called when the player collides with the pick-up item
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Check if the colliding object has the tag "Player" and if the item has not been picked up yet
        if (collision.CompareTag("Player") && !pickedUp)
        {
            // Must be assigned before OnPickUp, because derived classes move toward it.
            player = collision.transform;
            OnPickUp();
        }
    }
}
