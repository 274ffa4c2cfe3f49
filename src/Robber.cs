/*
 * Runs a player-controlled robber on the nav-node map. The player drags across nodes to build a
 * path, which is saved, replayed on the next first update and then run by the base Navigator. A
 * static list shared by all robbers holds their selection ranks, so picking one robber re-ranks
 * the others, hides their glow rings and points the top display at the chosen one. A robber whose
 * path crosses a wheelman's node links to it through myRide on both sides, and the pair then share
 * turbo, defensive items and arrest. Catching, disguise, hiding, slow-motion item prompts and the
 * sprint, sneak and drive effects are handled here too.
 */
using UnityEngine;
using System.Collections.Generic;


public class Robber : Navigator
{
    /// <summary>
    /// Selection rank within m_robberList; the highest value belongs to the most recently chosen
    /// robber. Awake seeds it with the list size, and NewTopPriority reassigns it.
    /// </summary>
    private int m_robberPriority = -1;
    /// <summary>
    /// Seconds of real time, not scaled game time, that TryTurbo waits before it allows another
    /// turbo.
    /// </summary>
    private const float DELAY_BEFORE_REUSING_TURBO = .25f;
    private bool m_isShowing = true;

    private int m_numBlinks = 10;
    /// <summary>
    /// Seconds the starting plane keeps its alpha before the sine fade in CNR_Update begins.
    /// </summary>
    private float m_timeOn = .1f;
    public GameObject m_jailedMesh;

    //Path
    private bool bGeneratingRobberPath = false;
    public bool allowDrag = true;

    /// <summary>
    /// Shared by every robber in the scene. Awake adds each robber and OnDestroy removes it,
    /// NewTopPriority sorts it by rank, and the FirstUpdate pass in CNR_Update walks it to restore
    /// saved paths.
    /// </summary>
    private static List<Robber> m_robberList;

    /// <summary>
    /// Set by DisableRingBlink when a drag first starts; once it is true the starting-plane blink
    /// stops.
    /// </summary>
    private bool m_bisIntroduced = false;
    private int m_curBlinks = 0;
    private float m_curTime = 0;

    private bool isCaught;
    private bool isDetected;

    private Material iconMaterial;

    /// <summary>
    /// While a rider and a wheelman are linked, this points both ways. The wheelman's myRide is its
    /// rider, and the rider's myRide is the wheelman when SetExtraPath or FoundAccomplice sets it.
    /// </summary>
    private Robber myRide;
    private bool onDisguise;
    private RobberInfo m_robberInfo;
	// enum to determine which role the robber has (driver, cutter, etc)
	public RobberInfo.ACCOMPLICE_TYPE robberType;

    public string speechSounds = "sx_leader";

    /// <summary>
    /// Stamp in CNR_GameManager.PausedTime of the last speech line; zero means this robber has not
    /// spoken yet.
    /// </summary>
    float lastSpeakTime = 0;
    float quietDuration = 3f;
    public GameObject m_glowRing;
	public GameObject startingPlane;

    // Sounds
    public SetAudioClip sndSlowMoStart;
    public SetAudioClip sndSlowMoEnd;

    // Robber icon materials
    public Material riderMaterial;
    public GameObject sneakIcon;
    public GameObject sprintIcon;
    public GameObject driveEmitters;

	[HideInInspector]
    public TurboTool turbo;
	[HideInInspector]
	public RobberPathRenderer pathRenderer;
	[HideInInspector]
	public RobberPathRenderer extraPathRenderer;

	[HideInInspector]
    public static Robber m_leader;
    [HideInInspector]
    public Material m_activeItemMaterial;

    Vector3 originalIconOffset;
    public Transform overlapPos;

	/// <summary>
	/// Type of the robber that last linked to a wheelman in SetExtraPath. The FirstUpdate pass
	/// replays that robber's saved path before the others.
	/// </summary>
	public static RobberInfo.ACCOMPLICE_TYPE lastRider = RobberInfo.ACCOMPLICE_TYPE.NONE;
	[HideInInspector]
	public static bool PathInProgress = false;

	[HideInInspector]
    public bool isOnHideout = false;
	[HideInInspector]
	public bool FirstUpdate=true;

	[HideInInspector]
	public static float SlowMoSlowDown=0.2f;
	[HideInInspector]
	public static float SlowMoTime=2f;

    /// <summary>
    /// Real-time moment before which TryTurbo refuses.
    /// </summary>
    float mTurboCooldownTimer;
    [HideInInspector]
    public static Robber m_lastSelected;

    // Interest timing while carrying the payload
    protected float timeToNextInterest;
    protected bool isCountingInterest;
    /// <summary>
    /// Seconds between each +1 step of interest while the robber carries the payload unnoticed.
    /// </summary>
    protected float delayUntilInterest = 41f;

    public bool IsCaught
    {
        get { return isCaught; }
    }

    public bool IsDetected
    {
        get { return isDetected; }
    }

    public bool IsDisguised
    {
        get { return onDisguise; }
    }

    public bool IsRiding
    {
        // A wheelman's myRide holds its rider, so wheelmen are left out and only passengers count
        // as riding.
        get { return robberType != RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN && myRide != null; }
    }

    public bool IsDriver
    {
        // Also requires an accomplice, so if a level's leaderType is WHEEL_MAN its leader is not a
        // driver.
        get { return IsAccomplice && robberType == RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN; }
    }

    public Robber GetMyRide()
    {
        return myRide;
    }

    public bool IsAccomplice
    {
        get
        {
            // When a LevelBuilder exists, its leaderType decides who leads; otherwise the LEADER
            // type does. Every other type is an accomplice.
            if (LevelBuilder.Instance)
                return robberType != LevelBuilder.Instance.leaderType;
            return robberType != RobberInfo.ACCOMPLICE_TYPE.LEADER;
        }
    }

