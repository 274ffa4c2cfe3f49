/*
 * A simple script to instantly start a level upon load. Slap it onto a Start Game Object.
 */

using UnityEngine;

public class StartGame : MonoBehaviour {
    /// <summary>
    /// Awake starts the level before any Start on the same scene runs.
    /// </summary>
    void Awake() {
        LevelBuilder builder = gameObject.GetComponent<LevelBuilder>();
        if (builder) {
            builder.StartGame();
        }
    }

    // Update is called once per frame
    void Update() {

    }
}
