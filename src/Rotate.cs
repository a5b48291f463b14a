using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Orbits rotateAround clockwise while spinning on its own axis. Both speeds are in degrees per
/// second.
/// </summary>
public class Rotate : MonoBehaviour
{
    public GameObject rotateAround;
    public float rotateAroundSpeed;
    public float rotateSpeed;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        transform.RotateAround(rotateAround.transform.position, new Vector3(0, 0, -1), rotateAroundSpeed * Time.deltaTime);
        transform.Rotate(new Vector3(0, 0, -rotateSpeed) * Time.deltaTime);
    }
}
