/*
 * Plays through the board in the Module scene: the ball walking from square to square, tapping
 * squares, the pages and video that squares open, the score in the title and board progress that
 * must survive a reload. Open builds a clean program, lets an optional setUp write progress into
 * ModuleLocalData before start, captures console output and presses StartGame, then returns the
 * live data so tests can watch it change. Squares are found by id under the database's Grid node,
 * and taps and swipes go through Program.Drag at a square's screen point. Most scene tests end by
 * checking that no exception reached the log.
 */
using System;
using System.IO;
using Miroza.SaveData;
using Miroza.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using Xunit;

[Collection("Engine")]
public class ModuleTests
{
    /// <summary>
    /// The log is static and shared by every test, so Open clears it each time to keep the
    /// Exception checks to the current run.
    /// </summary>
    static readonly StringWriter _log = new StringWriter();

    /// <summary>
    /// A fresh engine (or, with restart, a fresh program over the saved progress) and the statics a fresh
    /// program starts with, the board saved by setUp (if any), then the start and StartGame into the Module scene.
    /// </summary>
    internal static ModuleLocalData Open(Action<ModuleLocalData> setUp = null, bool restart = false)
    {
        // setUp runs after Fresh and before Program.Start, so the progress it writes is what the
        // scene loads.
        Fresh(restart);
        if (setUp != null)
            setUp(ModuleLocalData.Instance);
        Console.SetOut(_log);
        _log.GetStringBuilder().Clear();
        Program.Start();
        Program.Frames(10);
        // Thirty frames after StartGame let the Module scene load and its enter animation end
        // before the board is inspected.
        Program.FindButton("StartGame").onClick.Invoke();
        Program.Frames(30);
        return ModuleLocalData.Instance;
    }

    static void Fresh(bool restart = false)
    {
        // With restart, only the player and cached save data are reset, so progress saved earlier
        // is still found; otherwise Engine.Reset starts from nothing.
        if (restart)
        {
            Player.Reset();
            SaveDataUtils.ClearAll();
        }
        else
            Engine.Reset();
        // Objects that Engine.Reset dropped got no OnDestroy, so their static subscriptions stay.
        ModuleInfo.isOpenedApplication = false;
        ModuleInfo.ResetOnceItem();
        ModuleController.SetExtraArtCallback = null;
        ModuleController.StartModuleCallback = null;
        ModuleController.BeginTipBallMoveCallback = null;
        ModuleController.TipBallMoveDoneCallback = null;
        ModuleCameraAnimation.m_StartCameraCallback = null;
        ModuleCameraAnimation.m_EndEnterAnimationCallback = null;
        // The explore hooks are cleared so that values set by the score test cannot leak into
        // later tests.
        ExploreDataUtils.InitHasGotTodayPropFunc(null);
        ExploreDataUtils.InitExploreGetDataFunc(null, null);
        // What ModuleCalculateScore's [RuntimeInitializeOnLoadMethod] binds at a program's start.
        ModuleLocalData.Instance.CalcScoreAction = ModuleCalculateScore.CalcScore;
    }

    static void Click(string path, int frames)
    {
        Program.FindButton(path).onClick.Invoke();
        Program.Frames(frames);
    }

    static bool Shown(string path)
    {
        return Program.FindButton(path) != null;
    }

    internal static Transform Square(int id)
    {
        // Square objects are named by their step point id under the Grid child.
        return ModuleDataBase.Instance.transform.Find("Grid/" + id);
    }

