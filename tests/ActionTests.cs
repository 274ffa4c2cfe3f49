/*
 * Drives the game's action components, audio manager and visual helper scripts through a simulated
 * host, then checks the scene state they leave behind. Each test starts from a fresh world at the
 * title scene and builds its objects inside Host.Build. It starts actions through the shared Start
 * helper or through simulated taps and mouse input, and advances time with Host.Run before
 * checking activeSelf, transforms, materials, audio sources and the host log. ActionTestLog, added
 * to target objects, records each message it receives by name, so the order of SendMessage,
 * Broadcast and upward sends can be compared exactly. Several tests end by asserting that no
 * exception was raised in the frames they ran.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The scene action graph, audio and the visual helpers, run through the engine's messages and
// Action.StartAction on objects built as a scene would hold them.
public class ActionTests
{
	// ---- scene building
	static GameObject Hidden(string name)
	{
		// Hidden builds a GUI element and deactivates it, so a later Enable or Show is seen as
		// activeSelf turning true.
		GameObject go = TestWorld.GuiElement(name);
		go.SetActive(false);
		return go;
	}
	// A component with its inspector fields set.
	static T Add<T>(GameObject go, System.Action<T> set = null) where T : Component
	{
		// The optional lambda sets the component's inspector fields right after it is added, the
		// way the scene would hold them.
		T c = go.AddComponent<T>();
		if (set != null) set(c);
		return c;
	}
	/// <summary>
	/// Show, Hide and Message point the new action at a target; Message puts its SendMessage on the
	/// target itself, so it reaches that object's own scripts by name.
	/// </summary>
	static Enable Show(GameObject go, GameObject target) { return Add<Enable>(go, a => a.m_gameObject = target); }
	static Disable Hide(GameObject go, GameObject target) { return Add<Disable>(go, a => a.m_gameObject = target); }
	static SendMessage Message(GameObject target, string function) { return Add<SendMessage>(target, a => a.m_functionName = function); }
	/// <summary>
	/// Every action is started with the argument "test", then Host.Run advances the given seconds
	/// (0.2 by default), so countdowns, waits and the messages the action sends get frames to run
	/// in.
	/// </summary>
	static void Start(Action action, float run = 0.2f)
	{
		action.StartAction("test");
		Host.Run(run);
	}
	static void Near(Vector3 expected, Vector3 actual)
	{
		// Positions come out of float arithmetic over several frames, so vectors count as equal
		// within a distance of 0.001, and a failure message shows both values.
		Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);
	}
	/// <summary>
	/// Sources are looked up by the same name their prefabs were registered with.
	/// </summary>
	static AudioSource Source(string name) { return GameManager.Instance.m_audioMng.GetAudioSource(name); }

	// ---- the action graph
	[Fact]
	public void TapRunsAChainThatOpensThePanelHidesTheArtAndTellsThePanel()
	{
		// Relay waits its 0.5 countdown before starting its three actions, and the broadcast adds
		// 0.2 of its own, so the panel is still hidden 0.3 seconds after the tap but is shown,
		// with OnOpened logged once, by 0.9.
		TestWorld.FreshAtTitle();
		GameObject button = null, panel = null, art = null;
		ActionTestLog log = null;
		Host.Build(() =>
		{
			art = TestWorld.GuiElement("TitleArt", null, -4f, 2f);
			panel = TestWorld.GuiElement("Panel", null, 0f, -3f);
			log = panel.AddComponent<ActionTestLog>();
			panel.SetActive(false);
			button = TestWorld.GuiElement("OpenButton", null, 4f, 2f);
			Relay relay = Add<Relay>(button, a => a.m_countDown = 0.5f);
			FindAndBroadcast tell = Add<FindAndBroadcast>(button, a => { a.m_countDown = 0.2f; a.m_gameObjectName = "Panel"; a.m_methodName = "OnOpened"; });
			relay.m_actions = new Action[] { Show(button, panel), Hide(button, art), tell };
			TestWorld.Tappable(button, relay);
		});
		Host.Tap(button);
		Host.Run(0.3f);
		Assert.False(panel.activeSelf);
		Host.Run(0.6f);
		Assert.True(panel.activeSelf);
		Assert.False(art.activeSelf);
		Assert.Equal(new[] { "OnOpened" }, log.m_calls);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnActionBeginsAfterItsCountdownAndStopActionCancelsAPendingOne()
	{
		TestWorld.FreshAtTitle();
		GameObject a = null, b = null;
		Enable late = null, cancelled = null;
		Host.Build(() =>
		{
			a = Hidden("A");
			b = Hidden("B");
			late = Show(TestWorld.GuiElement("Late"), a);
			late.m_countDown = 1f;
			cancelled = Show(TestWorld.GuiElement("Cancelled"), b);
			cancelled.m_countDown = 0.5f;
		});
		// late (countdown 1) is started bare, and cancelled gets 0.1 seconds before StopAction; at
		// 0.9 seconds A is still hidden, at 1.1 it shows, and B, whose 0.5 countdown was cut
		// short, stays hidden.
		late.StartAction("test");
		Start(cancelled, 0.1f);
		cancelled.StopAction();
		Host.Run(0.8f);
		Assert.False(a.activeSelf);
		Host.Run(0.2f);
		Assert.True(a.activeSelf);
		Assert.False(b.activeSelf);
	}

	[Fact]
	public void NextActionStartsItsActionsRoundRobin()
	{
		TestWorld.FreshAtTitle();
		NextAction next = null;
		ActionTestLog log = null;
		Host.Build(() =>
		{
			GameObject target = TestWorld.GuiElement("Target");
			log = target.AddComponent<ActionTestLog>();
			next = Add<NextAction>(TestWorld.GuiElement("Next"), a => a.m_actions = new Action[] { Message(target, "Ping"), Message(target, "Pong"), Message(target, "Pang") });
		});
		// Four starts over three actions wrap round, so the fourth sends Ping again.
		for (int i = 0; i < 4; i++) Start(next);
		Assert.Equal(new[] { "Ping", "Pong", "Pang", "Ping" }, log.m_calls);
	}

	[Fact]
	public void OnlyOneWaitRunsAtATimeAndStartsDuringItAreDropped()
	{
		TestWorld.FreshAtTitle();
		GameObject x = null, y = null;
		Wait first = null, second = null;
		Host.Build(() =>
		{
			x = Hidden("X");
			y = Hidden("Y");
			GameObject waits = TestWorld.GuiElement("Waits");
			first = Add<Wait>(waits, a => { a.m_waitTime = 1f; a.m_action = Show(waits, x); });
			second = Add<Wait>(waits, a => { a.m_waitTime = 1f; a.m_action = Show(waits, y); });
		});
		// X is shown within 0.2 seconds although the wait lasts 1, so a Wait's action runs when it
		// begins; second, started during first's wait, is dropped rather than queued, since Y is
		// still hidden at 1.2 seconds and shows only when started again.
		first.StartAction("test");
		Start(second);
		Assert.True(x.activeSelf);
		Host.Run(1f);
		Assert.False(y.activeSelf);
		Start(second);
		Assert.True(y.activeSelf);
	}

	[Fact]
	public void AWaitLeftRunningByALevelReloadDoesNotBlockTheNextLevelsWaits()
	{
		TestWorld.FreshAtTitle();
		GameObject x = null;
		Wait wait = null;
		// The scene builder already in use is kept and called first, so the usual scene is still
		// built, and X and the Wait are added only for "2_Selection".
		System.Action<string> scenes = Host.SceneBuilder;
		Host.SceneBuilder = s =>
		{
			scenes(s);
			if (s != "2_Selection") return;
			x = Hidden("X");
			GameObject waits = TestWorld.GuiElement("Waits");
			wait = Add<Wait>(waits, a => { a.m_waitTime = 1f; a.m_action = Show(waits, x); });
		};
		Host.LoadScene("2_Selection");
		Host.Run(30f);
		Start(wait);
		Assert.True(x.activeSelf);
		// The Wait started just before is still inside its 1-second wait when this load destroys
		// it; the rebuilt scene's new X and Wait must not be blocked by it.
		Host.LoadScene("2_Selection");
		Host.Run(2f);
		Start(wait);
		Assert.True(x.activeSelf);
	}

	[Fact]
	public void MaxCountFiresFromTheMaxCountthBeginOnward()
	{
		TestWorld.FreshAtTitle();
		MaxCount max = null;
		ActionTestLog log = null;
		Host.Build(() =>
		{
			GameObject target = TestWorld.GuiElement("Target");
			log = target.AddComponent<ActionTestLog>();
			max = Add<MaxCount>(TestWorld.GuiElement("Max"), a => { a.m_maxCount = 2; a.m_action = Message(target, "Ping"); });
		});
		// With m_maxCount 2 the first start sends nothing, and the second and third each send
		// Ping.
		Start(max);
		Assert.Empty(log.m_calls);
		Start(max);
		Start(max);
		Assert.Equal(new[] { "Ping", "Ping" }, log.m_calls);
	}

	[Fact]
	public void ControlActionsToggleFilterReplayAndTellTheirObjects()
	{
		TestWorld.FreshAtTitle();
		GameObject tabA = null, tabB = null, shown = null;
		Action toggleA = null, toggleB = null, ping1 = null, ping2 = null, pong = null, setLast = null, replay = null, block = null, keep = null;
		Action call = null, broadcast = null, upwards = null;
		SetArguments args = null;
		ActionTestLog log = null, childLog = null;
		Host.Build(() =>
		{
			tabA = Hidden("TabA");
			tabB = Hidden("TabB");
			GameObject tabs = TestWorld.GuiElement("Tabs");
			NextAction nextA = Add<NextAction>(tabs, a => a.m_actions = new Action[] { Show(tabs, tabA), Hide(tabs, tabA) });
			NextAction nextB = Add<NextAction>(tabs, a => a.m_actions = new Action[] { Show(tabs, tabB), Hide(tabs, tabB) });
			toggleA = Add<ToggleActions>(tabs, a => { a.m_nextAction = nextA; a.m_nextActions = new List<NextAction> { nextA, nextB }; });
			toggleB = Add<ToggleActions>(tabs, a => { a.m_nextAction = nextB; a.m_nextActions = new List<NextAction> { nextA, nextB }; });

			GameObject target = TestWorld.GuiElement("Target");
			log = target.AddComponent<ActionTestLog>();
			GameObject child = TestWorld.GuiElement("Child", target);
			childLog = child.AddComponent<ActionTestLog>();
			SendMessage ping = Message(target, "Ping"), pongMessage = Message(target, "Pong");
			ping1 = Add<IfNotActive>(target, a => a.m_action = ping);
			ping2 = Add<IfNotActive>(target, a => a.m_action = ping);
			pong = Add<IfNotActive>(target, a => a.m_action = pongMessage);
			setLast = Add<SetLastAction>(target, a => a.m_action = Message(target, "Pang"));
			replay = Add<StartLastAction>(target);
			block = Add<BlockLastAction>(TestWorld.GuiElement("Blocker"));
			keep = Add<BlockLastAction>(TestWorld.GuiElement("Keeper"), a => a.m_resetOnDestroy = false);
			args = Add<SetArguments>(target, a => { a.m_action = pongMessage; a.m_arguments = new[] { "robber", "2" }; });
			call = Add<CallDebug>(target, a => { a.m_message = "Reached"; a.m_action = ping; });
			broadcast = Add<Broadcast>(target, a => a.m_methodName = "OnOpened");
			upwards = Add<SendMessageUpwardsAction>(child, a => a.methodName = "Pong");
			shown = Hidden("Shown");
			Add<OnEnabled>(shown, a => a.Actions = new Action[] { Message(target, "Pang") });
		});
		// Starting toggleB shows tabB; starting toggleA then shows tabA and is expected to leave
		// tabB hidden, the state that nextB's second action sets.
		Start(toggleB);
		Assert.True(tabB.activeSelf);
		Start(toggleA);
		Assert.True(tabA.activeSelf);
		Assert.False(tabB.activeSelf);

		// ping1 and ping2 wrap the same SendMessage: ping2 right after ping1 is dropped, pong
		// runs, and ping2 after pong runs, giving Ping, Pong, Ping.
		Start(ping1); Start(ping2); Start(pong); Start(ping2);
		Assert.Equal(new[] { "Ping", "Pong", "Ping" }, log.m_calls);

		log.m_calls.Clear();
		// Only one Pang is expected: setLast does not send it itself, the first replay does, and
		// Blocker stops the second replay; Keeper, started after Blocker is gone, keeps its block
		// when destroyed because m_resetOnDestroy is false, so the last replay sends nothing.
		Start(setLast); Start(replay);
		Start(block); Start(replay);
		Object.Destroy(block.gameObject);
		// Object.Destroy takes effect at the end of the frame, so one step is run before the next
		// action.
		Host.Step();
		Start(keep);
		Object.Destroy(keep.gameObject);
		Host.Step();
		Start(replay);
		Assert.Equal(new[] { "Pang" }, log.m_calls);

		log.m_calls.Clear();
		// SetArguments only fills pongMessage's arguments and sends nothing itself. In the
		// target's expected log, Ping comes from CallDebug's action, OnOpened from Broadcast, Pong
		// from the child's upward send and Pang from OnEnabled when Shown is activated. The child
		// also logs OnOpened and Pong, so Broadcast reaches children.
		Start(args);
		Assert.Equal(new[] { "robber", "2" }, args.m_action.m_actionArguments);
		Start(call);
		Assert.Contains("Reached...Called from Target", Host.Log);
		Start(broadcast);
		Start(upwards);
		shown.SetActive(true);
		Host.Run(0.2f);
		Assert.Equal(new[] { "Ping", "OnOpened", "Pong", "Pang" }, log.m_calls);
		Assert.Equal(new[] { "OnOpened", "Pong" }, childLog.m_calls);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ObjectActionsShowHideKillAndPlaceTheirTargets()
	{
		TestWorld.FreshAtTitle();
		GameObject[] group = new GameObject[2];
		GameObject lamp = null, sign = null, box = null, crate = null, cup = null, door = null, mover = null, goal = null, here = null, marker = null, follower = null;
		ActionTestLog script = null;
		Action showAll = null, hideAll = null, off = null, on = null, hideLamp = null, showLamp = null, hideSign = null, kill = null, killParent = null, scale = null;
		Action move = null, orient = null, translate = null;
		PositionAt position = null;
		LerpTransform lerp = null;
		Host.Build(() =>
		{
			group[0] = Hidden("G0");
			group[1] = Hidden("G1");
			GameObject actions = TestWorld.GuiElement("Actions");
			showAll = Add<EnableMultiple>(actions, a => a.objects = new List<GameObject>(group));
			hideAll = Add<DisableMultiple>(actions, a => a.objects = new List<GameObject>(group));
			script = TestWorld.GuiElement("Scripted").AddComponent<ActionTestLog>();
			off = Add<DisableComponent>(actions, a => a.components = new List<MonoBehaviour> { script });
			on = Add<EnableComponent>(actions, a => a.components = new List<MonoBehaviour> { script });
			lamp = TestWorld.GuiElement("Lamp");
			hideLamp = Add<FindAndEnable>(actions, a => { a.m_gameObjectName = "Lamp"; a.m_enable = false; });
			showLamp = Add<FindAndEnable>(actions, a => a.m_gameObjectName = "Lamp");
			sign = TestWorld.GuiElement("Sign");
			sign.AddComponent<MeshRenderer>();
			// hideSign is given the object directly instead of a name and turns off its renderer
			// only, so Sign stays active.
			hideSign = Add<FindAndEnable>(actions, a => { a.m_gameObject = sign; a.m_disableRendererInstead = true; a.m_enable = false; });
			box = TestWorld.GuiElement("Box");
			cup = TestWorld.GuiElement("Cup", box);
			// The component list holds the BoxCollider added in the same line; after the action
			// runs, the test expects both the collider and the KillComponent itself gone.
			kill = Add<KillComponent>(box, a => a.m_components = new Component[] { box.AddComponent<BoxCollider>() });
			crate = TestWorld.GuiElement("Crate");
			killParent = Add<KillParent>(TestWorld.GuiElement("Lid", crate));
			scale = Add<ScaleObject>(actions, a => { a.m_gameObjectName = "Box"; a.m_scale = new Vector3(2f, 2f, 2f); });
			goal = TestWorld.GuiElement("Goal", null, 10f);
			goal.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
			mover = TestWorld.GuiElement("Mover");
			move = Add<MoveTo>(mover, a => a.m_transform = goal.transform);
			orient = Add<OrientTowards>(mover, a => { a.m_transform = goal.transform; a.m_minSpeed = a.m_maxSpeed = 90f; });
			marker = TestWorld.GuiElement("Marker", null, 3f, 3f);
			position = Add<PositionAt>(TestWorld.GuiElement("Label"), a => { a.m_gameObjectName = "Marker"; a.m_toScreenSpace = false; a.m_offset = new Vector3(0f, 1f, 0f); });
			here = TestWorld.GuiElement("Here", null, -5f, -1f);
			follower = TestWorld.GuiElement("Follower");
			translate = Add<TranslateHere>(here, a => a.m_transform = follower.transform);
			door = TestWorld.GuiElement("Door", null, 1f, 1f);
			lerp = Add<LerpTransform>(door, a => a.target = door);
		});
		Start(showAll);
		Assert.True(group[0].activeSelf && group[1].activeSelf);
		Start(hideAll);
		Assert.False(group[0].activeSelf || group[1].activeSelf);
		Start(off);
		Assert.False(script.enabled);
		Start(on);
		Assert.True(script.enabled);
		Start(hideLamp);
		Assert.False(lamp.activeSelf);
		Start(showLamp);
		Assert.True(lamp.activeSelf);
		Start(hideSign);
		Assert.True(sign.activeSelf);
		Assert.False(sign.renderer.enabled);
		Start(kill);
		Assert.Null(box.GetComponent<BoxCollider>());
		Assert.Null(box.GetComponent<KillComponent>());
		Start(killParent);
		// A destroyed UnityEngine.Object converts to false, so this checks that the Lid's
		// KillParent removed the whole Crate.
		Assert.False(crate);
		Start(scale);
		Assert.Equal(new Vector3(2f, 2f, 2f), box.transform.localScale);
		// Scaling Box, found by name, must leave its child Cup in place.
		Assert.True(cup);

		// move and orient run together for 0.5 seconds: at 90 degrees a second the turn toward the
		// goal's 90-degree yaw is only part way (about 45), and the mover is past x 5 but short of
		// the goal at 10.
		move.StartAction("test");
		Start(orient, 0.5f);
		float x = mover.transform.position.x;
		Assert.InRange(x, 5f, 9.9f);
		Assert.InRange(Quaternion.Angle(mover.transform.rotation, goal.transform.rotation), 1f, 89f);
		// After StopAction the mover's x must not change over another 0.2 seconds.
		move.StopAction();
		Host.Run(0.2f);
		Assert.Equal(x, mover.transform.position.x);

		Start(position);
		// Label sits at Marker's (3, 3, 0) plus the (0, 1, 0) offset; after Marker moves to (-2,
		// 0, 0) it follows to (-2, 1, 0) within 0.1 seconds, so it keeps tracking rather than
		// placing once.
		Near(new Vector3(3f, 4f, 0f), position.transform.position);
		marker.transform.position = new Vector3(-2f, 0f, 0f);
		Host.Run(0.1f);
		Near(new Vector3(-2f, 1f, 0f), position.transform.position);
		Start(translate);
		Near(here.transform.position, follower.transform.position);

		// The door was built at (1, 1) and is then moved and scaled; the lerp is still running at
		// 0.3 seconds and done by 0.8, with the door back at (1, 1, 0) and unit scale.
		door.transform.position = new Vector3(6f, 6f, 0f);
		door.transform.localScale = new Vector3(3f, 3f, 3f);
		Start(lerp, 0.3f);
		Assert.True(lerp.IsRunning());
		Host.Run(0.5f);
		Assert.False(lerp.IsRunning());
		Near(new Vector3(1f, 1f, 0f), door.transform.position);
		Near(Vector3.one, door.transform.localScale);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnimationActionsPlayTheirClipsInTurnWithTheNormalizersClips()
	{
		TestWorld.FreshAtTitle();
		GameObject window = null, door = null;
		AnimationClip slideOut = new AnimationClip { name = "SlideOut", length = 0.5f }, wideIn = new AnimationClip { name = "SlideIn", length = 1f };
		PlayNextAnim slide = null;
		Action halt = null, close = null, stop = null, play = null;
		AudioSource speaker = null;
		Host.Build(() =>
		{
			window = TestWorld.GuiElement("Window");
			window.AddComponent<Animation>();
			slide = Add<PlayNextAnim>(window, a => a.animClips = new[] { new AnimationClip { name = "SlideIn", length = 0.5f }, slideOut });
			Add<AnimationNormalizer>(window, n => n.m_clips = new[] { wideIn });
			halt = Add<StopAnimation>(window);
			door = TestWorld.GuiElement("Door");
			door.AddComponent<Animation>();
			close = Add<PlayAnim>(door, a => { a.animClip = new AnimationClip { name = "Open", length = 1f }; a.reverse = true; });
			stop = Add<StopAction>(door, a => a.action = close);
			GameObject radio = TestWorld.GuiElement("Radio");
			speaker = Add<AudioSource>(radio, a => a.clip = new AudioClip { name = "Radio", length = 3f });
			play = Add<PlayIfNotPlaying>(radio, a => a.soundAction = Add<SetAudioClip>(radio));
		});
		// The window's AnimationNormalizer holds a 1-second clip also named SlideIn, and the first
		// start is expected to play that clip (wideIn) in place of the action's 0.5-second one.
		Start(slide);
		Assert.Same(wideIn, window.animation.clip);
		Assert.True(window.animation.isPlaying);
		// This start falls while the 1-second clip plays; the next clip is still slideOut
		// afterwards, so the turn did not move on, and the third start plays slideOut.
		Start(slide, 1f);
		Assert.Same(slideOut, slide.GetNextAnimClip());
		Start(slide);
		Assert.Same(slideOut, window.animation.clip);
		Start(halt);
		Assert.False(window.animation.isPlaying);

		// PlayAnim with reverse plays "Open" at speed -1 from its end, so 0.2 seconds in its time
		// lies between 0.5 and 0.95; StopAction on it stops the animation and leaves no clip set.
		Start(close);
		Assert.True(door.animation.isPlaying);
		Assert.Equal(-1f, door.animation["Open"].speed);
		Assert.InRange(door.animation["Open"].time, 0.5f, 0.95f);
		Start(stop);
		Assert.False(door.animation.isPlaying);
		Assert.Null(door.animation.clip);

		// PlayIfNotPlaying starts the radio's SetAudioClip, which is expected to set the source
		// playing.
		Start(play);
		Assert.True(speaker.isPlaying);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ASwipeOnAColliderRunsTheActionForItsDirectionAHeldPressIsNoTapAndTwoQuickTapsAreADoubleTap()
	{
		TestWorld.FreshAtTitle();
		GameObject pager = null, left = null, right = null, held = null, button = null, zoom = null;
		Host.Build(() =>
		{
			left = Hidden("PageLeft");
			right = Hidden("PageRight");
			held = Hidden("Held");
			pager = TestWorld.GuiElement("Pager", null, 4f, -2f);
			InputAction swipeLeft = TestWorld.Tappable(pager, Show(pager, left));
			swipeLeft.m_touchType = InputAction.TouchType.SWIPE;
			swipeLeft.m_direction = InputAction.Direction.LEFT;
			InputAction swipeRight = TestWorld.Tappable(pager, Show(pager, right));
			swipeRight.m_touchType = InputAction.TouchType.SWIPE;
			swipeRight.m_direction = InputAction.Direction.RIGHT;
			button = TestWorld.GuiElement("HoldButton", null, -4f, -2f);
			TestWorld.Tappable(button, Show(button, held));
			zoom = TestWorld.GuiElement("ZoomButton", null, 0f, 2f);
			TestWorld.Tappable(zoom, Message(zoom, "Ping")).m_touchType = InputAction.TouchType.DOUBLE_TAP;
		});
		// The swipe is fed both as mouse movement and as one moved touch with -40 on x; the
		// pointer ends 80 screen units left of where it went down, so only the LEFT swipe action
		// runs.
		Vector3 p = Host.ScreenPoint(pager);
		Host.MouseDown(p);
		Input.touches = new[] { new UnityEngine.Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(-40f, 0f) } };
		Host.MouseMove(p + new Vector3(-40f, 0f, 0f));
		Input.touches = new UnityEngine.Touch[0];
		Host.MouseUp(p + new Vector3(-80f, 0f, 0f));
		Host.Run(0.2f);
		Assert.True(left.activeSelf);
		Assert.False(right.activeSelf);

		// A press held 2.5 seconds before release counts as no tap, so Held stays hidden until a
		// plain tap.
		Vector3 b = Host.ScreenPoint(button);
		Host.MouseDown(b);
		Host.Run(2.5f);
		Host.MouseUp(b);
		Host.Run(0.2f);
		Assert.False(held.activeSelf);
		Host.Tap(button);
		Host.Run(0.2f);
		Assert.True(held.activeSelf);

		// at 10 and at 60 frames a second, two taps a second apart are two taps; a tenth of a second apart, a double tap
		ActionTestLog log = zoom.AddComponent<ActionTestLog>();
		// The frame time is saved and restored in finally, so a failed assertion does not leave
		// later tests at 10 or 60 frames a second.
		float frameTime = Host.FrameTime;
		try
		{
			foreach (float fps in new[] { 10f, 60f })
			{
				Host.FrameTime = 1f / fps;
				Host.Tap(zoom);
				Host.Run(1f);
				Host.Tap(zoom);
				Host.Run(1f);
				Assert.Empty(log.m_calls);
				// Two taps 0.1 seconds apart make one double tap and one Ping, where two taps 1
				// second apart made none.
				Host.Tap(zoom);
				Host.Run(0.1f);
				Host.Tap(zoom);
				Host.Run(1f);
				Assert.Equal(new[] { "Ping" }, log.m_calls);
				log.m_calls.Clear();
			}
		}
		finally
		{
			Host.FrameTime = frameTime;
		}
	}

	[Fact]
	public void SteppingOntoANeighbourNodeAddsItThroughTheTriggerAction()
	{
		TestWorld.FreshAtTitle();
		GameObject player = null;
		NavigationNode[] nodes = new NavigationNode[3];
		PlayerController controller = null;
		Host.Build(() =>
		{
			for (int i = 0; i < 3; i++)
			{
				// Nodes sit at x = i*i*2, that is 0, 2 and 8, on y 20, far from the player's start
				// at (50, 50); their layer is set to 0 after GuiElement builds them.
				GameObject node = TestWorld.GuiElement("Node" + i, null, i * i * 2f, 20f);
				node.layer = 0;
				node.AddComponent<BoxCollider>();
				nodes[i] = node.AddComponent<NavigationNode>();
				node.AddComponent<AddNavigationNode>();
			}
			nodes[0].m_rightNode = nodes[1];
			nodes[1].m_leftNode = nodes[0];
			nodes[1].m_rightNode = nodes[2];
			player = TestWorld.GuiElement("Player", null, 50f, 50f);
			player.layer = 0;
			player.AddComponent<BoxCollider>().isTrigger = true;
			controller = Add<PlayerController>(player, c => c.m_currentNavigationNode = nodes[0]);
			// Each node's AddNavigationNode is handed to the player's TriggerAction as one of its
			// actions.
			Add<TriggerAction>(player, t => t.m_actions = System.Array.ConvertAll(nodes, n => (Action)n.GetComponent<AddNavigationNode>()));
		});
		// Within 0.2 seconds the controller puts the player on its current node, nodes[0]. Moving
		// onto node 1, a neighbour of node 0, adds it; node 2 is linked only from node 1 and is
		// not expected in the list.
		Host.Run(0.2f);
		Assert.Equal(nodes[0].transform.position, player.transform.position);
		player.transform.position = nodes[1].transform.position;
		Host.Run(0.2f);
		player.transform.position = nodes[2].transform.position;
		Host.Run(0.2f);
		Assert.Equal(new[] { nodes[1] }, controller.m_navigationNodes);
		Assert.Same(controller, PlayerController.Instance);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void LevelManagerShowsTheLoadedScenesObjectsAndGivesItsIndex()
	{
		TestWorld.FreshAtTitle();
		GameObject title = null, start = null;
		Host.Build(() =>
		{
			GameObject manager = TestWorld.GuiElement("LevelManager");
			title = TestWorld.GuiElement("0_Title", manager);
			start = TestWorld.GuiElement("1_Start", manager);
			Add<LevelManager>(manager, m => m.m_levels = new[] { title, start });
		});
		Host.Run(0.2f);
		Assert.True(title.activeSelf);
		Assert.False(start.activeSelf);
		// The loaded level's index comes back as two digits, "00" for 0_Title and "01" for
		// 1_Start, and only that scene's object under the manager is active.
		Assert.Equal("00", LevelManager.GetLoadedLevelIndex());
		Host.LoadScene("1_Start");
		Host.Run(0.2f);
		Assert.False(title.activeSelf);
		Assert.True(start.activeSelf);
		Assert.Equal("01", LevelManager.GetLoadedLevelIndex());
	}

	[Fact]
	public void QuitResetPrefsAndLinkActionsReachTheApplication()
	{
		TestWorld.FreshAtTitle();
		Action quit = null, reset = null, link = null;
		Host.Build(() =>
		{
			GameObject menu = TestWorld.GuiElement("Menu");
			quit = Add<QuitGame>(menu);
			reset = Add<ResetPlayerPrefs>(menu);
			link = Add<UrlLink>(menu, a => a.m_URLLink = "http://example.com/more");
		});
		// The Tutorial key is set first so ResetPlayerPrefs has something to clear; the link
		// action is checked through the OpenURL line in the host log.
		PlayerPrefs.SetInt("Tutorial", 1);
		Start(link);
		Assert.Contains("OpenURL http://example.com/more", Host.Log);
		Start(reset);
		Assert.False(PlayerPrefs.HasKey("Tutorial"));
		Assert.False(Host.QuitRequested);
		Start(quit);
		Assert.True(Host.QuitRequested);
	}

	// ---- audio
	static void RegisterSounds()
	{
		Host.Build(() =>
		{
			// Five sounds are registered, two 60-second music tracks with the extra flag set and
			// three effects of 5, 1 and 0.2 seconds, so the audio test can check that the log
			// reports all five loaded.
			TestWorld.RegisterSoundPrefab("mx_title_01", 60f, true);
			TestWorld.RegisterSoundPrefab("mx_mission_execution_01", 60f, true);
			TestWorld.RegisterSoundPrefab("sx_alarm_01", 5f);
			TestWorld.RegisterSoundPrefab("sx_sting_01", 1f);
			TestWorld.RegisterSoundPrefab("sx_menu_click_01", 0.2f);
		});
	}
	static void TitleWithMusic()
	{
		RegisterSounds();
		// Two background-music entries are added on the title scene only: a Default track and one
		// for 0_Title, which the audio test expects to hear on the title.
		Host.SceneBuilder = scene =>
		{
			Boot.BuildScene(scene);
			if (scene != "0_Title") return;
			AudioManager audio = GameObject.Find("GameManager").GetComponent<AudioManager>();
			audio.bgms.Add(new AudioManager.BackgroundMusic { level = "Default", music = "mx_mission_execution_01" });
			audio.bgms.Add(new AudioManager.BackgroundMusic { level = "0_Title", music = "mx_title_01" });
		};
		TestWorld.Title();
	}

	[Fact]
	public void AudioPlaysTheLevelMusicAndEffectsByNamePausesDucksAndKeepsTheMuteSettings()
	{
		TestWorld.Fresh();
		TitleWithMusic();
		AudioManager audio = GameManager.Instance.m_audioMng;
		Assert.Contains("Loaded 5 audio sources", Host.Log);
		Assert.True(Source("mx_title_01").isPlaying);

		SetAudioClip alarm = null;
		Action stopAlarm = null;
		CNR_GameManager game = null;
		Host.Build(() =>
		{
			// The child is named after a registered sound, and the assertions read the manager's
			// source of that name; with maxDuration 2 the sound has stopped by the 2.2-second run.
			GameObject sounds = TestWorld.GuiElement("Sounds"), named = TestWorld.GuiElement("sx_alarm_01", sounds);
			named.AddComponent<AudioSource>();
			alarm = Add<SetAudioClip>(named, a => { a.randomizeFrom = new AudioClip[0]; a.maxDuration = 2f; });
			stopAlarm = Add<StopSound>(sounds, a => a.soundAction = alarm);
			game = TestWorld.GuiElement("GamePlay").AddComponent<CNR_GameManager>();
		});
		Start(alarm);
		Assert.True(Source("sx_alarm_01").isPlaying);
		Start(stopAlarm);
		Assert.False(Source("sx_alarm_01").isPlaying);
		Start(alarm, 2.2f);
		Assert.False(Source("sx_alarm_01").isPlaying);

		Start(alarm);
		// Pausing is expected to stop the effect but keep the title music playing, and unpausing
		// resumes the effect.
		game.PauseGame();
		Host.Run(0.2f);
		Assert.False(Source("sx_alarm_01").isPlaying);
		Assert.True(Source("mx_title_01").isPlaying);
		game.UnpauseGame();
		Assert.True(Source("sx_alarm_01").isPlaying);

		LoadingScreen.Get().LoadLevel("2_Selection");
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "2_Selection", 10f));
		Host.Run(1.5f);
		Assert.False(Source("mx_title_01").isPlaying);
		Assert.True(Source("mx_mission_execution_01").isPlaying);
		// The sting ducks the level music to 0.2 at once; the music climbs back to between 0.45
		// and 0.75 half a second later, and to 1 after 1.2 seconds.
		GameManager.PlaySound("sx_sting_01");
		Assert.Equal(0.2f, Source("mx_mission_execution_01").volume, 3);
		Host.Run(0.5f);
		Assert.InRange(Source("mx_mission_execution_01").volume, 0.45f, 0.75f);
		Host.Run(0.7f);
		Assert.Equal(1f, Source("mx_mission_execution_01").volume, 3);

		audio.ToggleMusic();
		Assert.True(Source("mx_mission_execution_01").mute);
		// An ad sets the listener volume to 0 and mutes effects; closing it restores both but
		// leaves the music muted by ToggleMusic.
		GameObject.Find("AdManager").SendMessage("OnShowAd");
		Assert.Equal(0f, AudioListener.volume);
		Assert.True(Source("sx_alarm_01").mute);
		GameObject.Find("AdManager").SendMessage("OnClosedAd");
		Assert.Equal(1f, AudioListener.volume);
		Assert.False(Source("sx_alarm_01").mute);
		Assert.True(Source("mx_mission_execution_01").mute);
		Assert.True(audio.IsMusicMuted());
		SaveManager.Save();

		// After a save and a restart, the music mute comes back from the save while effects stay
		// unmuted.
		TestWorld.Restart(false);
		TitleWithMusic();
		Assert.True(GameManager.Instance.m_audioMng.IsMusicMuted());
		Assert.False(GameManager.Instance.m_audioMng.IsSFXMuted());
		Assert.True(Source("mx_title_01").mute);
		Assert.Empty(Host.Exceptions);
	}

	// ---- visual helpers
	static Material Mat(GameObject go) { return go.renderer.material; }

	[Fact]
	public void VisualHelpersSetTheirValuesOnTransformsAndMaterials()
	{
		TestWorld.Fresh();
		Host.Build(() => TestWorld.RegisterSoundPrefab("sx_complete_text", 0.3f));
		TestWorld.Title();
		GameObject sprite = null, button = null, light = null, pulse = null, glow = null, hidden = null, distort = null, shock = null, shock2 = null, blur = null;
		GameObject spark = null, carrier = null, locked = null, badge = null, centred = null, fitted = null, stuck = null, guard = null, stacker = null;
		TextMesh text = null;
		TypewriteText typewriter = null;
		int x = -6;
		// x++ runs once per call, so drawn places each mesh one step further right from x -6 on y
		// 4, and the helpers do not overlap.
		System.Func<string, GameObject> drawn = name => TestWorld.GuiMesh(name, null, x++, 4f);
		Host.Build(() =>
		{
			sprite = drawn("Sprite");
			Add<AnimateSprite>(sprite, a => { a.m_atlasSheet = sprite.AddComponent<DiskSheet>(); a.m_animDuration = 1000f; a.m_startAnimation = true; });
			button = drawn("Button");
			Add<PulsateButton>(button, a => { a.enlargeScale = 2f; a.growthSpeed = 1f; });
			(light = drawn("Light")).AddComponent<PulseLight>();
			(pulse = drawn("Pulse")).AddComponent<SimplePulse>();
			(glow = drawn("Glow")).AddComponent<Glow>();
			(hidden = drawn("Hidden")).AddComponent<Invisible>();
			(distort = drawn("Distort")).AddComponent<Distortion>();
			(shock = drawn("Shock")).AddComponent<Shockwave>();
			(shock2 = drawn("Shock2")).AddComponent<Shockwave2>();
			(blur = drawn("Blur")).AddComponent<RadialBlur>();
			fitted = drawn("Fitted");
			Add<FitOnScreen>(fitted, a => { a.mesh = (MeshRenderer)fitted.renderer; a.widthRatio = a.heightRatio = 0.5f; });

			GameObject camera = TestWorld.GuiElement("Main Camera", null, 0f, 0f, -20f);
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>().cullingMask = 1;
			camera.AddComponent<CNR_Renderer>();
			camera.AddComponent<PostFXManager>();

			spark = TestWorld.GuiElement("Spark");
			Add<ParticleSystem>(spark, a => { a.loop = false; a.duration = 0.3f; });
			spark.AddComponent<KillParticle>();
			carrier = TestWorld.GuiElement("Carrier", null, 2f, -2f);
			carrier.transform.localScale = new Vector3(1f, 4f, 1f);
			(locked = TestWorld.GuiElement("Locked", carrier)).AddComponent<LockRotation>();
			badge = drawn("Badge");
			badge.transform.parent = carrier.transform;
			badge.transform.localScale = new Vector3(2f, 1f, 3f);
			badge.AddComponent<ForceUniformScale>();
			(centred = TestWorld.GuiElement("Centred", null, 3f, 3f)).AddComponent<ForceVerticalCentering>();
			stuck = TestWorld.GuiElement("Stuck", carrier, 3f, 3f);
			stuck.transform.localScale = new Vector3(5f, 5f, 5f);
			stuck.AddComponent<StickToParent>();

			// Leader, at x 5, becomes Robber.m_leader for RotateToPlayer; Guard at the origin must
			// end facing +x, and Stacker, whose money stack is at x -5, must face -x.
			Robber.m_leader = Host.Asset(TestWorld.GuiElement("Leader", null, 5f)).AddComponent<Robber>();
			(guard = TestWorld.GuiElement("Guard")).AddComponent<RotateToPlayer>();
			GameObject stack = TestWorld.GuiElement("MoneyStack", null, -5f);
			Add<RotateToMoneyStack>(stacker = TestWorld.GuiElement("Stacker"), a => a.m_moneyStack = stack.transform);
			TestWorld.GuiElement("Quality").AddComponent<UpdateQuality>();

			GameObject note = TestWorld.GuiElement("Note", null, 0f, -3f);
			// The note's renderer bounds are set by hand to 10 wide while FontBoundingBox is given
			// 8 by 2; the test later expects a character size of 0.8.
			note.AddComponent<MeshRenderer>().bounds = new Bounds(new Vector3(0f, -3f, 0f), new Vector3(10f, 1f, 0.1f));
			text = Add<TextMesh>(note, t => { t.text = "Safe cracked"; t.anchor = TextAnchor.MiddleCenter; });
			Add<FontBoundingBox>(note, f => f.BoundingBoxSize = new Vector2(8f, 2f));
			typewriter = note.AddComponent<TypewriteText>();
		});
		Host.Run(0.25f);
		// After 0.25 seconds the typewriter shows between 1 and 11 of the 12 characters of "Safe
		// cracked", and by 1 second all of them.
		Assert.InRange(text.text.Length, 1, 11);
		Assert.InRange(Mat(glow).color.a, 0.2f, 0.8f);
		Host.Run(0.25f);
		Vector2 frame = Mat(sprite).mainTextureOffset;
		Assert.True(frame == new Vector2(0.375f, 0f) || frame == new Vector2(0.25f, 0.75f), "frame 12 or 13: " + frame);
		Assert.InRange(button.transform.localScale.x, 1.3f, 1.7f);
		Assert.InRange(Mat(light).GetVector("_lightParams").x, 1f, 5f);
		Assert.InRange(Mat(pulse).GetVector("_pulseColor").x, 0.5f, 1f);
		Assert.False(hidden.renderer.enabled);
		Assert.InRange(Mat(distort).GetFloat("_timeCounter"), 0.4f, 0.6f);
		Assert.InRange(Mat(shock).GetFloat("_sr2"), 0.1f, 0.4f);
		Assert.True(Mat(shock2).GetFloat("_sro2") > Mat(shock2).GetFloat("_sri2"));
		Assert.Equal(0.5f, Mat(blur).GetFloat("_BlurWidth"));
		Assert.Equal(0.8f, Shader.GetGlobalFloat("_BlendAlpha"));
		Camera offscreen = GameObject.Find("CNR_OffCam").GetComponent<Camera>();
		Assert.False(offscreen.enabled);
		Assert.Equal(960, offscreen.targetTexture.width);
		// Spark's non-looping 0.3-second particle system is done by 0.5 seconds, and KillParticle
		// is expected to have destroyed it.
		Assert.False(spark);
		Assert.Equal(0.8f, text.characterSize, 3);

		// The carrier is turned 45 degrees about z and moved. LockRotation keeps Locked at zero
		// angles, and the badge under ForceUniformScale is expected to have a parent with uniform
		// scale 2 placed on the carrier.
		carrier.transform.rotation = Quaternion.Euler(0f, 0f, 45f);
		carrier.transform.position = new Vector3(-2f, -2f, 0f);
		Host.Run(0.5f);
		Near(Vector3.zero, locked.transform.eulerAngles);
		Transform holder = badge.transform.parent;
		Near(new Vector3(2f, 2f, 2f), holder.localScale);
		Near(carrier.transform.position, holder.position);
		Assert.Equal(0f, centred.transform.position.y);
		Near(Vector3.zero, stuck.transform.localPosition);
		Near(Vector3.one, stuck.transform.localScale);
		Near(new Vector3(0f, 0f, -28f), fitted.transform.position);
		Assert.Equal(640f / 72f, fitted.transform.localScale.x, 2);
		Assert.Equal(5f, fitted.transform.localScale.z, 2);
		Near(Vector3.right, guard.transform.forward);
		Near(Vector3.left, stacker.transform.forward);
		Assert.Equal(Vector2.zero, Mat(sprite).mainTextureOffset);
		Assert.Contains("MSAA Quality: 0", Host.Log);
		Assert.Equal("Safe cracked", text.text);
		Assert.True(typewriter.IsDone());
		Assert.False(Source("sx_complete_text").isPlaying);
		Assert.False(ImageInliner.Instance.InlineImagesForTextMesh(text));
		// Deactivating the carrier for one frame is expected to turn off the badge's renderer.
		carrier.SetActive(false);
		Host.Step();
		Assert.False(badge.renderer.enabled);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnEmptyTypewriterLineIsDoneAtOnce()
	{
		TestWorld.Fresh();
		Host.Build(() => TestWorld.RegisterSoundPrefab("sx_complete_text", 0.5f));
		TestWorld.Title();
		TypewriteText typewriter = null;
		Host.Build(() => typewriter = TestWorld.GuiText("Line", null).gameObject.AddComponent<TypewriteText>());
		Host.Run(0.2f);
		// An empty string given to SetText must count as done within 0.5 seconds and raise no
		// exception.
		typewriter.SetText("");
		Host.Run(0.5f);
		Assert.True(typewriter.IsDone());
		Assert.Empty(Host.Exceptions);
	}
}

// A scene object's script that records the messages it receives.
public class ActionTestLog : MonoBehaviour
{
	/// <summary>
	/// Each message an action sends by name lands in one of these methods, which appends that name,
	/// so tests can compare the exact order of calls.
	/// </summary>
	public List<string> m_calls = new List<string>();
	void OnOpened() { m_calls.Add("OnOpened"); }
	void Ping() { m_calls.Add("Ping"); }
	void Pong() { m_calls.Add("Pong"); }
	void Pang() { m_calls.Add("Pang"); }
}
