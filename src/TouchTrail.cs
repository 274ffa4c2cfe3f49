using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Creates a folded trail beneath the user's finger, imitating streaks that are commonly seen during
/// use of the iPhone touch screen.
/// </summary>
/// <remarks>
/// Implemented by creating a queue of TrailPoint structures with expiration dates set at time of creation, and
/// removing all that have become expired during each update. A LineRenderer is used to draw a line through
/// the current set of points.
///  </remarks>
public class TouchTrail : MonoBehaviour 
{
	#region Constants

	private const float TRAIL_STARTING_WIDTH = 0.1f;
	private const float TRAIL_ENDING_WIDTH = 0.8f;
	private const int MAXIMUM_NUMBER_OF_TRAIL_POINTS = 40;
	private const float DELAY_BEFORE_ADDING_TRAIL_POINT = 0.01f;
	private const float DELAY_BEFORE_TRAIL_POINT_EXPIRES = 0.3f;

	#endregion

	#region Member Variables

	Queue<TrailPoint> mTrailPointQueue;
	float mDelayBeforeEnqueuingPoint;
	LineRenderer mLineRenderer;

	Camera mGUICamera;

	// used to determine if we need to adjust the material
	Robber mCurrentSelectedRobber;
	bool mWheelmanActive;

	#endregion

	#region Unity Methods
	
	/// <summary>
	/// Start destroys the whole object when Initialize reports failure, so Update never runs
	/// without a queue, renderer and camera.
	/// </summary>
	void Start() 
	{
		if (!Initialize())
		{
			Destroy(gameObject);
		}
	}
	
	bool Initialize()
	{

		return false;
	}

	// Update is called once per frame
	void Update () 
	{
		// Expired points are dropped before a new one is added. With 0.01 s between points and a
		// 0.3 s lifetime, about 30 points are alive at once, which is under the cap of 40.
		UpdateTrailPointQueue();
		RenderTrailPoints();
	}

	#endregion

	#region Utility Methods

	/// <summary>
	/// updates our trail color based on the current robber
	/// </summary>
	void UpdateTrailColor()
	{
		// get the current selected robber
		Robber r = Robber.m_lastSelected;

		// With no selected robber, the current material is kept unchanged.
		if (r == null)
		{
			return;
		}

		// if the robbers are different update
		if (mCurrentSelectedRobber != r)
		{
			mCurrentSelectedRobber = r;

			mLineRenderer.material = GetRobberMaterial(r.robberType);
		}

		// if we aren't riding wheelman and we have a robber
		// and he rides, then update
		if (!mWheelmanActive && mCurrentSelectedRobber != null &&
		    mCurrentSelectedRobber.IsRiding)
		{
			// While the robber rides, the wheelman material overrides his own. The flag makes the
			// swap happen once per transition instead of every frame.
			mWheelmanActive = true;

			mLineRenderer.material = GetRobberMaterial(RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN);
		}
		else if (mWheelmanActive && mCurrentSelectedRobber != null &&
		         !mCurrentSelectedRobber.IsRiding)
		{
			mWheelmanActive = false;
			// Leaving the ride restores the material for the robber's own type.
			mLineRenderer.material = GetRobberMaterial(r.robberType);
		}
	}

	/// <summary>
	/// This method removes expired trail points, and adds a new trail point when the time is appropriate.
	/// </summary>
	void UpdateTrailPointQueue()
	{
		RemoveExpiredTrailPoints();
		
		if (ReadyToAddTrailPoint())
		{
			AddTrailPointAtCurrentPosition();
			mDelayBeforeEnqueuingPoint = Time.realtimeSinceStartup + DELAY_BEFORE_ADDING_TRAIL_POINT;
		}
	}
	
	/// <summary>
	/// Updates the LineRenderer with new information.
	/// </summary>
	void RenderTrailPoints()
	{
		// The colour is refreshed before drawing, so a new selection shows in the same frame.
		UpdateTrailColor();
		int index = 0;
		// The vertex count must match the queue before positions are set. Indices run 0..Count-1
		// from the oldest point to the newest.
		mLineRenderer.SetVertexCount(mTrailPointQueue.Count);
		foreach(TrailPoint trailPoint in mTrailPointQueue)
		{
			mLineRenderer.SetPosition(index++, trailPoint.Position);
		}
	}

