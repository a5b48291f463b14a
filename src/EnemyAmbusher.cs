/*
 * Keeps an enemy dormant until the player comes within ambushDistance. It then moves up by
 * moveUpDistance in one step, may scream, slides the sprite mask down one unit over three seconds
 * with DOTween, and enables its animator. The hasAmbushed flag makes the ambush fire only once.
 * Touching its trigger kills the player.
 */
using DG.Tweening;
using UnityEngine;

public class EnemyAmbusher : MonoBehaviour
{
    [Header("References")]
    public GameObject mySpriteMask;
    [Header("Ambush")]
    public float ambushDistance;
    public float moveUpDistance;

    public bool playSound;

    bool hasAmbushed;
    GameObject target;
    Animator anim;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponentInChildren<Animator>();
        // The animator stays disabled so the enemy's animation is frozen until the ambush enables
        // it.
        anim.enabled = false;
    }

    void Update()
    {
        if (!target)
        {
            target = GameObject.FindGameObjectWithTag("Player");
        }

        if (target && !hasAmbushed && (Vector2.Distance(transform.position, target.transform.position)) < ambushDistance)
        {
            hasAmbushed = true;
            transform.Translate(new Vector2(0, moveUpDistance));

            if (AudioManager.instance && playSound)
            {
                AudioManager.instance.PlaySound("MonsterScream");
            }
            if (mySpriteMask)
            {
                mySpriteMask.transform.DOMoveY(mySpriteMask.transform.position.y - 1, 3, false);
            }
            anim.enabled = true;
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
