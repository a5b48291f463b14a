/*
 * Handles a thrown shard's Rigidbody2D: Throw plays a throw sound and applies one force, and each
 * physics step a small ground check finds the first touchdown and plays an impact sound on a fast
 * landing. Awake must run before Throw, since it caches the body.
 */
using UnityEngine;

public class ThrowableShard : MonoBehaviour
{

    bool grounded;
    [SerializeField] private LayerMask whatIsGround;
    
    private const float destroyFallVelocity = -25;

    private Rigidbody2D rb;

    public void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    public void Throw(Vector2 force)
    {
        AudioManager.instance.PlaySound("ShardThrow");
        rb.AddForce(force);
    }


    private void FixedUpdate()
    {
        bool wasGrounded = grounded;
        grounded = false;
       
        // A 0.25-radius circle at the shard's pivot; the shard's own collider is skipped, so only
        // other colliders on whatIsGround count as ground.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, .25f, whatIsGround);
        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].gameObject != gameObject)
            {

                grounded = true;
                // Only the step that goes from airborne to touching counts as a landing, so a
                // shard resting on the ground does not replay the sound.
                if (!wasGrounded)
                {
                    if (rb.velocity.y < destroyFallVelocity)
                    {

                        Debug.Log("Shard destroyed");

                        
                    }

                    // The speed threshold of 2 keeps slow touchdowns silent.
                    if (rb.velocity.magnitude > 2)
                    {
                        print("shard impact");
                        AudioManager.instance.PlaySound("ShardImpact");
                    }
                }
                break;
            }

            
        }
    }
}
