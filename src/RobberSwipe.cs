/*
 * Turns a single-touch swipe during execution into a change in robber speed. Init records the last
 * swipe direction and finds the gameplay manager, which BeginAction looks up again if it is still
 * missing. With m_slowDown, a swipe against the robber's direction uses a "SneakSprint" item to
 * slow it down. Otherwise a swipe along that direction speeds it up, or tries turbo while riding.
 * A completed change blocks further ones for SPEED_MOD_TIME seconds, counted down in Update.
 */
using UnityEngine;

public class RobberSwipe : Action {
    public bool m_slowDown = true;
    /// <summary>
    /// Compared with 1-|dot|; for unit directions a dot of -0.8 gives 0.2 and counts as opposite,
    /// while -0.6 gives 0.4 and is ignored.
    /// </summary>
    private float m_parallelTolerance = 0.3f;
    private Vector3 m_swipeDirection = Vector3.zero;
    private const float SPEED_MOD_TIME = 1.0f; // in seconds.
    private float m_curModSpeedTime;
    private bool m_isSpeedMod;

    private CNR_GameManager m_cnrGameManager;

    public override void Init() {
        m_swipeDirection = InputSelection.Instance.PreviousSwipeDirection();
        if (m_cnrGameManager == null) {
            GameObject gameObj = GameObject.Find("GamePlay");
            if (gameObj) {
                m_cnrGameManager = gameObj.GetComponent<CNR_GameManager>();
            }
        }

        base.Init();
    }

    protected override void BeginAction() {
        if (m_cnrGameManager == null) {
            GameObject gameObj = GameObject.Find("GamePlay");
            if (gameObj) {
                m_cnrGameManager = gameObj.GetComponent<CNR_GameManager>();
            }
            if (m_cnrGameManager == null) {
                return;
            }
        }
        // Multi-touch gestures never change speed.
        if (Input.touchCount > 1) {
            return;
        }
        if (m_cnrGameManager.m_inExecution && !m_isSpeedMod) {
            Vector3 directionMoving = gameObject.GetComponent<Robber>().GetDirection();
            float dot = Vector3.Dot(directionMoving, m_swipeDirection);
            if (m_slowDown) {
                if (dot < 0 && 1 - Mathf.Abs(dot) < m_parallelTolerance) {
                    Robber robber = gameObject.GetComponent<Robber>();
                    if (!robber.IsRiding) {
                        GameObject particles = robber.GetInfo().UseItem("SneakSprint", gameObject);
                        if (particles != null) {
                            particles.GetComponent<SpeedChange>().SlowDown();
                            GameManager.SendTutorialEvent("RobberSneaked");
                        }
                        // The camera follows the robber even when no item particles came back.
                        CameraSystem.Instance.SetTarget(robber.transform);
                    }
                } else {
                    return;
                }
            } else {
                if (dot > 0 && 1 - Mathf.Abs(dot) < m_parallelTolerance) {
                    Robber robber = gameObject.GetComponent<Robber>();
                    CameraSystem.Instance.SetTarget(robber.transform);
                    if (!robber.IsRiding) {
                        GameObject particles = robber.GetInfo().UseItem("SneakSprint", gameObject);
                        if (particles != null) {
                            particles.GetComponent<SpeedChange>().SpeedUp();
                            GameManager.SendTutorialEvent("RobberSprinted");
                        }
                    } else {
                        // Turbo returns early, so no cooldown starts for riding robbers on the
                        // speed-up path.
                        robber.TryTurbo();
                        return;
                    }
                } else {
                    return;
                }
            }
            // Also reached when UseItem returned null or, on the slow-down path, when the robber
            // rides, so the cooldown starts with no item effect.
            m_curModSpeedTime = SPEED_MOD_TIME;
            m_isSpeedMod = true;
            base.BeginAction();
        }
    }

    private void Update() {
        if (m_isSpeedMod) {
            m_curModSpeedTime -= Time.deltaTime;
            if (m_curModSpeedTime <= 0.0f) {
                m_isSpeedMod = false;
            }
        }
    }
}
