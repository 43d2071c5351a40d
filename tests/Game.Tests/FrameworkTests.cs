/*
 * Exercises the game's shared services: config tables and localized texts, the audio manager's
 * looping and exclusive sound effects, the tutorial script runner with its mask overlay, save data
 * that must survive a reload, and the prompt dialog. Every test begins with Fresh, which ends any
 * running tutorial, resets the engine, drops cached save data, selects Chinese and writes the
 * two-step tutorial script under Resources so StartTutorial can find it as Test/TwoSteps. Time
 * moves only when a test calls Player.Step, so work deferred to a later frame shows up only after
 * a step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Miroza.Config;
using Miroza.SaveData;
using Miroza.Tutorial;
using Miroza.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests in the Engine collection share the engine's global singletons, and xUnit runs tests of one
/// collection one at a time rather than in parallel.
/// </summary>
[Collection("Engine")]
public class FrameworkTests
{
    // A script of two steps: wait for a failed gear drop under a mask, then for the general event.
    const string Script = "{\"steps\":[{\"event\":{\"type\":\"ExplorePutGearFailEvent\"},\"actions\":[{\"type\":\"MaskWaitTutorialAction\"}]}," +
        "{\"event\":{\"type\":\"RegisterGeneralTutorialEvent\"}}]}";

    /// <summary>
    /// StopTutorial runs before Engine.Reset so a script left running by an earlier test is ended
    /// first. ClearAll makes the next GetSaveData load from storage instead of returning a cached
    /// object. The script file is rewritten each time, and CreateDirectory does nothing when the
    /// folder already exists.
    /// </summary>
    static void Fresh()
    {
        TutorialManager.Instance.StopTutorial();
        Engine.Reset();
        SaveDataUtils.ClearAll();
        // The Chinese texts asserted below depend on this choice; the localization test switches
        // to English and back.
        LocalizationConfig.Instance.CurrentLanguage = Language.Chinese;
        string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Tutorial", "Test");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "TwoSteps.json"), Script);
    }

    /// <summary>
    /// A step with a MaskWaitTutorialAction adds one child under the switch node, so 1 means the
    /// first step is waiting and 0 means its mask is gone.
    /// </summary>
    static int MaskCount()
    {
        return TutorialUIManager.Instance.SwitchTransform.childCount;
    }

    [Fact]
    public void ConfigsLoadShippedDataThatSoundAndTextsRead()
    {
        Fresh();
        // Id 10018 and the key Gear are read from the shipped tables, so editing those tables
        // breaks these checks.
        Assert.Equal("齿", LocalizationConfig.Instance.GetStringById(10018));
        Assert.Equal(4, ConfigUtils.GetConfig<AudioConfig>().GetIdByKey("Gear"));

        AudioManager.Instance.PlaySfx("Jump");
        // Single throws unless exactly one audio source holds the Jump clip, so this also checks
        // that playing the sound gave it a single source.
        AudioSource jump = AudioManager.Instance.GetComponents<AudioSource>().Single(s => s.clip != null && s.clip.name == "Jump");
        Assert.True(jump.isPlaying);
        Assert.True(AudioManager.Instance.IsSfxPlaying);

        // A looping sound asked for again with _mutex plays on as it was; without, it restarts as asked.
        int machine = AudioConfig.Instance.GetIdByKey("Machine");
        AudioManager.Instance.PlaySfx(machine, true, true);
        // This call changes only the second flag and loop stays on; the call after it also clears
        // the third flag, and loop turns off.
        AudioManager.Instance.PlaySfx(machine, false, true);
        AudioSource source = AudioManager.Instance.GetComponents<AudioSource>().Single(s => s.clip != null && s.clip.name == "Machine");
        Assert.True(source.loop);
        AudioManager.Instance.PlaySfx(machine, false, false);
        Assert.False(source.loop);
        // StopSfx also stops the looping Machine sound, so IsSfxPlaying reports false.
        AudioManager.Instance.StopSfx();
        Assert.False(AudioManager.Instance.IsSfxPlaying);
    }

    [Fact]
    public void TutorialRunsStepsInOrderAndCallsBackAtItsEnd()
    {
        Fresh();
        int ended = 0;
        // StartTutorial returns true once the script is found, and the first step's mask is up
        // straight away.
        Assert.True(TutorialManager.Instance.StartTutorial("Test/TwoSteps", () => ended++));
        Assert.NotNull(TutorialManager.Instance.GetCurrentScript());
        Assert.Equal(1, MaskCount());
        // GeneralShoot is set only while the second step waits, so null here shows that later
        // steps are not armed ahead of time.
        Assert.Null(RegisterGeneralTutorialEvent.GeneralShoot);

        // Raising the failed-drop delegate completes the first step, but its mask and its
        // subscription are gone only after a frame has run.
        ExploreDragGearBtn._putFailEvent();
        Player.Step();
        Assert.Equal(0, MaskCount());
        Assert.Null(ExploreDragGearBtn._putFailEvent);
        // A click reported while no play tutorial runs is dropped.
        PlayTutorialManager.Instance.CompleteOneEvent(true);
        Assert.Equal(0, ended);

        // The script is over at once; its end callback runs on the next frame.
        RegisterGeneralTutorialEvent.GeneralShoot(false);
        Assert.Null(TutorialManager.Instance.GetCurrentScript());
        Assert.Equal(0, ended);
        // The count goes to 1 only after this step, which shows that the end callback is deferred
        // to the next frame.
        Player.Step();
        Assert.Equal(1, ended);
        // The second step has unsubscribed, so raising the general event again would reach
        // nothing.
        Assert.Null(RegisterGeneralTutorialEvent.GeneralShoot);
    }

    [Fact]
    public void StopTutorialCancelsTheRunningStepAndAMissingScriptStartsNothing()
    {
        Fresh();
        int ended = 0;
        TutorialManager.Instance.StartTutorial("Test/TwoSteps", () => ended++);
        // A missing script returns false and must leave the running one in place, as the NotNull
        // check confirms.
        Assert.False(TutorialManager.Instance.StartTutorial("Test/Missing", () => ended++));
        Assert.NotNull(TutorialManager.Instance.GetCurrentScript());

        // Stopping cancels the active step, removing its mask and its put-fail subscription, and
        // the end callback is not called, so a stop never counts as a finish.
        TutorialManager.Instance.StopTutorial();
        Player.Step();
        Assert.Null(TutorialManager.Instance.GetCurrentScript());
        Assert.Null(ExploreDragGearBtn._putFailEvent);
        Assert.Equal(0, MaskCount());
        Assert.Equal(0, ended);
    }

    [Fact]
    public void SaveDataWrittenBySaveReadsBackInAFreshLoad()
    {
        Fresh();
        // Added as 5 and then 2, the list reads back as 2, 5 after the reload.
        ModuleCenterBuildingSaveData.Instance.AddLevel(5);
        ModuleCenterBuildingSaveData.Instance.AddLevel(2);
        PlayerInfo info = SaveDataUtils.GetSaveData<PlayerInfo>();
        info.LoginPhone = "13800000000";
        // Only PlayerInfo is saved explicitly; the building list is read back below without any
        // Save call for it.
        SaveDataUtils.Save<PlayerInfo>();

        // ClearAll drops the cached instances, so the next GetSaveData builds a new object from
        // storage, as NotSame confirms.
        SaveDataUtils.ClearAll();
        Assert.NotSame(info, SaveDataUtils.GetSaveData<PlayerInfo>());
        Assert.Equal("13800000000", SaveDataUtils.GetSaveData<PlayerInfo>().LoginPhone);
        Assert.Equal(new List<int> { 2, 5 }, ModuleCenterBuildingSaveData.Instance.m_WaitingForAnimateLevelList);

        // LevelDone removes level 2 from the saved list: after another reload only 5 is left.
        ModuleCenterBuildingSaveData.Instance.LevelDone(2);
        SaveDataUtils.ClearAll();
        Assert.Equal(new List<int> { 5 }, ModuleCenterBuildingSaveData.Instance.m_WaitingForAnimateLevelList);
    }

    [Fact]
    public void PromptCallbackGetsTheButtonsResult()
    {
        Fresh();
        List<PromptManager.Result> results = new List<PromptManager.Result>();
        // Each pass opens a check prompt and presses one button; results gathers the Result values
        // in the order pressed.
        foreach (string button in new[] { "OK", "Cancel" })
        {
            PromptManager.Instance.MessageBox(PromptManager.Type.CheckTip, "?", results.Add);
            Transform prompt = GeneralUIManager.GetCanvas().transform.Find("PromptNode");
            Assert.Equal("?", prompt.Find("Text").GetComponent<Text>().text);
            prompt.Find(button).GetComponent<Button>().onClick.Invoke();
            // The prompt node is removed only after a frame has passed.
            Player.Step();
            Assert.Null(GeneralUIManager.GetCanvas().transform.Find("PromptNode"));
        }
        Assert.Equal(new[] { PromptManager.Result.OK, PromptManager.Result.Cancel }, results);

        // A floating tip shows no buttons and goes by itself.
        PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, "!");
        Transform tip = GeneralUIManager.GetCanvas().transform.Find("PromptNode");
        Assert.False(tip.Find("OK").gameObject.activeSelf);
        // Ninety frames are enough for the floating tip to remove itself with no input.
        Player.Step(90);
        Assert.Null(GeneralUIManager.GetCanvas().transform.Find("PromptNode"));
    }

    [Fact]
    public void TextsFormatTheirArgsInTheChosenLanguageAndAMissingArtIdGivesAnEmptyItem()
    {
        Fresh();
        // Id 3081 formats its argument into the text, so 12 shows up in both the Chinese and the
        // English result.
        Assert.Equal("超过了12位玩家", LocalizationConfig.Instance.GetStringById(3081, 12));
        LocalizationConfig.Instance.CurrentLanguage = Language.English;
        // The scene start loads the table again; the chosen language stays.
        ConfigUtils.LoadConfig(typeof(LocalizationConfig));
        Assert.Equal("Ahead of 12 players", LocalizationConfig.Instance.GetStringById(3081, 12));
        LocalizationConfig.Instance.CurrentLanguage = Language.Chinese;

        // An id that the art table lacks yields a default item whose id is 0, not a null that
        // would throw here.
        Assert.Equal(0, ConfigUtils.GetConfig<GearStepArtConfig>().Get(99).id);
    }
}
