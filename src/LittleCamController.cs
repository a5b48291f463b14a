/*
 * Leaves the virtual camera unattached until the player first reports being grounded, then makes
 * it follow the player. From then on it eases the orthographic size toward the target set by
 * ZoomTo, which starts at 8.
 */
using Cinemachine;
using UnityEngine;

public class LittleCamController : MonoBehaviour
{
    CinemachineVirtualCamera cam;

    float zoomedOutSize;
    float targetSize;
    float zoomSpeed;
    bool started;

    PlayerController target;

    // Start is called before the first frame update
    void Start()
    {
        cam = GetComponent<CinemachineVirtualCamera>();
        ZoomTo(8, .5f);

        target = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
    }

    public void ZoomTo(int newSize, float speed)
    {
        targetSize = newSize;
        zoomSpeed = speed;
    }


    // Update is called once per frame
    void Update()
    {
        if (!started)
        {
            if (target.IsGrounded())
            {
                started = true;
                cam.Follow = target.transform;
            }
            return;
        }
        
        if (cam.m_Lens.OrthographicSize != targetSize)
        {
            // MoveTowards changes the size by at most zoomSpeed per second, so zooming from 5 to 8
            // at 0.5 takes 6 seconds.
            cam.m_Lens.OrthographicSize = Mathf.MoveTowards(cam.m_Lens.OrthographicSize, targetSize, zoomSpeed * Time.deltaTime);
        }
    }
}
