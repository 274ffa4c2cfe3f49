/*
 * Wraps a Java-side Flurry plugin for Android through Unity's JNI bridge, exposed as one lazily
 * created shared instance. StartSession must run first: it fetches the current Unity activity,
 * builds the plugin object and calls its Init with the API key. Until then every forwarding method
 * does nothing and the query methods return their defaults, -1 or false. Each call maps one-to-one
 * onto a plugin method named in a string, so renaming a Java method means changing the matching
 * string here.
 */
using UnityEngine;
using System.Collections.Generic;
// The Singleton class for the plugin wrapper
public class FlurryWrapperSingleton
{
	#region Singleton Interface
	private static FlurryWrapperSingleton instance;
	private bool hasBeenStarted;
	/// <summary>
	/// Gets and sets the singleton instance
	/// </summary>
	public static FlurryWrapperSingleton Instance
	{		
		get
		{
			if( instance == null )
			{
				instance = new FlurryWrapperSingleton();
				instance.hasBeenStarted = false;
			}

			return instance;
		}
	}

    public bool GetHasBeenStarted()
    {
        // Only StartSession sets this, and nothing clears it, EndSession included.
        return hasBeenStarted;
    }

	#endregion

	private AndroidJavaObject m_flurryWrapper;
	private AndroidJavaClass m_flurryAds;
	private AndroidJavaObject mCurrentActivity;
	private AndroidJavaClass unityPlayer;

	public void StartSession( string API_KEY )
	{
		unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		mCurrentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		// The plugin object is created only once; a second StartSession reuses it and just repeats
		// Init.
		if( m_flurryWrapper == null )
		{
			m_flurryWrapper = new AndroidJavaObject("FlurryPlugin.FlurryPlugin");
			if( m_flurryWrapper == null )
			{
				Debug.Log( "We got some issues getting the flurry wrapper" );
			}
		}

		m_flurryWrapper.Call("Init", mCurrentActivity, API_KEY);
        hasBeenStarted = true;
	}

	public void EndSession()
	{
		// failing to have this would be bad
		if( m_flurryWrapper != null )
		{
			// Leaves hasBeenStarted true and keeps the Java object, so later calls still reach the
			// plugin.
			m_flurryWrapper.Call("Cleanup");
		}
	}

	public int GetAgentVersion()
	{
		// Stays -1 when StartSession has not created the plugin object.
		int version = -1;

		if( m_flurryWrapper != null )
		{
			version = m_flurryWrapper.Call<int>("GetAgentVersion");
		}

		return version;
	}

	// @bool timed: True to enable time tracking
	public void LogEvent( string eventId, bool timed = false )
	{
		if( m_flurryWrapper != null )
		{
			m_flurryWrapper.Call("LogEvent", eventId, timed);
		}
	}

	public void LogEvent( string eventId, Dictionary< string, string > parameters, bool timed = false )
	{
		if( m_flurryWrapper != null )
		{
			// Builds a java.util.HashMap by hand: it looks up put once, then for each entry wraps
			// the key and value as Java strings and calls put through raw JNI, reusing one
			// argument array. An empty dictionary sends an empty map.
			AndroidJavaObject hashmap = new AndroidJavaObject("java.util.HashMap");
			System.IntPtr method_Put = AndroidJNIHelper.GetMethodID(hashmap.GetRawClass(), "put",
				"(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
			object[] args = new object[2];
			foreach( KeyValuePair< string, string > item in parameters )
			{
				AndroidJavaObject key = new AndroidJavaObject("java.lang.String", item.Key);
				AndroidJavaObject val = new AndroidJavaObject( "java.lang.String", item.Value);
				args[0] = key;
				args[1] = val;
				AndroidJNI.CallObjectMethod(hashmap.GetRawObject(), method_Put, AndroidJNIHelper.CreateJNIArgArray(args));
			}
			m_flurryWrapper.Call("LogEvent", eventId, hashmap, timed);
		}
	}

	public void EndTimedEvent( string eventId )
	{
		if( m_flurryWrapper != null )
		{
			m_flurryWrapper.Call("EndTimedEvent", eventId);
		}
	}

	public void SetAge( int age )
	{
		if( m_flurryWrapper != null )
		{
			m_flurryWrapper.Call("SetAge", age);
		}
	}

	public void FetchAd( string adSpace, bool bBannerTop, bool bBannerBottom )
	{
		if( m_flurryWrapper != null )
		{
			m_flurryWrapper.Call("FetchAdForSpace", adSpace, bBannerTop, bBannerBottom);
		}
	}

	public void DisplayAd( string adSpace )
	{
		if( m_flurryWrapper != null )
		{
			m_flurryWrapper.Call("DisplayAdForSpace", adSpace);
		}
	}

	public bool AdReady( string adSpace )
	{
		bool ready = false;
		if( m_flurryWrapper != null )
		{
			ready = m_flurryWrapper.Call<bool>("AdReadyForSpace", adSpace);
		}
		return ready;
	}

	public bool IsInterstitialAdDisplaying()
	{
		// Always returns false; no plugin call is made.
		return false;
	}

	public void RemoveAd( string adSpace )
	{
		if( m_flurryWrapper != null )
		{
			m_flurryWrapper.Call("RemoveAdFromSpace", adSpace);
		}
	}

	/// <summary>
	/// Has no body, so calling it does nothing.
	/// </summary>
	public void DisplayBanner( string adSpace )
	{
	}

	public void SetBannerParameters( float xPosition, float yPosition, float width, float height )
	{
		// unavailable
	}

	public void FetchInterstitialAd( string adSpace )
	{
		if( m_flurryWrapper != null )
		{
			m_flurryWrapper.Call("FetchInterstitialAd", adSpace);
		}
	}

	public void DisplayInterstitialAd( string adSpace )
	{
		if( m_flurryWrapper != null )
		{
			m_flurryWrapper.Call("DisplayInterstitialAd", adSpace);
		}
	}
}
