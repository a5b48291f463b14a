/*
 * Offers a public method that plays the "Footstep6Short" sound through the shared AudioManager
 * instance.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour
{
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }


    public void FootstepSound()
    {
        AudioManager.instance.PlaySound("Footstep6Short");
    }
}