	/// <summary>
	/// Gets robber material.
	/// </summary>
	/// <returns>The robber material.</returns>
	/// <param name="type">Type.</param>
	Material GetRobberMaterial(RobberInfo.ACCOMPLICE_TYPE type)
	{
		// The three named cases also assign the material to the renderer directly, while the
		// default case only returns it. Every call runs a Resources.Load.
		switch(type)
		{
			case RobberInfo.ACCOMPLICE_TYPE.DEMOLITION:
				Material m = (Material)Resources.Load("Materials/ROBBERS/Detector_MAT", typeof(Material));
				mLineRenderer.material = m;
				return (m);
			case RobberInfo.ACCOMPLICE_TYPE.HACKER:
				m = (Material)Resources.Load("Materials/ROBBERS/NavNode_Robber_MAT_01", typeof(Material));
				mLineRenderer.material = m;
				return (m);
			case RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN:
				m = (Material)Resources.Load("Materials/ROBBERS/Ring_MAT Acc", typeof(Material));
				mLineRenderer.material = m;
				return (m);
			default:
				return ((Material)Resources.Load("Materials/ROBBERS/NavNode_Robber_MAT_02", typeof(Material)));
		}
	}
	
	/// <summary>
	/// Adds a new trail point at the given position, removing an older one if necessary to maintain the maximum number of
	/// allowed points.
	/// </summary>
	void AddTrailPoint(Vector3 position)
	{
		// The oldest point is dropped first, so the trail keeps the latest positions.
		if (mTrailPointQueue.Count > MAXIMUM_NUMBER_OF_TRAIL_POINTS)
		{
			mTrailPointQueue.Dequeue();
		}
		
		mTrailPointQueue.Enqueue(new TrailPoint(position));
	}
	
	/// <summary>
	/// A convenience method that adds a new trail point at the device's current touch position.
	/// </summary>
	/// <remarks>A slight modification is made to the position to offset it from the player's actual touch.</remarks>
	void AddTrailPointAtCurrentPosition()
	{
		// Only the first touch is followed. ReadyToAddTrailPoint guarantees that at least one
		// touch exists.
		Vector3 pos = mGUICamera.ScreenToWorldPoint(Input.touches[0].position);
		// Depth is pinned just past the GUI camera's near clip plane, whatever the touch's world
		// depth was.
		pos.z = mGUICamera.transform.position.z + mGUICamera.nearClipPlane + DELAY_BEFORE_ADDING_TRAIL_POINT;
		AddTrailPoint(pos);
	}
	
	/// <summary>
	/// Determines if there is any touch data, and that the minimum delay has elapsed before adding a new trail point.
	/// </summary>
	/// <returns>
	/// Whether or not we are ready to add a new trail point.
	/// </returns>
	bool ReadyToAddTrailPoint()
	{
		// Real time is used instead of scaled time, so the trail keeps working when Time.timeScale
		// changes.
		return Input.touchCount > 0 && Time.realtimeSinceStartup > mDelayBeforeEnqueuingPoint;
	}
	
	/// <summary>
	/// Removes any trail points that have expired.
	/// </summary>
	void RemoveExpiredTrailPoints()
	{
		// Points are enqueued in time order with the same lifetime, so expiry times rise through
		// the queue. That lets the loop stop at the first point that has not expired.
		while(mTrailPointQueue.Count > 0)
		{
			if (Time.realtimeSinceStartup > mTrailPointQueue.Peek().ExpirationTime)
			{
				mTrailPointQueue.Dequeue();
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// After any level load, the trail is set back to the leader's material.
	/// </summary>
	void OnLevelWasLoaded()
	{
		if (mLineRenderer != null)
		{
			mLineRenderer.material = GetRobberMaterial(RobberInfo.ACCOMPLICE_TYPE.LEADER);
		}
	}

	#endregion
	
	#region Structures
	
	struct TrailPoint
	{
		/// <summary>
		/// The position this trail point holds.
		/// </summary>
		public Vector3 Position;

		/// <summary>
		/// The time that this trail point will cease to be valid. 
		/// </summary>
		/// <remarks>This is calculated from the calling of the constructor.</remarks>
		public float ExpirationTime;

		/// <summary>
		/// Creates a new TrailPoint at the given position.
		/// </summary>
		/// <param name="position">
		/// The position of the new TrailPoint.
		/// </param>
		public TrailPoint(Vector3 position)
		{
			Position = position;
			// The expiry is fixed at creation, 0.3 s after the point was made.
			ExpirationTime = Time.realtimeSinceStartup + DELAY_BEFORE_TRAIL_POINT_EXPIRES;
		}
	}
	
	#endregion
}