    [Fact]
    public void WalkFromStartStopsOnPlaySquareAndItsReadyNodeStartsTheLevel()
    {
        ModuleLocalData data = Open();
        // A new board starts on step 1, with Walk offered and neither Enter nor a ready node
        // shown.
        Assert.Equal(1, data.Step);
        Assert.True(Shown("Other/Walk"));
        Assert.False(Shown("Other/Enter"));
        Assert.False(Shown("GetReady/Start"));

        // A hundred and fifty frames cover the walk; the ball stops at square 2, the first Play
        // square, which becomes Ready while square 3 stays Unpass.
        Click("Other/Walk", 150);
        Assert.Equal(2, data.Step);
        Assert.Equal(StepPointState.Ready, data.GetStepPointState(2));
        Assert.Equal(StepPointState.Unpass, data.GetStepPointState(3));
        // The ball's x must match square 2's to three decimal places.
        Assert.Equal(Square(2).position.x, ModuleController.Instance.tipBall.transform.position.x, 3);
        Assert.True(Shown("GetReady/Start"));
        Assert.True(Shown("Other/Enter"));
        Assert.Equal("0", ModulePage.Instance.ModuleTitleNode._score.text);

        // Closing the ready node leaves square 2 Ready, and Enter shows the node again.
        Click("GetReady/Close", 60);
        Assert.False(Shown("GetReady/Start"));
        Click("Other/Enter", 1);
        Assert.True(Shown("GetReady/Start"));
        Click("GetReady/Start", 2);
        // Start stores the level's param in ModuleInfo and loads the Play scene.
        Assert.Equal("1", ModuleInfo.GetLevelItem().param);
        Assert.Equal("Play", SceneManager.GetActiveScene().name);
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    static string Look(int id, string part)
    {
        // A square's state is read from the names of the materials its children render with.
        return Square(id).Find(part).GetComponent<MeshRenderer>().sharedMaterial.name;
    }

    [Fact]
    public void SquaresShowTheirStateAndAPassedSquareShowsNoStars()
    {
        ModuleLocalData data = Open(d => d.MoveStep(3));
        Assert.Equal("PlayMaterial", Look(2, "body"));
        // Square 2 was only passed, so its texture and all three of its stars stay hidden.
        Assert.False(Square(2).Find("Texture").gameObject.activeSelf);
        Assert.Equal("PlayMaterial", Look(3, "body"));
        Assert.Equal("WikiMaterial", Look(4, "body"));
        Assert.Equal("WikiTexture", Look(4, "Texture"));
        Assert.Equal("PlayMaterial", Look(5, "body"));
        Assert.Equal("UnpassTexture", Look(5, "Texture"));
        for (int i = 0; i < 3; i++)
            Assert.False(Square(2).Find("BlackStar" + i).gameObject.activeSelf);
        // The board tutorial App/APP is not shipped: the end of the enter animation marks it finished.
        Assert.True(data.IsFinishTutorial);
    }

    static void Tap(int id, int frames)
    {
        // A tap is a drag that starts and ends at the square's screen point; the swipe below
        // instead moves 100 pixels.
        Vector2 at = Camera.main.WorldToScreenPoint(Square(id).position);
        Program.Drag(null, 0, at, at, 0, 0);
        Program.Frames(frames);
    }

    static bool Current(int id)
    {
        // CurrentEffect marks the square entered last: tapping square 4 takes it away from square
        // 2.
        return Square(id).Find("CurrentEffect").gameObject.activeSelf;
    }

    [Fact]
    public void TappingAPassedOrFinishedSquareShakesItAndRunsItAgainWithTheCurrentEffect()
    {
        ModuleLocalData data = Open(d => d.MoveStep(3));
        // Square 5 is Unpass, so the tap is ignored and no item is selected.
        Tap(5, 30);
        Assert.Equal(0, ModuleCameraAnimation.Instance.CurrentClickItem.id);

        // With zero frames the shake is caught while square 2 is below y = 0; ten frames later it
        // is back at 0.
        Tap(2, 0);
        Assert.True(Square(2).position.y < 0);
        Program.Frames(10);
        Assert.Equal(0, Square(2).position.y);
        Assert.True(Shown("GetReady/Start"));
        Assert.Equal(2, ModuleCameraAnimation.Instance.CurrentClickItem.id);
        Assert.True(Current(2));
        Click("GetReady/Close", 60);

        // A swipe over a square is no tap; a tapped Wiki square opens its page and takes the effect.
        Vector2 at = Camera.main.WorldToScreenPoint(Square(4).position);
        Program.Drag(null, 0, at, at + new Vector2(100, 0), 0, 3);
        Program.Frames(30);
        // After the swipe the board page is still current, so no page opened.
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);
        Tap(4, 30);
        Assert.IsType<BaiKeExaminationHomePage>(PageManager.Instance.CurrentPage);
        Assert.Equal(StepPointState.Finish, data.GetStepPointState(4));
        Assert.True(Current(4));
        Assert.False(Current(2));
        // Under a page the board takes no taps.
        Tap(2, 30);
        Assert.Equal(4, ModuleCameraAnimation.Instance.CurrentClickItem.id);
        // Once the page is closed, square 4 takes taps again and reopens its page.
        Click("BaiKeExaminationHomePage/Close", 30);
        Tap(4, 30);
        Assert.IsType<BaiKeExaminationHomePage>(PageManager.Instance.CurrentPage);
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    [Fact]
    public void TheClassSquarePlaysItsVideoWithTouchOffUntilItEndsAndFinishesWithItsScore()
    {
        ModuleLocalData data = Open(d => d.MoveStep(4));
        // From step 4 the walk reaches class square 6, which is Finish at once and plays its clip.
        Click("Other/Walk", 150);
        VideoPlayer video = UnityEngine.Object.FindObjectOfType<VideoPlayer>();
        Assert.Equal(6, data.Step);
        Assert.Equal("Video/Class1.mp4", video.url);
        Assert.True(video.isPlaying);
        // Touch is off while the video plays, so tapping square 4 opens nothing and the score
        // still reads 0.
        Assert.False(ModuleCameraAnimation.Instance.isEnableTouch);
        Assert.Equal(StepPointState.Finish, data.GetStepPointState(6));
        Tap(4, 10);
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);
        Assert.Equal("0", ModulePage.Instance.ModuleTitleNode._score.text);

        // Fifty frames let the clip end: touch comes back and the score takes the square's 5
        // points.
        Program.Frames(50);
        Assert.False(video.isPlaying);
        Assert.True(ModuleCameraAnimation.Instance.isEnableTouch);
        Assert.Equal("5", ModulePage.Instance.ModuleTitleNode._score.text);
        // Tapped, the finished square plays its video again.
        Tap(6, 10);
        Assert.True(video.isPlaying);
        Assert.True(Current(6));
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    [Fact]
    public void BoardStatesOnlyMoveForwardAndProgressSurvivesAReload()
    {
        // This test works on ModuleLocalData alone, with no scene started.
        Fresh();
        ModuleLocalData data = ModuleLocalData.Instance;
        StepPointConfigItem play = StepPointConfig.Instance.Get(2);
        data.MoveStep(1);
        data.ChangeStep(play, StepPointState.Ready);
        // States only move forward: Pass after Ready is ignored, and square 2 stays Ready.
        data.ChangeStep(play, StepPointState.Pass);
        Assert.Equal(StepPointState.Ready, data.GetStepPointState(2));
        Assert.False(data.IsItemFinish(play));
        // Play data for level 1, item "1", with rank 2 marks the Play square's item finished.
        data.UpdatePlayData(1, "1", 2, "r", true, play.belong);
        Assert.True(data.IsItemFinish(play));
        data.ShareNotes["QQ"] = 3;
        data.FinishModuleTutorial();
        // The two moves leave the ball on step 5 with squares 3 and 4 passed, and passing squares
        // alone does not finish the board.
        data.MoveStep(3);
        Assert.Equal(5, data.Step);
        Assert.Equal(StepPointState.Pass, data.GetStepPointState(3));
        Assert.False(data.IsFinish);

        // ClearAll forces a load from storage, and every value set above comes back in a new
        // object.
        SaveDataUtils.ClearAll();
        ModuleLocalData loaded = ModuleLocalData.Instance;
        Assert.NotSame(data, loaded);
        Assert.Equal(5, loaded.Step);
        Assert.Equal(StepPointState.Ready, loaded.GetStepPointState(2));
        Assert.Equal(StepPointState.Pass, loaded.GetStepPointState(4));
        Assert.Equal(2, loaded.GetPlayData[1]["1"].Rank);
        Assert.True(loaded.IsItemFinish(play));
        Assert.Equal(3, loaded.ShareNotes["QQ"]);
        Assert.True(loaded.IsFinishTutorial);
        // Three more steps from 5 land on step 33 and mark the board finished.
        loaded.MoveStep(3);
        Assert.Equal(33, loaded.Step);
        Assert.True(loaded.IsFinish);
    }

    [Fact]
    public void ScoreSumsFinishedSquaresSharesTodaysAnswersAndExplore()
    {
        Fresh();
        ModuleLocalData data = ModuleLocalData.Instance;
        // An empty board scores 0.
        Assert.Equal(0, (int)ModuleCalculateScore.CalcScore());
        data.ChangeStep(StepPointConfig.Instance.Get(2), StepPointState.Finish);
        // Square 4 is only Ready and adds nothing to the score.
        data.ChangeStep(StepPointConfig.Instance.Get(4), StepPointState.Ready);
        data.ShareNotes["Wechat"] = 2;
        data.ShareNotes["QZone"] = 1;
        CompleteBaiKeExamination.Instance.CompleteQuestion("1", 5);
        ExploreDataUtils.InitExploreGetDataFunc(() => 7, null, () => 2);
        // square 2: 10; shares: 2 x 5 + 1 x 10; answer: 5; explore: 7 x 1 + 2 x 10
        Assert.Equal(62, (int)ModuleCalculateScore.CalcScore());
        // CalcScore also stores its total on the data, which FenlatixScore reads back as 62.
        Assert.Equal(62, (int)data.FenlatixScore);
        // The hooks are cleared so later tests score without explore data.
        ExploreDataUtils.InitExploreGetDataFunc(null, null);
    }

    [Fact]
    public void FinishedLevelLightsItsRankStarsAndWikiAndTestSquaresFinishThroughTheirPage()
    {
        // Play data with rank 2 for level 1 opens the board with square 2 Finish.
        ModuleLocalData data = Open(d =>
        {
            d.MoveStep(2);
            d.UpdatePlayData(1, "1", 2, "", true, 1);
        });
        Assert.Equal(StepPointState.Finish, data.GetStepPointState(2));
        for (int i = 0; i < 3; i++)
            Assert.Equal(i < 2, Square(2).Find("BlackStar" + i + "/YellowStar").gameObject.activeSelf);

        // From the free build's Play square to the Wiki square, whose page opens its entry.
        Click("Other/Walk", 150);
        Assert.Equal(4, data.Step);
        Assert.Equal(StepPointState.Pass, data.GetStepPointState(3));
        Assert.Equal(StepPointState.Finish, data.GetStepPointState(4));
        Assert.IsType<BaiKeExaminationHomePage>(PageManager.Instance.CurrentPage);
        // The page's entry text holds the title of entry "1" from the entry table.
        Assert.Contains(BaiKeEntryConfig.Instance.Get("1")._title, BaiKeExaminationHomePage.Instance._entryText.text);
        Click("BaiKeExaminationHomePage/Close", 30);
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);

        // A wrong answer leaves the Test square ready; answering both right finishes it.
        Click("Other/Walk", 150);
        // Option0 and then Option1 answer the two questions with the first one wrong, so the
        // square stays Ready and the page closes.
        Click("Option0", 1);
        Click("Option1", 30);
        Assert.Equal(StepPointState.Ready, data.GetStepPointState(5));
        Assert.IsType<ModulePage>(PageManager.Instance.CurrentPage);
        // Enter reopens the test, and Option1 twice answers both questions right.
        Click("Other/Enter", 1);
        Click("Option1", 1);
        Click("Option1", 30);
        Assert.Equal(StepPointState.Finish, data.GetStepPointState(5));
        // The title now shows 30 points for the squares finished so far.
        Assert.Equal("30", ModulePage.Instance.ModuleTitleNode._score.text);
        Assert.DoesNotContain("Exception", _log.ToString());
    }

