/*
 * Activates (or, with m_active false, deactivates) its transforms one at a time, spacing them by
 * m_spawnTime measured in thousandths of a CNR_GameManager.PausedTime unit. If m_transforms is
 * left empty, Init fills it from the direct children. Each StartSpawning call advances at most one
 * transform.
 */
using UnityEngine;

public class SpawnStack : Action
{
    public bool m_active = true;
    public float m_spawnTime = 1000;
    public Transform[] m_transforms = new Transform[0];
    private float m_spawnCount = 0;
    private float m_spawnStart = 0;
    private int m_index = 0;
    private bool m_startSpawning = true;

    public void Start()
    {
        Init();
    }

    protected override void BeginAction() 
    {
        StartSpawning();
    }

    public override void Init()
    {
        if (m_transforms.Length > 0)
            return;
        // A preset m_transforms returns before base.Init runs; only the child-filling path calls
        // base.Init.
        m_transforms = new Transform[ transform.childCount];
        for (int i = 0; i < m_transforms.Length; ++i)
            m_transforms[i] = transform.GetChild(i);
        base.Init();
    }
    public void StartSpawning()
    {
        Init();

        // The first call records the start time and starts the action under this object's name;
        // later calls only check the interval.
        if (m_startSpawning)
        {
            m_startSpawning = false;

            m_spawnStart = CNR_GameManager.PausedTime;
            StartAction(name);
        }
        // Example: m_spawnTime 1000 with 1.2 PausedTime units elapsed gives a count of 1200. That
        // is over 1000, so the next transform is switched and the timer restarts.
        m_spawnCount = (CNR_GameManager.PausedTime - m_spawnStart) * 1000;
        if (m_spawnCount > m_spawnTime)
        {
            m_transforms[m_index].gameObject.SetActive(m_active);
            m_spawnStart = CNR_GameManager.PausedTime;
            m_index++;
        }
        // m_run is set while transforms remain, and StopAction is called once all have been
        // handled.
        if (m_index < m_transforms.Length)
            m_run = true;
        else
            StopAction();
    }

}
