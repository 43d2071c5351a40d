/*
 * Builds the level-select panel: one button per checkpoint, a free-build button and a language
 * toggle. A preset level loads its condition JSON, first task step, camera angle and engine speed,
 * turns auto-save off and closes the node. Free build loads the saved layout with the manual
 * rotation speed and auto-save on. If the module item carries a parameter, the panel stays hidden
 * and that level loads once gear data is available. CurrentLevel and _saveEnabled are static, so
 * other classes read the choice after the node has closed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;
using Miroza.UI;

public class PlaySelectLevelNode : Node
{
    /// <summary>
    /// 当前关卡
    /// </summary>
    public static Level CurrentLevel;

    /// <summary>
    /// 切换语言按钮，显示英文
    /// </summary>
    public GameObject _switchToEnglish;

    /// <summary>
    /// 切换语言按钮，显示中文
    /// </summary>
    public GameObject _switchToChinese;

    /// <summary>
    /// 滑动区域父节点
    /// </summary>
    public ScrollRect _parent;

    /// <summary>
    /// 关卡预设
    /// </summary>
    public GameObject _prefab;

    /// <summary>
    /// 是否自动保存
    /// </summary>
    public static bool _saveEnabled = true;

    public override void Init(params object[] args)
    {
        base.Init(args);
        //滑动区域子物体初始化
        for (int i = 1; i <= PlayConstantData.Instance._CheckPointCount; ++i)
        {
            GameObject go = Instantiate<GameObject>(_prefab);
            go.transform.SetParent(_parent.content);
            go.transform.localScale = Vector3.one;
            go.SetActive(true);
            string key = "level_" + i;
            go.name = key;
            go.GetComponentInChildren<Text>().text = i.ToString();

            // A per-iteration copy, so each delegate loads its own level rather than the loop's
            // final value.
            var level = i;
            UIUtils.RegisterButton(key, delegate ()
            {
                LoadLevelData(level);
            }, _parent.content);
        }
        //自由搭建全局按钮添加点击事件
        UIUtils.RegisterButton("Parent/free", delegate ()
        {
            LoadLocalData();
        }, transform);

        InitLanguate();
        UIUtils.RegisterButton(_switchToEnglish.name, delegate ()
        {
            SwitchLanguate();
        }, _switchToEnglish.transform.parent);
        UIUtils.RegisterButton(_switchToChinese.name, delegate ()
        {
            SwitchLanguate();
        }, _switchToChinese.transform.parent);

        //显示指定关卡
        string param = ModuleInfo.GetLevelItem().param;
        if (!string.IsNullOrEmpty(param))
        {
            // The parameter is read as a level number and loaded directly, skipping the selection
            // panel.
            int level = int.Parse(param);
            StartCoroutine(DelayLoadLevel(level));
        }
        else
        {
            // Without a parameter, the selection panel is shown so the player can choose.
            transform.FindChild("Parent").gameObject.SetActive(true);
        }
    }
    IEnumerator DelayLoadLevel(int level)
    {
        // Polls every frame until GearHelpManager has a data interface, which
        // GearPlayPage.DelayOpen passes in one frame after the page opens.
        while (GearHelpManager.Instance.GearDataBase == null)
        {
            yield return null;
        }
        LoadLevelData(level);
    }
    private void SwitchLanguate()
    {
        switch (LocalizationConfig.Instance.CurrentLanguage)
        {
            case Language.Chinese:
                _switchToEnglish.SetActive(true);
                _switchToChinese.SetActive(false);
                LocalizationConfig.Instance.CurrentLanguage = Language.English;
                break;
            case Language.English:
                _switchToEnglish.SetActive(false);
                _switchToChinese.SetActive(true);
                LocalizationConfig.Instance.CurrentLanguage = Language.Chinese;
                break;
        }
        // Reloads the Play scene with GearPlayPage so the UI is rebuilt in the new language. For
        // any other language, the buttons and setting stay unchanged but the reload still happens.
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Play", "GearPlayPage", false);
    }

    private void InitLanguate()
    {
        switch (LocalizationConfig.Instance.CurrentLanguage)
        {
            case Language.Chinese:
                _switchToEnglish.SetActive(true);
                _switchToChinese.SetActive(false);
                break;
            case Language.English:
                _switchToEnglish.SetActive(false);
                _switchToChinese.SetActive(true);
                break;
        }
    }
    /// <summary>
    /// 加载关卡数据
    /// </summary>
    /// <param name="level"></param>
    private void LoadLevelData(int level)
    {
        // Levels missing from GearLevelConfig are ignored.
        if (!GearLevelConfig.Instance.items.ContainsKey(level))
        {
            return;
        }
        PlaySelectLevelNode._saveEnabled = false;
        // Tips stay off during setup and are turned back on once the speed is set.
        PlayTaskData._showTip = false;
        CurrentLevel = (Level)level;
        string levelData = string.Empty;
        // Level 0 gets empty condition data, yet its config entry is still read for steps, camera
        // angle and engine.
        if ((int)CurrentLevel != 0)
        {
            levelData = GearLevelConfig.Instance.Get((int)CurrentLevel)._levelData;
        }
        PlayGearData.Instance.InitObjFromConditionJson(levelData, false);
        //初始化显示一个步骤1的任务提示框
        PlayTaskData.Instance.ResetCurStep(
            GearStepConfig.Instance.Get(GearLevelConfig.Instance.Get((int)CurrentLevel)._steps[0]));
        ParentPage.GetNode<PlayOperateNode>().InitOperateStatus();
        GearMiscUtils.Fraction fraction = GearLevelConfig.Instance.Get((int)CurrentLevel)._engineSpeed;
        //相机调整角度
        PlayCameraCtl.Instance.ResetCameraView(GearLevelConfig.Instance.Get((int)CurrentLevel)._cameraAngle);

        // The engine speed is negated before use, so 3/2 becomes -3/2; free build likewise uses
        // -_ManualRotSpeed over 1.
        fraction._numerator = -fraction._numerator;
        GearModuleManager.ResetAngleSpeed(fraction);
        PlayTaskData._showTip = true;

        if (GearLevelConfig.Instance.Get((int)CurrentLevel)._engine == GearLevelConfig.EngineType.Motor)
        {
            // Motor-driven levels start automatic rotation straight away.
            ParentPage.GetNode<PlayOperateNode>().PlayAutoRot(true, true, false, false);
        }
        ParentPage.GetNode<PlayOperateNode>().Refresh();
        Close(false);
    }

    private void LoadLocalData()
    {
        CurrentLevel = Level.Free;
        PlaySelectLevelNode._saveEnabled = true;
        ParentPage.GetNode<PlayOperateNode>().InitOperateStatus();

        // The saved data is loaded before objects are built from it.
        PlayGearData.Instance.Load();

        PlayGearData.Instance.InitObjFromSaveJson();
        GearModuleManager.ResetAngleSpeed(new GearMiscUtils.Fraction(-PlayConstantData.Instance._ManualRotSpeed, 1));
        GearAutoMatchManager.Instance.ResetAutoMatchGearToFree();

        Close(false);
    }
}
