/*
 * A configurable enemy whose inspector flags enable behaviours: walking with a constant force,
 * turning at ledges and walls, shooting, ground or air charges, an ambush, and flapping upward.
 * Update runs the checks and timed actions each frame. FixedUpdate applies the walking force
 * unless an ambush is still pending. hDirection, set by Turn, steers the movement, raycasts and
 * charges. Each timed action compares its last-use time plus its interval with Time.time.
 */
using UnityEngine;

public class EnemyMain : MonoBehaviour
{
    [Header("References")]
    public Transform groundDetection;
    public Transform wallDetection;
    public GameObject projectile;
    public ParticleSystem myParticles;

    [Header("General")]
    public bool canFall;
    public float moveSpeed;
    public bool isFlier;

    [Header("Charge")]
    public bool canLandCharge;
    public bool canAirCharge;
    public float chargeForce;
    public float chargeInterval;
    public float chargeDistance;

    [Header("Ambush")]
    public bool canAmbush;
    public float ambushDistance;

    [Header("Shoot")]
    public bool canShoot;
    public float shootInterval;

    [Header("Flap")]
    public bool canFlap;
    public float flapForce;
    public float flapInterval;
    float lastFlap;

    Rigidbody2D rb;
    /// <summary>
    /// movingRight and hDirection hold the same facing in two forms, and Turn keeps them in step.
    /// </summary>
    private bool movingRight = true;
    private int hDirection = 1;
    float lastCharge;
    float lastShot;
    float lastAmbush;
    GameObject target;
    bool haveAmbushed;
    Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        // Charges wait a full chargeInterval after spawning, because lastCharge starts at spawn
        // time; shots and flaps start from 0 and get no such delay.
        lastCharge = Time.time;
        anim = GetComponentInChildren<Animator>();
        anim.SetTrigger("Walk");
    }

    // Update is called once per frame
    void Update()
    {
        // Ledge checks run only when vertical velocity is exactly zero, so a falling or flapping
        // enemy does not turn in mid-air.
        if (rb.velocity.y == 0 && !canFall)
        {
            CheckForGround();
        }
        CheckForWall();

        if (canShoot)
        {
            Shoot();
        }
        if (canLandCharge)
        {
            LandCharge();
        }
        if (canAirCharge)
        {
            AirCharge();
        }

        if (canAmbush)
        {
            Ambush();
        }

        if (canFlap && lastFlap + flapInterval < Time.time)
        {
            lastFlap = Time.time;
            rb.AddForce(Vector2.up * flapForce, ForceMode2D.Impulse);
        }

        if (!target)
        {
            target = GameObject.FindGameObjectWithTag("Player");
        }
        // Within 5 units the animator's Charge flag is set, whether or not a charge actually
        // fires. With no player it is cleared.
        if(target && Vector2.Distance(transform.position, target.transform.position) < 5)
        {
            anim.SetBool("Charge", true);
        }
        else
        {
            anim.SetBool("Charge", false);
        }

    }

    // Update only runs as often as the frame rates
    // FixedUpdate runs at (usually) 50 frames per second, to have consistant results with physics calulcations

    // Update is called fixed intervals
    private void FixedUpdate()
    {
        // While canAmbush is true the enemy stays put; Ambush clears the flag, so walking begins
        // only after the ambush fires.
        if (!canAmbush)
        {
            rb.AddForce(Vector2.right * moveSpeed * hDirection);
        }
    }

    void Ambush()
    {
        if (!haveAmbushed)
        {
            if (!target)
            {
                target = GameObject.FindGameObjectWithTag("Player");
            }

            if (target && (Vector2.Distance(transform.position, target.transform.position)) < ambushDistance)
            {
                AudioManager.instance.PlaySound("MonsterScream");
                Instantiate(myParticles, transform.position, Quaternion.identity);

                haveAmbushed = true;
                canAmbush = false;
                transform.Translate(Vector2.up * 2);
            }
        }
    }

    void Shoot()
    {
        if (lastShot + shootInterval < Time.time)
        {
            lastShot = Time.time;
            // The fireball spawns one unit above the enemy. Its velocity is 10 along the enemy's
            // local up axis, which stays world-up under the 0 or -180 Y rotations that Turn uses.
            // It is destroyed after 5 seconds.
            GameObject newFireball = Instantiate(projectile, transform.position + new Vector3(0, 1f, 0), transform.rotation);
            newFireball.GetComponent<Rigidbody2D>().velocity = transform.TransformDirection(Vector2.up * 10);
            Destroy(newFireball, 5);
        }
    }


    void AirCharge()
    {
        if (lastCharge + chargeInterval < Time.time)
        {
            if (!target)
            {
                target = GameObject.FindGameObjectWithTag("Player");
            }

            if (target && (Vector2.Distance(transform.position, target.transform.position)) < chargeDistance)
            {
                AudioManager.instance.PlaySound("MonsterScream");
                lastCharge = Time.time;
                // The offset is not normalized, so the impulse grows with distance: an offset of
                // (3,4) gives 5 × chargeForce.
                rb.AddForce((target.transform.position - transform.position) * chargeForce, ForceMode2D.Impulse);
            }
        }
    }

    void LandCharge()
    {
        if (lastCharge + chargeInterval < Time.time)
        {
            Debug.DrawRay(wallDetection.position, Vector2.right * chargeForce * hDirection, Color.red);
            // The ray has no layer mask and reports the first collider it meets, so anything
            // between the enemy and the player blocks the charge.
            RaycastHit2D targetInfo = Physics2D.Raycast(wallDetection.position, Vector2.right * hDirection, chargeDistance);

            if (targetInfo.collider && targetInfo.collider.gameObject.tag == "Player")
            {
                AudioManager.instance.PlaySound("MonsterScream");
                lastCharge = Time.time;
                rb.AddForce(Vector2.right * chargeForce * hDirection, ForceMode2D.Impulse);
            }
        }
    }
    void Turn()
    {
        if (movingRight)
        {
            movingRight = false;
            transform.eulerAngles = new Vector3(0, -180, 0);
        }
        else
        {
            transform.eulerAngles = new Vector3(0, 0, 0);
            movingRight = true;
        }

        if(movingRight)
        {
            hDirection = 1;
        }
        else
        {
            hDirection = -1;
        }
        // Turning zeroes velocity, so the walking force restarts from rest in the new direction.
        rb.velocity = Vector3.zero;
        rb.angularVelocity = 0;
    }

    void CheckForGround()
    {
        int layerMask = LayerMask.GetMask("Ground");

        // The ray reaches 1 unit down; no hit means there is no ground ahead, and the enemy turns.
        RaycastHit2D groundInfo = Physics2D.Raycast(groundDetection.position, Vector2.down, 1f, layerMask);

        if (!groundInfo.collider)
        {
            Turn();
        }
    }

    void CheckForWall()
    {
        int layerMask = LayerMask.GetMask("Ground");

        RaycastHit2D wallInfo = Physics2D.Raycast(wallDetection.position, Vector2.right * hDirection, 0.01f, layerMask);

        if (wallInfo.collider)
        {
            Turn();
        }
    }
}
