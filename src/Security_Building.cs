/*
 * Alarm building tied to a bank. On init it draws a line along the path to the bank, finds the
 * nearest plain ALARM object to hide its lock icon, and spawns an inactive cop. TriggerAlarm
 * starts a countdown and builds the cop's route, and when CNR_Update runs that countdown out,
 * SpawnCop sends the cop. A robber can instead start a break whose length comes from the hacking
 * ring animation; when that countdown ends, Break disarms the bank and cancels any pending cop.
 * The alarm countdown is paused while a break counts down.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Security_Building : CNR_Building
{
	[SerializeField]
	GameObject bankBuilding = null;
	public PulsingLine connectionLine = null;
	[HideInInspector]
	public List<NavNode> pathToBank = null;
	public SetAudioClip activeSound = null;
	public SetAudioClip triggeredSound = null;
	public SetAudioClip deactivateSound = null;
	public SetAudioClip hackingSound = null;
	public GameObject copPrefab = null;
	public float alarmCopSpeed = 10.0f;
	private Navigator navTarget = null;
	public GameObject hackingRing = null;
	private float breakTimer = 0.0f;
	List<GameObject> copPath;
	public Material lineTriggerMat = null;
	public GameObject triggerEffect = null;
	[HideInInspector]
	public AlarmNodeTracker nodeTracker = null;

	GameObject myAlarm = null;
	MeshRenderer lockIconMesh = null;

	/// <summary>
	/// Null when no bank object is set; otherwise the first Bank_Building found on that object or
	/// its children.
	/// </summary>
	public Bank_Building Bank
	{
		get
		{
			return bankBuilding? bankBuilding.GetComponentInChildren<Bank_Building>():null;
		}
	}

	/// <summary>
	/// Also points the connection line at the new bank when the line exists.
	/// </summary>
	public void SetBank(GameObject bank)
	{
		bankBuilding = bank;
		if(connectionLine)
		{
			connectionLine.targetObj = bankBuilding;
		}
	}

	protected override void CNR_Init()
	{
		base.CNR_Init();
		// The scene links the building to its tracker; the tracker is handed this alarm to follow.
		if(nodeTracker)
			nodeTracker.m_AlarmNode = gameObject;

		interestValue = 1;
		waitTimer = 0.0f;
		// Without a bank or a path, init stops here, so no line is drawn, no lock icon is found
		// and no cop is spawned.
		if(!bankBuilding || pathToBank == null)
			return;
		if(connectionLine.targetObj == null)
		{
			connectionLine.targetObj = bankBuilding;
		}
		List<Vector3> nodePath = new List<Vector3>();
		foreach( NavNode node in pathToBank)
		{
			if(node)
			{
				nodePath.Add(node.transform.position);
			}
		}
		connectionLine.Make(nodePath);
		if(diskAnimator)
			diskAnimator.SetActive(false);

		// Picks the nearest ALARM-tagged object that is not itself a building. The null check on
		// myAlarm lets the first candidate win even though the starting distance is 0.
		GameObject[] alarmObjects = GameObject.FindGameObjectsWithTag("ALARM");
		float shortestDistSq = 0;
		foreach(GameObject go in alarmObjects)
		{
			if(go.GetComponent<CNR_Building>())
				continue;
			float distSq = (go.transform.position-transform.position).sqrMagnitude;
			if(myAlarm == null || distSq < shortestDistSq)
			{
				myAlarm = go;
				shortestDistSq = distSq;
			}
		}
		if(myAlarm)
		{
			MeshRenderer[] meshes = myAlarm.GetComponentsInChildren<MeshRenderer>();
			foreach(MeshRenderer mesh in meshes)
			{
				if(mesh.name.Contains("Lock_Icon"))
				{
					lockIconMesh = mesh;
					break;
				}
			}
		}
		if(lockIconMesh)
		{
			lockIconMesh.enabled = false;
		}
		// The cop is made once here and stays inactive until SpawnCop turns it on.
		spawnedCop = (GameObject) Instantiate(copPrefab, gameObject.transform.position, gameObject.transform.rotation);
		Cop cop = spawnedCop.GetComponent<Cop>();
		cop.LoadSirenPrefab();
		spawnedCop.SetActive(false);
	}

	public override void EnterBuilding(CNR_Object intruderIn) 
	{
		// Only robbers reach the base entry logic, and the robber's tool is hidden again on
		// entering.
		Robber hacker = intruderIn.GetComponent<Robber>();
		if(hacker)
		{
			base.EnterBuilding(intruderIn);
			Debug.Log ("Stopping hack");
			hacker.HideItemType(BaseItem.ITEM_TYPE.TOOL, gameObject);
		}
	}

	private GameObject m_item = null;
	public void StartBreak(GameObject item)
	{
		// Kept so Break can destroy it when the break finishes.
		m_item = item;
		StartBreak();}
	public void StartBreak()
	{
		// A break that is already counting down is not restarted. The timer is set only when the
		// hacking ring has an AnimateSprite. Its duration is in milliseconds, so 2500 gives a 2.5
		// second break.
		if(breakTimer > 0.0f)	return;
		Debug.Log ("Breaking alarm");
		if(hackingRing)
		{
			if(hackingSound)
			{
				GameManager.PlaySound(hackingSound.name);
			}
			AnimateSprite animSprite = hackingRing.GetComponent<AnimateSprite>();
			if(animSprite)
			{
				animSprite.PlayAnimtion();
				breakTimer = animSprite.m_animDuration/1000.0f;
			}
		}
	}

	public void Break()
	{
		Debug.Log ("Breaking alarm");
		if(m_item)
		{
			GameObject.Destroy(m_item);
		}
		// Clearing bankBuilding below makes GetWaitTime return 0 for the hacker. Zeroing waitTimer
		// stops a pending cop spawn in CNR_Update.
		if(bankBuilding)
		{
			Bank_Building bank = bankBuilding.GetComponent<Bank_Building>();
			if(bank)
			{
				bank.Disarm(this);
			}

			if(activeSound)
			{
				GameManager.StopSound(activeSound.name);
			}
			if(hackingSound)
			{
				GameManager.StopSound(hackingSound.name);
			}
			if(deactivateSound)
			{
				GameManager.PlaySound(deactivateSound.name);
			}
			if(diskAnimator)
			{
				AnimateSprite diskSpin = diskAnimator.GetComponent<AnimateSprite>();
				if(diskSpin)
				{
					diskSpin.StopAnimtion();
				}
			}
			if(connectionLine)
			{
				// This removes the PulsingLine component, not its game object.
				Destroy(connectionLine);
			}
			if(nodeTracker)
			{
				Destroy(nodeTracker.gameObject);
			}
			bankBuilding = null;
			waitDuration = 0.0f;
			waitTimer = 0.0f;
		}
		if(triggerEffect)
		{
			triggerEffect.SetActive(false);
		}
	}

	public override void ReachBuilding(CNR_Object intruderIn, NavNode node)
	{
		base.ReachBuilding(intruderIn, node);
		if(bankBuilding)
		{
			Robber robber = intruderIn.GetComponent<Robber>();
			// The tool shows only while a bank is still linked and the robber carries an AlarmTool
			// item.
			if(robber!=null && robber.GetInfo().HasItem("AlarmTool") )
			{
				intruderIn.GetComponent<Robber>().ShowItemType(BaseItem.ITEM_TYPE.TOOL, gameObject);
			}
		}
	}

	protected override void CNR_Update()
	{
		base.CNR_Update();
		// Break fires once, on the frame the timer drops below zero: for example, 0.01 minus a
		// 0.016 frame gives -0.006. The alarm countdown waits until then.
		if(breakTimer > 0.0f)
		{
			breakTimer -= Time.deltaTime;
			if(breakTimer < 0.0f)
			{
				Break();
			}
		}
		else if(waitTimer > 0.0f)
		{
			waitTimer -= Time.deltaTime;
			if(waitTimer < 0.0f)
			{
				// The triggered sound plays even if SpawnCop then returns early because it lacks a
				// prefab or a target.
				if(triggeredSound)
				{
					GameManager.PlaySound(triggeredSound.name);
				}
				SpawnCop();
			}
		}
	}

	GameObject spawnedCop = null;
	private void SpawnCop()
	{
		// navTarget is set only by TriggerAlarm, so no cop is sent before an alarm has been
		// triggered.
		if(!copPrefab || !navTarget)
			return;
		spawnedCop.SetActive(true);
		// The cop is reparented to the building's parent, sent along copPath at alarm speed, and
		// added to the game manager's entity list.
		spawnedCop.transform.parent = gameObject.transform.parent;
		Navigator nav = spawnedCop.GetComponent<Navigator>();
		nav.NavNodeObjList = copPath;
		Cop cop = spawnedCop.GetComponent<Cop>();
		cop.Activate();
		cop.Alarm();
		nav.speed = alarmCopSpeed;
		if(activeSound)
		{
			GameManager.StopSound(activeSound.name);
		}
		if(triggerEffect)
		{
			triggerEffect.SetActive(false);
		}
		if(nodeTracker)
		{
			Destroy(nodeTracker.gameObject);
		}
		GetGameManager().GetEntityList().Add(cop);
	}
	public void TriggerAlarm(Robber target)
	{
		// Expects pathToBank to be set and the target to carry a Navigator.
		if(!target)
			return;
		waitTimer = waitDuration;

		navTarget = target.GetComponent<Navigator>();

		copPath = new List<GameObject>();
		// The cop's route runs the bank path backwards, then the robber's own nodes: bank path
		// A,B,C and robber nodes X,Y give C,B,A,X,Y.
		for (int i = pathToBank.Count-1; i >= 0; i--)
		{
			copPath.Add(pathToBank[i].gameObject);
		}
		foreach( NavNode node in navTarget.NavNodeList)
		{
			copPath.Add(node.gameObject);
		}
		if(connectionLine)
		{
			connectionLine.ChangeMaterial(lineTriggerMat);
			connectionLine.lineStyle.textureSpeed = -0.09f;
		}
		if(diskAnimator)
		{
			diskAnimator.SetActive(true);
			AnimateSprite diskSpin = diskAnimator.GetComponent<AnimateSprite>();
			if(diskSpin)
			{
				// Passing null takes the base wait time, so the disk spin lasts as long as that
				// wait, converted to milliseconds.
				diskSpin.m_animDuration = GetWaitTime(null) *1000;
				diskSpin.PlayAnimtion();
			}
		}
		if(Bank)
		{
			// Tints the linked bank's disk red. This expects that bank to have a disk animator
			// with a Renderer.
			Renderer renderer = Bank.diskAnimator.GetComponent<Renderer>();
			renderer.material.color = Color.red;
		}
		if(triggerEffect)
		{
			triggerEffect.SetActive(true);
		}
	}
	public override float GetWaitTime(Navigator actor)
	{
		// A null actor falls back to the base wait time. Any actor that is not a hacker robber
		// gets 0.
		if(!actor)
			return base.GetWaitTime(actor);
		Robber r = actor.GetComponent<Robber>();
		if(r && r.robberType == RobberInfo.ACCOMPLICE_TYPE.HACKER)
		{
			// The hacker (the informant of old) gets -1 while the alarm is linked to a bank and 0 once it is not.
			if(bankBuilding)
				return -1;
			return 0;
		}
		return 0;
	}

	void OnDestroy()
	{
		// Stops the sound started by StartExecution when the building is destroyed.
		if(activeSound)
		{
			GameManager.StopSound(activeSound.name);
		}
	}
	public override void StartExecution ()
	{
		if(activeSound)
		{
			GameManager.PlaySound(activeSound.name);
		}
		if(lockIconMesh)
		{
			// Reveals the lock icon that was hidden during init.
			lockIconMesh.enabled = true;
		}
		base.StartExecution();
	}
}
