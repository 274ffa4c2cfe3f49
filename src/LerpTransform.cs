/*
 * Moves, scales and rotates a target back to the pose it had at Start or at the last Reset, over
 * half a second. The first BeginAction records the current pose and sets m_run. Each later call
 * while m_run holds advances the timer by the frame time and lerps, until the timer passes the
 * duration.
 */
using UnityEngine;

public class LerpTransform : Action
{
    public GameObject target;
    public bool moveThis = false;
    
    [HideInInspector]
    public bool started = false;
    
    /// <summary>
    /// Destination pose, captured from the target in Start and Reset.
    /// </summary>
    private Vector3 scale;
    private Vector3 startScale;
    private Vector3 position;
    private Vector3 startPosition;
    private Quaternion quatRotation;
    private Quaternion startRotation;
    
    private float timer = 0;
    private float lerpDuration = 0.5f;

    // Use this for initialization
    void Start()
    {
        if ( !target )
            return;

        quatRotation = target.transform.rotation;
        scale = target.transform.localScale;
        position = target.transform.position;
    }

    public void Reset()
    {
        if ( !target)
            return;
		
        quatRotation = target.transform.rotation;
        scale = target.transform.localScale;
        position = target.transform.position;

        started = false;
    }

    protected override void BeginAction()
    {
        if ( !target )
            return;

        if (!m_run)
        {
            m_run = true;

			// moveThis only applies once a target is assigned, and the destination stays the one
			// captured from that target.
			if ( moveThis )
				target = gameObject;

            startScale = target.transform.localScale;
            startRotation = target.transform.rotation;
            startPosition = target.transform.position;

            timer = 0;

            started = true;
        }
        else
        {
            timer += Time.deltaTime;

            //perform the lerp
            target.transform.localScale = Vector3.Lerp(startScale, scale, timer / lerpDuration);
            target.transform.position = Vector3.Lerp(startPosition, position, timer / lerpDuration);
            target.transform.rotation = Quaternion.Lerp(startRotation, quatRotation, timer/lerpDuration);

            // At 60 frames per second about 31 advancing calls are needed, and since Lerp clamps
            // above 1 the last step lands exactly on the destination.
            if (timer > lerpDuration)//moved into position
            {
                m_run = false;
            }
        }
    }

    public bool IsRunning()
    {
        return m_run;
    }

    public float GetRatioComplete()
    {
        // Can slightly exceed 1 after the final step, e.g. a timer of 0.516 gives about 1.03.
        return timer / lerpDuration;
    }
}
