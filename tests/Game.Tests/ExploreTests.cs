using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using LitJson;
using Miroza.SaveData;
using Miroza.Tutorial;
using Miroza.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The park: opened as the Module board's terminal opens it, buildings, gears and a motor dragged out
/// of the bottom bar the way the EventSystem drives a drag, against the game-server stand-in.
/// </summary>
[Collection("Engine")]
public class ExploreTests : IDisposable
{
    readonly GameServer _server = GameServer.Start();

    public void Dispose()
    {
        _server.Stop();
    }

    static ExploreDataBase Data
    {
        get { return ExploreDataBase.Instance; }
    }

    static ExploreOperateNode Operate
    {
        get { return ExplorePage.Instance._exploreOperateNode; }
    }

    /// <summary>
    /// A fresh program opens the Explore scene and its page; given a phone, it first logs in on the start
    /// screen with the code that the server sends.
    /// </summary>
    static void Open(string phone = null)
    {
        Engine.Reset();
        TutorialManager.Instance.StopTutorial();
        ExplorePage._json = null;
        GearDelArea._delete = false;
        GearUIUtils.ClearCustomClickAction();
        typeof(SceneManager).GetField("sceneLoaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        if (phone == null)
            SceneManager.sceneLoaded += (scene, mode) => SceneRoots.Create(scene.name);
        else
            LogIn(phone);
        Load();
    }

    static void LogIn(string phone)
    {
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Program.Start();
        Program.Frames(10);
        Program.FindButton("Login").onClick.Invoke();
        Program.Frames(1);
        Program.Find<InputField>("LoginPanel/Phone").text = phone;
        Program.FindButton("LoginPanel/SendCode").onClick.Invoke();
        Match code = null;
        Engine.Until(() => (code = Regex.Match(log.ToString(), "verification code for " + phone + ": (\\d+)")).Success);
        Program.Find<InputField>("LoginPanel/Code").text = code.Groups[1].Value;
        Program.FindButton("LoginPanel/Confirm").onClick.Invoke();
        Engine.Until(() => SceneManager.GetActiveScene().name == "Module");
    }

    static void Load()
    {
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Explore", "ExplorePage");
        Program.Frames(5);
    }

    /// <summary>
    /// A new player takes the daily gift (one windmill, dated by the server) and enters the park,
    /// where the first lesson puts a twelve gear on an axle at the centre. Reopened, the page is opened
    /// once more first, the first one going with its operate node never opened.
    /// </summary>
    static GameObject EnterAsNewPlayer(bool reopened = false, string phone = null)
    {
        Open(phone);
        if (reopened)
            Load();
        Program.FindButton("BtnReceive").onClick.Invoke();
        Engine.Until(() => Program.FindButton("goOn") != null);
        Program.FindButton("goOn").onClick.Invoke();
        Program.FindButton("BtnEnter").onClick.Invoke();
        Program.Frames(2);
        return Data.GetGearAxisDataByIndex(Data.GetAllGearAxis()[0])._relaAxisGo;
    }

    /// <summary>
    /// Presses the bar's button, drags straight up out of the bar and lets go with the finger at the screen
    /// point under which the dragged thing sits at target (the code lifts it DragOffsetUp above the finger).
    /// </summary>
    static void Drag(string button, Vector3 target)
    {
        Transform t = Operate.transform.Find("BottomBar");
        PropBtnBase btn = Array.Find(t.GetComponentsInChildren<PropBtnBase>(true), b => b.name == button);
        Vector2 to = Camera.main.WorldToScreenPoint(target) - new Vector3(0, Screen.height * ExploreConstantData.Instance.DragOffsetUp);
        Program.Drag(btn.gameObject, 0, new Vector2(to.x, 40), to, 0, 1);
    }

    /// <summary>
    /// Presses and lets go of the mouse at the screen point over the given world point.
    /// </summary>
    static void Tap(Vector3 world)
    {
        Vector2 at = Camera.main.WorldToScreenPoint(world);
        Program.Drag(null, 0, at, at, 0, 0);
    }

    static Vector3 Ground(float x, float z)
    {
        return new Vector3(x, ExploreManager.Instance._buildLayer.transform.position.y, z);
    }

    /// <summary>
    /// The floating tip shown (then taken away), or null.
    /// </summary>
    static string Tip()
    {
        PromptNode tip = UnityEngine.Object.FindObjectOfType<PromptNode>();
        if (tip == null)
            return null;
        string text = tip.transform.Find("Text").GetComponent<Text>().text;
        UnityEngine.Object.DestroyImmediate(tip.gameObject);
        Assert.Null(UnityEngine.Object.FindObjectOfType<PromptNode>());
        return text;
    }

    static ExploreDataBase.BuildData Only(int buildId)
    {
        ExploreDataBase.BuildData found = null;
        foreach (ExploreDataBase.BuildData bd in Data.GetBuildDataDic().Values)
        {
            if (bd._buildId == buildId)
            {
                Assert.Null(found);
                found = bd;
            }
        }
        return found;
    }

    [Fact]
    public void TheScenesStartPlaysTheParksMusicAndKeepsThePageThatTheLoadOpenedUntilTheNextLoad()
    {
        Open();
        Page page = PageManager.Instance.CurrentPage;
        Assert.Same(ExplorePage.Instance, page);
        AudioSource music = AudioManager.Instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal("Explore", music.clip.name);
        // What the scene's start asks for, once the load has opened the page.
        PageManager.Instance.OpenPage("ExplorePage");
        Assert.Same(page, PageManager.Instance.CurrentPage);

        // The editor's load and a level's retry load the scene and open the same page again.
        Load();
        Assert.NotSame(page, PageManager.Instance.CurrentPage);
        Assert.Same(ExplorePage.Instance, PageManager.Instance.CurrentPage);
        Assert.NotNull(ExplorePage.Instance._exploreStartNode);
    }

    [Fact]
    public void AGearTappedInAParkOpenedAgainIsSelectedAndDeleted()
    {
        EnterAsNewPlayer(true);
        Program.FindButton("SwitchGear").onClick.Invoke();
        Program.Frames(1);
        GameObject gear = Data.GetGearWheelDataByIndex(Data.GetAllGearWheel()[0])._relaWheelGo;

        Tap(gear.transform.position);
        Assert.Same(gear, GearHelpManager.Instance._select);
        Program.FindButton("Buttons/DelGear").onClick.Invoke();
        Assert.Empty(Data.GetAllGearWheel());
    }

    [Fact]
    public void WindmillDraggedOntoTheAxleStandsThereIsSavedAndComesBackOnTheNextLoad()
    {
        GameObject axle = EnterAsNewPlayer();
        Assert.Equal(1, Data.GetBuildCount(1));

        Drag("1", axle.transform.position);

        ExploreDataBase.BuildData mill = Only(1);
        Assert.Equal(Data.GetGearAxisIndexByGameObject(axle), mill._relaAxis);
        Assert.Same(ExploreManager.Instance._buildLayer.transform, mill._obj.transform.parent);
        Vector3 at = mill._obj.transform.position;
        Assert.Equal(axle.transform.position.x, at.x, 3);
        Assert.Equal(axle.transform.position.z, at.z, 3);
        Assert.InRange(mill._obj.transform.localPosition.y, -0.2f, 0f);
        Assert.Equal(0, Data.GetBuildCount(1));
        Assert.False(Operate._buildingBtnParent.Find("1").gameObject.activeSelf);
        // Putting the building down was the first lesson.
        Assert.Equal(1, Data.TutorialStep);
        Assert.Contains("\"buildCountData\":\"1,0\"", PlayerPrefs.GetString("ExploreData"));

        // The next launch: nothing in memory, the park comes from the save.
        SaveDataUtils.ClearAll();
        Load();
        mill = Only(1);
        Assert.InRange((mill._obj.transform.position - at).magnitude, 0f, 0.001f);
        Assert.Equal("Build", mill._obj.transform.parent.name);
        Assert.Equal(Vector3.zero, Data.GetGearAxisDataByIndex(mill._relaAxis)._axisPos);
        Assert.Single(Data.GetAllGearWheel());
        Assert.Equal(1, Data.TutorialStep);
    }

    [Fact]
    public void MotorGearedUpToTheWindmillsAxleScoresItsBestSpeedAndLevelsThePark()
    {
        GameObject axle = EnterAsNewPlayer();
        Drag("1", axle.transform.position);
        Program.FindButton("SwitchGear").onClick.Invoke();
        float layerY = ExploreCameraControl.Instance.GetCurrentLayerParent().transform.position.y;
        float apart = (GearModuleManager.GetExternalRadiusByGear(GearData.GearType.TwelveGear) + GearModuleManager.GetExternalRadiusByGear(GearData.GearType.TwentyFourGear)) * GearModuleManager._RadiusScale;

        Drag("TwentyFourGear", new Vector3(apart, layerY, 0));
        Assert.Equal(2, Data.GetAllGearWheel().Count);
        GameObject big = Data.GetGearAxisDataByIndex(Data.GetAllGearAxis()[1])._relaAxisGo;
        // Nothing turns yet: the windmill stands still and scores nothing.
        Assert.Equal(0f, GearModuleManager.GetSpeedByGameObject(axle)._floatVal);
        Assert.Equal(0, Data.Score);

        Drag("Motor", big.transform.position);
        Assert.Equal(1, Data.GetMotorCount());
        float motor = ExploreConstantData.Instance.MotorSpeed / 6f;
        Assert.Equal(motor, GearModuleManager.GetSpeedByGameObject(big)._floatVal, 3);
        // 24 teeth drive 12: the windmill's axle turns twice as fast, the other way, in its best band.
        Assert.Equal(-2 * motor, GearModuleManager.GetSpeedByGameObject(axle)._floatVal, 3);
        Assert.Equal(100, Data.Score);
        Animator model = Only(1)._obj.transform.GetChild(0).GetComponent<Animator>();
        BuildingConfigItem cfg = BuildingConfig.Instance.Get(1);
        Assert.Equal(-2 * motor / ((cfg._minSpeed + cfg._maxSpeed) * 0.5f) * cfg._speedCe, model.speed, 3);
        Assert.Equal(-1f, Only(1)._obj.transform.localScale.x);

        Program.FindButton("ExploreOperateNode/Buttons/Pause").onClick.Invoke();
        Assert.Equal(0f, model.speed);

        // The score meets level 1's demand: the level-up button opens level 2 and its gift.
        Program.FindButton("SwitchBuild").onClick.Invoke();
        Assert.True(Operate._levelUp.activeSelf);
        Program.FindButton("TopPanel/LevelUp").onClick.Invoke();
        // A swipe during the level-up sweep leaves the camera where the sweep ends.
        Program.Drag(null, 0, new Vector2(900, 500), new Vector2(1100, 500), 0, 10);
        Program.Frames(90);
        Assert.True(CameraParent.eulerAngles.y < 1f || CameraParent.eulerAngles.y > 359f);
        Assert.Equal(2, Data.Level);
        Assert.Equal(1, Data.GetBuildCount(1));
        Assert.Equal(1f, GameObject.Find("CL_EXP_LeveUp").transform.Find("2").localPosition.y);
        Assert.Contains("\"parkData\":\"2_100_2_1_", PlayerPrefs.GetString("ExploreData"));
    }

    /// <summary>
    /// In gear mode, a twenty-four gear beside the centre's twelve (on an axle of its own) and a motor on it.
    /// </summary>
    static GameObject GearUpTheCentre()
    {
        Program.FindButton("SwitchGear").onClick.Invoke();
        float layerY = ExploreCameraControl.Instance.GetCurrentLayerParent().transform.position.y;
        float apart = (GearModuleManager.GetExternalRadiusByGear(GearData.GearType.TwelveGear) + GearModuleManager.GetExternalRadiusByGear(GearData.GearType.TwentyFourGear)) * GearModuleManager._RadiusScale;
        Drag("TwentyFourGear", new Vector3(apart, layerY, 0));
        GameObject big = Data.GetGearAxisDataByIndex(Data.GetAllGearAxis()[1])._relaAxisGo;
        Drag("Motor", big.transform.position);
        return big;
    }

    [Fact]
    public void ABuildingHeldThenMovedGoesOntoTheAxleUnderTheFinger()
    {
        GameObject axle = EnterAsNewPlayer();
        Drag("1", axle.transform.position);
        GameObject other = GearUpTheCentre();
        Program.FindButton("SwitchBuild").onClick.Invoke();

        // Held still past the hold time, then moved: the finger is the point under which the building's
        // shadow sits at the other axle, less the lift that the drag adds.
        Vector2 from = Camera.main.WorldToScreenPoint(Only(1)._obj.transform.position);
        Vector2 to = Camera.main.WorldToScreenPoint(other.transform.position) - new Vector3(0, Screen.height * 0.05f);
        int axis = Data.GetGearAxisIndexByGameObject(other);
        Program.Drag(null, 0, from, to, 10, 5);
        Assert.Equal(axis, Only(1)._relaAxis);
        Assert.Equal(other.transform.position.x, Only(1)._obj.transform.position.x, 3);
        // Saved there, it stands there after the next load.
        SaveDataUtils.ClearAll();
        Load();
        Assert.Equal(axis, Only(1)._relaAxis);
    }

    [Fact]
    public void APlacedMotorTappedIsSelectedAndLetGoWhenBuildingsAreShown()
    {
        EnterAsNewPlayer();
        GearUpTheCentre();
        GameObject motor = Data.GetGearSpecialDataByIndex(Data.GetAllMotor()[0])._relaObj;

        Tap(motor.transform.position);
        Assert.Same(motor, GearHelpManager.Instance._select);
        Assert.True(Operate._delBtn.activeSelf);
        Program.FindButton("SwitchBuild").onClick.Invoke();
        Assert.Null(GearHelpManager.Instance._select);
        Assert.False(Operate._delBtn.activeSelf);
    }

    [Fact]
    public void AMotorDropAndADeleteSaveTheScoreThatTheyLeave()
    {
        GameObject axle = EnterAsNewPlayer();
        Drag("1", axle.transform.position);
        GameObject big = GearUpTheCentre();
        Assert.Contains("\"parkData\":\"1_100_", PlayerPrefs.GetString("ExploreData"));

        Tap(big.transform.position);
        Program.FindButton("Buttons/DelGear").onClick.Invoke();
        Assert.Contains("\"parkData\":\"1_0_", PlayerPrefs.GetString("ExploreData"));

        // A motored gear chained to the centre turns the windmill again; deleting the chain stops it.
        Drag("TwelveGear", new Vector3(-20, ExploreCameraControl.Instance.GetCurrentLayerParent().transform.position.y, 0));
        GameObject other = Data.GetGearAxisDataByIndex(Data.GetAllGearAxis()[2])._relaAxisGo;
        Drag("Motor", other.transform.position);
        Program.FindButton("GearPanel/DrawChain").onClick.Invoke();
        Program.Frames(30);
        GameObject driven = Data.GetGearWheelDataByIndex(Data.GetAllGearWheel()[2])._relaWheelGo;
        DrawChain(Data.GetGearWheelDataByIndex(Data.GetAllGearWheel()[0])._relaWheelGo, driven);
        Assert.Contains("\"parkData\":\"1_50_", PlayerPrefs.GetString("ExploreData"));
        Tap(driven.transform.position);
        Program.FindButton("Buttons/DelChain").onClick.Invoke();
        Assert.Contains("\"parkData\":\"1_0_", PlayerPrefs.GetString("ExploreData"));
    }

    [Fact]
    public void TheBuildAndDecorateTabsTurnEachOtherOffAndTheShownTabStaysThroughGearMode()
    {
        EnterAsNewPlayer();
        Toggle build = Operate._selectBuildTog, decorate = Operate._selectDecorateTog;
        decorate.isOn = true;
        Assert.False(build.isOn);
        Assert.True(Operate._decorateView.activeSelf);
        build.isOn = true;
        // A click on the tab that is on leaves it on.
        build.isOn = false;
        Assert.True(build.isOn);
        Assert.False(decorate.isOn);

        Program.FindButton("SwitchGear").onClick.Invoke();
        Program.FindButton("SwitchBuild").onClick.Invoke();
        Assert.True(Operate._buildView.activeSelf);
        Assert.False(Operate._decorateView.activeSelf);
    }

    [Fact]
    public void DrawChainSwapsTheBarForItsCancelWhichBringsTheGearsBack()
    {
        EnterAsNewPlayer();
        Program.FindButton("SwitchGear").onClick.Invoke();

        Program.FindButton("GearPanel/DrawChain").onClick.Invoke();
        Program.Frames(30);
        Assert.True(GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.DrawChain));
        Assert.False(Operate._bottomBar.gameObject.activeSelf);
        Assert.False(Operate._returnBtn.activeSelf);
        Assert.Equal(Vector2.zero, Operate._cancelDrawChainBtn.GetComponent<RectTransform>().anchoredPosition);

        Program.FindButton("CancelDrawChain").onClick.Invoke();
        Program.Frames(30);
        Assert.True(GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.OperateGear));
        Assert.True(Operate._bottomBar.gameObject.activeSelf);
        Assert.True(Operate._returnBtn.activeSelf);
    }

    /// <summary>
    /// In draw-chain mode, draws from gear a round gear b: the finger leaves a on one side, and the chain's
    /// end, drawn a tenth of the screen above the finger, comes onto b's rim on that side, round b's far
    /// side and, when closed, back onto a's rim on the other side.
    /// </summary>
    static void DrawChain(GameObject a, GameObject b, bool closed = true)
    {
        Vector2 from = Camera.main.WorldToScreenPoint(a.transform.position);
        Vector2 to = Camera.main.WorldToScreenPoint(b.transform.position);
        // One unit of the layer on the screen, along the line between the gears and across it.
        float unit = (to - from).magnitude / (Data.GetGearWheelDataByGameObject(b)._gearPos - Data.GetGearWheelDataByGameObject(a)._gearPos).magnitude;
        Vector2 along = (to - from) * (unit / (to - from).magnitude);
        Vector2 across = new Vector2(-along.y, along.x);
        Vector2 up = new Vector2(0, Screen.height * 0.1f);
        Vector2[] round = { to + across * 1.6f - up, to + along * 2 - up, to - across * 1.6f - up, from - across * 1.6f - up };
        Program.Drag(null, 0, from, from + across * 2.8f, 0, 5, closed ? round : new[] { round[0] });
    }

    [Fact]
    public void AChainRoundTheWindmillsGearAndAMotoredOneTurnsItAndStaysAfterALoadALooseOneIsRefused()
    {
        GameObject axle = EnterAsNewPlayer();
        Drag("1", axle.transform.position);
        Program.FindButton("SwitchGear").onClick.Invoke();
        float layerY = ExploreCameraControl.Instance.GetCurrentLayerParent().transform.position.y;
        Drag("TwelveGear", new Vector3(20, layerY, 0));
        GameObject other = Data.GetGearAxisDataByIndex(Data.GetAllGearAxis()[1])._relaAxisGo;
        Drag("Motor", other.transform.position);
        GameObject centre = Data.GetGearWheelDataByIndex(Data.GetAllGearWheel()[0])._relaWheelGo;
        GameObject driven = Data.GetGearWheelDataByIndex(Data.GetAllGearWheel()[1])._relaWheelGo;
        Assert.Equal(0f, GearModuleManager.GetSpeedByGameObject(axle)._floatVal);
        Program.FindButton("GearPanel/DrawChain").onClick.Invoke();
        Program.Frames(30);

        // Let go before it comes back round: no chain, and the mode stays for another go.
        DrawChain(centre, driven, false);
        Assert.Equal(0, Data.GetGearChainCount());
        Assert.True(GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.DrawChain));
        // Nor does a tap on the gear that the let-go chain reached end the mode.
        Vector2 at = Camera.main.WorldToScreenPoint(driven.transform.position);
        Program.Drag(null, 0, at, at, 0, 0);
        Program.Frames(30);
        Assert.True(GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.DrawChain));

        DrawChain(centre, driven);
        Assert.Equal(1, Data.GetGearChainCount());
        Assert.True(GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.OperateGear));
        // The chain turns the windmill's axle as fast as the motor's, the same way.
        float motor = GearModuleManager.GetSpeedByGameObject(other)._floatVal;
        Assert.NotEqual(0f, motor);
        Assert.Equal(motor, GearModuleManager.GetSpeedByGameObject(axle)._floatVal, 3);
        Assert.Equal(50, Data.Score);
        SaveDataUtils.ClearAll();
        Load();
        Assert.Equal(1, Data.GetGearChainCount());
        Assert.Equal(50, Data.Score);
    }

    static Transform CameraParent
    {
        get { return Camera.main.transform.parent; }
    }

    [Fact]
    public void SwipesTurnAndTiltTheCameraARightDragPansItAndTheWheelZooms()
    {
        EnterAsNewPlayer();
        float pitch = Camera.main.transform.localEulerAngles.x;

        Program.Drag(null, 0, new Vector2(900, 500), new Vector2(1100, 500), 0, 10);
        float yaw = CameraParent.eulerAngles.y;
        Assert.InRange(yaw, 300f, 359f);
        Assert.Equal(pitch, Camera.main.transform.localEulerAngles.x, 3);

        Program.Drag(null, 0, new Vector2(900, 300), new Vector2(900, 500), 0, 10);
        Assert.InRange(Camera.main.transform.localEulerAngles.x, 1f, pitch - 10);
        Assert.Equal(yaw, CameraParent.eulerAngles.y, 3);

        Vector3 at = CameraParent.position;
        Program.Drag(null, 1, new Vector2(640, 500), new Vector2(740, 500), 0, 10);
        Assert.NotEqual(at.x, CameraParent.position.x, 1);
        Assert.Equal(yaw, CameraParent.eulerAngles.y, 3);

        float size = Camera.main.orthographicSize;
        Input.SetMouseScroll(1);
        Program.Frames(1);
        Assert.Equal(size - ExploreConstantData.Instance.CameraZoomSpeed, Camera.main.orthographicSize, 3);
    }

    [Fact]
    public void HeldCameraButtonsTurnAndTiltTheCamera()
    {
        EnterAsNewPlayer();
        float pitch = Camera.main.transform.localEulerAngles.x;
        Transform buttons = Operate.transform.Find("RotateCamera");

        // A second's hold turns the camera by the button speed, to its left.
        Program.Drag(buttons.Find("Left").gameObject, 0, new Vector2(40, 400), new Vector2(40, 400), 30, 0);
        Assert.Equal(ExploreConstantData.Instance.CameraButtonRotateSpeed, CameraParent.eulerAngles.y, 0);
        Program.Drag(buttons.Find("Down").gameObject, 0, new Vector2(40, 300), new Vector2(40, 300), 30, 0);
        Assert.True(Camera.main.transform.localEulerAngles.x < pitch - 5);
        // Let go, swipes turn it again.
        Program.Drag(null, 0, new Vector2(900, 500), new Vector2(1100, 500), 0, 10);
        Assert.NotEqual(ExploreConstantData.Instance.CameraButtonRotateSpeed, CameraParent.eulerAngles.y, 0);
    }

    [Fact]
    public void AGearHeldOverAnAxleFocusesTheCameraThereAndGoesOnTheLayerUnderTheFinger()
    {
        GameObject axle = EnterAsNewPlayer();
        Program.FindButton("SwitchGear").onClick.Invoke();
        Vector3 from = Camera.main.transform.position;
        GameObject button = Program.Find<ExploreDragGearBtn>("Content/TwelveGear").gameObject;

        // For four seconds the finger creeps up along the axle: held over it, the camera comes close, and
        // the finger's height picks the top layer.
        Program.Drag(button, 0, new Vector2(640, 40), new Vector2(640, 200), 0, 120);
        Assert.Equal(2, Data.GetAllGearWheel().Count);
        GearData.GearWheelData put = Data.GetGearWheelDataByIndex(Data.GetAllGearWheel()[1]);
        Assert.Equal(6, put._layer);
        Assert.Equal(Data.GetGearAxisIndexByGameObject(axle), put._relaAxis);
        // Let go, the camera goes back to where it was.
        Program.Frames(30);
        Assert.InRange((Camera.main.transform.position - from).magnitude, 0f, 1f);
    }

    [Fact]
    public void AGearLetGoWhileTheCameraIsStillOnItsWayToTheAxleBringsTheCameraBack()
    {
        EnterAsNewPlayer();
        Program.FindButton("SwitchGear").onClick.Invoke();
        Vector3 from = Camera.main.transform.position;
        GameObject button = Program.Find<ExploreDragGearBtn>("Content/TwelveGear").gameObject;
        StringWriter log = new StringWriter();
        Console.SetOut(log);

        Program.Drag(button, 0, new Vector2(640, 40), new Vector2(640, 200), 0, 80);
        Program.Frames(30);
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.InRange((Camera.main.transform.position - from).magnitude, 0f, 1f);
        Assert.Equal(ExploreConstantData.Instance.GetDefaultCameraSize(), Camera.main.orthographicSize, 3);
    }

    [Fact]
    public void TheLayerButtonsStepThroughTheThreeLayersAndStopAtTheEnds()
    {
        EnterAsNewPlayer();
        Program.FindButton("SwitchGear").onClick.Invoke();
        Program.Frames(1);
        ICameraOperateBase camera = GearHelpManager.Instance.CameraOperateBase;
        Assert.Equal(2, camera.GetCurrentLayerIndex());

        Program.FindButton("Layer/Up").onClick.Invoke();
        Assert.Equal(2, camera.GetCurrentLayerIndex());
        Program.FindButton("Layer/Down").onClick.Invoke();
        Assert.Equal(4, camera.GetCurrentLayerIndex());
        Assert.True(Operate._upLayerBtn.transform.parent.Find("Show/1").gameObject.activeSelf);
        Program.FindButton("Layer/Down").onClick.Invoke();
        Program.FindButton("Layer/Down").onClick.Invoke();
        Assert.Equal(6, camera.GetCurrentLayerIndex());
        Program.FindButton("Layer/Up").onClick.Invoke();
        Assert.Equal(4, camera.GetCurrentLayerIndex());
    }

    [Fact]
    public void WithDebugOnTheEditorGrantsItemsAndSavesTheParkToFilesOneOfWhichLoadsBack()
    {
        DebugConfigController.Instance._Debug = true;
        try
        {
            GameObject axle = EnterAsNewPlayer();
            string folder = Path.Combine(Application.persistentDataPath, "Explore");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Program.Find<InputField>("Buttons/Id").text = "1";
            Program.Find<InputField>("Buttons/Count").text = "2";
            Program.FindButton("Buttons/AddItem").onClick.Invoke();
            Assert.Equal(3, Data.GetBuildCount(1));
            Drag("1", axle.transform.position);
            string park = GearHelpManager.Instance.GearDataBase.SaveAsJson();

            // The quick export makes the folder that it writes into.
            Program.FindButton("ExploreEditorNode/Buttons/ExportTxt").onClick.Invoke();
            Assert.Single(Directory.GetFiles(folder));

            Program.FindButton("Buttons/SaveFile").onClick.Invoke();
            Program.Frames(1);
            Program.FindButton("SavePanel/Grid/Slot(Clone)").onClick.Invoke();
            Program.Find<InputField>("InputNamePanel/Name").text = "park";
            Program.FindButton("InputNamePanel/OK").onClick.Invoke();
            Assert.Equal(park, File.ReadAllText(Path.Combine(folder, "park.txt")));

            Program.FindButton("Buttons/LoadFile").onClick.Invoke();
            Program.Frames(1);
            Transform slot = Array.Find(Program.Find<Transform>("LoadPanel/Grid").GetComponentsInChildren<Text>(), t => t.text == "park.txt").transform.parent;
            Page page = PageManager.Instance.CurrentPage;
            slot.GetComponent<Button>().onClick.Invoke();
            Program.Frames(5);
            Assert.NotSame(page, PageManager.Instance.CurrentPage);
            Assert.Equal(ExploreManager.ExploreMode.Other, ExploreManager.Instance.Mode);
            Assert.Equal(Vector3.zero, Data.GetGearAxisDataByIndex(Only(1)._relaAxis)._axisPos);
        }
        finally
        {
            DebugConfigController.Instance._Debug = false;
        }
    }

    /// <summary>
    /// The lesson's pointer when it is shown, or null.
    /// </summary>
    static Transform Pointer()
    {
        foreach (Transform t in TutorialUIManager.Instance.SwitchTransform)
        {
            if (t.gameObject.activeSelf && t.GetComponent<Image>() != null && t.GetComponent<Image>().color.a > 0)
                return t;
        }
        return null;
    }

    [Fact]
    public void TheFirstLessonPointsAtTheWindmillAgainAfterAMissAndEndsWithItOnTheAxle()
    {
        GameObject axle = EnterAsNewPlayer();
        Assert.NotNull(Pointer());

        Drag("1", Ground(10, 10));
        Assert.Null(Only(1));
        Assert.NotNull(Pointer());
        Assert.Equal(0, Data.TutorialStep);

        Drag("1", axle.transform.position);
        Assert.NotNull(Only(1));
        Assert.Null(Pointer());
        Assert.Equal(1, Data.TutorialStep);
        Assert.Null(TutorialManager.Instance.GetCurrentScript());
    }

    [Fact]
    public void TheSecondLessonAfterTheLevelUpTakesAGearOnlyInTheNewAreaThenAChainAndLeavesTheParkAlone()
    {
        GameObject axle = EnterAsNewPlayer();
        Drag("1", axle.transform.position);
        GearUpTheCentre();
        Program.FindButton("SwitchBuild").onClick.Invoke();
        Program.FindButton("TopPanel/LevelUp").onClick.Invoke();
        Program.Frames(90);
        Program.FindButton("goOn").onClick.Invoke();
        Program.Frames(2);
        // The park is cleared down to the centre gear, and the lesson points at the twelve gear.
        Assert.Single(Data.GetAllGearWheel());
        Assert.Null(Only(1));
        Assert.NotNull(Pointer());
        Program.FindButton("SwitchGear").onClick.Invoke();
        float layerY = ExploreCameraControl.Instance.GetCurrentLayerParent().transform.position.y;

        // Short of the new ring, the gear is taken away and the lesson points again.
        Drag("TwelveGear", new Vector3(0, layerY, -20));
        Assert.Single(Data.GetAllGearWheel());
        Assert.NotNull(Pointer());

        Drag("TwelveGear", new Vector3(32, layerY, 32));
        Assert.Equal(2, Data.GetAllGearWheel().Count);
        Assert.Null(Pointer());
        // Now the lesson waits for a chain, which ends it.
        Assert.Equal(1, Data.TutorialStep);
        Assert.NotNull(Operate._drawChainSucceed);
        Program.FindButton("GearPanel/DrawChain").onClick.Invoke();
        Program.Frames(30);
        DrawChain(Data.GetGearWheelDataByIndex(Data.GetAllGearWheel()[0])._relaWheelGo, Data.GetGearWheelDataByIndex(Data.GetAllGearWheel()[1])._relaWheelGo);
        Program.Frames(1);
        Assert.Equal(2, Data.TutorialStep);
        Assert.Null(TutorialManager.Instance.GetCurrentScript());

        // Entered again, the park keeps its gears and chain.
        SaveDataUtils.ClearAll();
        Load();
        Program.FindButton("BtnEnter").onClick.Invoke();
        Program.Frames(2);
        Assert.Equal(2, Data.GetAllGearWheel().Count);
        Assert.Equal(1, Data.GetGearChainCount());
        Assert.Null(TutorialManager.Instance.GetCurrentScript());
    }

    [Fact]
    public void ALessonEndingOnAPutGearEndsOnceTheGearIsOnItsAxleAndSavesTheStep()
    {
        // The second lesson as it shipped before: one step that waits for a gear put on a new axle.
        string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Tutorial", "Test");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "PutGear.json"), "{\"steps\":[{\"event\":{\"type\":\"ExplorePutGearEvent\"}}]}");
        GameObject axle = EnterAsNewPlayer();
        Drag("1", axle.transform.position);
        TutorialManager.Instance.StartTutorial("Test/PutGear", ExploreManager.Instance.FinishTutorialAction);
        Program.FindButton("SwitchGear").onClick.Invoke();
        float layerY = ExploreCameraControl.Instance.GetCurrentLayerParent().transform.position.y;

        Drag("TwentyFourGear", new Vector3(20, layerY, 0));
        Assert.Equal(2, Data.TutorialStep);
        int put = Data.GetAllGearWheel()[1];
        Assert.Contains(put, Data.GetGearAxisDataByIndex(Data.GetGearWheelDataByIndex(put)._relaAxis)._relaWheelList);
        Assert.Contains("\"parkData\":\"1_0_1_2_", PlayerPrefs.GetString("ExploreData"));
    }

    [Fact]
    public void GroundRefusesWhatLiesOffAnAxleOverlapsOrLeavesTheOpenRingAndBuildingsClearDecorations()
    {
        GameObject axle = EnterAsNewPlayer();
        Operate._selectDecorateTog.isOn = true;

        Drag("2", Ground(2.5f, 0));
        Vector3 tree = Only(2)._obj.transform.position;
        Drag("2", Ground(3f, 0.5f));
        Assert.Equal(LocalizationConfig.Instance.GetStringById(30101), Tip());
        Drag("2", Ground(29.5f, 0));
        Assert.Equal(LocalizationConfig.Instance.GetStringById(30102), Tip());
        Assert.Equal(tree, Only(2)._obj.transform.position);

        Operate._selectBuildTog.isOn = true;
        Drag("1", Ground(10, 10));
        Assert.Equal(LocalizationConfig.Instance.GetStringById(30100), Tip());
        Assert.Null(Only(1));

        // A building may stand over a decoration, which it then clears away.
        Drag("1", axle.transform.position);
        Assert.NotNull(Only(1));
        Assert.Null(Only(2));
    }

    [Fact]
    public void AVisitedParkShowsItsOwnLayoutWithoutTouchingTheSaveAndReturnBringsTheOwnParkBack()
    {
        GameObject axle = EnterAsNewPlayer();
        Drag("1", axle.transform.position);
        string own = PlayerPrefs.GetString("ExploreData");

        // What a shared park's entry in the works list hands the page.
        ExplorePage.Instance.ShowOtherExplore("{\"buildData\":\"4_2_(5,0,0)_(0,0,0,1)_0|9_2_(-5,0,0)_(0,0,0,1)_0\",\"parkData\":\"3_250_3_2_\"}");
        Program.Frames(2);
        Assert.Equal(ExploreManager.ExploreMode.Other, ExploreManager.Instance.Mode);
        Assert.Null(Only(1));
        Assert.Equal(2, Data.GetBuildDataDic().Count);
        Assert.Equal("3", Operate._levelText.text);
        Assert.Equal(1f, GameObject.Find("CL_EXP_LeveUp").transform.Find("3").localPosition.y);
        Assert.False(Operate._delBuildBtn.activeSelf);
        Data.Save();
        Assert.Equal(own, PlayerPrefs.GetString("ExploreData"));

        Program.FindButton("Buttons/Return").onClick.Invoke();
        Program.FindButton("PromptNode/OK").onClick.Invoke();
        Program.Frames(2);
        Assert.Equal(ExploreManager.ExploreMode.Own, ExploreManager.Instance.Mode);
        Assert.Equal(Vector3.zero, Data.GetGearAxisDataByIndex(Only(1)._relaAxis)._axisPos);
        Assert.Null(Only(2));
        Assert.Equal(1, Data.Level);
        Assert.Equal(-1f, GameObject.Find("CL_EXP_LeveUp").transform.Find("3").localPosition.y);
        Assert.Equal(own, PlayerPrefs.GetString("ExploreData"));
    }

    [Fact]
    public void LeavingTheParkSharesItWithItsScoreAndAnotherPlayersVisitAndLikeReachTheServer()
    {
        GameObject axle = EnterAsNewPlayer(phone: "13800000001");
        Drag("1", axle.transform.position);
        GearUpTheCentre();
        string park = GearHelpManager.Instance.GearDataBase.SaveAsJson();
        Program.FindButton("Buttons/Return").onClick.Invoke();
        Program.FindButton("PromptNode/OK").onClick.Invoke();
        JsonData works = null;
        HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_GetWorks, (d, success, data, p) => works = data["works"]);
        Engine.Until(() => works != null);
        Assert.Equal(park, works[0]["data"].ToString());
        Assert.Equal(100, (int)works[0]["score"]);

        // Another player finds it in the start screen's list, visits it and likes it.
        Open("13800000002");
        Engine.Until(() => Program.FindButton("Works/Item(Clone)") != null);
        Program.FindButton("Works/Item(Clone)").onClick.Invoke();
        Program.Frames(2);
        Assert.Equal(ExploreManager.ExploreMode.Other, ExploreManager.Instance.Mode);
        Assert.NotNull(Only(1));
        Assert.Equal("100", Operate._scoreText.text);
        Text likes = Operate._likeUserPanel.transform.Find("Text").GetComponent<Text>();
        Assert.Equal("0", likes.text);
        Program.FindButton("LikeUser/icon").onClick.Invoke();
        Engine.Until(() => likes.text == "1");

        // Its owner sees the like on the start screen.
        Open("13800000001");
        Engine.Until(() => Program.Find<Text>("ExploreLikeNode/LikeCount").text == "1");
    }
}
