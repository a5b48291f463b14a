/*
 * Public methods that drive the win-scene Animator on the first child, the TVOn object and the
 * credits panel; Start hides TVOn and caches the Animator that the others use.
 */
using DG.Tweening;
using UnityEngine;

public class WinPlayerAnimEvents : MonoBehaviour
{
    private Animator anim;

    public GameObject TVOn;

    public RectTransform credits;

    void Start()
    {
        TVOn.SetActive(false);
        anim = transform.GetChild(0).GetComponent<Animator>();
    }
    
    public void SetIdle()
    {
        anim.SetFloat("HorizontalSpeed", 0);
    }

    public void SetRun()
    {
        anim.SetFloat("HorizontalSpeed", 1);
        anim.speed = 0.7f;
    }

    public void SetBling()
    {
        anim.SetTrigger("TurnTVOn");
    }

    public void TurnTVOn()
    {
        TVOn.SetActive(true);
    }

    public void RollCredits()
    {
        // Slides the credits to world Y 1143 over 40 seconds.
        credits.DOMoveY(1143, 40);
    }
}
