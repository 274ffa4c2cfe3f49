// Planning the heist: drawing robbers' routes over the node map, revealing the best route, and the
// plan camera. The level is LevelWorld's small scene (3x2 nodes: leader at 0x0, bank at 2x0, hideout at 2x1).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its world afresh through LevelWorld.Start, or through Boot then Load, and
/// drives planning only by taps, drags and frames. It then checks routes, drawn lines, readiness,
/// plan state and camera. Every test ends by asserting that Host.Exceptions is empty.
/// </summary>
public class PlanningTests
{
	const string Level = "Tutorial_Pathing";

	/// <summary>
	/// Re-read on each use, so after a restart or reload it names the first robber of the level now
	/// loaded.
	/// </summary>
	static Robber Leader { get { return LevelWorld.Robbers[0]; } }
	/// <summary>
	/// Nodes are named by column and row, so "2x1" looks up "NavNode2x1".
	/// </summary>
	static NavNode Node(string xy) { return LevelWorld.Nodes["NavNode" + xy]; }
	/// <summary>
	/// The expected line starts at the leader's own position, so it has one point more than the
	/// nodes named. Points("0x0", "1x0") gives three points: the leader, 0x0 and 1x0.
	/// </summary>
	static List<Vector3> Points(params string[] nodes)
	{
		List<Vector3> points = new List<Vector3> { Leader.transform.position };
		foreach (string xy in nodes) points.Add(Node(xy).transform.position);
		return points;
	}
	/// <summary>
	/// Find returns null for a missing "step/part" path and then fails on .gameObject. activeSelf
	/// checks only that object's own flag, not its parents'.
	/// </summary>
	static bool Shown(string step, string part) { return LevelWorld.Planning.transform.Find(step + "/" + part).gameObject.activeSelf; }
	/// <summary>
	/// Takes the first RobberPathRenderer on the Lines object whose navObj is this robber. It
	/// returns null when the robber has no such line.
	/// </summary>
	static RobberPathRenderer PathLine(Robber robber)
	{
		foreach (RobberPathRenderer r in LevelWorld.Lines.GetComponents<RobberPathRenderer>()) if (r.navObj == robber) return r;
		return null;
	}

	[Fact]
	public void DraggingTheLeaderToTheBankAndTheHideoutDrawsTheRouteAndReadiesTheHeist()
	{
		LevelWorld.Start(Level);
		LevelWorld.Plan();
		// The drag starts on the robber, yet the route below begins with his node 0x0.
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "2x1");

