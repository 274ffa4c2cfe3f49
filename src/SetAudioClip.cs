/*
 * Plays the sound registered under this object's name through GameManager and stops it after
 * maxDuration. It can also dip the volume and fade it back to the level read at Start.
 */
using System;
using UnityEngine;

public class SetAudioClip : Action {
    public AudioClip[] randomizeFrom;
    public float maxDuration;
    public bool shouldPause = true;

    /// <summary>
    /// Seconds left before the sound is stopped; zero or less means no limit is running.
    /// </summary>
    private float timer;

	private float originalVolume;
	
	private bool volumeChanged;
	private float changeDuration;
	private float changeTimer;
	private float changedVolume;
	
    void Start() {
		originalVolume = audio.volume;
    }
	
	/// <summary>
	/// Sets the volume now; Update then fades it from newVolume back to the Start volume over
	/// timeToReturn seconds.
	/// </summary>
	public void ChangeVolume(float newVolume, float timeToReturn) {
		audio.volume = newVolume;
		volumeChanged = true;
		
		changedVolume = newVolume;
		changeDuration = timeToReturn;
		changeTimer = 0;
	}

    void Update() {
        if (timer > 0) {
            timer -= Time.deltaTime;
            if (timer <= 0) {
                GameManager.StopSound(name);
            }
        }
		
		if (volumeChanged) {
			changeTimer += Time.deltaTime;
			if (changeTimer > changeDuration) {
				volumeChanged = false;
				changeTimer = changeDuration;
			}
			// With changed 0.2, original 1 and duration 2, after 1 s t is 0.5 and the volume is
			// 0.6; a zero duration restores the volume on the next frame.
			audio.volume = Mathf.Lerp(changedVolume, originalVolume, changeDuration > 0 ? changeTimer / changeDuration : 1f);
		}
    }
	
	public void Reset() {
		audio.volume = originalVolume;
		volumeChanged = false;
	}

    protected override void BeginAction() {
        GameManager.PlaySound(name);
        // A maxDuration of zero leaves the timer off.
        timer = maxDuration;
    }

    public AudioSource GetAudioSource() {
        // Integer Random.Range excludes its upper bound, so every drawn index is valid.
        if (randomizeFrom.Length > 0) {
            audio.clip = randomizeFrom[UnityEngine.Random.Range(0, randomizeFrom.Length)];
        }
        return audio;
    }
}
