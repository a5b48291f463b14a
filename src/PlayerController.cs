using DG.Tweening;
using UnityEngine;

// Ensure attached player has the respective components, namely a rigidbody and collider
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(CapsuleCollider2D))]
public class PlayerController : MonoBehaviour
{
    [SerializeField] private float jumpForce = 400f;                            // Amount of force added when the player jumps.
    [SerializeField] private float runSpeed = 20.0f;                            // Player's horizontal movement
    [SerializeField] private float verticalSpeed = 20.0f;                       // Player's vertical movement
    [Range(0, .3f)][SerializeField] private float movementSmoothing = .05f;     // How much to smooth out the movement of the player
    [SerializeField] private bool airControl = false;                           // Whether or not a player can steer while jumping
    [SerializeField] private LayerMask whatIsGround;                            // A mask determining what is ground to the character
    [SerializeField] private Transform groundCheck;                             // A position marking where to check if the player is grounded.

    const float groundedRadius = .2f; // Radius of the overlap circle to determine if grounded
    private bool grounded;              // Whether or not the player is grounded.
    private Rigidbody2D rb;

    private bool facingRight = true; // For determining which way the player is currently facing.
    private Vector3 velocity = Vector3.zero;

    private float horizontalMov;
    private float verticalMov;
    private bool jump = false;

    public bool swinging = false;
    public bool canMove = true;
    public bool canJump = true;

    CapsuleCollider2D capsuleCollider;

    /// <summary>
    /// These are landing speeds along y, where negative means falling. Below -30 kills, between -30
    /// and -20 hurts, and anything slower only plays a sound. For example, landing at -25 hurts.
    /// </summary>
    private const float hurtFallVelocity = -20f;
    private const float deathFallVelocity = -30f;

    public Animator anim;

    [Header("Events")]
    [Space]
    private float defaultRunSpeed;

    private Tweener slowDownTweener;

    private void Awake()
    {
        // The Animator sits on a child object, not on this one.
        anim = GetComponentInChildren<Animator>();
    }


    private void Start()
    {
        // Restore target for DamagedSlowDown's tween.
        defaultRunSpeed = runSpeed;       
        rb = GetComponent<Rigidbody2D>();
    }

    private void Update()
    {
        // Move the player according to the built in controls
        if (!swinging)
        {
            horizontalMov = Input.GetAxisRaw("Horizontal") * runSpeed;

        }
        else
        {
            horizontalMov = 0;
        }

        verticalMov = Input.GetAxisRaw("Vertical") * verticalSpeed;

        // Jump input
        if (Input.GetButtonDown("Jump") && canJump)
        {
            // Latched here because a press can come between physics steps. FixedUpdate consumes
            // it.
            jump = true;
        }
    }

    private void FixedUpdate()
    {

        // Handle horizontal movement
        HorizontalMove(horizontalMov * Time.fixedDeltaTime);
        
        // Check if the player is grounded
        bool wasGrounded = grounded;
        // Re-derived every step, and wasGrounded keeps the old value, so the landing branch only
        // fires on the step the player goes from air to ground.
        grounded = false;

        // Check if the player is grounded using an overlap circle
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(groundCheck.position, groundedRadius, whatIsGround);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            // Skips the player's own collider in case it is on a ground layer.
            if (hitColliders[i].gameObject != gameObject)
            {
                grounded = true;
                if (!wasGrounded)
                {
                    if (rb.velocity.y < deathFallVelocity)
                    {
                        Debug.Log("I'm dead");
                        AudioManager.instance.PlaySound("LandingSplat");
                        PlayerDeathEvent();
                    }
                    else if (rb.velocity.y < hurtFallVelocity)
                    {
                        canMove = false;
                        anim.SetBool("Hurt", true);

                        AudioManager.instance.PlaySound("LandingCripple");
                        DamagedSlowDown();
                    }
                    else
                        AudioManager.instance.PlaySound("LandingSound");
                }
                break;
            }
        }
        
        // Handle jump
        if (jump)
        {
            // Runs after the ground check, so Jump sees this step's grounded value.
            Jump();
        }
        // Cleared even if Jump did nothing, so a press made while airborne is dropped.
        jump = false;

        if (swinging)
        {
            // Check if the player is not on the ground before deciding whether or not the animation should be in grounded mode or not
            // This stops the bug where the player will look like they're in a grounded position whilst swinging
            RaycastHit2D leftCheck = Physics2D.Raycast(transform.position, Vector2.left, 0.4f, LayerMask.GetMask("Ground"));
            RaycastHit2D rightCheck = Physics2D.Raycast(transform.position, Vector2.right, 0.4f, LayerMask.GetMask("Ground"));

            if (leftCheck.collider != null || rightCheck.collider != null)
                anim.SetBool("Grounded", false);
            else
                anim.SetBool("Grounded", grounded);
        }
        else
            // Always update animator Grounded parameter
            anim.SetBool("Grounded", grounded);
    }

    private void HorizontalMove(float move)
    {
        // Only control the player if grounded or airControl is turned on
        if (grounded || airControl)
        {
            // If the player is not grappling toward a grapple point
            if (!swinging)
            {

                // Calculate target velocity
                Vector3 targetVelocity = new Vector2(move * 10f, rb.velocity.y);

                // Only the x target is zeroed, so gravity still acts while the player can't move.
                if (!canMove)
                    targetVelocity = new Vector2(0, rb.velocity.y);

                // Smoothly adjust velocity
                rb.velocity = Vector3.SmoothDamp(rb.velocity, targetVelocity, ref velocity, movementSmoothing);

                anim.SetFloat("HorizontalSpeed", Mathf.Abs(rb.velocity.x));
                anim.SetFloat("VerticalSpeed", rb.velocity.y);

                // Flip the player sprite based on movement direction
                if (move > 0 && !facingRight)
                {
                    Flip(); // Move right, flip sprite
                }
                else if (move < 0 && facingRight)
                {
                    Flip(); // Move left, flip sprite
                }
            }            
        }
    }

    private void Jump()
    {
        if (grounded)
        {
            AudioManager.instance.PlaySound("Jump");

            // Cleared so the animator gets Grounded false on the same step as the jump.
            grounded = false;
            rb.AddForce(new Vector2(0, jumpForce));
        }
    }

    public void Flip()
    {
        facingRight = !facingRight;

        Vector3 scale = transform.localScale;
        // Mirroring the x scale also flips child sprites and the groundCheck position.
        scale.x *= -1;
        transform.localScale = scale;
    }

    public bool IsGrounded()
    {
        return grounded;
    }

    public void PlayerDeathEvent()
    {
        AudioManager.instance.PlaySound("LandingSplat");
        GameManager.instance.PlayerDeath();
        UIManager.instance.ShowDeathMenu();
    }

    void DamagedSlowDown()
    {
        CameraShake.instance.ShakeCamera(0.8f, 0.2f);

        canJump = false;

        // Stop the player, then gradually restore the run speed over time
        runSpeed = 0;
        rb.velocity = new Vector2(0, rb.velocity.y);


        // canMove and canJump stay false until this 1-second tween completes.
        DOTween.To(() => runSpeed, x => runSpeed = x, defaultRunSpeed, 1f) // Duration of 1 second
                    .OnComplete(AllowJump);
    }

    void AllowJump()
    {
        // Allow the player to move and jump again
        canMove = true;
        anim.SetBool("Hurt", false);
        canJump = true;
    }
}
