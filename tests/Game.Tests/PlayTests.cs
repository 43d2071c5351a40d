/*
 * Each test drives the game's Play scene in a simulated engine and checks the resulting state:
 * gear data, rotation speeds, UI nodes, prompts and saved progress. Open, Pick and FreeMachine
 * build the starting state, either a fresh engine or a restart over saved progress, and then open
 * the Play page. Program.Frames, FindButton and Drag then step frames, press buttons and move the
 * pointer, while the Input calls set the mouse directly. Fresh clears Play statics that outlive a
 * reset and points Console output at one shared log. Most tests end by asserting that this log
 * holds no "Exception" since the last Fresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Miroza.Tutorial;
using Miroza.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Fraction = GearMiscUtils.Fraction;

/// <summary>
/// xUnit does not run test classes in the same collection in parallel, which matters because these
/// tests share engine singletons such as PageManager.Instance and PlayGearData.Instance.
/// </summary>
[Collection("Engine")]
public class PlayTests
{
    /// <summary>
    /// This log is shared by every test. Fresh empties it and redirects Console to it, so each
    /// "Exception" check sees only output written after the most recent Fresh.
    /// </summary>
    static readonly StringWriter _log = new StringWriter();

    /// <summary>
    /// A fresh engine (or, with restart, a fresh program over the saved progress) and the Play statics a
    /// fresh program starts with, then the Play page as the Module board's Play square opens it (square 2
    /// names level 1; square 3 names none, so its picker shows).
    /// </summary>
    static PlayOperateNode Open(int square = 2, bool restart = false)
    {
        // With restart, Player.Reset and SaveDataUtils.ClearAll run instead of Engine.Reset. The
        // lesson test below relies on a level's finished-tutorial record surviving this path.
        if (restart)
        {
            Player.Reset();
            Miroza.SaveData.SaveDataUtils.ClearAll();
        }
        else
            Engine.Reset();
        // Fresh runs on both paths, after the reset, so the cleared statics and the emptied log
        // belong to the program being opened.
        Fresh();
        // The handler is registered before the load below so that the Play scene's load creates
        // its scene roots under the scene's own name.
        SceneManager.sceneLoaded += (scene, mode) => SceneRoots.Create(scene.name);
        // The square's step-point config goes to ModuleInfo before the page loads; this decides
        // whether a fixed level opens or the picker does.
        ModuleInfo.InitItemData(StepPointConfig.Instance.Get(square));
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Play", "GearPlayPage");
        // Ten frames give the asynchronous load time to finish and the page time to become current
        // before its PlayOperateNode is looked up.
        Program.Frames(10);
        return PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>();
    }

    /// <summary>
    /// The Play statics that a fresh program starts with: objects that Engine.Reset dropped got no
    /// OnDestroy, so the statics they clear stay.
    /// </summary>
    static void Fresh()
    {
        PlayTaskData.Instance.Clear();
        PlayTipBallMove.ClearAllTipball();
        GearUIUtils.ClearCustomClickAction();
        // Console is pointed at _log again on every call, and the buffer is then emptied.
        Console.SetOut(_log);
        _log.GetStringBuilder().Clear();
    }

    /// <summary>
    /// Prop finds a prop button by its child name under the scroll content, which is the gear type,
    /// for example "TwentyFourGear". A missing name makes Find return null, and the GetComponent
    /// call then throws.
    /// </summary>
    static GearPropOperateBtn Prop(PlayOperateNode op, string type = "TwelveGear")
    {
        return op._propBtnScroll.content.Find(type).GetComponent<GearPropOperateBtn>();
    }

    /// <summary>
    /// The picker's button (level_N or Parent/free), clicked.
    /// </summary>
    static PlayOperateNode Pick(string button, int square = 3, bool restart = false)
    {
        // Pick defaults to square 3, whose page shows the picker. The named button is clicked and
        // then given ten frames to lay out the chosen level.
        PlayOperateNode op = Open(square, restart);
        Program.FindButton(button).onClick.Invoke();
        Program.Frames(10);
        return op;
    }

    /// <summary>
    /// Axis returns the scene object of the axle registered under this index. In the levels used
    /// here, index 1 is the motor's axle and 2 is the axle the player's gear goes on.
    /// </summary>
    static GameObject Axis(int id)
    {
        return PlayGearData.Instance.GetGearAxisDataByIndex(id)._relaAxisGo;
    }

    /// <summary>
    /// Drags the prop button's gear from the button to where it lands on world; the gear is drawn
    /// DragOffsetUp above the finger.
    /// </summary>
    static void DragGear(Component btn, Vector3 world)
    {
        // The target is taken into screen space so the drag can end at the pixel that shows it.
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        // The drag starts from the prop bar at (640, 40). Its end is lowered by the drag offset, a
        // fraction of the screen height, so the gear, which is drawn that far above the finger,
        // lands on the target. For example, with a 720-pixel screen and an offset of 0.1, a target
        // at y 400 needs the drag to end at y 328.
        Program.Drag(btn.gameObject, 0, new Vector2(640, 40), new Vector2(s.x, s.y - Screen.height * PlayConstantData.Instance.DragOffsetUp), 0, 1);
    }

    static Vector2 Screen2(float x, float y)
    {
        // The z of the screen point is dropped by the implicit Vector3-to-Vector2 conversion.
        return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0));
    }

    /// <summary>
    /// Whether a prompt shows the localized text id.
    /// </summary>
    static bool Prompted(int id)
    {
        // Prompted looks at every PromptNode in the scene and returns true if any of them has a
        // Text child matching the localized string for the id.
        return Array.Exists(UnityEngine.Object.FindObjectsOfType<PromptNode>(),
            p => p.transform.Find("Text").GetComponent<Text>().text == LocalizationConfig.Instance.GetStringById(id));
    }

    static float Speed(GameObject go)
    {
        // Speed reads the float value of the axle's or gear's Fraction speed. An object that is
        // not registered for auto-rotation makes the lookup throw, which is why standing axles are
        // tested with ContainsKey instead.
        return GearModuleManager.AutoRotateDic[go]._floatVal;
    }

    [Fact]
    public void PlacingTheGearOnTheTargetAxleTurnsTheLiftAndTheBallReachesItsGoal()
    {
        PlayOperateNode op = Open();
        PlayGearData data = PlayGearData.Instance;
        // In level 1, axle 1 carries the motor's gear and axle 2 is the lift's target.
        GameObject motorAxis = Axis(1), target = Axis(2);
        Transform baffle = UnityEngine.Object.FindObjectOfType<GearCapstanUD>().transform.Find("Obj/Baffle");
        // The baffle's starting height is the reference for checking that the lift has not moved
        // before Play and has lowered after it.
        float top = baffle.position.y;
        // The motor turns its own gear from the start; the lift's axle stands; no star shows yet.
        Assert.Equal(-30f, Speed(motorAxis));
        Assert.False(op.ParentPage.GetNode<PlayInfoNode>()._starParent.GetChild(0).gameObject.activeSelf);
        Assert.False(GearModuleManager.AutoRotateDic.ContainsKey(target));
        Transform prop = Prop(op).transform;
        // The count label reads "1": the level allows one gear of this type.
        Assert.Equal("1", prop.Find("number/Text").GetComponent<Text>().text);

        // The dropped gear is registered on axle 2 and meshes only with wheel 3, the motor's gear.
        // Its prop button hides because the allowance is used up.
        DragGear(prop.GetComponent<GearPropOperateBtn>(), target.transform.position);
        List<int> onTarget = data.GetGearAxisDataByIndex(2)._relaWheelList;
        Assert.Single(onTarget);
        Assert.Equal(new List<int> { 3 }, data.GetGearWheelDataByIndex(onTarget[0])._nearGearList);
        Assert.False(prop.gameObject.activeSelf);
        // The Play button appears only after the drop has settled, which takes up to 15 frames.
        Program.Frames(15);
        Assert.True(op._playBtn.activeSelf);
        Assert.Equal(top, baffle.position.y);

        Program.FindButton("PlayGroup/Play").onClick.Invoke();
        Program.Frames(1);
        // 24 teeth driving 12: twice the speed, the other way round.
        Assert.Equal(60f, Speed(target));
        // Angles are sampled one frame apart. DeltaAngle keeps the steps right across the 0/360
        // wrap: +2 for the driven axle and -1 for the motor, the same 2:1 ratio and opposite signs
        // as the stored speeds 60 and -30.
        float a = target.transform.eulerAngles.z, m = motorAxis.transform.eulerAngles.z;
        Program.Frames(1);
        Assert.Equal(2f, Mathf.DeltaAngle(a, target.transform.eulerAngles.z), 3);
        Assert.Equal(-1f, Mathf.DeltaAngle(m, motorAxis.transform.eulerAngles.z), 3);
        // The loop waits at most 100 frames and stops as soon as the Finish button shows, so the
        // next assertion catches a timeout.
        for (int i = 0; i < 100 && !op._finishBtn.activeSelf; i++)
            Program.Frames(1);
        Assert.True(op._finishBtn.activeSelf);
        // The baffle must end more than one unit below its starting height.
        Assert.True(baffle.position.y < top - 1f);
        Assert.True(op.ParentPage.GetNode<PlayInfoNode>()._starParent.GetChild(2).gameObject.activeSelf);

        // Finish opens the success node and writes the level's record as finished in the module
        // save data.
        Program.FindButton("PlayGroup/Finish").onClick.Invoke();
        Assert.NotNull(Program.FindButton("GameSuccessNode/BtnGroup/BtnContinue"));
        Assert.True(ModuleLocalData.Instance.GetPlayData[1]["1"].IsFinish);
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    /// <summary>
    /// Click presses a button found by path and then runs the given number of frames so its effects
    /// can play out.
    /// </summary>
    static void Click(string path, int frames)
    {
        Program.FindButton(path).onClick.Invoke();
        Program.Frames(frames);
    }

    static bool Built(int part)
    {
        // Built appends the part number to the name, so part 1 looks for
        // "CenterBuilding/Zhongxin_01" under board square 33. Only single-digit parts map this
        // way.
        return ModuleTests.Square(33).Find("CenterBuilding/Zhongxin_0" + part).gameObject.activeSelf;
    }

    [Fact]
    public void AFirstFinishOnTheBoardGivesTheSquaresPartWhichFliesOntoTheCentreBuildingAndStays()
    {
        // The Module board is opened first and Fresh follows, so the board's own load does not
        // leave Play statics or log output behind.
        ModuleTests.Open();
        Fresh();
        // Walking moves the player to the next square over 150 frames. Start then opens that
        // square's Play page.
        Click("Other/Walk", 150);
        Click("GetReady/Start", 40);
        PlayOperateNode op = PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>();
        // The box waits in the goal's place, its mark hidden.
        PlayBoxAnimator box = UnityEngine.Object.FindObjectOfType<PlayBoxAnimator>();
        // The box stands at local y -6.6, where the goal tip ball would otherwise show.
        Assert.Equal(-6.6f, box.transform.localPosition.y, 3);
        Assert.False(GameObject.Find("Tipball_1_goal").GetComponentInChildren<MeshRenderer>().enabled);
        DragGear(Prop(op), Axis(2).transform.position);
        Program.Frames(15);
        // 260 frames after Play let the ball reach and open the box.
        Click("PlayGroup/Play", 260);

        // The ball opens the box: its effect, then the square's part shown in the node's camera, to take.
        Assert.NotNull(GameObject.Find("PlayEffect"));
        Assert.NotNull(op.ParentPage.GetNode<PlayGetBuildingPartNode>().transform.Find("ModelCamera/LookAt/Level1(Clone)/Level1"));
        // Return and Finish stay hidden while the part is on offer, so the player has to take it
        // first.
        Assert.False(op._returnBtn.activeSelf);
        Assert.False(op._finishBtn.activeSelf);
        Click("UIPanel/Receive", 150);
        Assert.True(op._finishBtn.activeSelf);
        // Taking the part queues the value 2 for the board's fly-in animation. The queue is empty
        // again once the animation has played.
        Assert.Equal(new List<int> { 2 }, ModuleCenterBuildingSaveData.Instance.m_WaitingForAnimateLevelList);
        Click("PlayGroup/Finish", 2);
        Click("BtnGroup/BtnContinue", 60);
        // The board's title counts the square that the board's start finished.
        Assert.Equal("10", ModulePage.Instance.ModuleTitleNode._score.text);

        // On the board it flies from its square onto the centre building, which shakes the view as it lands.
        Assert.False(ModulePage.Instance.gameObject.activeSelf);
        // The flying model exists while the building part is still hidden, and both change after
        // the 150-frame flight.
        Assert.NotNull(GameObject.Find("Level1"));
        Assert.False(Built(1));
        Program.Frames(150);
        Assert.True(Built(1));
        // A non-zero local position on the shake object right after landing shows that the shake
        // is running.
        Assert.NotEqual(Vector3.zero, ModuleCameraShake.Instance.transform.localPosition);
        Assert.True(ModulePage.Instance.gameObject.activeSelf);
        Assert.Empty(ModuleCenterBuildingSaveData.Instance.m_WaitingForAnimateLevelList);
        Assert.DoesNotContain("Exception", _log.ToString());

        // After a restart of the board, the landed part is still built, the next part is not, and
        // no flying model is left.
        ModuleTests.Open(null, true);
        Assert.True(Built(1));
        Assert.False(Built(2));
        Assert.Null(GameObject.Find("Level1"));
    }

    [Fact]
    public void APartIsGivenOnlyOnASquareWithAModelAndOnlyOnce()
    {
        Open();
        // The ball stands on the board's start square, which gives none.
        Assert.False(PlayTaskData.Instance.ShouldGetBuild());
        Assert.Null(UnityEngine.Object.FindObjectOfType<PlayBoxAnimator>());
        // One step on reaches a square whose model id is 1, so a part is due there.
        ModuleLocalData.Instance.MoveStep(1);
        Assert.Equal(1, PlayTaskData.Instance.GetCurrentModelId());
        Assert.True(PlayTaskData.Instance.ShouldGetBuild());
        // Recording level 2 as built turns the answer off for that square. One more step reaches a
        // square whose part is not yet recorded.
        ModuleCenterBuildingSaveData.Instance.AddLevel(2);
        Assert.False(PlayTaskData.Instance.ShouldGetBuild());
        ModuleLocalData.Instance.MoveStep(1);
        Assert.True(PlayTaskData.Instance.ShouldGetBuild());
    }

    static string TextShown(Transform t)
    {
        // TextShown returns null whenever the text is hidden anywhere up its hierarchy, so
        // assertions of null mean the text is hidden, whatever it holds.
        return t.gameObject.activeInHierarchy ? t.GetComponent<Text>().text : null;
    }

    [Fact]
    public void TheStepsMissionOpensWhenItsScriptEndsWithItsTipAndATapShowsTheLevelsGoals()
    {
        PlayOperateNode op = Open();
        PlayMissionNode mission = op.ParentPage.GetNode<PlayMissionNode>();
        // The mission node is parented under the info panel's MissionPanelParent rather than under
        // its own page.
        Assert.Same(InfoPanelNode.Instance.transform.Find("MissionPanelParent"), mission.transform.parent);
        // Collapsed, the node shows the current step's tip in its top line, while the expanded
        // panel's goal text stays hidden.
        Assert.Equal(GearStepConfig.Instance.Get(1)._tip, TextShown(mission.transform.Find("FirstGoalText")));
        Assert.Null(TextShown(mission.transform.Find("AllPanel/FirstGoal/FirstGoalText")));

        // The click handler is passed null event data, which it accepts here. Fifteen frames let
        // the panel open.
        mission.OnPointerClick(null);
        Program.Frames(15);
        Assert.Equal(GearLevelConfig.Instance.Get(1)._taskDescription1, TextShown(mission.transform.Find("AllPanel/FirstGoal/FirstGoalText")));
        // The first goal shows the level's first task description with three stars anchored under
        // it, and the second goal stays hidden.
        Assert.Equal(3, mission.transform.Find("AllPanel/FirstGoal/StarAnchor").childCount);
        Assert.Null(TextShown(mission.transform.Find("AllPanel/SecondGoal/SecondGoalText")));
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    /// <summary>
    /// From the motor's gear round the placed gear on axle 2 and back, in chain mode.
    /// </summary>
    static void DrawChain()
    {
        // Forty frames let chain mode finish its transition before the pointer drag starts.
        Program.FindButton("Edit/DrawChain").onClick.Invoke();
        Program.Frames(40);
        // The drag uses world points (-13, 0), (0, -5.7) and (-13, -0.2), converted to screen. The
        // last point is just beside the start, so the path returns to the motor's gear. Thirty
        // frames let the chain be built.
        Program.Drag(null, 0, Screen2(-13, 0), Screen2(0, -5.7f), 0, 10, Screen2(-13, -0.2f));
        Program.Frames(30);
    }

    [Fact]
    public void ALevelsLessonWaitsOnEachStepInTurnWithTheCameraHeld()
    {
        PlayOperateNode op = Pick("level_2");
        TutorialManager lesson = TutorialManager.Instance;
        // The current step's GeneralShoot delegate is kept, so that a step change can be detected
        // by reference.
        Action<bool> step1 = RegisterGeneralTutorialEvent.GeneralShoot;
        Assert.NotNull(lesson.GetCurrentScript());
        // The camera cannot be dragged while the lesson runs.
        Assert.False(PlayCameraCtl.Instance.DragEnable);
        // A tap on the play field does not end a step; the gear's drop does.
        Program.Drag(null, 0, new Vector2(900, 600), new Vector2(900, 600), 0, 0);
        Assert.Same(step1, RegisterGeneralTutorialEvent.GeneralShoot);
        DragGear(Prop(op), Axis(2).transform.position);
        Assert.NotNull(RegisterGeneralTutorialEvent.GeneralShoot);
        // A different, non-null delegate means the lesson moved on to its next step, with the
        // camera still held.
        Assert.NotSame(step1, RegisterGeneralTutorialEvent.GeneralShoot);
        Assert.False(PlayCameraCtl.Instance.DragEnable);

        DrawChain();
        // Drawing the chain completes the last step: the script ends, the delegate is cleared and
        // camera dragging comes back.
        Assert.Null(lesson.GetCurrentScript());
        Assert.Null(RegisterGeneralTutorialEvent.GeneralShoot);
        Assert.True(PlayCameraCtl.Instance.DragEnable);
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    [Fact]
    public void ALessonIsRecordedFinishedWithItsLevelAndDoesNotRunAgain()
    {
        PlayOperateNode op = Open();
        // Level 1's lesson starts on open and ends once the gear is dropped and settled.
        Assert.NotNull(TutorialManager.Instance.GetCurrentScript());
        DragGear(Prop(op), Axis(2).transform.position);
        Program.Frames(15);
        Assert.Null(TutorialManager.Instance.GetCurrentScript());
        // Left before the level's end, it runs again.
        op = Open(2, true);
        Assert.NotNull(TutorialManager.Instance.GetCurrentScript());
        DragGear(Prop(op), Axis(2).transform.position);
        Program.Frames(15);
        Program.FindButton("PlayGroup/Play").onClick.Invoke();
        for (int i = 0; i < 100 && !op._finishBtn.activeSelf; i++)
            Program.Frames(1);
        Program.FindButton("PlayGroup/Finish").onClick.Invoke();
        // The finished-tutorial flag is stored as an int on the level's record and is set only
        // when the level is finished.
        Assert.Equal(1, ModuleLocalData.Instance.GetPlayData[1]["1"].IsFinishTutorial);

        // A third start over the same saved progress shows that the recorded flag stops the lesson
        // from running.
        Open(2, true);
        Assert.Null(TutorialManager.Instance.GetCurrentScript());
    }

    static Transform Ball(int id)
    {
        // GameObject.Find only finds active objects, so the tip ball must be active when this is
        // called.
        return GameObject.Find("Tipball_" + id).transform;
    }

    static void Frames(int max, Func<bool> until)
    {
        // Frames checks the condition before each frame, so it runs no frames if the condition
        // already holds, and at most max frames otherwise.
        for (int i = 0; i < max && !until(); i++)
            Program.Frames(1);
    }

    [Fact]
    public void TheBallCrossesOnlyOnTheBridgeThePlayersGearTurnsDownAndAFallIsPutBack()
    {
        PlayOperateNode op = Pick("level_3");
        // Obstacle 6 is the bridge. At 270 degrees it stands upright and blocks the way.
        Transform ball = Ball(2), bridge = PlayGearData.Instance.GetPlayObstacleDataByIndex(6)._relaObj.transform;
        Assert.Equal(270f, bridge.localEulerAngles.z, 2);
        // The tip-ball Go button appears after the level's opening, within 30 frames.
        Frames(30, () => op._tipBallGo.activeSelf);
        // Without a gear the bridge stands: the ball walks off the board, falls and is put back.
        Program.FindButton("PlayGroup/TipBallGo").onClick.Invoke();
        // Without a gear, the ball falls below y -30 within 200 frames. It is then put back at
        // (-12, 1.1) with the Go button shown again and no finish.
        Frames(200, () => ball.position.y < -30);
        Assert.True(ball.position.y < -30);
        Frames(100, () => op._tipBallGo.activeSelf);
        Assert.Equal(-12f, ball.position.x, 3);
        Assert.Equal(1.1f, ball.position.y, 2);
        Assert.False(op._finishBtn.activeSelf);

        // With the gear on its axle the bridge turns down as the ball walks, stops level and takes it over.
        DragGear(Prop(op), Axis(2).transform.position);
        // The gear's drop hides the Go button for a while, and the test waits for it to come back.
        Frames(60, () => op._tipBallGo.activeSelf);
        Program.FindButton("PlayGroup/TipBallGo").onClick.Invoke();
        // The wait lasts until auto-rotation stops. The bridge is then level at 0 degrees while
        // the ball is still left of x -8, so it lowered before the ball got there.
        Frames(60, () => !op._IsAutoRotating);
        Assert.Equal(0f, Mathf.DeltaAngle(0, bridge.localEulerAngles.z), 2);
        Assert.True(ball.position.x < -8);
        Frames(300, () => op._finishBtn.activeSelf);
        Assert.True(op._finishBtn.activeSelf);
        // After crossing, the ball finishes between x 7 and 8.
        Assert.InRange(ball.position.x, 7f, 8f);

        // Its lesson comes after the finish, with the speed boxes: a tap on one ends it.
        Program.Frames(2);
        // Two frames after the finish, the level's lesson is running. One tap on a speed box ends
        // it at once.
        Assert.NotNull(TutorialManager.Instance.GetCurrentScript());
        UnityEngine.Object.FindObjectOfType<TDRAxisRotateSpeedBoxNode>().OnPointerClick(null);
        Assert.Null(TutorialManager.Instance.GetCurrentScript());
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    /// <summary>
    /// The escape wheel onto the clock's free axle, its catch dropped there (its pivot above the wheel),
    /// the pendulum onto the catch's pivot.
    /// </summary>
    static void Escapement(PlayOperateNode op)
    {
        // The drops run in this order: the catch snaps beside the wheel already on the axle, and
        // the pendulum goes to (0, 4), where the clock test finds the catch's pivot.
        Transform parts = op._propBtnScroll.content;
        DragGear(parts.Find("EscapeWheel"), Vector3.zero);
        DragGear(parts.Find("EscapeReleaseCatch"), Vector3.zero);
        DragGear(parts.Find("EscapePendulum"), new Vector3(0, 4, 0));
    }

    [Fact]
    public void TheClocksWheelCatchAndPendulumTickTheHandRoundAndLowerTheBall()
    {
        PlayOperateNode op = Pick("level_4");
        PlayGearData data = PlayGearData.Instance;
        Transform parts = op._propBtnScroll.content;
        List<string> offered = new List<string>();
        // Only active buttons count, so inactive props in the scroll do not show up in the list.
        foreach (Transform t in parts)
        {
            if (t.gameObject.activeSelf)
                offered.Add(t.name);
        }
        Assert.Equal(new List<string> { "EscapeWheel", "EscapeReleaseCatch", "EscapePendulum" }, offered);
        Escapement(op);
        // The escape wheel sits on axle 1. Both the catch's Obj and the pendulum end up at y 4.
        Assert.Same(Axis(1), data.GetEscapeAxis());
        Assert.Equal(4f, data.GetEscapeReleaseCatch().transform.Find("Obj").position.y, 3);
        Assert.Equal(4f, data.GetEscapePendulum().transform.position.y, 3);
        // The pendulum's button hides after its single use.
        Assert.False(parts.Find("EscapePendulum").gameObject.activeSelf);

        Transform wheel = data.GetEscapeWheel().transform, swing = data.GetEscapeReleaseCatch().transform.Find("Obj");
        Transform hand = data.GetGearSpecialDataByIndex(5)._relaObj.transform, ball = Ball(1);
        Program.FindButton("PlayGroup/Play").onClick.Invoke();
        // The extremes start at 0 and collect the catch's signed angle, which DeltaAngle keeps
        // within -180 to 180, over 300 frames.
        float lowest = 0, highest = 0, top = ball.position.y;
        for (int i = 0; i < 300; i++)
        {
            Program.Frames(1);
            lowest = Mathf.Min(lowest, Mathf.DeltaAngle(0, swing.localEulerAngles.z));
            highest = Mathf.Max(highest, Mathf.DeltaAngle(0, swing.localEulerAngles.z));
        }
        // The catch swings both ways with the pendulum; the wheel has let teeth go and the hand turns clockwise.
        Assert.True(lowest < -8 && highest > 5);
        // The pendulum and the catch share one angle, so they swing as one part.
        Assert.Equal(swing.localEulerAngles.z, data.GetEscapePendulum().transform.localEulerAngles.z, 3);
        Assert.True(wheel.eulerAngles.z > 10);
        Assert.True(Mathf.DeltaAngle(0, hand.eulerAngles.z) < -5);
        Assert.True(ball.position.y < top);
        // The finish comes within 400 more frames.
        Frames(400, () => op._finishBtn.activeSelf);
        Assert.True(op._finishBtn.activeSelf);
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    [Fact]
    public void TheCatchDroppedBesideTheWheelTurnsToItsNearestEighteenDegreeSlot()
    {
        PlayOperateNode op = Pick("level_4");
        DragGear(op._propBtnScroll.content.Find("EscapeWheel"), Vector3.zero);
        // Its pivot about 14 degrees clockwise from up: one slot on, not none.
        DragGear(op._propBtnScroll.content.Find("EscapeReleaseCatch"), new Vector3(1f, 0, 0));
        // The pivot is about 14 degrees from up; 14 / 18 is about 0.78, which rounds to one slot,
        // so the catch turns to -18 rather than 0.
        Assert.Equal(-18f, Mathf.DeltaAngle(0, PlayGearData.Instance.GetEscapeReleaseCatch().transform.localEulerAngles.z), 2);
    }

    [Fact]
    public void EachImpactTicksTheWheelOnATwentiethOfATurnAndTheTrainFollowsByItsRatio()
    {
        PlayOperateNode op = Pick("level_4");
        Escapement(op);
        EscapeWheel wheel = PlayGearData.Instance.GetEscapeWheel().GetComponent<EscapeWheel>();
        Transform hand = PlayGearData.Instance.GetGearSpecialDataByIndex(5)._relaObj.transform;
        // ResetAutoRotDic rebuilds the rotation tables from the gear data and returns true when
        // the layout can turn. The clock hand gets an escape rate of -0.5, while the wheel itself
        // has no entry.
        Assert.True(GearModuleManager.ResetAutoRotDic());
        Assert.Equal(-0.5f, GearModuleManager.EscapeRotDic[hand.gameObject]._floatVal);
        Assert.False(GearModuleManager.EscapeRotDic.ContainsKey(wheel.gameObject));
        wheel.ImpactRotate();
        // Each impact turns the wheel 360 / 20 = 18 degrees. The hand moves 18 x -0.5 = -9
        // degrees, and axle 1 turns with the wheel.
        Assert.Equal(18f, wheel.transform.eulerAngles.z, 3);
        Assert.Equal(-9f, Mathf.DeltaAngle(0, hand.eulerAngles.z), 2);
        Assert.Equal(18f, Mathf.DeltaAngle(0, Axis(1).transform.eulerAngles.z), 2);
        wheel.ImpactRotate();
        Assert.Equal(36f, wheel.transform.eulerAngles.z, 3);
        Assert.Equal(-18f, Mathf.DeltaAngle(0, hand.eulerAngles.z), 2);
        // Stopped, the wheel goes back to its first tooth.
        wheel.Stop();
        // After Stop, the wheel is at exactly 0 degrees, and the next impact counts from there.
        Assert.Equal(0f, wheel.transform.eulerAngles.z);
        wheel.ImpactRotate();
        Assert.Equal(18f, wheel.transform.eulerAngles.z, 3);
    }

    [Fact]
    public void DropsOffAFreeMeshingSpotAreRefusedAndAPlacedGearCanBeTakenBack()
    {
        PlayOperateNode op = Open();
        PlayGearData data = PlayGearData.Instance;
        // The extra axle at (-6.5, 4) is too close to the motor's gear to take a gear.
        GearData.GearAxisData near = new GearData.GearAxisData { _axisPos = new Vector3(-6.5f, 4, 0), _axisRot = Quaternion.identity };
        data.AddGearAxis(near);
        // The motor's axle already carries a gear on this layer; the new axle is too close to that gear.
        DragGear(Prop(op), Axis(1).transform.position);
        DragGear(Prop(op), near._relaAxisGo.transform.position);
        // Both drops are refused, so only the level's own gear is counted.
        Assert.Equal(1, data.GetGearWheelCount());
        // Open space needs a new axle, and the level allows none.
        DragGear(Prop(op), new Vector3(0, 10, 0));
        Assert.Equal(1, data.GetGearWheelCount());
        // Drops in open space are refused and show the prompt for that case.
        Assert.True(Prompted(10079));

        DragGear(Prop(op), Axis(2).transform.position);
        Assert.Equal(2, data.GetGearWheelCount());
        // After the one allowed twelve-tooth gear is placed, the first item of the limit check is
        // true.
        Assert.True(PlayTaskData.Instance.IsWheelCountLimitInValid(GearData.GearType.TwelveGear)._item1);
        Program.FindButton("Edit/DrawChain").onClick.Invoke();
        // In this level, chain mode is refused with a prompt, and the operate state stays as it
        // was.
        Assert.True(Prompted(10080));
        Assert.False(GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.DrawChain));

        // A tap selects the placed gear; deleting it gives the allowance back.
        Vector3 g = Camera.main.WorldToScreenPoint(Axis(2).transform.position);
        Input.SetMousePosition(g);
        Input.SetMouseButton(0, true);
        Program.Frames(1);
        Input.SetMouseButton(0, false);
        Program.Frames(1);
        Assert.True(op._delBtn.activeSelf);
        Program.FindButton("Edit/Delete").onClick.Invoke();
        // Deleting removes the wheel but keeps axle 2. The prop button comes back with its count
        // at 1 again.
        Assert.Equal(1, data.GetGearWheelCount());
        Assert.NotNull(Axis(2));
        Assert.True(Prop(op).gameObject.activeSelf);
        Assert.Equal("1", Prop(op).transform.Find("number/Text").GetComponent<Text>().text);
        // The level's own gear cannot be deleted.
        op.SetNewSelectObj(data.GetGearWheelDataByIndex(3)._relaWheelGo);
        Assert.False(op._delBtn.activeSelf);
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    [Fact]
    public void ThePickerListsTheShippedLevelsAndEachOpensItsOwnLayout()
    {
        PlayOperateNode op = Open(3);
        PlaySelectLevelNode picker = op.ParentPage.GetNode<PlaySelectLevelNode>();
        Assert.True(picker.transform.Find("Parent").gameObject.activeSelf);
        // The picker has one fewer level button than there are entries in the level config.
        Assert.Equal(GearLevelConfig.Instance.items.Count - 1, picker._parent.content.childCount);
        foreach (int level in new[] { 1, 2 })
        {
            // Each Pick starts from a fresh engine, so the second level's layout is not laid over
            // the first.
            op = Pick("level_" + level);
            Assert.Equal((Level)level, PlaySelectLevelNode.CurrentLevel);
            Assert.False(op.ParentPage.GetNode<PlaySelectLevelNode>().gameObject.activeSelf);
            // Each level's own motor axle, its one gear to place, no motor or held turn of the free build.
            Assert.Equal(level == 1 ? -6.5008f : -13f, Axis(1).transform.localPosition.x, 3);
            Assert.Equal("1", Prop(op).transform.Find("number/Text").GetComponent<Text>().text);
            Assert.False(Prop(op, "TwentyFourGear").gameObject.activeSelf);
            Assert.False(op.transform.Find("ShowGroup/Motor").gameObject.activeInHierarchy);
            // The first item of the chain-limit check is false on level 2 and true on level 1.
            Assert.Equal(level == 2, !PlayTaskData.Instance.GetChainCountLimitValid()._item1);
        }
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    /// <summary>
    /// The free build's motor with a 24-tooth gear on its axle and a 12-tooth (or the given) gear meshing beside it.
    /// </summary>
    static PlayOperateNode FreeMachine(string gear = "TwelveGear")
    {
        PlayOperateNode op = Pick("Parent/free");
        // The motor is dropped first, so the 24-tooth gear at the same spot goes onto the motor's
        // axle. The 12-tooth gear at x 1.5 is 6.5 units from it, where it meshes.
        DragGear(op.transform.Find("ShowGroup/Motor"), new Vector3(-5, 0, 0));
        DragGear(Prop(op, "TwentyFourGear"), new Vector3(-5, 0, 0));
        DragGear(Prop(op, gear), new Vector3(1.5f, 0, 0));
        return op;
    }

    static GameObject Wheel(GearData.GearType type)
    {
        PlayGearData data = PlayGearData.Instance;
        // Wheel returns the scene object of the first registered wheel of the given type.
        return data.GetGearWheelDataByIndex(data.GetAllGearWheel().Find(i => data.GetGearWheelDataByIndex(i)._gearType == type))._relaWheelGo;
    }

    [Fact]
    public void TheFreeBuildTakesGearsAndAMotorTurnsThemWhileHeldBothWaysAndKeepsTheLayout()
    {
        PlayOperateNode op = FreeMachine();
        PlayGearData data = PlayGearData.Instance;
        Assert.Single(data.GetAllMotor());
        GameObject big = Wheel(GearData.GearType.TwentyFourGear), small = Wheel(GearData.GearType.TwelveGear);
        // The motor is tied to the 24-tooth gear's axle, and the small gear meshes only with the
        // big one.
        Assert.Equal(data.GetGearAxisIndexByGameObject(data.GetAxisObjByGearObj(big)), data.GetGearSpecialDataByIndex(data.GetAllMotor()[0])._relaAxis);
        Assert.Equal(new List<int> { data.GetGearWheelIndexByGameObject(big) }, data.GetGearWheelDataByGameObject(small)._nearGearList);
        // A second motor on the first is refused with its tip.
        DragGear(op.transform.Find("ShowGroup/Motor"), new Vector3(-5, 0, 0));
        Assert.Single(data.GetAllMotor());
        Assert.True(Prompted(10071));

        // Play does nothing here; holding turns the machine, the small gear twice as far the other way.
        float b = big.transform.eulerAngles.z, s = small.transform.eulerAngles.z;
        Program.FindButton("PlayGroup/Play").onClick.Invoke();
        Program.Frames(5);
        Assert.Equal(b, big.transform.eulerAngles.z);
        // Holding Forward with no movement for the drag's duration turns the machine. For example,
        // if the big gear turns -20 degrees, the small one turns +40.
        Program.Drag(op.transform.Find("ShowGroup/HeldRot/Forward").gameObject, 0, Vector2.zero, Vector2.zero, 10, 0);
        float turned = Mathf.DeltaAngle(b, big.transform.eulerAngles.z);
        Assert.True(turned < -10f);
        Assert.Equal(-2 * turned, Mathf.DeltaAngle(s, small.transform.eulerAngles.z), 2);
        // Once released, the machine stays where it stopped.
        Program.Frames(5);
        Assert.Equal(turned, Mathf.DeltaAngle(b, big.transform.eulerAngles.z), 3);
        // Holding Backward just as long brings both gears back to their starting angles.
        Program.Drag(op.transform.Find("ShowGroup/HeldRot/Backward").gameObject, 0, Vector2.zero, Vector2.zero, 10, 0);
        Assert.Equal(0f, Mathf.DeltaAngle(b, big.transform.eulerAngles.z), 2);
        Assert.Equal(0f, Mathf.DeltaAngle(s, small.transform.eulerAngles.z), 2);
        Assert.DoesNotContain("Exception", _log.ToString());

        // Quit and start again: the free build brings the layout back.
        op = Pick("Parent/free", 3, true);
        data = PlayGearData.Instance;
        Assert.Single(data.GetAllMotor());
        Assert.Equal(1.5f, Wheel(GearData.GearType.TwelveGear).transform.localPosition.x, 2);
        Assert.Single(data.GetGearWheelDataByGameObject(Wheel(GearData.GearType.TwentyFourGear))._nearGearList);
    }

    [Fact]
    public void AChainDrawnBetweenTwoGearsDrivesTheSecondAndCancelLeavesChainMode()
    {
        PlayOperateNode op = Pick("level_2");
        PlayGearData data = PlayGearData.Instance;
        DragGear(Prop(op), Axis(2).transform.position);
        GameObject motorGear = data.GetGearWheelDataByIndex(3)._relaWheelGo;
        GameObject placed = data.GetGearWheelDataByIndex(data.GetGearAxisDataByIndex(2)._relaWheelList[0])._relaWheelGo;
        Transform edit = op.transform.Find("ShowGroup/Edit");
        // The Edit group's position is kept to check that chain mode moves it and that Cancel puts
        // it back exactly.
        Vector3 editAt = edit.position;

        // Chain mode moves the controls away but brings Cancel back, which leaves it.
        Program.FindButton("Edit/DrawChain").onClick.Invoke();
        Program.Frames(40);
        Assert.True(GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.DrawChain));
        Assert.NotEqual(editAt, edit.position);
        Assert.True(op._cancelDrawChainBtn.activeSelf);
        // The Cancel button is active and does not sit at a far negative x.
        Assert.True(op._cancelDrawChainBtn.transform.position.x > -1000);
        Program.FindButton("ShowGroup/CancelDrawChain").onClick.Invoke();
        Program.Frames(40);
        Assert.True(GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.OperateGear));
        Assert.False(op._cancelDrawChainBtn.activeSelf);
        Assert.Equal(editAt, edit.position);

        // From the motor's gear round the placed one and back; the drawn end is 10% of the screen above the finger.
        Program.FindButton("Edit/DrawChain").onClick.Invoke();
        Program.Frames(40);
        Program.Drag(null, 0, Screen2(-13, 0), Screen2(0, -5.7f), 0, 10, Screen2(-13, -0.2f));
        Program.Frames(30);
        // Drawing makes a single chain. Its entries run from the motor's gear to the placed gear,
        // each with its model, and the state returns to OperateGear.
        Assert.Equal(1, data.GetGearChainCount());
        List<GearData.ChainData> chain = data.GetGearChainDataByIndex(data.GetGearWheelDataByGameObject(placed)._relaChainList[0]);
        Assert.Equal(new[] { motorGear, placed }, chain.ConvertAll(c => c._gear));
        Assert.All(chain, c => Assert.NotNull(c._chainModle));
        Assert.True(GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.OperateGear));

        // The chain keeps the turn: 24 teeth driving 12 twice as fast the same way, and the lift takes the ball down.
        for (int i = 0; i < 60 && !op._playBtn.activeSelf; i++)
            Program.Frames(1);
        Program.FindButton("PlayGroup/Play").onClick.Invoke();
        Program.Frames(1);
        // Over a chain, both axles turn with the same sign: 30 x 24 / 12 = 60. This contrasts with
        // the opposite signs of meshing gears.
        Assert.Equal(30f, Speed(Axis(1)));
        Assert.Equal(60f, Speed(Axis(2)));
        for (int i = 0; i < 100 && !op._finishBtn.activeSelf; i++)
            Program.Frames(1);
        Assert.True(op._finishBtn.activeSelf);
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    static string Texts(Component c)
    {
        // Texts joins all active Text children in hierarchy order with "|", since
        // GetComponentsInChildren leaves inactive ones out by default.
        return string.Join("|", Array.ConvertAll(c.GetComponentsInChildren<Text>(), t => t.text));
    }

    [Fact]
    public void AnAxlesSpeedBoxOpensItsFormulaViewWithTheToothRatio()
    {
        FreeMachine();
        Program.FindButton("CloseSpeed").onClick.Invoke();
        Program.Frames(10);
        // The test relies on FindObjectsOfType returning the motor's box first.
        TDRAxisRotateSpeedBoxNode[] boxes = UnityEngine.Object.FindObjectsOfType<TDRAxisRotateSpeedBoxNode>();
        // 96 degrees a second is 16 rpm at the motor; the 12-tooth gear's axle turns at 16 x 24 / 12.
        Assert.Equal(new[] { "16", "32" }, Array.ConvertAll(boxes, Texts));
        // Only the motor's box shows the motor badge.
        Assert.True(boxes[0].transform.Find("BG/Motor").gameObject.activeSelf);
        Assert.False(boxes[1].transform.Find("BG/Motor").gameObject.activeSelf);

        boxes[0].OnPointerClick(null);
        // Tapping the motor's box opens no formula view.
        Assert.Null(UnityEngine.Object.FindObjectOfType<FormulaBoxNode>());
        boxes[1].OnPointerClick(null);
        // The formula view needs up to 200 frames to fill in. It reads 16 x 24 / 12 = 16 x 2 = 32.
        Program.Frames(200);
        Assert.Equal("16|24|12|16|2|32", Texts(UnityEngine.Object.FindObjectOfType<FormulaBoxNode>()));
        // A tap on nothing closes the formula view, Return the speed boxes.
        Program.Drag(null, 0, new Vector2(640, 650), new Vector2(640, 650), 0, 0);
        Assert.Null(UnityEngine.Object.FindObjectOfType<FormulaBoxNode>());
        Program.FindButton("Return").onClick.Invoke();
        Program.Frames(1);
        // Return removes every speed box.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<TDRAxisRotateSpeedBoxNode>());
        Assert.DoesNotContain("Exception", _log.ToString());

        // A 10-tooth gear shows 12/5 and 38 2/5; the background is as wide as those, not the axles' speeds:
        // 156 + 246 + 74 + 156 + 90 + 106 + 114 + 159 + 130.
        FreeMachine("TenGear");
        Program.FindButton("CloseSpeed").onClick.Invoke();
        Program.Frames(10);
        UnityEngine.Object.FindObjectsOfType<TDRAxisRotateSpeedBoxNode>()[1].OnPointerClick(null);
        Program.Frames(200);
        FormulaBoxNode formula = UnityEngine.Object.FindObjectOfType<FormulaBoxNode>();
        // 24 / 10 reduces to 12/5, and 16 x 12/5 = 38.4, shown as 38 and 2/5.
        Assert.Equal("16|24|10|16|12|5|38|2|5", Texts(formula));
        // The nine widths listed in the comment above add up to 1231: 402, 476, 632, 722, 828,
        // 942, 1101, 1231.
        Assert.Equal(1231f, formula.transform.Find("BG").GetComponent<RectTransform>().sizeDelta.x);
    }

    static Material[] Shown(GameObject gear)
    {
        // Shown lists the shared material of every active mesh renderer under the gear's Obj
        // child.
        return Array.ConvertAll(gear.transform.Find("Obj").GetComponentsInChildren<MeshRenderer>(), r => r.sharedMaterial);
    }

    [Fact]
    public void ADraggedOrAutoMatchedGearShowsTheErrorColourWhereItIsRefused()
    {
        PlayOperateNode op = FreeMachine();
        GearMatUse mats = Wheel(GearData.GearType.TwelveGear).transform.Find("Obj").GetComponent<GearMatUse>();
        // The error and light materials come from the gear's own material table and must be
        // distinct objects for the Same checks to mean anything.
        Material error = mats._specialMatAry[(int)GearMatUse.MatType.ErrorColor], fits = mats._specialMatAry[(int)GearMatUse.MatType.LightColor];
        Assert.NotSame(error, fits);
        // A 12-tooth gear held over the 24's axle, which has a gear on this layer, then over open space (the
        // gear is drawn a unit above the finger here); the shadow shows the layer's one model.
        GearPropOperateBtn btn = Prop(op);
        // With the unit offset, the gear is shown at (-5, 0), the 24-tooth gear's axle.
        Input.SetMousePosition(Screen2(-5, -1));
        btn.OnBeginDrag(new UnityEngine.EventSystems.PointerEventData(null) { delta = Vector2.up });
        btn.OnDrag(null);
        GameObject shadow = GameObject.Find("TwelveGear(Clone)Shadow");
        // Assert.Single returns the one material, which is then compared by reference.
        Assert.Same(error, Assert.Single(Shown(shadow)));
        // One unit lower, the gear is shown in open space, and the light material marks it as
        // fitting.
        Input.SetMousePosition(Screen2(-5, -4));
        btn.OnDrag(null);
        Assert.Same(fits, Assert.Single(Shown(shadow)));
        // The drag ends back over the refused spot, so the drop is refused and the count stays at
        // 2.
        Input.SetMousePosition(Screen2(-5, -1));
        btn.OnDrag(null);
        btn.OnEndDrag(null);
        Assert.Equal(2, PlayGearData.Instance.GetGearWheelCount());

        // A long press on the 12-tooth gear and a drag out grows a meshing gear: refused over the 24.
        Input.SetMousePosition(Screen2(1.5f, 0));
        Input.SetMouseButton(0, true);
        Program.Frames(10);
        for (int i = 1; i <= 5; i++)
        {
            Input.SetMousePosition(Screen2(1.5f - i, 0));
            Program.Frames(1);
        }
        // The shadow is named after its type, placed gears after their prefab.
        CylinderMeshGenerator grown = Array.Find(UnityEngine.Object.FindObjectsOfType<CylinderMeshGenerator>(), c => c.name == c._type.ToString());
        Assert.Same(error, Assert.Single(Shown(grown.gameObject)));
        // Releasing over the refused spot adds nothing.
        Input.SetMouseButton(0, false);
        Program.Frames(1);
        Assert.Equal(2, PlayGearData.Instance.GetGearWheelCount());
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    static GearData.GearWheelData AddWheel(GearData.GearType type, int axis, params GameObject[] near)
    {
        PlayGearData data = PlayGearData.Instance;
        // AddWheel builds wheel data on layer 2 with no rotation, registers it, puts it on the
        // given axle and records its meshing neighbours. With no neighbours given, none are added.
        GearData.GearWheelData wd = new GearData.GearWheelData { _gearType = type, _layer = 2, _gearRot = Quaternion.identity };
        data.AddGearWheel(wd);
        data.AddGearToAxis(wd, data.GetGearAxisDataByIndex(axis));
        data.AddNearGear(wd, new List<GameObject>(near));
        return wd;
    }

    static int AddAxis(float x, float y)
    {
        // AddAxis returns the new axle's index, found through the scene object that AddGearAxis
        // creates for it.
        GearData.GearAxisData ad = new GearData.GearAxisData { _axisPos = new Vector3(x, y, 0), _axisRot = Quaternion.identity };
        PlayGearData.Instance.AddGearAxis(ad);
        return PlayGearData.Instance.GetGearAxisIndexByGameObject(ad._relaAxisGo);
    }

    [Fact]
    public void MeshedGearsTurnTheOtherWayByTheToothRatioAndAnOddLoopJams()
    {
        Open();
        // In level 1, wheel 3 is the motor's 24-tooth gear.
        GameObject g1 = PlayGearData.Instance.GetGearWheelDataByIndex(3)._relaWheelGo;
        GearData.GearWheelData w2 = AddWheel(GearData.GearType.TwelveGear, 2, g1);
        GearData.GearWheelData w3 = AddWheel(GearData.GearType.TwentyFourGear, AddAxis(6.5f, 0), w2._relaWheelGo);
        Assert.True(GearModuleManager.ResetAutoRotDic());
        // Each mesh flips the sign and scales by the tooth ratio: -30 x -24 / 12 = 60, then 60 x
        // -12 / 24 = -30.
        Assert.Equal(-30f, Speed(g1));
        Assert.Equal(60f, Speed(w2._relaWheelGo));
        Assert.Equal(60f, Speed(Axis(2)));
        Assert.Equal(-30f, Speed(w3._relaWheelGo));
        // The shown speed of axle 2 has the opposite sign of its stored speed.
        Assert.Equal(-60f, GearModuleManager.GetShowSpeed(Axis(2)));
        // 60 degrees a second is 60 / 6 = 10 rpm, kept as 10/1.
        Fraction rpm = GearModuleManager.GetSpeedByGameObject(Axis(2));
        Assert.Equal(10, rpm._numerator);
        Assert.Equal(1, rpm._denominator);
        // The capstan on the driven axle turns with it.
        Assert.Equal(60f, Speed(UnityEngine.Object.FindObjectOfType<GearCapstanUD>().gameObject));

        // Three gears meshing in a ring cannot turn.
        PlayGearData.Instance.AddNearGear(w3, new List<GameObject> { g1 });
        Assert.False(GearModuleManager.ResetAutoRotDic());
        Assert.Empty(GearModuleManager.AutoRotateDic);
        Assert.True(Prompted(10048));
    }

    [Fact]
    public void AChainKeepsTheTurnCrossedItReversesAndItsGeometryTests()
    {
        Open();
        PlayGearData data = PlayGearData.Instance;
        GameObject g1 = data.GetGearWheelDataByIndex(3)._relaWheelGo;
        // The two 12-tooth gears sit on new axles at (0, 12) and (12, 0), with no meshing
        // neighbours.
        GearData.GearWheelData open = AddWheel(GearData.GearType.TwelveGear, AddAxis(0, 12));
        GearData.GearWheelData crossed = AddWheel(GearData.GearType.TwelveGear, AddAxis(12, 0));
        // Outer tangents give an open chain and inner tangents a crossed one. From -30 on 24
        // teeth, both chains give 30 x 24 / 12 = 60 in size: the open chain keeps the sign (-60)
        // and the crossed one flips it (60).
        data.AddGearChain(new List<GearData.ChainData>
        {
            new GearData.ChainData { _gear = g1, _tangentType = GearData.CommonTangentType.OuterLeft },
            new GearData.ChainData { _gear = open._relaWheelGo, _tangentType = GearData.CommonTangentType.OuterRight }
        });
        data.AddGearChain(new List<GearData.ChainData>
        {
            new GearData.ChainData { _gear = g1, _tangentType = GearData.CommonTangentType.InnerLeft },
            new GearData.ChainData { _gear = crossed._relaWheelGo, _tangentType = GearData.CommonTangentType.InnerRight }
        });
        Assert.True(GearModuleManager.ResetAutoRotDic());
        Assert.Equal(-60f, Speed(open._relaWheelGo));
        Assert.Equal(60f, Speed(crossed._relaWheelGo));

        Vector3 o = Vector3.zero;
        // GetAngle measures counterclockwise from the first direction to the second, from 0 up to
        // 360, so swapping the arguments gives 270 rather than -90.
        Assert.Equal(90f, ChainUtils.GetAngle(Vector3.right, Vector3.up), 3);
        Assert.Equal(270f, ChainUtils.GetAngle(Vector3.up, Vector3.right), 3);
        // The circle is a unit circle at the origin. Lines at y 2, 1 and 0.5 leave it, touch it
        // and cut it.
        Assert.Equal(CircleRelaLine.Leave, ChainUtils.CircleInSegment(o, 1, new Vector3(-2, 2, 0), new Vector3(2, 2, 0)));
        Assert.Equal(CircleRelaLine.Tangent, ChainUtils.CircleInSegment(o, 1, new Vector3(-2, 1, 0), new Vector3(2, 1, 0)));
        Assert.Equal(CircleRelaLine.Intersect, ChainUtils.CircleInSegment(o, 1, new Vector3(-2, 0.5f, 0), new Vector3(2, 0.5f, 0)));
        // The segment from x 2 to 3 lies on a line through the centre but outside the circle, so
        // CircleInSegment tests the segment, not the whole line.
        Assert.Equal(CircleRelaLine.Leave, ChainUtils.CircleInSegment(o, 1, new Vector3(2, 0, 0), new Vector3(3, 0, 0)));
        // The crossing diagonals intersect and the parallel segments do not. Raising one segment
        // to z 2 makes the result false, so z is taken into account.
        Assert.True(ChainUtils.SegMentIntersect(new Vector3(-1, -1, 0), new Vector3(1, 1, 0), new Vector3(-1, 1, 0), new Vector3(1, -1, 0)));
        Assert.False(ChainUtils.SegMentIntersect(new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0)));
        Assert.False(ChainUtils.SegMentIntersect(new Vector3(-1, -1, 0), new Vector3(1, 1, 0), new Vector3(-1, 1, 2), new Vector3(1, -1, 2)));
        // A point above the line from (-1, 0) to (1, 0) gives -1, and a point below gives 1.
        Assert.Equal(-1, ChainUtils.GetPointAsLinePosition(Vector3.up, new Vector3(-1, 0, 0), Vector3.right));
        Assert.Equal(1, ChainUtils.GetPointAsLinePosition(Vector3.down, new Vector3(-1, 0, 0), Vector3.right));
    }

    [Fact]
    public void FractionsReduceAndFloatsConvert()
    {
        // Fractions are reduced on construction: -720/12 becomes -60/1.
        Fraction f = new Fraction(-720, 12);
        Assert.Equal(-60, f._numerator);
        Assert.Equal(1, f._denominator);
        // 7/2 splits into 3 and 1/2, with a float value of 3.5. For -7/2, the proper numerator
        // carries the sign as -1.
        Fraction h = new Fraction(7, 2);
        Assert.Equal(3, h._integer);
        Assert.Equal(1f, h._properNumerator);
        Assert.Equal(3.5f, h._floatVal);
        Assert.Equal(-1f, new Fraction(-7, 2)._properNumerator);
        // Floats convert to reduced fractions, with the sign on the numerator: 0.1 becomes 1/10
        // and -0.75 becomes -3/4.
        Fraction tenth = GearMiscUtils.ConvertFloatToFraction(0.1f);
        Assert.Equal(1, tenth._numerator);
        Assert.Equal(10, tenth._denominator);
        Fraction q = GearMiscUtils.ConvertFloatToFraction(-0.75f);
        Assert.Equal(-3, q._numerator);
        Assert.Equal(4, q._denominator);
        // 12 and 18 have 6 as their largest common divisor.
        Assert.Equal(6, GearMiscUtils.GetCommonDivisor(12, 18));
        Assert.Equal(1, GearMiscUtils.GetCommonDivisor(0, 5));
    }
}
