/*
 * Drives a flying enemy with a steady sideways force. It reverses when a short ray in its travel
 * direction hits the Ground layer and, if canCharge is set, lunges at the player at timed
 * intervals. Update runs the wall check and charging, FixedUpdate applies the drive force, and
 * Turn flips the shared horizontalDirection. Colliding with it kills the player.
 */
using UnityEngine;

public class EnemyFlier : MonoBehaviour
{
    [Header("References")]
    public Transform wallDetector;
    [Header("General")]
    public float horizontalForce;
    [Header("Charge")]
    public bool canCharge;
    public float chargeDistance;
    public float chargeForce;
    public float chargeInterval;

    float lastCharge;
    GameObject target;
    Rigidbody2D rb;
    /// <summary>
    /// Either +1 (right) or -1 (left); this value scales both the drive force and the wall ray's
    /// direction.
    /// </summary>
    private int horizontalDirection = 1;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }


    void Update()
    {
        CheckWall();
        if (canCharge)
        {
            Charge();
        }
    }

    private void FixedUpdate()
    {
        rb.AddForce(Vector2.right * horizontalForce * horizontalDirection);
    }

    void StopVelocity()
    {
        rb.velocity = Vector3.zero;
        rb.angularVelocity = 0;
    }

    void Turn()
    {
        StopVelocity();
        if (horizontalDirection == 1) // if we're going to the right
        {
            horizontalDirection = -1; // now we'll go to the left
            transform.eulerAngles = new Vector3(0, -180, 0); // and we'll change our sprite so it faces the left
        }
        else
        {
            horizontalDirection = 1; // else if we're going to the left, now we'll go to the right
            transform.eulerAngles = new Vector3(0, 0, 0); // and change our sprite back so it faces the right
        }
    }

    void CheckWall()
    {
        int layerMask = LayerMask.GetMask("Ground");

        // The ray is only 0.01 units long, so the enemy turns only when a wall is right at the
        // detector.
        RaycastHit2D wallInfo = Physics2D.Raycast(wallDetector.position, Vector2.right * horizontalDirection, 0.01f, layerMask);

        if (wallInfo.collider)
        {
            Turn();
        }
    }


    void Charge()
    {
        // Example: with chargeInterval 2 and a charge at t=10, the next charge can fire only after
        // t=12.
        if (lastCharge + chargeInterval < Time.time)
        {
            if (!target)
            {
                target = GameObject.FindGameObjectWithTag("Player");
            }

            if (target && (Vector2.Distance(transform.position, target.transform.position)) < chargeDistance)
            {
                AudioManager.instance.PlaySound("MonsterScream2");
                lastCharge = Time.time;
                // Clearing velocity first keeps the lunge separate from earlier drift, and
                // normalizing the offset gives the same impulse at any distance.
                StopVelocity();
                rb.AddForce(Vector3.Normalize(target.transform.position - transform.position) * chargeForce, ForceMode2D.Impulse);
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            collision.gameObject.GetComponent<PlayerController>().PlayerDeathEvent();
        }
    }
}
