/*
 * Runs the mission success summary as a timed sequence of stages, one SuccessElement per stage,
 * whose index must match its SuccessState value. After startWait, Update starts stage 0 and then
 * advances one stage each time stepTimer passes stepWait, while UpdateStages drives each stage's
 * behaviour. Bucks labels appear once titles finish typing, FINAL_SUM drains the earlier stages'
 * bucks into its own, GIVE_MONEY flies that sum to the FatBucks counter and may hand over to
 * RewardScreen, and END shows the end buttons. moveOn pauses advancing while the sum and the
 * fly-up are in progress. A mouse click starts skipping, which uses one second per frame and
 * finishes typing and parent animations early.
 */
using UnityEngine;
using System;

public class SuccessScreen : MonoBehaviour
{
    public float stepWait;
    public float startWait;
    public string sndTallyUp = "sx_tally_count_up";
    public string sndTallyDown = "sx_tally_count_down";
    public string sndTallyFinish = "sx_tally_count_finish";
    public string sndRewardNormal = "sx_tally_reward_normal";
    public string sndRewardDiamond = "sx_tally_reward_diamond";
    public SuccessElement[] elements;

    /// <summary>
    /// Index into elements, compared with SuccessState values; it is -1 while waiting out
    /// startWait.
    /// </summary>
    private int currentStage;
    private float stepTimer;
    private float startTimer;
    private float generalTimer;
    private bool running;
    private string levelName;
    private CNR_GameManager cnrManager;

    public GameObject endButtons;

    /// <summary>
    /// Per-frame time step used by every timer; fixed at 1 while skipping.
    /// </summary>
    private float deltaTime;
    private bool skipping;
    private string sndFlyUp = "sx_complete_flyup";
    private bool moveOn = true;

    public GameObject panelsObject;

    /// <summary>
    /// Values double as element indices; COMPLETED_LEVEL is an alias of FIRST_STAGE with value 0,
    /// which makes END 8.
    /// </summary>
    public enum SuccessState
    {
        FIRST_STAGE,
        COMPLETED_LEVEL = FIRST_STAGE,
        DIAMOND_BEAT,
        DIAMOND_TIME,
        DIAMOND_DANGER,
        FINAL_SUM,
        GIVE_MONEY,
        TRANSITION_REWARDS,
        GIVE_REWARDS,
        END
    };

    [Serializable]
    public class SuccessElement
    {
        public SuccessState kind;
        public GameObject gameObj;
        public TextMesh title;
        public TextMesh bucks;
        public GameObject diamond;
        /// <summary>
        /// bucksCount is the amount currently shown and is drained during FINAL_SUM; totalBucks
        /// keeps the starting amount so drain steps scale with it.
        /// </summary>
        [HideInInspector]
        public int bucksCount;
        [HideInInspector]
        public int totalBucks;
    }

    public GameObject m_rewardScreen;
    public Action m_animateOut;
    public Texture2D m_emptyDiamond;

    /// <summary>
    /// Resets the sequence to waiting, finds the game manager, removes the accomplice trackers,
    /// destroys every alarm node tracker and enables pausing again.
    /// </summary>
    void Start()
    {
        running = false;
        startTimer = 0;
        currentStage = -1;
        levelName = Application.loadedLevelName;
        GameObject gamePlay = GameObject.Find("GamePlay");
        cnrManager = gamePlay.GetComponent<CNR_GameManager>();

        GameObject gui = GameObject.Find("GUICamera");
        if (gui)
        {
            gui.GetComponent<AccompliceTrackerCreator>().RemoveAccompliceTrackers();
        }

        UnityEngine.Object[] objectArray = FindObjectsOfType(typeof(AlarmNodeTracker));
        foreach (UnityEngine.Object o in objectArray)
        {
            Destroy(((AlarmNodeTracker)o).gameObject);
        }

        InputSelection.PauseDisabled = false;
    }

