using UnityEngine;
using System.IO;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Sounds are grouped by name: keys containing "sx" count as effects and keys containing "mx" as
/// music. A name containing both is in both groups.
/// </summary>
public class AudioManager : MonoBehaviour {

	[System.Serializable]
	public class BackgroundMusic
	{
		public string level;
		public string music;
	};

	//GameObject that sfx's and music are put into
	private GameObject audioFolder = null;

	//Directory that holds all the sound prefabs
	private string audioFilesPath = "Prefabs/Audio";
	
	private bool soundsLoaded = false;

	//Name and audio source
	private Dictionary<string, AudioSource> audioNames = new Dictionary<string, AudioSource>();
	private Dictionary<string, SetAudioClip> setAudioClips = new Dictionary<string, SetAudioClip>();
	public List<BackgroundMusic> bgms = new List<BackgroundMusic>();

	//Permanently mute music and sfx
	private bool muteSFX = false;
	private bool muteMusic = false;

	private int lastLevel = -1;
	public string lastBGM = string.Empty;

	private List<AudioSource> pausedSounds = new List<AudioSource>();

	/// <summary>
	/// setAudioClips.Add throws if two child SetAudioClip objects share a name.
	/// </summary>
	void Start(){
		if(!soundsLoaded) {
			LoadSounds();
			soundsLoaded = true;
		}

		//map dictionary of set audio clip by name since awake failed to do so
		foreach(SetAudioClip sac in GetComponentsInChildren<SetAudioClip>())
		{
			setAudioClips.Add(sac.name, sac);
		}

		SaveManager.AddSaveLoadDelegate("AudioManager", Save, Load);
		// Runs after the save delegate is registered, so the level's music starts once settings
		// handling is in place.
		OnLoad();
	}

	// MonoBehaviour

	void Update()
	{
		if(!soundsLoaded) {
			LoadSounds();
			soundsLoaded = true;
		}
	}

	/// <summary>
	/// An exact level match wins and stops the search. "Default" is used only while no match has
	/// been seen. With no match at all, the previous music keeps playing.
	/// </summary>
	public void OnLoad()
	{
		string currentBGM = string.Empty;
		foreach( BackgroundMusic bgm in bgms)
		{
			if(bgm.level == Application.loadedLevelName)
			{
				currentBGM = bgm.music;
				break;
			}
			//else save for default if no level is found
			else if(bgm.level == "Default" && currentBGM == string.Empty)
			{
				currentBGM = bgm.music;
			}
		}

		//if the current background music is different than the last background music
		if(currentBGM != string.Empty)
		{
			if(lastBGM != currentBGM && lastBGM != string.Empty)
			{
				StopSound(lastBGM);
			}

			// Skips replaying a track that is already running, so the same music carries across
			// levels without restarting.
			if(!IsPlaying(currentBGM))
			{
				PlaySound(currentBGM);
			}

			lastBGM = currentBGM;
		}
	}

	// Load / save event for the music and sfx mute settings
	private void Load(JSONNode node)
	{
		bool muted = false;
		if(node["MuteMusic"] != null)
		{
			muted = node["MuteMusic"].AsBool;
			// Toggles only when the saved value differs from the current one, because the toggle
			// flips the flag and applies it to every source. A missing key leaves the setting
			// unchanged.
			if((muted && !IsMusicMuted()) || (!muted && IsMusicMuted())) this.ToggleMusic();
		}

		if(node["MuteSFX"] != null)
		{
			muted = node["MuteSFX"].AsBool;
			if((muted && !IsSFXMuted()) || (!muted && IsSFXMuted())) this.ToggleSFX();
		}
	}

	private JSONNode Save()
	{
		JSONNode settings = new JSONClass();
		// Key names must match those read in Load.
		settings["MuteMusic"].AsBool = muteMusic;
		settings["MuteSFX"].AsBool = muteSFX;
		return settings;
	}

	/// <summary>
	/// Rebuilds audioNames from every prefab in Resources/Prefabs/Audio. Each prefab needs a
	/// SetAudioClip component. With duplicate names, the first one loaded is kept.
	/// </summary>
	private void LoadSounds() {
		if(audioFolder == null) {
            audioFolder = new GameObject("InstantiatedSounds");
            audioFolder.transform.parent = this.transform;
        }
		
		audioNames = new Dictionary<string, AudioSource>();

		Object[] soundPrefabs = Resources.LoadAll(audioFilesPath, typeof(GameObject));
		if(soundPrefabs==null) {
			Debug.Log("No audio source");
		} else {
			Debug.Log("Loaded "+soundPrefabs.Length+" audio sources");
		}
		foreach(Object v in soundPrefabs) {
			if(!v) continue;

			//Instantiate the prefabs into MonoBehaviors
			GameObject g = (GameObject)Instantiate(v);
			g.transform.parent = this.transform;
			AudioSource audioSource = g.GetComponent<SetAudioClip>().GetAudioSource();

			string name = v.name;
			if(name.Contains("(Clone)")){
				name.Remove(g.name.Length-"(Clone)".Length);
			}
			audioSource.name = name;

			audioSource.transform.parent = audioFolder.transform;

			//Store which prefab this is and the reference to it
			if(!audioNames.ContainsKey(audioSource.name)) {
				audioNames.Add(audioSource.name, audioSource);
			}
		}
	}

