using Cinemachine;
using UnityEngine;

/// <summary>
/// Shakes the virtual camera it sits on through its noise's amplitude, back to still after the given time.
/// </summary>
public class CameraShake : MonoBehaviour
{
    public static CameraShake instance;

    private CinemachineBasicMultiChannelPerlin noise;
    private float shakeTimer;

    private void Awake()
    {
        instance = this;
        noise = GetComponent<CinemachineVirtualCamera>().GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
    }

    public void ShakeCamera(float intensity, float time)
    {
        noise.m_AmplitudeGain = intensity;
        shakeTimer = time;
    }

    private void Update()
    {
        if (shakeTimer > 0)
        {
            shakeTimer -= Time.deltaTime;
            if (shakeTimer <= 0)
                noise.m_AmplitudeGain = 0;
        }
    }
}
