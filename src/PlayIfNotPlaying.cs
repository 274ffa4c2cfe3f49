/*
 * Plays soundAction's AudioSource only when soundAction is set and its audio is not already
 * playing.
 */
using System;
using UnityEngine;

public class PlayIfNotPlaying : Action {
    public Action soundAction;

    protected override void BeginAction() {
        if (soundAction && !soundAction.audio.isPlaying) {
            soundAction.audio.Play();
        }
    }
}