    void Update()
    {
        // The first click switches to skip mode until a stage clears it.
        if (Input.GetMouseButtonDown(0) && !skipping)
        {
            deltaTime = 1;
            skipping = true;
        }

        if (!skipping)
            deltaTime = Time.deltaTime;

        if (running)
        {
            UpdateStages();

            // moveOn is false during FINAL_SUM and the GIVE_MONEY fly-up, and becomes true again
            // once each is done, which holds the stage from advancing.
            if (moveOn)
            {
                stepTimer += deltaTime;
                if (stepTimer > stepWait)
                {
                    stepTimer = 0;
                    currentStage++;

                    // Indices past the element array start nothing; once the index passes END, the
                    // run stops and the index steps back by one.
                    if (currentStage < elements.Length)
                    {
                        StartStage(elements[currentStage]);
                    }
                    else if (currentStage > (int)SuccessState.END)
                    {
                        running = false;
                        currentStage--;
                    }
                }
            }
        }
        else if (currentStage < 0)
        {
            // While skipping, this grows by 1 per frame, e.g. a startWait of 3 passes after four
            // frames.
            startTimer += deltaTime;
            if (startTimer > startWait)
            {
                startTimer = 0;
                stepTimer = 0;
                currentStage = 0;
                running = true;
                StartStage(elements[currentStage]);

                if (skipping)
                {
                    // awful way, but it will always work for jumping to the end of the current stage
                    Transform ancestor = this.transform.parent;
                    for (int j = 0; j < 2; j++) //2 hardcoded to check only 2 parents
                    {
                        if (ancestor.animation && ancestor.animation.clip)
                        {
                            if (!ancestor.animation.isPlaying)
                            {
                                ancestor.animation.Play();
                            }
                            // Moving the default clip's time to its length jumps that ancestor's
                            // animation to its last frame.
                            ancestor.animation[ancestor.animation.clip.name].time = ancestor.animation.clip.length;
                            ancestor.GetComponent<PlayAnim>().enabled = false;
                        }

                        ancestor = ancestor.parent;
                    }

                    skipping = false;
                }

				// An interstitial ad is fetched once, when the first stage starts.
				AdManager.Flurry.FetchInterstitialAd("SuccessScreenFullAd");
            }
        }
    }

    /// <summary>
    /// Sets the stage's title and starting bucks, reveals the stage and dresses its diamond. The
    /// three diamond stages pay bucks only when the goal is met and the reward is new, e.g. a time
    /// goal met on an earlier run gives 0 bucks and a plain diamond. Other kinds keep diamond and
    /// newReward true.
    /// </summary>
    private void StartStage(SuccessElement stage)
    {
        bool diamond = true;
        bool newReward = true;

        switch (stage.kind)
        {
            case SuccessState.FIRST_STAGE:
                stage.bucksCount = MissionManager.Get().GetBux(levelName);
                stage.title.text = StringTranslator.GetString("ROBBER_BANK_FOR");
                break;

            case SuccessState.DIAMOND_BEAT:
                diamond = MissionManager.Get().DidCompleteItemUseGoal(levelName);
                newReward = cnrManager.m_newBeat;

                stage.title.text = StringTranslator.GetString("LEVEL_COMPLETED");
                stage.bucksCount = (newReward && diamond) ? MissionManager.Get().GetBeatDiamondBucks(levelName) : 0;
                break;

            case SuccessState.DIAMOND_DANGER:
                diamond = MissionManager.Get().DidCompleteCallingCardGoal(levelName);
                newReward = cnrManager.m_newDanger;

                stage.title.text = StringTranslator.GetString("DANGER_DIAMOND_SUMMARY_SCREEN");
                stage.bucksCount = (newReward && diamond) ? MissionManager.Get().GetDangerDiamondBucks(levelName) : 0;
                break;

            case SuccessState.DIAMOND_TIME:
                diamond = MissionManager.Get().DidCompleteTimeGoal(levelName);
                newReward = cnrManager.m_newTime;

                stage.title.text = String.Format(StringTranslator.GetString("SUCCESS_TIME_SUMMARY_SCREEN"), FormatToTime(cnrManager.m_executionTime), FormatToTime(MissionManager.Get().GetCompletionTimeGoal(levelName)));
                stage.bucksCount = (newReward && diamond) ? MissionManager.Get().GetTimeDiamondBucks(levelName) : 0;
                break;

            // FINAL_SUM starts empty and holds the sequence until FinalSumUpdate has collected
            // everything.
            case SuccessState.FINAL_SUM:
                stage.bucksCount = 0;
                moveOn = false;
                break;

            default:
                break;
        }

        // Kept as the base for the drain speed in FinalSumUpdate.
        stage.totalBucks = stage.bucksCount;

        stage.gameObj.SetActive(true);

        // We typewrite and we skip, finish it now
        if (skipping && stage.title)
        {
            TypewriteText tw = stage.title.GetComponent<TypewriteText>();

            if (tw)
            {
                tw.Finish();
            }
        }

        // Bucks stay hidden until RegularUpdate sees the title finish typing.
        stage.bucks.gameObject.SetActive(false);
        if (stage.diamond != null)
        {
            stage.diamond.SetActive(true);
            // didn't do this stage, we disable rotating back and we remove the entire animation
            // for the diamond
            if (diamond)
            {
                if (!newReward)
                {
                    stage.diamond.animation.clip = null;
                    GameManager.PlaySound(sndRewardNormal);
                }

                if (newReward)
                {
                    // Only a newly earned diamond is added to the counter and gets the diamond
                    // sound.
                    FatBucksCounter.AddDiamond();
                    GameManager.PlaySound(sndRewardDiamond);
                }
                else
                {
                    foreach (Transform t in stage.diamond.GetComponentsInChildren<Transform>())
                    {
                        if (t.name == "RotatingBackground")
                        {
                            t.gameObject.SetActive(false);
                        }
                    }
                }
            }
            //didn't acomplished the stage, we set the empty diamond
            else
            {
                foreach (Transform t in stage.diamond.GetComponentsInChildren<Transform>())
                {
                    if (t.name == "RotatingBackground")
                    {
                        t.gameObject.SetActive(false);
                    }
                    else if (t.name == "Content")
                    {
                        // A missed goal shows m_emptyDiamond on every child named Content.
                        t.gameObject.renderer.material.mainTexture = m_emptyDiamond;
                    }
                }
            }
        }
    }

