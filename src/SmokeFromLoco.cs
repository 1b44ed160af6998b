using UnityEngine;

/// <summary>
/// The locomotive's smoke: its emission follows the speed, none while stopped.
/// </summary>
public class SmokeFromLoco : MonoBehaviour
{
    public float ratePerSpeed = 2.0f;
    private ParticleSystem ps;

    void Start()
    {
        enabled = false;
    }

    public void SetSpeedLoco(float speed, sbyte direction)
    {
        if (ps == null)
            ps = GetComponent<ParticleSystem>();
        ParticleSystem.EmissionModule emission = ps.emission;
        emission.rateOverTime = Mathf.Abs(speed) * ratePerSpeed;
    }
}
