/*
 * Shows the mission's elapsed execution time, read from the CNR_GameManager on the "GamePlay"
 * object, as minutes, seconds and hundredths across three text meshes. The meshes turn red once
 * the time passes the level's completion goal, and the object hides itself when the level is
 * complete.
 */
using UnityEngine;

public class ExecutionTimer : MonoBehaviour
{
    private CNR_GameManager cnrManager;

    public TextMesh minutesMesh;
    public TextMesh secondsMesh;
    public TextMesh hundredthsMesh;

    private float timeGoal;
    private bool overTime = false;

    private void Start()
    {
        GameObject gp = GameObject.Find("GamePlay");
        if (gp != null)
        {
            cnrManager = gp.GetComponent< CNR_GameManager >();
        }
        else
        {
            cnrManager = null;
        }
        timeGoal = MissionManager.Get().GetCompletionTimeGoal(Application.loadedLevelName);
    }
    
    private void Update()
    {
        // With no manager found, the display is never updated.
        if (cnrManager == false)
        {
            return;
        }

        if (cnrManager.GetLevelComplete() == true && this.gameObject.activeSelf == true)
        {
            this.gameObject.SetActive(false);
            return;
        }

        float time = cnrManager.m_executionTime;

        // The overTime flag makes the red recolouring happen only once.
        if (overTime == false && time > timeGoal)
        {
            minutesMesh.renderer.material.color = Color.red;
            secondsMesh.renderer.material.color = Color.red;
            hundredthsMesh.renderer.material.color = Color.red;
            overTime = true;
        }

        // For example, a time of 125.5 gives mins 2, secs 5 and hnds 50, shown as "02:", "05." and
        // "50".
        int secs = (int)time % 60;
        int mins = (int)time / 60;
        int hnds = (int)((time - (int)time) * 100f);
        minutesMesh.text = (mins < 10 ? "0" : string.Empty) + mins + ":";
        secondsMesh.text = (secs < 10 ? "0" : string.Empty) + secs + ".";
        hundredthsMesh.text = (hnds < 10 ? "0" : string.Empty) + hnds;
    }
}