    /// <summary>
    /// Only the first child renderer named "Mesh" or with "Icon" in its name gets the disguise. It
    /// receives the atlas as a looping sprite animation, and an AnimateSprite is added if the
    /// renderer has none. While onDisguise is set, CanGetCaught returns false.
    /// </summary>
    public void SetDisguiseOn(Material material, AtlasSheet atlas)
    {
        onDisguise = true;
        foreach (MeshRenderer meshRenderer in this.transform.GetComponentsInChildren<MeshRenderer>())
        {
            if (meshRenderer)
            {
                if (meshRenderer.name == "Mesh" || meshRenderer.name.Contains("Icon"))
                {
                    meshRenderer.material = material;
                    AnimateSprite animSprite = meshRenderer.gameObject.GetComponent<AnimateSprite>();
                    if (!animSprite)
                        animSprite = meshRenderer.gameObject.AddComponent<AnimateSprite>();
                    animSprite.m_atlasSheet = atlas;
                    animSprite.m_animDuration = 500f;
                    animSprite.m_loopAnimation = true;
                    animSprite.PlayAnimtion();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Stops the sprite animation on the same first matching renderer and puts back the icon
    /// material cached by CNR_Init or Show.
    /// </summary>
    public void SetDisguiseOff()
    {
        onDisguise = false;
        foreach (MeshRenderer meshRenderer in this.transform.GetComponentsInChildren<MeshRenderer>())
        {
            if (meshRenderer)
            {
                if (meshRenderer.name == "Mesh" || meshRenderer.name.Contains("Icon"))
                {
                    AnimateSprite animSprite = meshRenderer.gameObject.GetComponent<AnimateSprite>();
                    if (animSprite)
                        animSprite.StopAnimtion();
                    meshRenderer.material = iconMaterial;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A detected robber is never of interest, whatever its interest value.
    /// </summary>
    public override bool IsOfInterest()
    {
        return !isDetected && interest > 0;
    }

    protected override void CNR_Init()
    {
        interest = 1;
        bShouldLoop = false;
        ApproachNodeList = new List<NavNode>();
        EscapeNodeList = new List<NavNode>();

        // Passes the clip names, or null for a clip that is not assigned, to the slow-motion
        // helper that ShowItemType drives.
        string slowMoStartSound = sndSlowMoStart ? sndSlowMoStart.name : null;
        string slowMoEndSound = sndSlowMoEnd ? sndSlowMoEnd.name : null;
        TimeExtensions.SetSounds(slowMoStartSound, null, slowMoEndSound);

        // Needs a GUICamera object with an AccompliceTrackerCreator in the scene; OnDestroy
        // removes the tracker again.
        GameObject.Find("GUICamera").GetComponent<AccompliceTrackerCreator>().CreateAccompliceTracker(gameObject);

        // Whichever non-accomplice initialises last becomes the shared m_leader.
        if (!IsAccomplice)
        {
            m_leader = this;
        }
        m_lastSelected = null;

        // Caches the first icon renderer's material and local position. SetDisguiseOff, Run and
        // wheelman unlinking restore this material, and SetOverlap moves icons back to this
        // position.
        foreach (MeshRenderer meshRenderer in this.transform.GetComponentsInChildren<MeshRenderer>())
        {
            if (meshRenderer)
            {
                if (meshRenderer.name == "Mesh" || meshRenderer.name.Contains("Icon"))
                {
                    iconMaterial = meshRenderer.material;
                    originalIconOffset = meshRenderer.transform.localPosition;
                    break;
                }
            }
        }

        if (driveEmitters != null)
            driveEmitters.SetActive(false);
        // The first TextMesh among the children serves as the turbo or sneak counter and starts
        // hidden.
        if (sprintCount == null)
        {
            sprintCount = GetComponentInChildren<TextMesh>();
            if (sprintCount != null)
                sprintCount.gameObject.SetActive(false);
        }

        // Wheelmen can't be dragged and drive faster
        if (IsDriver)
        {
            allowDrag = false;
            speed = 10f;
        }
        else
        {
            allowDrag = true;
            speed = 6f;
        }
        m_NormalSpeed = speed;

        // Runs last, so the base setup sees the final speed and the new lists.
        base.CNR_Init();
    }

    /// <summary>
    /// Unlike the disguise methods, this changes every matching renderer, and it also matches names
    /// that contain "Content".
    /// </summary>
    public void SetIconMaterial(Material mat)
    {
        foreach (MeshRenderer meshRenderer in this.transform.GetComponentsInChildren<MeshRenderer>())
        {
            if (meshRenderer)
            {
                if (meshRenderer.name == "Mesh" || meshRenderer.name.Contains("Icon") || meshRenderer.name.Contains("Content"))
                {
                    meshRenderer.material = mat;
                }
            }
        }
    }

    public Material GetDefaultIconMaterial()
    {
        return iconMaterial;
    }

    /// <summary>
    /// The rank equals the list size before this robber is added, so the first robber gets 0, the
    /// second 1, and so on.
    /// </summary>
    void Awake()
    {
        if (m_robberList == null)
        {
            m_robberList = new List<Robber>();
        }

        m_robberPriority = m_robberList.Count;

        if (!m_robberList.Contains(this))
        {
            m_robberList.Add(this);
        }
    }

	/// <summary>
	/// Marks the intro as done, which stops the blink in CNR_Update, and destroys the starting
	/// plane.
	/// </summary>
	void DisableRingBlink()
	{
		m_bisIntroduced=true;
		if(startingPlane !=null)
			GameObject.Destroy(startingPlane);
	}

	protected override void CNR_Update()
	{
       

		// Restores saved paths for all robbers at once. The lastRider's robber goes first, so it
		// claims its wheelman again before the others replay, because SetExtraPath refuses a
		// wheelman that is already claimed. Each robber's FirstUpdate is cleared, so the others
		// skip this block. Example: with [leader, driver, cutter] and lastRider set to the
		// cutter's type, idx is 2, so the cutter replays first, then the leader and the driver. If
		// several robbers share that type, the last one in the list goes first.
		if(FirstUpdate)
		{
			int idx=-1;
			for(int i=0; i<m_robberList.Count; i++)
			{
				if(m_robberList[i].robberType == lastRider)
					idx = i;
			}

			// When lastRider is NONE or matches no robber, idx stays -1 and every robber replays
			// in list order.
			if(idx!=-1)
			{
				m_robberList[idx].GetMyLastPath();
				m_robberList[idx].FirstUpdate = false;
			}

			for(int i=0; i<m_robberList.Count; i++)
			{
				if(i!=idx)
				{
					m_robberList[i].GetMyLastPath();
					m_robberList[i].FirstUpdate = false;
				}
			}

            // Reset robber/item icons so highlights accurately show who we will be moving
            RobberAndItemsTopDisplay.Get().Clean();
		}


        // While the robber carries the payload unnoticed, its interest rises by one every
        // delayUntilInterest seconds. Example: with the default 41 s, a robber that holds the
        // payload and is not of interest from time 100 gains interest at the first update after
        // 141. The timer then restarts from that update's time.
        if ( GetHasPayload() && !IsOfInterest() )
        {
            if ( !isCountingInterest )
            {
                isCountingInterest = true;
                timeToNextInterest = Time.time + delayUntilInterest;
            }

            if ( Time.time > timeToNextInterest )
            {
                ModifyInterest( 1 );

                timeToNextInterest = Time.time + delayUntilInterest;
            }
        }

        // Blinks the starting plane until the intro is marked done.
        if(startingPlane != null)
        {
            Color curColor = startingPlane.renderer.material.color;

            if (!m_bisIntroduced)
            {
                if (m_curBlinks < m_numBlinks)
                {
                    m_curTime += Time.deltaTime;
                    // After the first m_timeOn (0.1 s), alpha follows sin(4t) clamped to 0..1, a
                    // cycle of about 1.57 s. The plane shows for about the first 0.79 s of each
                    // cycle and is fully transparent for the rest. Example: at t = 0.3 s alpha is
                    // about 0.93; at t = 1.0 s, sin 4 is negative, so alpha is 0.
                    if (m_curTime > m_timeOn)
                    {
                        // Quick fade-in/fade-out
                        startingPlane.renderer.material.color = new Color(curColor.r, curColor.g, curColor.b, Mathf.Clamp(Mathf.Sin(m_curTime * 4), 0, 1));
                    }
                }
                else
                {
                    m_curBlinks = 0;
                }
            }
        }

        base.CNR_Update();

        // We may have mid-block contact with a sign that requires we update our target
        if (curNode == nextNode && nextNode != null)
        {
            curNode.WaitingAtNode(this);
        }

        // The jail mesh follows isCaught every frame, so setting Caught directly also shows or
        // hides it.
        m_jailedMesh.SetActive(isCaught);
        if (isPatroling)
        {
            SprintSneakIconUpdate();
        }

        DriveEmittersUpdate();

        //Update the AI speed
        if (autoNavigate)
        {
            // Moves the trigger sphere 10 local units toward the camera and gives it radius 4. The
            // world direction is divided by the local scale, with x and z negated, because
            // SphereCollider.center is in local space. Rotation is not taken into account.
            Vector3 viewVector = Camera.mainCamera.transform.position - this.transform.position;
            Vector3 inverseDirection = viewVector.normalized;
            inverseDirection.x = inverseDirection.x / -this.transform.localScale.x;
            inverseDirection.y = inverseDirection.y / this.transform.localScale.y;
            inverseDirection.z = inverseDirection.z / -this.transform.localScale.z;

            SphereCollider sphere = GetComponent<SphereCollider>();
            if (sphere != null)
            {
                sphere.center = 10 * inverseDirection;
                sphere.radius = 4;
            }
        }
	}

    protected void StartRobbery()
    {
        // Starting a robbery finishes it at once and hands over the payload.
        CompleteRobbery();
    }

    protected void CompleteRobbery()
    {
        GivePayload();
    }
	
	// set to detected
	public override void React()
	{
        // Any reaction marks the robber detected, which keeps IsOfInterest false until
        // SetDetected(false).
        SetDetected(true);
	}
    /// <summary>
    /// Stores the current node list under this robber's name and type, so that GetMyLastPath can
    /// replay it at the next first update.
    /// </summary>
    public void SaveMyPath()
    {
		// I've started a navigation, so let other robbers pass through nodes I'm using
		CNR_InputManager.m_pathSaved = true;
		
        NavPathSaver nps = GameManager.Instance.GetComponent<NavPathSaver>();
        if (nps!=null)
            nps.SaveLastPath(name,robberType,NavNodeList);
    }

    /// <summary>
    /// Replays a saved path through HoverOn, so each node is added with the same side effects as a
    /// drag: snatch-ready, bank and hideout approach, and wheelman linking. While allowDrag is
    /// false, as CNR_Init sets for drivers, or while the robber is hidden, HoverOn ignores every
    /// node.
    /// </summary>
    public void GetMyLastPath()
    {
        NavPathSaver nps = GameManager.Instance.gameObject.GetComponent<NavPathSaver>();
        if (nps!=null)
        {
            List<NavNode> nodes = nps.GetPath(name, robberType);
            if (nodes!=null)
            {
                foreach (NavNode node in nodes)
                {
                    HoverOn(node);
                }
            }
        }
    }	
	
	public void SetDetected(bool detected)
	{
		isDetected = detected;
	}

    public bool TryCatching(Cop cop)
    {
        // When CanGetCaught refuses, nothing changes and false is returned.
        if (!CanGetCaught(cop)) return false;
        
        // Jail the robbers!
        isCaught = true;
        Stop();
        // Stopping and clearing the path keeps the robber in place; UpdateMovement also skips
        // caught robbers.
        NavNodeList.Clear();

        InventoryGUIManager.Get().HideAllRobberIcons(gameObject);

        if (m_robberInfo != null)
        {
            // Each catch counts toward bail, and reaching MaxTimesCaughtBeforeArrested arrests.
            // Example: with a limit of 3, the third catch makes TimesCaught 3 and arrests.
            RobberBailInformation robberBailInfo = m_robberInfo.RobberBailInformation;
            robberBailInfo.TimesCaught++;
            if (robberBailInfo.TimesCaught >= m_robberInfo.RobberBailInformation.MaxTimesCaughtBeforeArrested)
                {
                    m_robberInfo.Arrest();
                }

            // A caught passenger takes its wheelman down too: the driver is arrested outright and
            // its catch count goes up, without any check against its own limit.
            if (IsRiding)
            {
                RobberInfo driverInfo = myRide.m_robberInfo;
                if (driverInfo != null)
                {
                    driverInfo.Arrest();
                    driverInfo.RobberBailInformation.TimesCaught++;
                }
            }
        }

        SaveManager.Save();
        return true;
    }
    protected override void UpdateMovement()
    {
        if (isCaught)
            return;
        base.UpdateMovement();
    }
    /// <summary>
    /// First resets the layer on every node, including the first. Then it removes the nodes after
    /// index 0 one at a time from index 1. Each removal unlinks any other wheelman's ride and
    /// detaches this robber. For the leader, the game manager is also told once the node no longer
    /// appears in the list. Example: [A, B, C, B] removes B (still present, so kept), then C, then
    /// B (now gone, so removed from the manager).
    /// </summary>
    public override void Reset()
    {
        lastRemovedNode = null;
        foreach (NavNode navNode in NavNodeList)
        {
            navNode.gameObject.layer = LayerMask.NameToLayer("NavNodes");
        }
        while (NavNodeList.Count>1)
        {
            Robber ride = NavNodeList[1].GetWheelMan();
            if (ride != null && ride != this)
                SetExtraPath(false,null,ride);
            NavNode node = NavNodeList[1];
            node.RemoveRobber(this);
            NavNodeList.RemoveAt(1);
            if (!IsAccomplice && node!=null && !NavNodeList.Contains(node))
                GetGameManager().RemoveNode(node);
        }

    }
    public override void Interact(CNR_Building buildingIn)
    {
        // Only the leader reaching a Bank_Building tagged TARGET robs it.
        if (buildingIn.gameObject.tag == "TARGET")
        {
            Bank_Building bank = buildingIn.GetComponent<Bank_Building>();
            if (bank && !IsAccomplice)
                StartRobbery();
        }
    }
    public override void Interact(CNR_Object actorIn)
    {
        
    }
    public override bool GetIsPrepared()
    {
        return false;
    }
    public override void StartClick()
    {
        Debug.Log("YO");
    }
    /// <summary>
    /// Ends path drawing for this robber and clears the shared PathInProgress flag; the nodes built
    /// so far stay in the list.
    /// </summary>
    public override void EndClick()
    {
        if (isCaught)
            return;
        if (bGeneratingRobberPath)
        {
            bGeneratingRobberPath = false;
            PathInProgress = false;
        }
    }
    /// <summary>
    /// Starting a fresh drag on the robber itself throws the planned path away through Reset before
    /// drawing begins. Two or more touches mean pinch zoom and are ignored.
    /// </summary>
    public override void StartNewDrag()
    {
        if (!allowDrag || !m_isShowing) { return; }

        // don't start new drags if we're currently pinching to zoom
        if (Input.touches.Length >= 2) { return; }

        if (isCaught || isPatroling)
            return;

        Reset();

        if (RevealPath.Instance)
            RevealPath.Instance.SetRevealOff();

        StartDrag();
    }

    public TextMesh SprintCount
        { get { return sprintCount; } set { sprintCount = value; } }
    private TextMesh sprintCount = null;

    //Sneak/Sprint Icons
    float sprintSneakOpacity = 0.335f;
    bool usingSprintSneak = false;
    /// <summary>
    /// Works only while moving. The robber's own Turbo shows the sprint icon alone; when riding,
    /// the sprint icon shows if the ride has Turbo; otherwise SneakSprint shows both icons or
    /// neither. The icons are then placed 3 units ahead of and behind the robber along the heading
    /// to nextNode. The matching count is shown, and a mouse press on this robber turns
    /// usingSprintSneak on until the button is released.
    /// </summary>
    void SprintSneakIconUpdate()
    {
        if (!IsMoving())
            return;
        if (sprintIcon == null || sneakIcon == null)
            return;
        RobberInfo myInfo = GetInfo();
        if (myInfo.HasItem("Turbo"))
        {
            sprintIcon.SetActive(true);
            sneakIcon.SetActive(false);
        }
        else if (IsRiding)
        {
            sprintIcon.SetActive(myRide.GetInfo().HasItem("Turbo"));
            sneakIcon.SetActive(false);
        }
        else if (m_robberInfo != null)
        {
            bool hasSneakSprint = m_robberInfo.HasItem("SneakSprint");
            sprintIcon.SetActive(hasSneakSprint);
            sneakIcon.SetActive(hasSneakSprint);
        }

        if (sneakIcon.gameObject.activeSelf || sprintIcon.gameObject.activeSelf)
        {
            Vector3 moveHeading = nextNode.transform.position - transform.position;
            // Within 0.1 units of the next node (squared length 0.01), the icons keep their last
            // placement.
            if (moveHeading.sqrMagnitude < .01f)
                return;
            moveHeading = moveHeading.normalized;

            // Position sprint/sneak icons relative to heading direction, moving away from the direction as we run/slow down for boosting
            sprintIcon.transform.forward = moveHeading;
            sneakIcon.transform.forward = -1 * moveHeading;
            sneakIcon.transform.position = transform.position - (moveHeading * 3);
            sprintIcon.transform.position = transform.position + (moveHeading * 3);

            //Highlight icon if active
            Color imgColor = sprintIcon.GetComponentInChildren<Renderer>().material.color;
            imgColor = Color.white;
            // Full opacity while a press is held, 0.335 otherwise.
            imgColor.a = (usingSprintSneak) ? 1 : sprintSneakOpacity;
            if (sprintIcon.activeSelf)
            {
                sprintIcon.GetComponentInChildren<Renderer>().material.color = imgColor;
                // The counter prefers the robber's own Turbo count, then the ride's Turbo, else
                // SneakSprint, for example "x2".
                if (GetInfo().HasItem("Turbo"))
                {
                    sprintCount.text = "x" + GetInfo().GetItemCountWithFree("Turbo");
                }
                else if (IsRiding)
                {
                    sprintCount.text = "x" + myRide.GetInfo().GetItemCountWithFree("Turbo");
                }
                else
                {
                    sprintCount.text = "x" + GetInfo().GetItemCountWithFree("SneakSprint");
                }
            }
            if (sneakIcon.activeSelf)
            {
                sneakIcon.GetComponentInChildren<Renderer>().material.color = imgColor;
            }

            //Sprint
            if (usingSprintSneak && !Input.GetMouseButton(0))
            {
                //Reset
                usingSprintSneak = false;
                sprintCount.gameObject.SetActive(false);
            }
            else if (!usingSprintSneak && Input.GetMouseButtonDown(0))
            {
                // A new press arms the boost only when InputSelection's slot 1 is this robber.
                // Releasing the button anywhere disarms it and hides the counter.
                Transform moveButtonRobber = InputSelection.Instance.GetSelection(1).transform;
                if (moveButtonRobber == transform)
                {
                    usingSprintSneak = true;
                    sprintCount.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Keeps the drive emitters one unit behind the robber and facing backward, using the same
    /// 0.1-unit cutoff as the icons.
    /// </summary>
    void DriveEmittersUpdate()
    {
        if(driveEmitters != null && driveEmitters.activeSelf)
        {
            Vector3 moveHeading = nextNode.transform.position - transform.position;
            if (moveHeading.sqrMagnitude < .01f)
                return;
            moveHeading = moveHeading.normalized;

            // Position emitters relative to heading direction, moving away from the direction as we run/slow down for boosting
            driveEmitters.transform.forward = -1 * moveHeading;
            driveEmitters.transform.position = transform.position - moveHeading;
        }
    }

    /// <summary>
    /// Continues a path from one of the robber's own nodes. The robber becomes top priority even if
    /// the press is then rejected. Presses in the right quarter of the screen (viewport x above
    /// 0.75) are ignored. When bWaitToRun is set, every node after fromNode is cut before drawing
    /// resumes.
    /// </summary>
    public void StartNewDrag(NavNode fromNode)
    {
        if (!allowDrag || !m_isShowing) { return; }

        // don't start new drags if we're currently pinching to zoom
        if (Input.touches.Length >= 2) { return; }

        NewTopPriority(this);

        // do not allow dragging from the menu
        Vector3 viewPoint = Camera.mainCamera.ScreenToViewportPoint(Input.mousePosition);
        if (viewPoint.x > 0.75) { return; }

        if (isCaught || isPatroling)
            return;
        // IndexOf returns -1 for a node that is not in the list, so firstRemove becomes 0 and the
        // whole path is removed.
        int firstRemove = NavNodeList.IndexOf(fromNode)+1;

        if (bWaitToRun)
        {
            int currentNode = firstRemove;
            
            // Removing at the same index shortens the list until it ends at fromNode. Example: [A,
            // B, C, D] continued from B gives firstRemove 2, so C and then D are removed. A
            // removed powerup node cancels snatch-ready, and the leader's manager entry goes only
            // when no copy of the node remains.
            while (currentNode >= 0 && currentNode < NavNodeList.Count)
            {
                lastRemovedNode = NavNodeList[currentNode];
                if (lastRemovedNode.nodeType == NavNode.NodeType.POWERUP_01)
                {
                    GetGameManager().SetSnatchReady(false);
                }
                NavNodeList.RemoveAt(currentNode);
                if (!IsAccomplice && !NavNodeList.Contains(lastRemovedNode))
                    GetGameManager().RemoveNode(lastRemovedNode);
                lastRemovedNode.gameObject.layer = LayerMask.NameToLayer("NavNodes");
                lastRemovedNode.RemoveRobber(this);
                Robber ride = lastRemovedNode.GetWheelMan();
                if (ride != null && ride!=this)
                    SetExtraPath(false,null,ride);
                lastRemovedNode = null;
            }
        }

        StartDrag();



    }
    /// <summary>
    /// Begins drawing. The robber becomes top priority and last selected, and the shared
    /// PathInProgress flag is set. The input mask switches to NavNodes so the drag hits nodes. The
    /// intro blink ends and the glow shows, which may play a speech line.
    /// </summary>
    public override void StartDrag()
    {
        //Don't drag the lead robber in his segment
        if (isCaught || isPatroling || !allowDrag || !m_isShowing ) { return; }

        // when we start dragging a unit tag them as the top priority robber
        NewTopPriority(this);
        m_lastSelected = this; // set the last robber selected

        bGeneratingRobberPath = true;
        PathInProgress = true;
        GetInputManager().UpdateLayerMask("NavNodes");

		// I've started a navigation, so no need to keep the reveal btn left tuto
		if(RevealPath.Instance)
			RevealPath.Instance.SetRevealOff();

        DisableRingBlink();

        ShowGlow();
    }

    public override void ContinueDrag(GameObject objIn)
    {
        if (isCaught || !allowDrag || !m_isShowing) { return; }

        // Every object dragged over goes to HoverOn while drawing is on; HoverOn drops anything
        // that is not a node.
        if (bGeneratingRobberPath == true)
        {
            HoverOn(objIn.GetComponent<CNR_Object>());
        }
    }

    public override void Run()
    {
        // If the robber should not be shown, his path should also not be shown.
        if (!m_isShowing)
        {
            // A hidden robber drops its saved path instead of running it.
            NavPathSaver nps = GameManager.Instance.GetComponent<NavPathSaver>();
            if (nps != null)
                nps.RemovePath(robberType);
            return;
        }

        // Saving comes before the driver check, so wheelmen still store their nodes for the next
        // replay.
        SaveMyPath();
        SetIconMaterial(iconMaterial);

        // Wheelmen don't actually move and don't set their own path (but are giving their nodes to someone else)
        if (IsDriver)
        {
            return;
        }

        // Running clears only this robber's side of a ride link. Drivers returned earlier, so they
        // leave PathInProgress as it was.
        myRide = null;
        if (!isCaught)
        {
            autoNavigate = true;
            base.Run();
        }

        PathInProgress = false;


    }

    /// <summary>
    /// While drawing, the base ResetPath runs and the input mask goes back to Robbers. Otherwise a
    /// robber that is already auto-navigating runs again, which saves its path once more.
    /// </summary>
    public override void EndDrag()
    {
        if (isCaught || !allowDrag || !m_isShowing) { return; }


        if (bGeneratingRobberPath == true)
        {
            ResetPath();
            GetInputManager().UpdateLayerMask("Robbers");
        }
        else if (autoNavigate == true)
        {
            Run();
        }
    }


    //This function is called when we are highlighting nodes
    public override void HoverOn(CNR_Object objIn)
    {
        // Don't even bother to process nodes from input if the robber isn't interactible
        if (!allowDrag || !m_isShowing) { return; }

        // ignore this if we are pinching to zoom
        if (Input.touches.Length >= 2) { return; }

        if (isCaught) { return; }

        if (objIn == null)
            return;

        NavNode node = objIn.GetComponent<NavNode>();
        if (node == null)
            return;

        // we should only respond when we get a new node for this robber
        bool bFound = AddToNavNodeList(node);

        if (bFound)
        {
            // Powerup nodes arm the snatch and send the tutorial event. Bank nodes start the
            // approach for the leader. Hideout nodes count as escape nodes only for the leader,
            // and only once the approach is ready.
            switch( node.nodeType )
            {
                case NavNode.NodeType.POWERUP_01:
                {
                    GetGameManager().SetSnatchReady(true);
                    GameManager.SendTutorialEvent("SnatchReady");
                }
                break;
                case NavNode.NodeType.BANK:
                {
                    if ( !IsAccomplice )
                    {
                        GetGameManager().ApproachNode(node);
                    }
                }
                break;
                case NavNode.NodeType.HIDEOUT:
                {
                    if (!IsAccomplice && GetGameManager().GetApproachReady())
                    {
                        EscapeNodeList.Add(node);
                        GetGameManager().ApproachNode(node);
                    }
                }
                break;
            }

            // A node held by another wheelman links this robber as its rider, drawn in the
            // wheelman's line style.
            Robber wheelman = node.GetWheelMan();
            if (wheelman != null && wheelman != this)
                SetExtraPath(true,wheelman.GetComponent<LineStyle>(),wheelman);
        }
    }
    /// <summary>
    /// Tells turbo about a corner when the turn at curNode is 90 degrees or sharper, which is when
    /// the cosine between the direction back to prevNode and the direction on to nextNode is 0 or
    /// more. Example: with prev at (-1,0,0) and next at (1,0,0) the dot is -1, a straight line;
    /// with next at (0,0,1) it is 0, a corner. Coincident nodes normalize to the zero vector and
    /// return.
    /// </summary>
    public void CheckAndHandleCorner(NavNode prevNode, NavNode curNode, NavNode nextNode)
    {
        if (turbo)
        {
            Vector3 to = prevNode.transform.position - curNode.transform.position;
            Vector3 from = nextNode.transform.position - curNode.transform.position;
            to.Normalize();
            from.Normalize();
            if (to == Vector3.zero)
            {
                return;
            }
            if (from == Vector3.zero)
                return;
            float cosine = Vector3.Dot(to, from);
            if (cosine >= 0)
            {
                Debug.Log("Approaching corner");
                turbo.ApproachingCorner();
            }
        }
    }


    /// <summary>
    /// Links or unlinks this robber as the wheelman's rider. A link needs a wheelman that is shown
    /// and unclaimed. It sets wheelman.myRide to this robber and gives the wheelman the rider icon
    /// and glow. The main path then ends at the last node, where an extra renderer, created when
    /// first needed, carries on in the wheelman's style. lastRider records this type for replay
    /// order.
    /// </summary>
    public void SetExtraPath(bool active, LineStyle style,Robber wheelman)
    {
        // The last node is only used when activating, which always follows adding a node; an empty path gives null.
        NavNode last = NavNodeList.Count > 0 ? NavNodeList[NavNodeList.Count-1] : null;
        if (active)
        {
            if (!wheelman.IsShowing() || wheelman.myRide != null)
                return;
            wheelman.myRide = this;
            wheelman.SetIconMaterial(riderMaterial);
            wheelman.ShowGlow();

            pathRenderer.SetSegment(NavNodeList[0],last);

            if (!extraPathRenderer)
                extraPathRenderer = gameObject.AddComponent<RobberPathRenderer>();
            extraPathRenderer.lineStyle = style;
            extraPathRenderer.navObj = this;
            if (extraPathRenderer.IsEmpty())
                extraPathRenderer.SetSegment(last,null);

            // This robber's own myRide and the top display change only while it is not
            // auto-navigating.
            if(!autoNavigate)
            {
                myRide = wheelman;

                RobberAndItemsTopDisplay.Get().SetInfo(wheelman.GetInfo());
            }
            lastRider = this.robberType;
        }
        else
        {
            // Unlinking ignores a wheelman claimed by another robber. Otherwise the wheelman gets
            // its default icon back and loses its glow, the main path is drawn in full again, and
            // the extra segment is cleared.
            if (wheelman.myRide != this)
                return;
            wheelman.myRide = null;
            wheelman.SetIconMaterial(wheelman.GetDefaultIconMaterial());
            wheelman.HideGlow();

            pathRenderer.fullLine = true;
            
            if (extraPathRenderer)
                extraPathRenderer.SetSegment(null,null);

            if(!autoNavigate)
            {
                myRide = null;

                RobberAndItemsTopDisplay.Get().SetInfo(GetInfo());
            }
        }
    }

    /// <summary>
    /// On meeting a shown driver that already claims this robber, the robber boards. It takes the
    /// driver as its ride and the rider icon, and moves the camera to itself if it was following
    /// the driver. The driver is hidden and deactivated, and the extra path is drawn in full.
    /// </summary>
    public void FoundAccomplice(Robber acc)
    {
        if (!acc.IsShowing())
            return;
        if (acc.IsDriver && acc.myRide ==this)
        {
            myRide = acc;
            SetIconMaterial(riderMaterial);

            //if this robber's info is displayed, switch to his ride's info
            if(CameraSystem.Instance.m_target && CameraSystem.Instance.m_target.GetComponent<Robber>() == acc)
                CameraSystem.Instance.SetTarget(this.transform, false);

            acc.Hide();
            acc.gameObject.SetActive(false);
            extraPathRenderer.fullLine = true;
        }
    }

    public override void HoverOff(CNR_Object objIn)
    {
        
    }
    /// <summary>
    /// Patrol toggles only after the clock has begun. Patrolling robbers refuse drags and show the
    /// sprint and sneak icons in CNR_Update.
    /// </summary>
    public override void SingleTap()
    {
        if (isCaught)
            return;

        if (GetGameManager().GetClockBegun())
        {
            isPatroling = !isPatroling;
        }
        PathInProgress = false;
    }



    /// <summary>
    /// Links both ways: the info object is also given this robber's game object.
    /// </summary>
    public void SetAccompliceInfo( RobberInfo info )
    {
        m_robberInfo = info;
        m_robberInfo.SetRobber(this.gameObject);
    }

    public RobberInfo GetInfo()
    {
		return m_robberInfo;
	}

    // Attempt to show remaining defensive items in our inventory
    public void ShowItemType(BaseItem.ITEM_TYPE itemType, GameObject target )
    {
        // A caught robber shows nothing, and neither does the leader once it is on the hideout
        // after the bank is cracked.
        if ( isCaught ||
             (isOnHideout &&
              GetGameManager().GetBankCracked() && this == m_leader) )
        {
            return;
        }
        
        // Defensive items start slow motion first (by default scale 0.2 for 2 s). A passenger then
        // passes the request to its driver, so the driver's items show instead of its own.
        if (itemType == BaseItem.ITEM_TYPE.DEFENSE)
		{
			TimeExtensions.SetTimeScale(SlowMoSlowDown, SlowMoTime);
            if (myRide && myRide.IsDriver)
            {
                myRide.ShowItemType(itemType, target);
                return;
            }
		}


        m_robberInfo.ShowItems( itemType, target,Vector3.zero );
    }

    // Hide the most previous-shown set of shown item types
    public void HideItemType( BaseItem.ITEM_TYPE itemType, GameObject target )
    {
        // Hiding always sets the time scale back to 1, even when ShowItemType returned early
        // without slowing time.
        if (itemType == BaseItem.ITEM_TYPE.DEFENSE)
		{
			TimeExtensions.SetTimeScale(1f, 0f);
            if (myRide && myRide.IsDriver)
            {
                myRide.HideItemType(itemType, target);
                return;
            }
        }

        m_robberInfo.HideItems( itemType, target );
    }

    // Create a BaseItem that knows it's go for this robber using the given 
    //   item data & target info
    public GameObject CreateItem(GameObject obj, GameObject pos)
    {
        // Spawns obj at pos. Only an object carrying a BaseItem gets this owner, the target and
        // the HasUsedItem mark; the new object is returned either way.
        GameObject tool = (GameObject)Object.Instantiate(obj, pos.transform.position, Quaternion.identity);
        BaseItem item = tool.GetComponent<BaseItem>();

        if (item != null)
        {
            item.SetOwner(gameObject);
            item.target = pos;
            HasUsedItem = true;
        }

        return tool;
    }

    /// <summary>
    /// Set by CreateItem; nothing in this class clears it.
    /// </summary>
    public bool HasUsedItem {get; set;}

    public void MissionCompleted( bool succeeded )
    {
        // On success, accomplices that were caught are still arrested; the leader and free
        // accomplices are untouched.
        if ( succeeded && IsAccomplice && isCaught )
        {
            m_robberInfo.Arrest();
        }
    }

    public void missionFailedJail()
    {
        // On failure, only the leader is arrested.
        if ( !IsAccomplice )
        {
            m_robberInfo.Arrest();
        }
    }

    public void OnDestroy()
    {
        // Undoes the tracker creation in CNR_Init and the registration in Awake; a missing
        // GUICamera is tolerated here.
        GameObject gui = GameObject.Find("GUICamera");
        if (gui)
        {
            gui.GetComponent<AccompliceTrackerCreator>().RemoveAccompliceTracker(this.gameObject);
        }
        m_robberList.Remove(this);
    }

    /// <summary>
    /// Takes the robber out of play. A driver with a rider first unlinks it and restores its own
    /// icon. Then every direct child is deactivated and every collider on this object disabled.
    /// With m_isShowing false, drag, hover, speech and catching checks all reject the robber.
    /// </summary>
    public void Hide()
    {
        m_isShowing = false;

        if (IsDriver && myRide != null)
        {
            myRide.SetExtraPath(false, null, this);
            SetIconMaterial(GetDefaultIconMaterial());
        }

        for (int i = 0; i < this.transform.GetChildCount(); i++)
        {

            GameObject child = this.transform.GetChild(i).gameObject;
            child.SetActive(false);
        }

        var colliders = this.GetComponents<Collider>();
        foreach (var collider in colliders)
            collider.enabled = false;
    }

    /// <summary>
    /// Undoes Hide. It also caches the icon material if none was cached yet, and sets FirstUpdate
    /// so the next CNR_Update replays the saved paths of every robber in the list.
    /// </summary>
    public void Show()
    {
        m_isShowing = true;

        for (int i = 0; i < this.transform.GetChildCount(); i++)
        {

            GameObject child = this.transform.GetChild(i).gameObject;
            child.SetActive(true);
        }


        var colliders = this.GetComponents<Collider>();
        foreach (var collider in colliders)
            collider.enabled = true;

        if (!this.iconMaterial)
        {

            foreach (var meshRenderer in this.transform.GetComponentsInChildren<MeshRenderer>())
            {

                if (meshRenderer)
                {
                    if (meshRenderer.name == "Mesh" || meshRenderer.name.Contains("Icon"))
                    {
                        iconMaterial = meshRenderer.material;
                        break;//assume a robber only has one icon, and this is it
                    }
                }
            }
        }

        FirstUpdate=true;


        if (driveEmitters != null)
            driveEmitters.SetActive(false);
        if (sprintCount == null)
        {
            sprintCount = GetComponentInChildren<TextMesh>();
            if (sprintCount != null)
                sprintCount.gameObject.SetActive(false);
        }
    }

    public bool IsShowing()
    {
        return m_isShowing;
    }

    protected void HideGlow()
    {
        if (m_glowRing != null)
        {
            m_glowRing.SetActive(false);
        }
    }

    protected void ShowGlow()
    {

        if (m_glowRing != null)
        {
            m_glowRing.SetActive(true);
        }
        // Speech is limited by CNR_GameManager.PausedTime: it plays the first time, or more than
        // quietDuration (3 s) after the last line. Example: after a line at 10, a call at 12 stays
        // silent and one at 13.5 plays. A hidden robber's ring lights, but the robber stays
        // silent.
        if (lastSpeakTime == 0 || CNR_GameManager.PausedTime - lastSpeakTime > quietDuration)
        {
            if (IsShowing())
            {
                GameManager.PlaySound(speechSounds);
                lastSpeakTime = CNR_GameManager.PausedTime;
            }   
        }
    }

    /// <summary>
    /// Null robbers sort before non-null ones; for two robbers, x counts as greater only when its
    /// rank is higher.
    /// </summary>
    static int CompareRobberPriority(Robber x, Robber y)
    {
        if (x == null)
        {
            if (y == null)
                return 0;
            else
                return -1;
        }
        else
        {
            // x IS NOT NULL
            if (y == null)
                return 1;
            else
            {
                if (x.m_robberPriority > y.m_robberPriority)
                    return 1;
                else
                    return 0;
            }
        }
    }

    /// <summary>
    /// Moves the robber to the top rank. Robbers ranked above it drop by one and it takes
    /// numRobbers - 1, so ranks that started as 0..count-1 stay that way. Example: with A0, B1, C2,
    /// selecting A gives B0, C1, A2. Every glow turns off before this robber's turns on, and the
    /// top display shows the driver's info when the robber rides one.
    /// </summary>
    public static void NewTopPriority(Robber robber)
    {
        if (robber == null) return;
        if (!robber.m_isShowing) { return ; }

        int i;
        int selectPriority = robber.SelectedPriority();
        m_robberList.Sort(CompareRobberPriority);
        int numRobbers = m_robberList.Count;
        for (i = 0; i < numRobbers; i++)
        {
            if (m_robberList[i].m_robberPriority > selectPriority)
            {
                m_robberList[i].m_robberPriority--;
            }

            m_robberList[i].HideGlow();
        }

        robber.m_robberPriority = numRobbers - 1;

        robber.ShowGlow();

        m_lastSelected = robber;
        if (robber.myRide && robber.myRide.IsDriver)
        {
            RobberAndItemsTopDisplay.Get().SetInfo(robber.myRide.GetInfo());
        }
        else
        {
            RobberAndItemsTopDisplay.Get().SetInfo(robber.GetInfo());
        }

    }

    public int SelectedPriority()
    {
        return m_robberPriority;
    }

    public bool CanGetCaught(Cop cop)
    {
        // Checked in order: a caught robber, a driver (caught through its passenger) and a
        // disguised robber are never caught. While turbo is on and the robber is moving, only
        // alarm cops can catch it. Otherwise any cop can, provided the robber is shown.
        if (this.isCaught)
            return false;
        if (IsDriver)//getting caught would be handled by the potential passenger
            return false;
        if (onDisguise)
            return false;
        if (turbo && turbo.IsOn() && IsMoving())
            return cop.isAlarm;
        return IsShowing();
    }

    public bool CanDealWithNode(NavNode node)
    {
        if (node.IsInteractable(this.gameObject))
            return true;

        return false;
    }

    public bool Caught
    {
        get { return isCaught; }
        // Setting this skips TryCatching's path clearing, bail counts and save; the jail mesh
        // still follows it on the next update.
        set { isCaught = value; }
    }

    bool overlapping = false;
    /// <summary>
    /// Moves every renderer whose name contains "Icon" to overlapPos's local position, or back to
    /// the cached offset. Repeating the same value does nothing, and without overlapPos the
    /// overlapping flag is not updated.
    /// </summary>
    public void SetOverlap(bool overlap)
    {
        if (overlapping == overlap)
            return;
        if (overlapPos == null)
            return;

        MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer meshRenderer in meshRenderers)
        {
            if (meshRenderer.name.Contains("Icon"))
            {
                meshRenderer.transform.localPosition = overlap ? overlapPos.transform.localPosition : originalIconOffset;
            }
        }
        overlapping = overlap;
    }

    /// <summary>
    /// Refuses during the cooldown and for drivers. Otherwise it uses the robber's own Turbo, or
    /// failing that its ride's, and parents the spawned item to this robber in both cases. The
    /// counter hides once no Turbo remains. Example: a turbo used at 10.0 s real time allows the
    /// next after 10.25 s, unaffected by slow motion.
    /// </summary>
    public bool TryTurbo()
    {
        if (Time.realtimeSinceStartup < mTurboCooldownTimer)
        {
            return false;
        }

        // note: nitro can only be activated for:
        //1. solo robbers
        //2. the driver
        // always activated by clicking on driver's icon
        if (IsDriver)
        {
            return false;
        }

        Robber activeRobber = null;
        if (GetInfo().HasItem("Turbo"))
        {
            activeRobber = this;
        }
        else if (myRide != null && myRide.GetInfo().HasItem("Turbo"))
        {
            activeRobber = myRide;
        }

        if(activeRobber == null)
        {
            return false;
        }
            
        GameObject turboItem = activeRobber.GetInfo().UseItem("Turbo", gameObject);
        if (turboItem != null)
        {
            turboItem.transform.parent = gameObject.transform;
            if (activeRobber.GetInfo().GetItemCountWithFree("Turbo") <= 0)
            {
                sprintCount.gameObject.SetActive(false);
            }
            

            mTurboCooldownTimer = Time.realtimeSinceStartup + DELAY_BEFORE_REUSING_TURBO;

            return true;
        }
        return false;
    }

    public bool IsActive()
    {
        if (m_lastSelected != this)
        {
            return false;
        }

        return !isCaught && allowDrag && m_isShowing;
    }

    /// <summary>
    /// Same as IsActive, except that a patrolling robber cannot navigate.
    /// </summary>
    public bool CanNavigate()
    {
        if (m_lastSelected != this)
        {
            return false;
        }

        return !isCaught && !isPatroling && allowDrag && m_isShowing;
    }

    public bool IsSelected()
    {
        if (m_lastSelected != this)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// COPS_ONLY and STOPPER nodes block robbers; OBSTACLE and every other type let them pass.
    /// </summary>
    public bool CanPassThroughNode(NavNode navNode)
    {
        switch(navNode.nodeType)
        {
            case NavNode.NodeType.COPS_ONLY:
                return false;
            case NavNode.NodeType.STOPPER:
                return false;
            case NavNode.NodeType.OBSTACLE:
                return true;
            default:
                return true;
        }
    }

    /// <summary>
    /// A robber whose info says WHEEL_MAN drops its own highlight and resets its rider's lines.
    /// Every robber then clears only its own myRide.
    /// </summary>
    public void OnDisabledRevealPath()
    {
        // If we are a wheelman we have to make sure to disconnect the path
        if(m_robberInfo != null && m_robberInfo.m_accompliceType == RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN)
        {
            SetIconMaterial(GetDefaultIconMaterial());
            HideGlow();
            if(myRide != null)
            {
                if(myRide.pathRenderer != null)
                {
                    myRide.pathRenderer.fullLine = true;
                }

                if(myRide.extraPathRenderer != null)
                {
                    myRide.extraPathRenderer.SetSegment(null, null);
                }
            }
        }

        myRide = null;
    }
}