    /// <summary>
    /// RegularUpdate runs for stages 0 through GIVE_MONEY, and FINAL_SUM, GIVE_MONEY and END each
    /// add their own step. GiveMoneyUpdate jumps from GIVE_MONEY to GIVE_REWARDS, which runs
    /// nothing, so the next step reaches END.
    /// </summary>
    private void UpdateStages()
    {
        if (currentStage >= (int)SuccessState.FIRST_STAGE && currentStage <= (int)SuccessState.GIVE_MONEY)
        {
            RegularUpdate();
        }

        if (currentStage == (int)SuccessState.FINAL_SUM)
        {
            FinalSumUpdate();
        }
        else if (currentStage == (int)SuccessState.GIVE_MONEY)
        {
            GiveMoneyUpdate();
        }
        else if (currentStage == (int)SuccessState.END)
        {
            EndUpdate();
        }
    }

    /// <summary>
    /// For each revealed element, copies bucksCount into its label and shows the label once the
    /// title's typewriter is done (or there is none) and the count is positive. It hides the label
    /// when the count reaches zero, which is how drained stages empty out during FINAL_SUM.
    /// </summary>
    private void RegularUpdate()
    {
        foreach (SuccessElement e in elements)
        {
            if (e.gameObj.activeSelf)
            {
                e.bucks.text = e.bucksCount.ToString();

                if (e.bucks.gameObject.activeSelf)
                {
                    if (e.bucksCount <= 0)
                    {
                        e.bucks.gameObject.SetActive(false);
                    }
                }
                else
                {
                    TypewriteText tw = e.title ? e.title.GetComponent<TypewriteText>() : null;

                    if (!tw || tw.IsDone())
                    {
                        if (e.bucksCount > 0)
                        {
                            e.bucks.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    private void FinalSumUpdate()
    {
        // Skip mode ends here, so the sum counts at normal speed from the next frame.
        if (skipping)
        {
            skipping = false;
        }

        bool somethingToAdd = false;
        for (int i = 0; i < currentStage; ++i)
        {
            if (elements[i].bucksCount > 0)
            {
                // Each earlier stage gives up deltaTime/5 of its starting bucks per frame, so
                // draining takes about five seconds, e.g. 1000 bucks at a deltaTime of 0.02 moves
                // 4 per frame. The amount is clamped to at least 1 and at most what remains.
                int quantity = (int)((deltaTime / 5.0f) * elements[i].totalBucks);
                quantity = Mathf.Clamp(quantity, 1, elements[i].bucksCount);

                elements[i].bucksCount -= quantity;
                elements[currentStage].bucksCount += quantity;

                somethingToAdd = true;
            }
        }

        // The tally sounds keep playing while bucks move and are stopped otherwise.
        if (somethingToAdd && !skipping)
        {
            if (!GameManager.Instance.m_audioMng.IsPlaying(sndTallyUp))
            {
                GameManager.PlaySound(sndTallyUp);
            }

            if (!GameManager.Instance.m_audioMng.IsPlaying(sndTallyDown))
            {
                GameManager.PlaySound(sndTallyDown);
            }
        }
        else
        {
            GameManager.StopSound(sndTallyUp);
            GameManager.StopSound(sndTallyDown);
        }

        // Runs once, when nothing is left to move: the total is fixed, the finish sound plays, and
        // the FINAL_SUM bucks label is retargeted to the object named FatBucks and reparented
        // beside it, ready for GIVE_MONEY.
        if (!somethingToAdd && !moveOn)
        {
            moveOn = true;

            elements[currentStage].totalBucks = elements[currentStage].bucksCount;

            GameManager.PlaySound(sndTallyFinish);

            LerpTransform lt = elements[(int)SuccessState.FINAL_SUM].bucks.gameObject.GetComponent<LerpTransform>();
            lt.target = GameObject.Find("FatBucks");
            lt.Reset();
            lt.transform.parent = lt.target.transform.parent;
        }
    }

    /// <summary>
    /// The first call starts the fly-up and holds the sequence. While it runs, the label fades with
    /// alpha equal to 1 minus progress. When it ends, or at once in skip mode, the final total is
    /// added to the bucks counter, the label is hidden and, if SetRewards reports any reward, the
    /// summary animates out and RewardScreen is shown.
    /// </summary>
    private void GiveMoneyUpdate()
    {
        GameObject bucksObj = elements[(int)SuccessState.FINAL_SUM].bucks.gameObject;
        LerpTransform bucksLT = bucksObj.GetComponent<LerpTransform>();

        if (!bucksLT.started)
        {
            moveOn = false;
            bucksLT.StartAction(name);
            GameManager.PlaySound(sndFlyUp);
        }
        else
        {
            if (bucksLT.IsRunning() && !skipping)
            {
                Color c = bucksObj.renderer.material.color;
                c.a = 1 - bucksLT.GetRatioComplete();
                bucksObj.renderer.material.color = c;
            }
            else
            {
                FatBucksCounter.AddBucks(elements[(int)SuccessState.FINAL_SUM].totalBucks);

                moveOn = true;
                bucksObj.SetActive(false);

                // SetRewards applies unlocks and saves even when it returns 0.
                if (HasRewards() != 0)
                {
                    m_animateOut.StartAction(gameObject.name);
                    m_rewardScreen.GetComponent<RewardScreen>().Show();
                }

                // Jumps over TRANSITION_REWARDS.
                currentStage += 2;

                if (skipping)
                {
                    skipping = false;
                }
            }
        }
    }

    private int HasRewards()
    {
        return m_rewardScreen.GetComponent<RewardScreen>().SetRewards();
    }

    /// <summary>
    /// Runs once at END because it advances currentStage itself: it shows the end buttons unless
    /// the reward screen is active, and counts the mission as beaten.
    /// </summary>
    private void EndUpdate()
    {
        if (!m_rewardScreen.activeSelf && endButtons && !endButtons.activeSelf)
        {
            endButtons.SetActive(true);
            endButtons.animation.Play();

            HideContinueButton();
        }

        MissionManager.Get().IncreaseMissionTimesBeaten(levelName);

        stepTimer = 0;
        currentStage++;
    }

    /// <summary>
    /// Same MM:SS.hh format as SuccessBehavior's, e.g. 125.25 gives 02:05.25.
    /// </summary>
    public static string FormatToTime(float t)
    {
        int seconds = ((int)t) % 60;
        int minutes = (int)(t / 60f);
        int milliseconds = (int)((t - (int)t) * 100f);

        string minutesText = (minutes < 10 ? "0" : string.Empty) + minutes + ":";
        string secondsText = (seconds < 10 ? "0" : string.Empty) + seconds + ".";
        string millisecondsText = (milliseconds < 10 ? "0" : string.Empty) + milliseconds;
        return minutesText + secondsText + millisecondsText;
    }

    /// <summary>
    /// Same rule as in RewardScreen: 2_Next is shown only for exactly one non-empty reward mission
    /// that is no longer LOCKED.
    /// </summary>
    private void HideContinueButton()
    {
        //if this is the last mission, don't show the next option
        Transform nextButton = endButtons.transform.Find("2_Next");
        if (nextButton != null)
        {
            bool showNextButton = false;
            string[] missions = MissionManager.Get().GetRewardMissions(Application.loadedLevelName);
            if (missions.Length == 1)
            {
                if (missions[0] != null && missions[0] != string.Empty &&
                    MissionManager.Get().GetMissionState(missions[0]) != LevelSelection.LevelSelectState.LOCKED)
                {
                    showNextButton = true;
                }
            }
            nextButton.gameObject.SetActive(showNextButton);
        }
    }
}
