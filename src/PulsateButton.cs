using UnityEngine;

/// <summary>
/// Scales between the start scale and enlargeScale times it, alternating growing and shrinking.
/// </summary>
public class PulsateButton : MonoBehaviour
{

    public float enlargeScale;
    public float growthSpeed;

    private Vector3 lowerThreshold;
    private Vector3 higherThreshold;
    private float resultScale;
    private float t;

    private bool m_growing = true;

    // Use this for initialization
    void Start()
    {
        m_growing = true;
        this.lowerThreshold = this.transform.localScale;
        // Example: a start x of 1 with enlargeScale 1.2 gives 1.2.
        this.resultScale = this.lowerThreshold.x * this.enlargeScale;
        this.higherThreshold = new Vector3(this.lowerThreshold.x * this.enlargeScale, this.lowerThreshold.y * this.enlargeScale, this.lowerThreshold.z * this.enlargeScale);
        this.t = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_growing)
        {
            // Get the factor of change
            t += Time.deltaTime * this.growthSpeed;

            // Interpolate the current scaling size
            this.transform.localScale = Vector3.Lerp(this.lowerThreshold, this.higherThreshold, t);

            // if the scale reaches or goes past the end threshold (100% interpolated), reset at back at top
            if (t > 1.0f)
            {
                t = 0.0f;

                m_growing = false;
            }
        }
        else
        {
            // Get the factor of change
            t += Time.deltaTime * this.growthSpeed;

            // Interpolate the current scaling size
            this.transform.localScale = Vector3.Lerp(this.higherThreshold, this.lowerThreshold, t);

            // if the scale reaches or goes past the end threshold (100% interpolated), reset at back at top
            if (t > 1.0f)
            {
                t = 0.0f;

                m_growing = true;
            }
        }
    }
}