		Assert.Empty(Host.Exceptions);
		Assert.Equal(new List<string> { "0x0", "1x0", "2x0", "2x1" }, LevelWorld.Route(Leader));
		Assert.Equal(Points("0x0", "1x0", "2x0", "2x1"), LevelWorld.Drawn(PathLine(Leader)));
		// With the bank and the hideout both reached, approach and escape are both ready, and the
		// plan moves on to GO.
		Assert.True(LevelWorld.Game.GetApproachReady() && LevelWorld.Game.GetEscapeReady());
		Assert.Equal(Plan.PlanType.GO, Plan.GetState());
		Assert.True(Shown("GO", "Incomplete") && Shown("APPROACH", "Complete") && !Shown("APPROACH", "Incomplete"));
		Assert.True(LevelWorld.GoButton.GetComponent<InputAction>().enabled);
		// Once the route reaches the bank, the bank shows its GUI icon in place of the node's own
		// icon renderer.
		Assert.True(Node("2x0").transform.Find("Bank/GuiIcon").gameObject.activeSelf);
		Assert.False(Node("2x0").m_iconRenderer.enabled);
		Assert.True(Leader.m_glowRing.activeSelf);
		Assert.True(LevelWorld.TopDisplay.transform.Find("RobberIcon").gameObject.activeSelf);
	}

	[Fact]
	public void DraggingBackOverTheRouteTakesNodesOffAndDropsTheReadiness()
	{
		LevelWorld.Start(Level);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "2x1");
		// Dragging from the last node onto the one before it takes the last node off. The bank is
		// kept and the hideout is lost, so the plan falls back to ESCAPE.
		LevelWorld.Drag(Node("2x1").gameObject, Node("2x0").gameObject);
		Assert.Equal(new List<string> { "0x0", "1x0", "2x0" }, LevelWorld.Route(Leader));
		Assert.True(LevelWorld.Game.GetApproachReady());
		Assert.False(LevelWorld.Game.GetEscapeReady());
		Assert.Equal(Plan.PlanType.ESCAPE, Plan.GetState());

		// One more step back drops the bank. Approach readiness goes, GO is disabled, the node
		// icon returns and the bank no longer lists the leader among its navigating robbers.
		LevelWorld.Drag(Node("2x0").gameObject, Node("1x0").gameObject);
		Assert.Equal(new List<string> { "0x0", "1x0" }, LevelWorld.Route(Leader));
		Assert.Equal(Points("0x0", "1x0"), LevelWorld.Drawn(PathLine(Leader)));
		Assert.False(LevelWorld.Game.GetApproachReady());
		Assert.Equal(Plan.PlanType.APPROACH, Plan.GetState());
		Assert.True(Shown("APPROACH", "Incomplete"));
		Assert.False(LevelWorld.GoButton.GetComponent<InputAction>().enabled);
		Assert.False(Node("2x0").transform.Find("Bank/GuiIcon").gameObject.activeSelf);
		Assert.True(Node("2x0").m_iconRenderer.enabled);
		Assert.Empty(Node("2x0").navigatingRobbers);

		// a new drag from the robber starts the route again from his node
		LevelWorld.DrawRoute(Leader, "0x1");
		// The earlier 1x0 is gone, not extended.
		Assert.Equal(new List<string> { "0x0", "0x1" }, LevelWorld.Route(Leader));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ApproachNeedsEveryBankAndEscapeAHideoutReachedAfterThem()
	{
		// The layout rows give this level a second bank. Reaching 1x0 alone is not enough, and
		// approach is ready only once 2x0 is on the route too.
		LevelWorld.Start(Level, "RBB", "..H");
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0");
		Assert.False(LevelWorld.Game.GetApproachReady());
		LevelWorld.Drag(Node("1x0").gameObject, Node("2x0").gameObject);
		Assert.True(LevelWorld.Game.GetApproachReady());
		// Stepping back to 1x0 removes 2x0, and going on to 2x0 adds it again. Both banks end on
		// the route, so approach stays ready.
		LevelWorld.Drag(Node("2x0").gameObject, Node("1x0").gameObject, Node("2x0").gameObject);
		Assert.True(LevelWorld.Game.GetApproachReady());

		// the hideout before the banks readies nothing; reached again after them, it readies the escape
		LevelWorld.DrawRoute(Leader, "0x1", "1x1", "2x1");
		Assert.False(LevelWorld.Game.GetApproachReady() || LevelWorld.Game.GetEscapeReady());
		// Continuing from the hideout over both banks and back to it gives eight nodes. 1x1 and
		// 2x1 each appear twice, so a node may be revisited when it is not the one just left.
		LevelWorld.Drag(Node("2x1").gameObject, Node("2x0").gameObject, Node("1x0").gameObject, Node("1x1").gameObject, Node("2x1").gameObject);
		Assert.Equal(new List<string> { "0x0", "0x1", "1x1", "2x1", "2x0", "1x0", "1x1", "2x1" }, LevelWorld.Route(Leader));
		Assert.True(LevelWorld.Game.GetApproachReady() && LevelWorld.Game.GetEscapeReady());
		Assert.Equal(Plan.PlanType.GO, Plan.GetState());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheRouteComesBackWhenTheLevelRestartsAfterGo()
	{
		LevelWorld.Start(Level);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "2x1");
		// Tapping GO starts the heist. The route must be complete, otherwise the button is
		// disabled.
		LevelWorld.Tap(LevelWorld.GoButton);
		Assert.True(LevelWorld.Game.m_inExecution);

		// After ResetLevel, 1.5 seconds of frames pass before checking. The route, its line, the
		// GO state and the plan camera must then all be back.
		LevelWorld.Game.ResetLevel();
		Host.Run(1.5f);
		Assert.Empty(Host.Exceptions);
		Assert.Equal(new List<string> { "0x0", "1x0", "2x0", "2x1" }, LevelWorld.Route(Leader));
		Assert.Equal(Points("0x0", "1x0", "2x0", "2x1"), LevelWorld.Drawn(PathLine(Leader)));
		Assert.Equal(Plan.PlanType.GO, Plan.GetState());
		Assert.True(LevelWorld.GoButton.GetComponent<InputAction>().enabled);
		Assert.Equal(CameraSystem.CameraState.PLAN, LevelWorld.CamSystem.m_cameraState);
	}

	/// <summary>
	/// Taps a named child of the current popup and then runs half a second of frames, so the next
	/// popup or result is in place before the caller asserts.
	/// </summary>
	static void TapPopupButton(string button)
	{
		LevelWorld.Tap(TestWorld.Popup().transform.Find(button).gameObject);
		Host.Run(0.5f);
	}

	[Fact]
	public void RevealingTheBestRouteSpendsAFreePlanDrawsTheStoredRouteAndIsSaved()
	{
		LevelWorld.Start(Level);
		LevelWorld.Plan();
		LevelWorld.Tap(LevelWorld.Reveal);
		GameObject popup = TestWorld.Popup();
		Assert.Equal(StringTranslator.GetString("POPUP_NO_REVEAL_TITLE"), TestWorld.Text(popup, "Title"));
		// A fresh profile shows the three-free-plans message, and accepting it below leaves 2.
		Assert.Equal(StringTranslator.GetString("POPUP_NO_REVEAL_FREE_3"), TestWorld.Text(popup, "Message"));
		TapPopupButton("Button1");

		Assert.Empty(Host.Exceptions);
		Assert.Equal(new List<string> { "0x0", "1x0", "2x0", "2x1" }, LevelWorld.Route(Leader));
		Assert.Equal(Points("0x0", "1x0", "2x0", "2x1"), LevelWorld.Drawn(PathLine(Leader)));
		Assert.Equal(Plan.PlanType.GO, Plan.GetState());
		Assert.Equal(2, RevealPath.freeCount);

		// After TestWorld.Restart, both the free count and the revealed mark for this level still
		// hold, so the spend was stored.
		TestWorld.Restart();
		Assert.Equal(2, RevealPath.freeCount);
		Assert.True(MissionManager.Get().IsMissionRevealed(Level));
	}

	[Fact]
	public void TheLastFreePlanIsSavedToo()
	{
		LevelWorld.Start(Level);
		LevelWorld.Plan();
		RevealPath.freeCount = 1; // two free plans spent on other jobs
		LevelWorld.Tap(LevelWorld.Reveal);
		// The message follows the count, and one left selects the _1 text.
		Assert.Equal(StringTranslator.GetString("POPUP_NO_REVEAL_FREE_1"), TestWorld.Text(TestWorld.Popup(), "Message"));
		TapPopupButton("Button1");
		// Four nodes is the whole stored route, from 0x0 through 1x0 and 2x0 to 2x1.
		Assert.Equal(4, Leader.NavNodeList.Count);

		TestWorld.Restart();
		// Restart reads the stored count back as 0, so spending the last free plan was saved as
		// well.
		Assert.Equal(0, RevealPath.freeCount);
		Assert.True(MissionManager.Get().IsMissionRevealed(Level));
	}

	[Fact]
	public void ARevealedRouteTogglesForFreeAndABoughtPlanIsSpentBeforeTheFreeOnes()
	{
		LevelWorld.Start(Level);
		LevelWorld.Plan();
		// One bought plan is in the store. The tap spends it without a popup and leaves the three
		// free plans untouched.
		Store.SetItemCount("RevealPath", 1);
		LevelWorld.Tap(LevelWorld.Reveal);
		Assert.Null(TestWorld.Popup());
		Assert.Equal(0, Store.GetItemWithName("RevealPath").count);
		Assert.Equal(3, RevealPath.freeCount);
		Assert.Equal(4, Leader.NavNodeList.Count);

		// A second tap on a revealed route hides it again. The leader is left with only his start
		// node, and the plan goes back to APPROACH.
		LevelWorld.Tap(LevelWorld.Reveal);
		Assert.Equal(new List<string> { "0x0" }, LevelWorld.Route(Leader));
		Assert.False(LevelWorld.Game.GetApproachReady());
		Assert.Equal(Plan.PlanType.APPROACH, Plan.GetState());
		// the route drawn next still starts next to the robber
		LevelWorld.DrawRoute(Leader, "1x1");
		Assert.Equal(new List<string> { "0x0" }, LevelWorld.Route(Leader));
		// Showing the route once more spends nothing, and freeCount is still 3.
		LevelWorld.Tap(LevelWorld.Reveal);
		Assert.Equal(4, Leader.NavNodeList.Count);
		Assert.Equal(Plan.PlanType.GO, Plan.GetState());
		Assert.Equal(3, RevealPath.freeCount);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void HidingARevealedRouteWhereTheHackerAlsoCrossesTheBankStillLetsTheBankReadyTheApproach()
	{
		// RegisterOptimalPath below writes the best routes to this file. The shipped bytes are
		// read first and written back in finally, so later tests see the file unchanged.
		string file = Path.Combine(Application.dataPath, "Resources", "TextAssets", "OptimalPaths.bytes");
		byte[] shipped = File.ReadAllBytes(file);
		try
		{
			LevelWorld.Boot();
			InventoryManager.Get().UnlockAccomplice("HACKER_NAME");
			// Extra runs during Load and adds a hacker at NavNode0x1, so it must be set before
			// Load is called.
			LevelWorld.Extra = () => LevelWorld.AddRobber(RobberInfo.ACCOMPLICE_TYPE.HACKER, "NavNode0x1");
			LevelWorld.Load("Tutorial_Alarm");
			LevelWorld.Plan();
			LevelWorld.DrawRoute(Leader, "1x0", "2x0", "2x1");
			// The hacker's route also passes the bank at 2x0, so both stored routes cross it.
			LevelWorld.DrawRoute(LevelWorld.Robbers[1], "1x1", "2x1", "2x0");
			LevelWorld.Builder.RegisterOptimalPath(); // the editor stores them as the level's best routes
			Store.SetItemCount("RevealPath", 1);
			// The first tap shows both stored routes with the bought plan, and the second hides
			// them. After that, no route reaches the bank.
			LevelWorld.Tap(LevelWorld.Reveal);
			LevelWorld.Tap(LevelWorld.Reveal);
			Assert.False(LevelWorld.Game.GetApproachReady());

			// A new leader route to the bank readies approach even though the hidden hacker route
			// also listed that bank. Without the hideout, the plan stops at ESCAPE.
			LevelWorld.DrawRoute(Leader, "1x0", "2x0");
			Assert.True(LevelWorld.Game.GetApproachReady());
			Assert.Equal(Plan.PlanType.ESCAPE, Plan.GetState());
			Assert.Empty(Host.Exceptions);
		}
		finally
		{
			File.WriteAllBytes(file, shipped);
		}
	}

	[Fact]
	public void WithNoPlansLeftRevealOffersThePackAndOnlyAPaidPackRevealsTheRoute()
	{
		LevelWorld.Start(Level);
		LevelWorld.Plan();
		// With no free plans left, the popup offers to buy instead.
		RevealPath.freeCount = 0;
		LevelWorld.Tap(LevelWorld.Reveal);
		Assert.Equal(StringTranslator.GetString("POPUP_NO_REVEAL_MSG"), TestWorld.Text(TestWorld.Popup(), "Message"));
		Assert.Equal(StringTranslator.GetString("POPUP_BUY"), TestWorld.Text(TestWorld.Popup(), "Button1/Text"));
		// The purchase is not marked paid, so buying fails and shows the IAP failure popup.
		// Dismissing it leaves the single start node and the level not revealed.
		TapPopupButton("Button1");
		Assert.Equal(StringTranslator.GetString("IAP_FAILED_TITLE"), TestWorld.Text(TestWorld.Popup(), "Title"));
		TapPopupButton("SingleButton");
		Assert.Single(Leader.NavNodeList);
		Assert.False(MissionManager.Get().IsMissionRevealed(Level));

		LevelWorld.Tap(LevelWorld.Reveal);
		// Marking the next purchase paid before the buy tap lets it succeed. The route is
		// revealed, and the store holds 2 plans after this reveal took one.
		StoreKitInterfacer.instance.MarkNextPurchasePaid();
		TapPopupButton("Button1");
		Assert.Equal(4, Leader.NavNodeList.Count);
		Assert.True(MissionManager.Get().IsMissionRevealed(Level));
		Assert.Equal(2, Store.GetItemWithName("RevealPath").count);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheLeadersRouteThroughTheWheelmansCarMakesHimTheRideAndBackingOffEndsIt()
	{
		LevelWorld.Boot();
		Assert.True(InventoryManager.Get().UnlockAccomplice("WHEELMAN_NAME"));
		// In this layout the wheelman's car sits at 1x0, between the leader and the bank.
		LevelWorld.Load("Tutorial_Wheelman_Turbo", "RWB", "..H");
		LevelWorld.Plan();
		Robber wheelman = LevelWorld.Robbers[1];
		Assert.True(wheelman.IsShowing() && wheelman.IsDriver);

		// A route through the wheelman's node makes the leader ride with him. Only the walk from
		// 0x0 to 1x0 stays on the leader's own line, and the rest goes on the extra line in the
		// wheelman's LineStyle.
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "2x1");
		Assert.Same(wheelman, Leader.GetMyRide());
		Assert.True(Leader.IsRiding && wheelman.m_glowRing.activeSelf);
		Assert.Equal(Points("0x0", "1x0"), LevelWorld.Drawn(Leader.pathRenderer));
		Assert.Equal(new List<Vector3> { Node("1x0").transform.position, Node("2x0").transform.position, Node("2x1").transform.position }, LevelWorld.Drawn(Leader.extraPathRenderer));
		Assert.Same(wheelman.GetComponent<LineStyle>(), Leader.extraPathRenderer.lineStyle);
		Assert.Equal(Plan.PlanType.GO, Plan.GetState());

		// Backing off all the way to 0x0 takes every node off. The ride ends, the wheelman's glow
		// ring turns off and the extra line is emptied.
		LevelWorld.Drag(Node("2x1").gameObject, Node("2x0").gameObject, Node("1x0").gameObject, Node("0x0").gameObject);
		Assert.Null(Leader.GetMyRide());
		Assert.False(wheelman.m_glowRing.activeSelf);
		Assert.Empty(LevelWorld.Drawn(Leader.extraPathRenderer));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AtLevelStartAnAccompliceTheMissionDoesNotNeedStaysHidden()
	{
		LevelWorld.Boot();
		InventoryManager.Get().UnlockAccomplice("WHEELMAN_NAME");
		// Same layout, but on the pathing level, where the test expects the wheelman not to be
		// needed.
		LevelWorld.Load(Level, "RWB", "..H");
		Robber wheelman = LevelWorld.Robbers[1];
		Assert.Same(LevelWorld.Builder, LevelBuilder.Instance);
		Assert.False(wheelman.IsShowing() || wheelman.collider.enabled || wheelman.m_glowRing.activeSelf);
		Assert.False(LevelWorld.Builder.transform.Find("Level").gameObject.activeSelf);
		Assert.Empty(LevelWorld.Drawn(PathLine(wheelman)));
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Find returns null when no tracker clone exists under the GUI camera, and .gameObject then
	/// fails.
	/// </summary>
	static GameObject Tracker() { return GameObject.Find("GUICamera").transform.Find("AccompliceTracker(Clone)").gameObject; }
	static Vector3 CameraPosition { get { return LevelWorld.CamSystem.m_camera.transform.position; } }

	[Fact]
	public void TheOpeningTourVisitsTheBankTheHideoutAndTheCrewThenThePlanViewTakesOver()
	{
		LevelWorld.Start(Level);
		CameraSystem camera = LevelWorld.CamSystem;
		HashSet<Transform> visited = new HashSet<Transform>();
		// Each frame in the point-of-interest state records the camera target. Waiting stops once
		// three targets are seen and the camera has returned to the first, or after 20 seconds. A
		// timeout is caught by the set check below, not by RunUntil's result.
		Host.RunUntil(() => { if (camera.m_cameraState == CameraSystem.CameraState.OPENING_CINEMATIC_POI) visited.Add(camera.m_target); return visited.Count == 3 && camera.m_target == visited.First(); }, 20f);
		Assert.Equal(new HashSet<Transform> { Node("0x0").transform, Node("2x0").transform, Node("2x1").transform }, visited);
		// The scenery is scaled up by 1.5 during the tour.
		Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), LevelWorld.Scenery.transform.localScale);
		Assert.False(Tracker().activeSelf);
		// Drawing during the tour adds no node.
		LevelWorld.DrawRoute(Leader, "1x0");
		Assert.Single(Leader.NavNodeList);

		// Plan puts the rig at x and z 0, with the camera 40 up and looking straight down, within
		// 0.001 of Vector3.down.
		LevelWorld.Plan();
		Assert.Equal(0f, LevelWorld.Rig.transform.position.x, 3);
		Assert.Equal(0f, LevelWorld.Rig.transform.position.z, 3);
		Assert.Equal(40f, CameraPosition.y, 3);
		Assert.True((LevelWorld.CamSystem.m_camera.transform.forward - Vector3.down).magnitude < 0.001f);
		// After 1.5 seconds the scenery is back to scale 1 and the tracker is active, and drawing
		// now adds the node.
		Host.Run(1.5f);
		Assert.Equal(Vector3.one, LevelWorld.Scenery.transform.localScale);
		Assert.True(Tracker().activeSelf);
		LevelWorld.DrawRoute(Leader, "1x0");
		Assert.Equal(2, Leader.NavNodeList.Count);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Holds the wheel at 1 for 0.2 seconds and then releases it. In the tests below this takes the
	/// camera from 40 down to 15.
	/// </summary>
	static void ZoomIn()
	{
		Host.SetAxis("Mouse ScrollWheel", 1f);
		Host.Run(0.2f);
		Host.SetAxis("Mouse ScrollWheel", 0f);
	}
	// A finger drags over the screen points, two frames at each (the device also reports it as the mouse).
	static void FingerDrag(params Vector3[] points)
	{
		// The touch begins at the first point, and the mouse is moved there before it is pressed.
		Vector3 at = points[0];
		Host.MouseMove(at);
		Touch touch = new Touch { fingerId = 0, position = at, phase = TouchPhase.Began, deltaTime = Host.FrameTime };
		Input.touches = new[] { touch };
		Host.MouseDown(at);
		// Each later point is reported on two frames. at is already updated by the second frame,
		// so its delta is zero. From (0,0) to (10,0) the frames report (10,0) and then (0,0).
		for (int i = 1; i < points.Length; i++)
			for (int f = 0; f < 2; f++)
			{
				touch.deltaPosition = (Vector2)(points[i] - at);
				touch.position = at = points[i];
				touch.phase = TouchPhase.Moved;
				Input.touches = new[] { touch };
				Host.MouseMove(at);
			}
		// The end phase has a zero delta. Touches are then cleared so later frames see no finger,
		// and 0.2 seconds run so the drag's effects settle.
		touch.deltaPosition = Vector2.zero;
		touch.phase = TouchPhase.Ended;
		Input.touches = new[] { touch };
		Host.MouseUp(at);
		Input.touches = new Touch[0];
		Host.Run(0.2f);
	}
	// The map is dragged from an empty spot: the view follows the finger.
	static void Pan(float pixels)
	{
		// Starts at the screen centre and moves horizontally, halfway first. Pan(-600) goes from
		// the centre to -300 and then to -600 pixels.
		Vector3 from = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		FingerDrag(from, from + new Vector3(pixels / 2f, 0f, 0f), from + new Vector3(pixels, 0f, 0f));
	}

	[Fact]
	public void AFingerDrawsTheRouteAndTheMapStaysPutMeanwhile()
	{
		LevelWorld.Start(Level);
		LevelWorld.Plan();
		ZoomIn();
		// The drag begins on the leader, so it draws rather than pans, and the rig stays at the
		// origin.
		FingerDrag(Host.ScreenPoint(Leader.gameObject), Host.ScreenPoint(Node("1x0").gameObject), Host.ScreenPoint(Node("1x1").gameObject));
		Assert.Equal(new List<string> { "0x0", "1x0", "1x1" }, LevelWorld.Route(Leader));
		Assert.Equal(Vector3.zero, LevelWorld.Rig.transform.position);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ThePlanCameraZoomsAndPansAndAnOffScreenRobbersTrackerBringsItBack()
	{
		LevelWorld.Start(Level);
		LevelWorld.Plan();
		ZoomIn();
		Assert.Equal(15f, CameraPosition.y, 3);
		Assert.False(Tracker().renderer.enabled);

		// Dragging the map left moves the rig past x 12. The leader is then off screen, and his
		// tracker shows on the left side.
		Pan(-600f);
		Assert.True(LevelWorld.Rig.transform.position.x > 12f);
		Assert.Equal(0f, LevelWorld.Rig.transform.position.z, 3);
		Assert.Single(Leader.NavNodeList);
		Assert.True(Tracker().renderer.enabled);
		Assert.True(Tracker().transform.localPosition.x < 0f);

		// Tapping the tracker hides it within 3 seconds. After 3 more seconds the rig sits within
		// 1 unit of the leader in x and z.
		LevelWorld.Tap(Tracker());
		Assert.True(Host.RunUntil(() => !Tracker().renderer.enabled, 3f));
		Host.Run(3f);
		Assert.True(Mathf.Abs(LevelWorld.Rig.transform.position.x - Leader.transform.position.x) < 1f);
		Assert.True(Mathf.Abs(LevelWorld.Rig.transform.position.z - Leader.transform.position.z) < 1f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheZoomOutButtonShowsOnceTheHeistRunsAndZoomsTheCameraOut()
	{
		LevelWorld.Start(Level);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "2x1");
		ZoomIn();
		// During planning the zoom-out button is neither drawn nor tappable.
		Assert.False(LevelWorld.ZoomOutButton.renderer.enabled || LevelWorld.ZoomOutButton.collider.enabled);

		// After GO, the zoom-out button shows and Reveal is hidden. Tapping the button brings the
		// camera back to height 40 within 2 seconds.
		LevelWorld.Tap(LevelWorld.GoButton);
		Assert.True(LevelWorld.ZoomOutButton.renderer.enabled && LevelWorld.ZoomOutButton.collider.enabled);
		Assert.False(LevelWorld.Reveal.renderer.enabled);
		LevelWorld.Tap(LevelWorld.ZoomOutButton);
		Assert.True(Host.RunUntil(() => Mathf.Abs(CameraPosition.y - 40f) < 0.01f, 2f));
		Assert.Empty(Host.Exceptions);
	}

	// the alarm's tracker under the GUI camera, linked from the alarm building as the level scene holds it
	static AlarmNodeTracker AlarmTracker(string node)
	{
		// The tracker is placed at the GUI camera's origin. Its Arrow child gets a MeshRenderer to
		// turn, and GeneralPurposeCameraFocus makes it tappable. It is linked to the node's
		// Security_Building, so it must be called after AddAlarm has placed that building.
		GameObject go = LevelWorld.GuiObject("AlarmNodeTracker", GameObject.Find("GUICamera"), Vector3.zero);
		AlarmNodeTracker tracker = go.AddComponent<AlarmNodeTracker>();
		tracker.m_rotateThing = TestWorld.Child(go, "Arrow");
		tracker.m_rotateThing.AddComponent<MeshRenderer>();
		TestWorld.Tappable(go, go.AddComponent<GeneralPurposeCameraFocus>());
		Node(node).GetComponentInChildren<Security_Building>().nodeTracker = tracker;
		return tracker;
	}

	[Fact]
	public void AnOffScreenAlarmShowsItsTrackerAndATapFocusesTheCameraOnIt()
	{
		AlarmNodeTracker tracker = null;
		// The tracker is made inside Extra, after the alarm exists, so the level finds it linked
		// while loading.
		LevelWorld.Extra = () => { LevelWorld.AddAlarm("1x1", "2x0", "1x1", "1x0", "2x0"); tracker = AlarmTracker("1x1"); };
		LevelWorld.Start(Level);
		LevelWorld.Plan();
		Assert.False(tracker.renderer.enabled);
		ZoomIn();
		// Panning right moves the view away from the alarm, so its tracker shows on the right side
		// and can be tapped.
		Pan(800f);
		Assert.True(tracker.renderer.enabled && tracker.collider.enabled);
		Assert.True(tracker.transform.localPosition.x > 0f);

		// As with the robber tracker, the tap hides it and centres the rig on the alarm node,
		// checked in x.
		LevelWorld.Tap(tracker.gameObject);
		Assert.True(Host.RunUntil(() => !tracker.renderer.enabled, 3f));
		Host.Run(3f);
		Assert.True(Mathf.Abs(LevelWorld.Rig.transform.position.x - Node("1x1").transform.position.x) < 1f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void CopRoutesAndTheAlarmLineAreDrawnOnTheNodeLayer()
	{
		LevelWorld.Extra = () => { LevelWorld.AddCop("0x1", "1x1", "2x1", "1x1"); LevelWorld.AddAlarm("1x1", "2x0", "1x1", "1x0", "2x0"); };
		LevelWorld.Start(Level);
		// Cop lines sit 0.05 below the nodes. Points come in pairs, one pair per segment.
		Vector3 below = new Vector3(0f, -0.05f, 0f);
		Vector3 a = Node("0x1").transform.position + below, b = Node("1x1").transform.position + below, c = Node("2x1").transform.position + below;
		CopPathRenderer copLines = LevelWorld.Lines.GetComponent<CopPathRenderer>();
		Assert.Equal(new List<Vector3> { a, b, b, c }, LevelWorld.Drawn(copLines));

		PulsingLine alarmLine = Node("1x1").GetComponentInChildren<PulsingLine>();
		Assert.Equal(new List<Vector3> { Node("1x1").transform.position, Node("1x0").transform.position, Node("2x0").transform.position }, LevelWorld.Drawn(alarmLine));
		// GetField reads the private VectorLine fields by name, so both lines can be checked to be
		// on the NavNodes layer.
		Assert.Equal(LevelWorld.Layer("NavNodes"), TestWorld.GetField<Vectrosity.VectorLine>(alarmLine, "line").layer);
		Assert.Equal(LevelWorld.Layer("NavNodes"), TestWorld.GetField<Vectrosity.VectorLine>(copLines, "navLine").layer);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SpaceSwitchesTheCameraToTheFieldCameraAndBack()
	{
		TestWorld.FreshAtTitle();
		// Set before LoadScene, this builds the scene's cameras: the main camera at height 40, and
		// a FieldCamera at (20, 10, -20) tilted 30 degrees that CameraSwitchScript can switch to.
		Host.SceneBuilder = scene =>
		{
			GameObject holder = new GameObject("CameraHolder");
			GameObject cam = TestWorld.MainCamera(holder).gameObject;
			cam.transform.position = new Vector3(0f, 40f, 0f);
			GameObject field = new GameObject("FieldCamera");
			field.transform.position = new Vector3(20f, 10f, -20f);
			field.transform.rotation = Quaternion.Euler(new Vector3(30f, 0f, 0f));
			cam.AddComponent<CameraSwitchScript>().camObjList = new List<GameObject> { field };
		};
		Host.LoadScene(Level);
		Host.Run(0.1f);
		// One Space press moves the main camera to the field camera's position within a second,
		// and a second press returns it to height 40.
		Host.PressKey(KeyCode.Space);
		Host.Run(1f);
		Assert.True((Camera.main.transform.position - new Vector3(20f, 10f, -20f)).magnitude < 0.1f);
		Host.PressKey(KeyCode.Space);
		Host.Run(1f);
		Assert.True((Camera.main.transform.position - new Vector3(0f, 40f, 0f)).magnitude < 0.1f);
		Assert.Empty(Host.Exceptions);
	}
}
