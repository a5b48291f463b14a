/*
 * A grappling rope for a player object that has a Rigidbody2D. A mouse click fires the rope in one
 * of three attach modes, and a second click releases it. While attached, a SpringJoint2D on the
 * player does the physics pull, and a chain of Verlet points pinned between the anchor and the
 * player is simulated in FixedUpdate and drawn through the LineRenderer in Update. isAttached
 * gates simulation and drawing, isThrowing blocks new shots while the throw animation plays, and
 * rappelling switches to a straight line and rebuilds the chain when input stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class VerletRope : MonoBehaviour
{	//player gameobject with rope SCRIPT  attached MUST HAVE RIGIDBODY ATTACHED
	public GameObject player;
	public ParticleSystem ropeParticles;
    public Vector2 connectedPos;
	public struct RopeSegment
	{
		/// <summary>
		/// posNow and posOld together hold the point's velocity implicitly, as their difference; a
		/// new segment starts at rest.
		/// </summary>
		public Vector2 posNow;
		public Vector2 posOld;

		public RopeSegment(Vector2 pos)
		{
			posNow = pos;
			posOld = pos;
		}
	}

    SpringJoint2D ropeJoint;

    [Range(1, 5)]
    public int looseness = 1;
    public int minLength = 1;
    public int maxLength = 50;
    public LayerMask ropeCollisionLayer;

	List<RopeSegment> ropeSegments = new List<RopeSegment>();
    /// <summary>
    /// Each segment's rest length; the constraint pass pulls neighbouring points toward this
    /// spacing.
    /// </summary>
    float ropeSegLen = 0.25f;
    /// <summary>
    /// Attaching sets it to the whole joint distance times (3 + looseness). For example, a distance
    /// of 6.7 with looseness 1 gives 6 * 4 = 24 segments of 0.25, about as long as the joint. Higher
    /// looseness adds slack.
    /// </summary>
    int segmentCount = 10;
    float lineWidth = 0.1f;

	LineRenderer lineRenderer;

    /// <summary>
    /// Created in Start only when drawReticleAroundTarget is set, so it can stay null.
    /// </summary>
    SpriteRenderer reticleObj;
	bool isAttached = false;
    bool isThrowing = false;

    public ReticleSettings reticle;
    public AttachMode attachMode = AttachMode.FireMouseDirection;
    public ThrowSettings throwSettings;
    public RappelSettings rappelSettings;

  
    public enum AttachMode
    {
        FireMouseDirection, AttachToTargetPosition, AttachToMousePosition
    }

    [Serializable]
    public struct RappelSettings
    {
        public bool canRappel;
        public float rappelSpeed;
    }

    [Serializable]
    public struct ReticleSettings
    {
        public bool drawReticleAroundTarget;
        public Sprite reticleSprite;
        public float reticleDistance;
        public float reticleSize;
        public bool useConstraints;
        public float angleMin;
        public float angleMax;
    }

    [Serializable]
    public struct ThrowSettings
    {
        public bool throwBeforeAttach;
        public bool throwHasGravity;
        public float gravityAmount;
        public float throwReachTime;  
    }

    void Start()
	{
		lineRenderer = this.GetComponent<LineRenderer>();

        if (reticle.drawReticleAroundTarget)
        {
            GameObject obj = new GameObject("reticle");
            reticleObj = obj.AddComponent<SpriteRenderer>();
            reticleObj.sprite = reticle.reticleSprite;
            reticleObj.sortingLayerName = "Items";
            reticleObj.transform.localScale = new Vector2(reticle.reticleSize, reticle.reticleSize);
        }
	}

	void Update()
	{
		TrackInput();
		DrawRope();
	}

	void FixedUpdate()
	{
		Simulate();
    }


    /// <summary>
    /// FireMouseDirection raycasts up to maxLength and only animates a throw if something on
    /// ropeCollisionLayer is hit. The other modes attach at once, at connectedPos with maxLength,
    /// or at the mouse point with the distance truncated to an int.
    /// </summary>
    private void FireRope(Vector2 direction)
    {
        if (player == null) return;
        switch (attachMode)
        {
            case AttachMode.FireMouseDirection:
                RaycastHit2D hit = Physics2D.Raycast(player.transform.position, direction, maxLength, ropeCollisionLayer);
                if (hit.collider == null)
                    return;
                StartCoroutine(RopeFly(hit.point));
                break;
            case AttachMode.AttachToTargetPosition:
                AttachRope(connectedPos, maxLength);
                break;
            case AttachMode.AttachToMousePosition:
                AttachRope(Camera.main.ScreenToWorldPoint(Input.mousePosition), (int)Vector2.Distance(player.transform.position, Camera.main.ScreenToWorldPoint(Input.mousePosition)));
                break;
        }
    }

    /// <summary>
    /// A coroutine that animates the rope tip from the player toward hitPos over throwReachTime and
    /// then attaches. With gravity, the target sinks by gravityAmount per second, so with gravity 2
    /// and a reach time of 0.5 it ends about 1 unit lower. A reach time of 0 or less skips the loop
    /// and attaches at once.
    /// </summary>
    IEnumerator RopeFly(Vector2 hitPos)
    {
        isThrowing = true;
        float gravity = 0;
        if (throwSettings.throwHasGravity)
        {
            gravity = throwSettings.gravityAmount;
        }

        float t = 0f;
        float elapsedTime = 0f;
        Vector2 newPos = player.transform.position;
        while (elapsedTime < throwSettings.throwReachTime)
        {
            hitPos.y -= gravity * Time.deltaTime;
            t = elapsedTime / throwSettings.throwReachTime;
            // The lerp restarts from the player's current position each frame, so the drawn rope
            // follows a moving player.
            newPos = Vector2.Lerp(player.transform.position, hitPos, t);
            lineRenderer.startWidth = lineWidth;
            lineRenderer.endWidth = lineWidth;
            lineRenderer.positionCount = 2;
            lineRenderer.SetPosition(0, player.transform.position);
            lineRenderer.SetPosition(1, newPos);
            
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        isThrowing = false;
        CameraShake.instance.ShakeCamera(0.8f, 0.2f);
        // The joint length is the truncated distance, so 6.7 becomes 6, which pulls the player
        // slightly toward the anchor.
        AttachRope(hitPos, (int)Vector2.Distance(player.transform.position, hitPos));
    }

    /// <summary>
    /// Adds a SpringJoint2D to the player the first time and reuses it later. A positive ropeLength
    /// fixes the joint distance. Segments are then laid from the anchor toward the player at 0.25
    /// spacing. Example: distance 10 with looseness 2 gives 10 * 5 = 50 points. Segments are
    /// appended, so callers clear the list first, as DetachRope and Rappel do.
    /// </summary>
    void AttachRope(Vector2 pos, float ropeLength = 0)
    {
        Vector2 firstPos = pos;
        connectedPos = firstPos;
        if (player.GetComponent<SpringJoint2D>() == null)
        {
            ropeJoint = player.AddComponent<SpringJoint2D>();
            ropeJoint.enableCollision = true;
            if (ropeLength > 0)
            {
                ropeJoint.autoConfigureDistance = false;
                ropeJoint.distance = ropeLength;
            }
            ropeJoint.connectedAnchor = pos;
            ropeJoint.autoConfigureDistance = false;
            ropeJoint.dampingRatio = 2f;
            ropeJoint.frequency = 3f;
            segmentCount = (int)ropeJoint.distance * (3 + looseness);
        }
        else
        {
            ropeJoint.autoConfigureDistance = true;
            if (ropeLength > 0)
            {
                ropeJoint.autoConfigureDistance = false;
                ropeJoint.distance = ropeLength;
            }
            ropeJoint.connectedAnchor = pos;
            ropeJoint.autoConfigureDistance = false;
            ropeJoint.enabled = true;
            segmentCount = (int)ropeJoint.distance * (3 + looseness);
        }
        Vector2 ropeDirection = (pos - (Vector2)player.transform.position).normalized;

        for (int i = 0; i < segmentCount; i++)
        {
            ropeSegments.Add(new RopeSegment(firstPos));
            firstPos -= ropeDirection * ropeSegLen;
        }
        connectedPos = pos;
        isAttached = true;
        // The player's swinging flag follows the attach state; DetachRope clears it.
        player.GetComponent<PlayerController>().swinging = true;
        ropeParticles.transform.position = connectedPos;
        ropeParticles.Play();
    }

    /// <summary>
    /// The joint is only disabled, not removed, so the next AttachRope takes the reuse branch.
    /// </summary>
    void DetachRope()
    {
        if (ropeJoint != null)
        {
            ropeJoint.enabled = false;
        }
        isAttached = false;
        player.GetComponent<PlayerController>().swinging = false;
        lineRenderer.positionCount = 0;
        ropeSegments.Clear();
    }
    
    /// <summary>
    /// While vertical input is held, the Verlet chain is dropped and a straight line is drawn to
    /// the anchor. The joint shortens for up input and lengthens for down input, within
    /// minLength..maxLength. Example: rappelSpeed 5 over a 1/60 s frame holding up shortens it by
    /// about 0.083. On release, isAttached is false, so the rope is rebuilt at the new length.
    /// </summary>
    void Rappel()
    {
        if (rappelSettings.canRappel)
        {
            if (ropeJoint != null && ropeJoint.enabled == true)
            {
                
                float verticalInput = Input.GetAxisRaw("Vertical");
                if (Mathf.Abs(verticalInput) > 0)
                {
                    isAttached = false;
                    
                    ropeSegments.Clear();
                    lineRenderer.positionCount = 2;
                    lineRenderer.SetPosition(0, player.transform.position);
                    lineRenderer.SetPosition(1, ropeJoint.connectedAnchor);
                    
                    ropeJoint.distance -= verticalInput * rappelSettings.rappelSpeed * Time.deltaTime;  
                    ropeJoint.distance = Mathf.Clamp(ropeJoint.distance, minLength, maxLength);
                }
                else if (!isAttached)
                {
                    if (ropeJoint != null && ropeJoint.enabled == true)
                    {
                        AttachRope(ropeJoint.connectedAnchor, ropeJoint.distance);
                    }
                }
            }
        }
    }
    
    void TrackInput()
    {
        Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        DrawReticle(mousePos - new Vector2(player.transform.position.x, player.transform.position.y));
        Rappel();
        
        // Firing needs no live rope, no throw in progress and no enabled joint. The return keeps
        // the same click from reaching the detach check below, which would otherwise release a
        // rope attached instantly in the same frame.
        if (Input.GetMouseButtonDown(0) && !isAttached && !isThrowing)
        {
            if (ropeJoint == null || ropeJoint != null && !ropeJoint.enabled)
            {
                if (player == null) return;
                FireRope(mousePos - new Vector2(player.transform.position.x, player.transform.position.y));
                return;
            }
        }
        
        // Any later click releases an attached rope, or an enabled joint left by rappelling.
        if (Input.GetMouseButtonDown(0))
        {
            if (isAttached || ropeJoint != null && ropeJoint.enabled == true)
            {
                DetachRope();
            }
        }
    }

    /// <summary>
    /// The reticle turns green when a ray along the aim within maxLength would hit the rope layer
    /// and red otherwise, and sits reticleDistance from the player along the aim.
    /// </summary>
    private void DrawReticle(Vector2 aimDir)
    {
        if (reticle.drawReticleAroundTarget && reticleObj != null)
        {
            RaycastHit2D colliderInAim = Physics2D.Raycast(player.transform.position, aimDir, maxLength, ropeCollisionLayer);
            if (colliderInAim.collider != null)
            {
                reticleObj.color = Color.green;
            }
            else
            {
                reticleObj.color = Color.red;
            }
            reticleObj.transform.position = (Vector2)player.transform.position + (aimDir.normalized) * reticle.reticleDistance;
        }
    }

    /// <summary>
    /// Verlet step: each point keeps its last displacement as velocity and falls by 1 * deltaTime
    /// per step (the fixed step here, since it runs from FixedUpdate). Then 70 constraint passes
    /// pull the chain back toward its segment lengths; fewer passes leave it stretchier.
    /// </summary>
    void Simulate()
	{
        if (!isAttached)
            return;

        Vector2 gravity = new Vector2(0.0f, -1.0f);
        for (int i = 0; i < segmentCount; i++)
		{
			RopeSegment segment = ropeSegments[i];
			Vector2 velocity = segment.posNow - segment.posOld;
			segment.posOld = segment.posNow;
			segment.posNow += velocity;
			segment.posNow += gravity * Time.deltaTime;
			
			ropeSegments[i] = segment;
        }
        
        for (int i = 0; i < 70; i++)
        {
            ApplyConstraint();
        }
    }

    void ApplyConstraint()
	{
		// Both ends are pinned again on every pass, the first to the anchor and the last to the
		// player, so the relaxation below cannot pull them away for long.
		RopeSegment firstSegment = ropeSegments[0];
        firstSegment.posNow = connectedPos;
		ropeSegments[0] = firstSegment;

		RopeSegment endSegment = ropeSegments[ropeSegments.Count - 1];
		endSegment.posNow = player.transform.position;
		ropeSegments[ropeSegments.Count - 1] = endSegment;

		for (int i = 0; i < segmentCount - 1; i++)
		{
			RopeSegment firstSeg = ropeSegments[i];
			RopeSegment secondSeg = ropeSegments[i + 1];

			// Example: two points 0.35 apart give error 0.1, and each moves 0.05 toward the other;
			// points closer than 0.25 are pushed apart the same way.
			float dist = (firstSeg.posNow - secondSeg.posNow).magnitude;
			float error = Mathf.Abs(dist - ropeSegLen);
			Vector2 changeDir = Vector2.zero;

			if (dist > ropeSegLen)
			{
				changeDir = (firstSeg.posNow - secondSeg.posNow).normalized;
			}
			else if (dist < ropeSegLen)
			{
				changeDir = (secondSeg.posNow - firstSeg.posNow).normalized;
			}

			Vector2 changeAmount = changeDir * error;
			// Point 0 is the pinned anchor, so for the first pair only the second point moves, and
			// by the full error.
			if (i != 0)
			{
				firstSeg.posNow -= changeAmount * 0.5f;
				ropeSegments[i] = firstSeg;
				secondSeg.posNow += changeAmount * 0.5f;
				ropeSegments[i + 1] = secondSeg;
			}
			else
			{
				secondSeg.posNow += changeAmount;
				ropeSegments[i + 1] = secondSeg;
			}
        }

        // The spring is enabled only while the player is at or below the anchor height and is
        // switched off whenever the player rises above it.
        if (player.transform.position.y > connectedPos.y)
        {
            ropeJoint.enabled = false;
        }
        else
        {
            ropeJoint.enabled = true;
        }
	}
    /// <summary>
    /// Uses segmentCount as the point count, so ropeSegments must hold at least that many entries.
    /// </summary>
    void DrawRope()
	{
        if (!isAttached)
            return;
        lineRenderer.startWidth = lineWidth;
        lineRenderer.endWidth = lineWidth;
		Vector3[] ropePositions = new Vector3[segmentCount];
		for (int i = 0; i < segmentCount; i++)
		{
			ropePositions[i] = ropeSegments[i].posNow;
		}

		lineRenderer.positionCount = ropePositions.Length;
		lineRenderer.SetPositions(ropePositions);
	}
}