	/// <summary>
	/// Pauses only effects flagged shouldPause. Music keeps playing.
	/// </summary>
	public void Pause()
	{
		foreach(KeyValuePair<string, AudioSource> entry in audioNames)
		{
			//pause all sfx
			if(entry.Key.Contains("sx") && entry.Value.isPlaying && entry.Value.GetComponent<SetAudioClip>().shouldPause)
			{
				entry.Value.Pause();
				pausedSounds.Add(entry.Value);
			}
		}
	}

	public AudioSource GetAudioSource(string fileName)
	{
		if(audioNames.ContainsKey(fileName))
			return audioNames[fileName];
		else
			return null;
	}

	public void Resume()
	{
		foreach(AudioSource audio in pausedSounds)
		{
			// Destroyed sources compare false and are skipped.
			if(audio)
				audio.Play();
		}

		pausedSounds.Clear();
	}

	public bool IsMusicMuted() {
        return muteMusic;
    }

	public void ToggleMusic() {
        muteMusic = !muteMusic;

		foreach(KeyValuePair<string, AudioSource> entry in audioNames)
		{
			//mute music
			if(entry.Key.Contains("mx"))
			{
				entry.Value.mute = muteMusic;
			}
		}
    }

    public bool IsSFXMuted() {
        return muteSFX;
    }

    public void ToggleSFX() {
        muteSFX = !muteSFX;
		
		foreach(KeyValuePair<string, AudioSource> entry in audioNames)
		{
			//mute sfx
			if(entry.Key.Contains("sx"))
			{
				entry.Value.mute = muteSFX;
			}
		}
    }


	public void PlaySound(string theName) {
		// Null names and names of one character or less are ignored.
		if(theName==null || theName.Length<=1) return;

		if(!soundsLoaded) {
			LoadSounds();
			Debug.Log ("Sounds weren't loaded");
			soundsLoaded = true;
        }
		
		const string cloneStr = "(Clone)";

		// Assumes "(Clone)" sits at the end of the name.
		if(theName.Contains(cloneStr)){
			theName = theName.Remove(theName.Length-cloneStr.Length);
		}

		AudioSource audioSource = null;
		if(setAudioClips.ContainsKey(theName))
		{
			audioSource = setAudioClips[theName].GetAudioSource();
		}
		
		if(!audioSource && audioNames.ContainsKey(theName)) {
			audioSource = audioNames[theName];
		}

		//check for sting sfx to dim music for the brief sting sound
		if(theName.Contains ("sting") && audioSource != null && audioNames.ContainsKey("mx_mission_execution_01"))
		{
			audioNames["mx_mission_execution_01"].GetComponent<SetAudioClip>().ChangeVolume(0.2f, audioSource.clip.length);
		}

		if(audioSource) {
			audioSource.Play();
		} else {
			Debug.LogWarning("No audio source found");
		}
	}

	public bool IsPlaying(string theName) {
		if(theName==null || theName.Length<=1) return false;

		if(audioNames.ContainsKey(theName)) {
			return audioNames[theName].isPlaying;
		}
		return false;
	}
	
	public void StopSound(string theName) {
		if(!soundsLoaded) {
			Debug.Log ("Sounds weren't loaded");
		}
		// The indexer throws KeyNotFoundException for a name that is not loaded.
		AudioSource audioSource = audioNames[theName];

		if(audioSource) {
			audioSource.Stop();
		} else {
			Debug.Log ("No audio source found");
		}

		// Removed from the paused list so Resume does not start it again.
		if(pausedSounds.Contains(audioSource))
		{
			pausedSounds.Remove(audioSource);
		}
	}

	/// <summary>
	/// Everything except lastBGM is stopped and reset, and paused sounds are stopped first.
	/// </summary>
	void OnLevelWasLoaded (int level)
	{
		StopPausedSounds();
		//reset level sounds on level load
		foreach(KeyValuePair<string, AudioSource> entry in audioNames)
		{
			//keep the bgm playing, stop everything else
			if(entry.Key != lastBGM && entry.Value.isPlaying)
			{
				entry.Value.Stop();
				entry.Value.GetComponent<SetAudioClip>().Reset();
			}
		}
	}

	public void MuteAudioListener()
	{
		AudioListener.volume = 0.0f;
		MuteAllSounds(true);
	}

	public void UnmuteAudioListener()
	{
		AudioListener.volume = 1.0f;
		MuteAllSounds(false);
	}

	/// <summary>
	/// Flags are set to the opposite of the target so the toggles flip them back and apply it to each
	/// source; the target keeps what the player muted, and the player's flags are put back after.
	/// </summary>
	private void MuteAllSounds(bool mute) {
		bool playerSFX = muteSFX, playerMusic = muteMusic;
		//dirty hack, but easier then somethign stupid like a delegate
		muteSFX = !(mute || playerSFX);
		muteMusic = !(mute || playerMusic);

		ToggleSFX();
		ToggleMusic();
		muteSFX = playerSFX;
		muteMusic = playerMusic;
	}

	private void StopPausedSounds()
	{
		foreach(AudioSource audio in pausedSounds)
		{
			if(audio != null)
				audio.Stop();
		}

		//get rid of all the sounds since we are going to a new scene
		pausedSounds.Clear();
	}
}
