using UnityEngine;
using DG.Tweening;

public class PickupItem : PickupItemBase
{
    public float offsetY = 1f;
    public float reachPlayerTime = 0.5f;

    /// <summary>
    /// Snaps the shard to offsetY above the first Ground collider below it; with no ground below,
    /// it stays where it was placed.
    /// </summary>
    void Start()
    {
        // Perform a raycast downwards to find the ground or object directly below
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, Mathf.Infinity, LayerMask.GetMask("Ground"));

        // If a collider is hit, set the value to drop it on the ground
        if (hit.collider != null)
        {
            Vector2 t = hit.point;
            t.y += offsetY;
            transform.position = t;
        }

        // Animations
        transform.DOMoveY(transform.position.y + 0.4f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
        // Both loops are infinite (-1) and target this transform, so OnPickUp has to kill them.
        transform.DORotate(new Vector3(0, 0, -20f), 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }

    void Update()
    {
        
    }

    protected override void OnPickUp()
    {
        // stopping the shard from animating whilst towards the player at the same time OR BEING PICKED UP WHEN ALREADY BEING PICKED UP!!! (Doing this stops a bug where the shard would be picked up twice)
        DOTween.Kill(transform, false);
        
        // Generalized function to trigger pick up animations
        if (!pickedUp)
        {
            StartCoroutine(MoveToPlayer());
        }

        // Runs after the pickedUp check, so the coroutine starts only on the first pickup.
        base.OnPickUp();
    }

    // Animation to reach player 
    private System.Collections.IEnumerator MoveToPlayer()
    {
        float t = 0;
        float elapsedTime = 0;

        while (elapsedTime < reachPlayerTime)
        {
            // t is used as the maximum distance per frame, so the step grows over time. With
            // reachPlayerTime 0.5, at 0.25 s each frame moves up to 0.5 units.
            t = elapsedTime / reachPlayerTime;

            transform.position = Vector2.MoveTowards(transform.position, player.position, t);

            elapsedTime += Time.deltaTime;

            // Stop once the player has been reached
            if (Vector2.Distance(this.transform.position, player.position) < 0.1f)
                break;

            yield return null;
        }

        // Reached when the shard is within 0.1 of the player or when the time runs out, so the
        // count is always added.
        AudioManager.instance.PlaySound("ShardPickup");
        UIManager.instance.AddShards(1);

        // Destroy shard
        Destroy(this.gameObject);
    }
}