    [Fact]
    public void WalkIntoTheExploreSquareFinishesItAndLoadsExploreAndAReloadKeepsTheBallThereAndTurnsItsGear()
    {
        ModuleLocalData data = Open(d => d.MoveStep(5));
        // Starting from step 5, 250 frames let the walk run all the way to step 33, finishing the
        // board and loading Explore.
        Click("Other/Walk", 250);
        Assert.True(data.IsFinish);
        Assert.Equal(33, data.Step);
        Assert.Equal(StepPointState.Finish, data.GetStepPointState(33));
        Assert.Equal("Explore", SceneManager.GetActiveScene().name);

        // The centre building's first part, once built, shows and turns with the Explore square's gear.
        data = Open(d =>
        {
            d.MoveStep(7);
            ModuleCenterBuildingSaveData.Instance.m_AlreadyDoneList.Add(1);
        });
        Transform gear = Square(33).Find("CenterBuilding/Zhongxin_01");
        float angle = gear.eulerAngles.z;
        Program.Frames(15);
        // The gear turns 30 degrees in 15 frames, checked to two decimal places.
        Assert.Equal(30f, gear.eulerAngles.z - angle, 2);
        // Opening the board at its end must not log the empty step.
        Assert.DoesNotContain("the empty step", _log.ToString());
        Assert.Equal(GameObject.Find("Terminal").transform.position, ModuleController.Instance.tipBall.transform.position);
        Assert.False(Shown("Other/Walk"));
        Assert.True(Shown("Other/Enter"));
        // Enter on the last square loads Explore again.
        Click("Other/Enter", 2);
        Assert.Equal("Explore", SceneManager.GetActiveScene().name);
    }
}
