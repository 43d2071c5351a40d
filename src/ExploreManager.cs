/*
 * Runs the explore scene through one static Instance. Awake builds the gear layer hierarchy, the
 * camera controller and a parked copy of building 11. LoadData fills ExploreDataBase from the save
 * or from ExplorePage._json and picks Own or Other mode. StartExplore then opens the UI, starts
 * gear rotation and, in Own mode, steps through the tutorial. BuildingPlay turns each Create
 * building's axis speed into an Animator speed. ClearExplore destroys the spawned objects before
 * it clears the data they are listed in. On clear, building 11 is moved away rather than
 * destroyed, and InstantiateBuild reuses it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Miroza.UI;

#region Prop

public class ExploreManager : MonoBehaviour
{
    /// <summary>
    /// Forwards ExplorePage._json. LoadData treats a null or empty value as the player's own
    /// layout.
    /// </summary>
    public static string _json { get { return ExplorePage._json; } }
    /// <summary>
    /// Assigned in Awake and set back to null in OnDestroy. StartExplore reads Mode through it.
    /// </summary>
    public static ExploreManager Instance;

    private ExploreState _state;
    public ExploreState State { get { return _state; } }
    private ExploreMode _mode;
    public ExploreMode Mode { get { return _mode; } }

    private string _path;

    [HideInInspector]
    public GameObject _buildLayer;
    [HideInInspector]
    public GameObject _currentSelectBuilding;
    private ExploreCameraControl _cameraControl;
    /// <summary>
    /// Divisor used by GetPointExceed. For example, a score of 2500 gives 2500 / 5000 × 100 = 50.
    /// </summary>
    private readonly float _exceedParam = 5000.00f;
    [HideInInspector]
    public GameObject _gearParent;

    //final portrail 
    public GameObject _build_11;

    /// <summary>
    /// Own is the default value of _mode. Only Own mode starts the tutorial from StartExplore.
    /// </summary>
    public enum ExploreMode
    {
        Own,
        Other
    }

    public enum ExploreState
    {
        Init,
        StartNode,
        Running
    }
    #endregion

    #region Unity

    /// <summary>
    /// OnDestroy
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        Instance = this;
        //init Radius
        GearModuleManager._RadiusScale = ExploreConstantData.Instance.RadiusScale;

        //Build
        gameObject.name = "ExploreManager";
        // Each new GameObject is created at the scene root. Only the gear layers are parented
        // under GearParent below; Build, Background and GearGroundLayer stay at the root.
        GameObject parent = new GameObject();
        GameObject pendulum = new GameObject();
        GameObject pointer = new GameObject();

        GameObject first = new GameObject();
        GameObject firstMid = new GameObject();
        GameObject second = new GameObject();
        GameObject secondM = new GameObject();
        GameObject three = new GameObject();

        GameObject column = new GameObject();
        GameObject build = new GameObject();
        GameObject background = new GameObject();
        GameObject groundLayer = new GameObject();

        parent.name = "GearParent";
        pendulum.name = "Pendulum";
        pointer.name = "Pointer";
        first.name = "First";
        firstMid.name = "FSMiddle";
        second.name = "Second";
        secondM.name = "STMiddle";
        three.name = "Third";
        column.name = "Column";
        build.name = "Build";
        background.name = "Background";
        groundLayer.name = "GearGroundLayer";

        // Children are parented before they get local positions, so the scale applied to
        // GearParent at the end also scales their z offsets. With a scale of 2, Pendulum ends up
        // at world z -7.4.
        pendulum.transform.SetParent(parent.transform);
        pointer.transform.SetParent(parent.transform);
        first.transform.SetParent(parent.transform);
        firstMid.transform.SetParent(parent.transform);
        second.transform.SetParent(parent.transform);
        secondM.transform.SetParent(parent.transform);
        three.transform.SetParent(parent.transform);
        column.transform.SetParent(parent.transform);        

        // The local z values set the depth order from Pendulum (-3.7) through Column (7.4). Second
        // (4.4) sits just in front of FSMiddle (4.7).
        pendulum.transform.localPosition = new Vector3(0, 0, -3.7f);
        pointer.transform.localPosition = new Vector3(0, 0, -0.5f);
        first.transform.localPosition = new Vector3(0, 0, 1.8f);
        firstMid.transform.localPosition = new Vector3(0, 0, 4.7f);
        second.transform.localPosition = new Vector3(0, 0, 4.4f);
        secondM.transform.localPosition = new Vector3(0, 0, 5.5f);
        three.transform.localPosition = new Vector3(0, 0, 7f);
        column.transform.localPosition = new Vector3(0, 0, 7.4f);

        // Build and GearGroundLayer are not under GearParent, so their world y values are
        // multiplied by _RadiusScale here directly. With a scale of 1, they sit at 3.6 and -8.8.
        build.transform.position = new Vector3(0, 3.6f * GearModuleManager._RadiusScale, 0);
        background.transform.position = new Vector3(0, 0, 6f);
        groundLayer.transform.position = new Vector3(0, -8.8f*GearModuleManager._RadiusScale, 0);


        // The camera control is added to this same GameObject and initialised at the origin.
        _cameraControl = gameObject.AddComponent<ExploreCameraControl>();
        _cameraControl.Init(Vector3.zero);
        _buildLayer = build;
        _path = "Explore";
        // Scaling runs after the children are placed, so every layer offset is scaled together.
        // GearParent is then left inactive.
        parent.transform.localScale = Vector3.one* GearModuleManager._RadiusScale;
        parent.SetActive(false);
        // Building 11 is loaded only once, from Explore/Build_11, and parked at (10000, 10000,
        // 10000), far out of view, until InstantiateBuild places it.
        _gearParent = parent;


        //Portrail
        _build_11 = Instantiate(ResourceLoadUtils.Load<GameObject>(_path + "/Build_11"), Vector3.one*10000 , Quaternion.identity);
    }
    #endregion

    #region Config
    /// <summary>
    /// Set mode
    /// </summary>
    /// <param name="mode"></param>
    public void SetMode(ExploreMode mode)
    {
        // Setting the current mode returns early. Because no switch case does anything, storing
        // the value is the only effect. Since _mode starts as Own, SetMode(Own) on a fresh manager
        // changes nothing.
        if (mode.Equals(_mode))
        {
            return;
        }

        switch (mode)
        {
            case ExploreMode.Own:
                break;
            case ExploreMode.Other:
                break;
            default:
                break;
        }

        _mode = mode;
    }

    /// <summary>
    /// Set state
    /// </summary>
    /// <param name="state"></param>
    public void SetState(ExploreState state)
    {
        // Works the same way as SetMode: an unchanged state returns at once, and otherwise the new
        // value is stored. _state starts as Init.
        if (state.Equals(_state))
        {
            return;
        }

        switch (state)
        {
            case ExploreState.Init:
                break;
            case ExploreState.StartNode:
                break;
            case ExploreState.Running:

                break;
            default:
                break;
        }

        _state = state;
    }
    #endregion

    #region Game Control
    /// <summary>
    /// Start explore game
    /// </summary>
    public void StartExplore()
    {
        //init GroundLayer
        ExploreGroundManager.Instance.InitArea();

        //show UI
        PageManager.Instance.CurrentPage.GetNode<ExploreOperateNode>().Open();

        //Change Gear Controller
        GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
        //set gear Angle
        GearModuleManager.ResetAngleSpeed(new GearMiscUtils.Fraction(ExploreConstantData.Instance.MotorSpeed, 1));
        //init left/right
        GearHelpManager.Instance.CameraOperateBase.Reset();
        // Auto rotation starts after the motor speed has been reset to the fraction MotorSpeed/1
        // and the camera has been reset.
        GearHelpManager.Instance.GearOperateBase.PlayAutoRot();

        ExplorePage.Instance._exploreOperateNode.InitStatus();

        //to orgin
        ExploreUtils.SetMaterial(Instance._buildLayer.transform, ExploreMatSet.State.Orgin);

        // LoadData must have run before this, so that Mode reflects _json. Other mode skips the
        // tutorial.
        if (Instance.Mode.Equals(ExploreMode.Own))
        {
            StartTutorial();
        }
    }

    /// <summary>
    /// Load Explore Data
    /// </summary>
    public void LoadData()
    {
        //load data
        ExploreDataBase.Instance.Load();

        //init state
        if (string.IsNullOrEmpty(_json))
        {
            // With no json, the player's own saved layout is loaded.
            SetMode(ExploreMode.Own);
            ExploreDataBase.Instance.InitObjFromSaveJson();
        }
        else
        {
            // With a json string, the layout is built from that json instead, in Other mode.
            SetMode(ExploreMode.Other);
            ExploreDataBase.Instance.InitObjFromConditionJson(_json, true);
        }

        //Init Build Data
        InitExplorDataUtils();
    }

    /// <summary>
    /// Clear Explore data and game object
    /// </summary>
    public void ClearExplore()
    {
        // Objects are destroyed first because ClearGameObject finds them through the
        // ExploreDataBase collections. Clearing the data first would leave those objects in the
        // scene.
        ClearGameObject();
        ClearData();
    }

    private void ClearData()
    {
        ExploreDataBase.Instance.ClearAll();
        ExploreDataBase.Instance.ClearBuildingData();
    }

    private void ClearGameObject()
    {
        //Buildings
        Dictionary<int, ExploreDataBase.BuildData> _buildDic = ExploreDataBase.Instance.GetBuildDataDic();
        foreach (ExploreDataBase.BuildData data in _buildDic.Values)
        {
            // Building 11 is parked back at (10000, 10000, 10000) rather than destroyed, because
            // InstantiateBuild reuses the single _build_11. It stays parented to _buildLayer.
            if (data._buildId.Equals(11))
            {
                _build_11.transform.position = Vector3.one * 10000;

            }
            else
            {
                Destroy(data._obj);
            }
           
        }

        //WheelData
        List<int> gearWheelList = ExploreDataBase.Instance.GetAllGearWheel();
        for (int i = 0; i < gearWheelList.Count; i++)
        {
            // Each index returned by GetAllGearWheel is turned into its wheel data to reach the
            // wheel GameObject.
            GearData.GearWheelData wheelData = ExploreDataBase.Instance.GetGearWheelDataByIndex(gearWheelList[i]);
            Destroy(wheelData._relaWheelGo);
        }

        //Axis
        List<int> gearAxisList = ExploreDataBase.Instance.GetAllGearAxis();
        for (int i = 0; i < gearAxisList.Count; i++)
        {
            GearData.GearAxisData axisData = ExploreDataBase.Instance.GetGearAxisDataByIndex(gearAxisList[i]);
            Destroy(axisData._relaAxisGo);
        }

        //GearSpecialObjData
        List<int> gearSpecialList = ExploreDataBase.Instance.GetAllMotor();
        for (int i = 0; i < gearSpecialList.Count; i++)
        {
            // The motor list supplies the indexes used for the special-object data.
            GearData.GearSpecialObjData specialData = ExploreDataBase.Instance.GetGearSpecialDataByIndex(gearSpecialList[i]);
            Destroy(specialData._relaObj);
        }

        //GearChain
        Dictionary<int, List<GearData.ChainData>> gearChainDic = ExploreDataBase.Instance.GetAllGearChain();
        // Chains are grouped by key into lists, and every chain model in every list is destroyed.
        foreach (List<GearData.ChainData> chainList in gearChainDic.Values)
        {
            for (int i = 0; i < chainList.Count; i++)
            {
                Destroy(chainList[i]._chainModle);
            }
        }

        // Arc links and ground areas are reset only after the per-object destruction above.
        ChainManager.Instance.DestroyAllArcLink();

        ExploreGroundManager.Instance.ResetArea();
    }
    #endregion

    #region Data
    private void InitExplorDataUtils()
    {
        // Returns true only when DailyGift equals the current local date formatted as two-digit
        // year-month-day. A null DailyGift gives false.
        ExploreDataUtils.InitHasGotTodayPropFunc(() =>
        {
            if (ExploreDataBase.Instance.DailyGift == null)
            {
                return false;
            }
            return ExploreDataBase.Instance.DailyGift.Equals(DateTime.Now.ToString("yy-MM-dd"));
        });
        // Passes getters rather than values, so ExploreDataUtils reads the current Score and
        // exceed each time it calls them.
        ExploreDataUtils.InitExploreGetDataFunc(() => { return ExploreDataBase.Instance.Score; }, () => { return GetPointExceed(); });
    }

    public int GetPointExceed()
    {
        // Example: a score of 1000 gives 0.2 × 100 = 20. A score of 6000 gives 120, which is
        // capped to 99. The cast truncates, so 12.7 becomes 12.
        float exceed = ExploreDataBase.Instance.Score / _exceedParam;
        exceed *= 100;
        if (exceed > 99)
        {
            exceed = 99f;
        }

        return (int)exceed;
    }
    #endregion

    #region Build
    public GameObject InstantiateBuild(ExploreDataBase.BuildData data)
    {
        //portrail
        if (data._buildId.Equals(11))
        {
            // Building 11 reuses the parked instance: it is activated, moved under _buildLayer,
            // given the data's local pose, and its Effect child is switched on. That child must
            // exist, or Find returns null and the call throws.
            _build_11.SetActive(true);
            _build_11.transform.SetParent(_buildLayer.transform);
            _build_11.transform.localPosition = data._position;
            _build_11.transform.localRotation = data._rotation;
            _build_11.transform.localScale = Vector3.one;
            _build_11.transform.Find("Effect").gameObject.SetActive(true);

            return _build_11;
        }
        // Every other id loads the prefab Explore/Build_<id> and creates a new instance each time.
        // For example, id 3 loads Explore/Build_3.
        GameObject build = Instantiate(ResourceLoadUtils.Load<GameObject>(_path+"/Build_" + data._buildId));
        build.SetActive(true);
        build.transform.SetParent(_buildLayer.transform);
        build.transform.localPosition = data._position;
        build.transform.localRotation = data._rotation;
        build.transform.localScale = Vector3.one;

        return build;
    }
    #endregion

    #region Level

    public void ExploreLevelUp()
    {
        // At MaxLevel nothing happens, not even a save.
        if (ExploreDataBase.Instance.Level.Equals(ExploreDataBase.MaxLevel))
        {
            return;
        }

        ExploreDataBase.Instance.Level++;
        ExploreGroundManager.Instance.OpenArea();
        //Open
        ExplorePage.Instance._exploreGetItemNode.AddItem();

        //Gift cb
        Action giftEvent = () =>
        {
            ExplorePage.Instance._exploreGetItemNode.ShowGiftItem(() => {
                ExplorePage.Instance._exploreOperateNode.gameObject.SetActive(true);
            });
        };

        //Anim
        ExploreCameraControl.Instance.LevelUpAnim(ExploreGroundManager.Instance.GetLevelPosition(), giftEvent);
        ExplorePage.Instance._exploreOperateNode.Refresh();

        //Save
        ExploreDataBase.Instance.Save();
    }
    #endregion

    #region Play/Pause

    public void BuildingPlay()
    {
        // Add Motor's speed
        Dictionary<int, ExploreDataBase.BuildData> _buildDic = ExploreDataBase.Instance.GetBuildDataDic();
        foreach (ExploreDataBase.BuildData data in _buildDic.Values)
        {
            // Each building's config decides its handling. Only the Create type is animated; the
            // others are left unchanged here.
            BuildingConfigItem config = BuildingConfig.Instance.Get(data._buildId);
            BuildType type = config._buildingType;

            switch (type)
            {
                case BuildType.Create:
                    {
                        if (null == GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(data._relaAxis))
                        {
                            // A missing axis skips only this building; the rest are still
                            // updated and CalculateScore still runs.
                            break;
                        }
                        GameObject axis = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(data._relaAxis)._relaAxisGo;

                        // The facing comes from the sign of the axis speed: a negative speed gives
                        // scale +1 and a positive one gives -1. Unity's Mathf.Sign(0) is 1, so
                        // zero gives -1.
                        float speed = GearModuleManager.GetSpeedByGameObject(axis)._floatVal;
                        float scale = -Mathf.Sign(speed);
                        speed = Mathf.Abs(speed);

                        //Calculate speed of Animator
                        float sp = (config._maxSpeed + config._minSpeed) * 0.5f;
                        speed = (speed / sp) * config._speedCe;
                        if (speed > ExploreConstantData.Instance.BuildingMaxSpeed)
                        {
                            speed = 0;
                            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(30112));
                        }

                        //SetScale
                        if (!speed.Equals(0))
                        {
                            Vector3 gameScale = new Vector3(scale * config._direction, 1, 1);
                            data._obj.transform.localScale = gameScale;
                            data._obj.transform.GetChild(0).Find("Collider").localScale = gameScale;
                        }

                        //Play
                        SetBuildingPlaySpeed(data._obj, speed);
                    }
                    break;
                default:
                    break;
            }
        }

        // The score is recalculated once, after all buildings, including when some were skipped
        // for a missing axis.
        CalculateScore();
    }

    public void BuildingPause()
    {
        Dictionary<int, ExploreDataBase.BuildData> _buildDic = ExploreDataBase.Instance.GetBuildDataDic();
        foreach (ExploreDataBase.BuildData data in _buildDic.Values)
        {
            // Every building goes through SetBuildingPlaySpeed with speed 0, which also restarts
            // its clip at a random point.
            SetBuildingPlaySpeed(data._obj, 0);
        }
    }

    private void SetBuildingPlaySpeed(GameObject go, float speed)
    {
        if (null == go)
        {
            return;
        }
        // The Animator is read from the first child, so the building must have at least one child.
        // A missing Animator or controller makes this a no-op.
        Animator animator = go.transform.GetChild(0).GetComponent<Animator>();
        if (null != animator && null != animator.runtimeAnimatorController)
        {
            animator.speed = speed;
            // Each call restarts the state "Take 001" on layer 0 at a random normalized time
            // between 0 and 1, so buildings given the same speed do not show the same frame.
            float sp = UnityEngine.Random.Range(0f, 1f);
            animator.Play("Take 001", 0, sp);
        }
    }
    #endregion

    #region Score

    public void CalculateScore()
    {
        // The data layer recomputes the score first, then the info UI is refreshed to show it.
        ExploreDataBase.Instance.CalculateScore();
        ExplorePage.Instance._exploreOperateNode.RefreshInfoUI();
    }

    #endregion

    #region Gear

    public void InstantiateGear(Vector3 pos, GearData.GearType _gearType)
    {
        //init wheeldata
        GearData.GearWheelData _wheelData = new GearData.GearWheelData();
        _wheelData._gearPos = pos;
        _wheelData._gearRot = Quaternion.identity;
        _wheelData._gearType = _gearType;
        // The new wheel takes the layer the camera is currently on.
        _wheelData._layer = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();

        // AddGearWheel returns the created GameObject, which is later used to look up the wheel's
        // index for the record.
        GameObject _wheel = GearHelpManager.Instance.GearDataBase.AddGearWheel(_wheelData);

        //init axis
        GearData.GearAxisData _axisData = null;
        _axisData = new GearData.GearAxisData();
        _axisData._axisPos = pos;
        _axisData._axisRot = Quaternion.identity;

        GearHelpManager.Instance.GearDataBase.AddGearAxis(_axisData);
        // The wheel and the axis are registered separately and then linked, both at the same
        // position.
        GearHelpManager.Instance.GearDataBase.AddGearToAxis(_wheelData, _axisData);

        //operation
        GearData.OperateRecord _record = new GearData.OperateRecord();
        // The record is marked as an addition and passed to AddOperateRecord, the same call
        // StartTutorial uses for gear removals.
        _record._isAdd = true;
        _record._wheelIndex = GearHelpManager.Instance.GearDataBase.GetGearWheelIndexByGameObject(_wheel);
        _record._wheelData = _wheelData;
        GearHelpManager.Instance.AddOperateRecord(_record);
    }
    #endregion

    public void StartTutorial()
    {
        // Step 0 starts Ex_01, whose callback only calls FinishTurorialAction. Step 1 starts Ex_02
        // with FinishTutorialAction, which calls StartTutorial again with the step that
        // FinishTurorialAction leaves. Step 2 only logs, and any other value does nothing.
        switch (ExploreDataBase.Instance.TutorialStep)
        {
            case 0:
                //tutorial
                ExploreDataBase.Instance.RemoveAll();
                // The values are copied into a list first, so the loop does not enumerate the
                // dictionary while DeleteBuilding runs. After the buildings are cleared, a
                // twelve-tooth gear is placed at the origin.
                List<ExploreDataBase.BuildData> _buildData = new List<ExploreDataBase.BuildData>(ExploreDataBase.Instance.GetBuildDataDic().Values);
                for(int i = 0; i < _buildData.Count; i++)
                {
                    ExplorePage.Instance._exploreOperateNode.DeleteBuilding(_buildData[i]._obj);
                }
                CalculateScore();
                ExplorePage.Instance._exploreOperateNode.RefreshGearPropOperateBtn();
                ExplorePage.Instance._exploreOperateNode.TurorialIsRunning(true);
                InstantiateGear(Vector3.zero, GearData.GearType.TwelveGear);

                Miroza.Tutorial.TutorialManager.Instance.StartTutorial("Explore/" + "Ex_01", () => { ExploreDataBase.Instance.FinishTurorialAction(); });
                break;
            case 1:
                //tutorial
                _buildData = new List<ExploreDataBase.BuildData>(ExploreDataBase.Instance.GetBuildDataDic().Values);
                for (int i = 0; i < _buildData.Count; i++)
                {
                    // Step 1 keeps building 11 and deletes every other building.
                    if (ExploreDataBase.Instance.GetBuildingData(_buildData[i]._obj)._buildId.Equals(11))
                    {
                        continue;
                    }
                    ExplorePage.Instance._exploreOperateNode.DeleteBuilding(_buildData[i]._obj);
                }
                List<int> _gearData = new List<int>(GearHelpManager.Instance.GearDataBase.GetAllGearWheel());
                // The loop starts at 1, so the first wheel in the list is kept. Each removal
                // returned by RemoveGearAndRela is recorded.
                for (int i = 1; i < _gearData.Count; i++)
                {
                    GearHelpManager.Instance.AddOperateRecord(GearHelpManager.Instance.GearDataBase.RemoveGearAndRela(GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(_gearData[i])));
                }

                //camera move
                ExploreCameraControl.Instance.MoveToPos(ExploreGroundManager.Instance.GetLevelPosition(2));
                // This second move follows the level-2 move at once, with the fixed point (17, 0,
                // 6) as the final target.
                ExploreCameraControl.Instance.MoveToPos(new Vector3(17, 0, 6));

                //open propbar
                ExplorePage.Instance._exploreOperateNode.TurorialIsRunning(true);
                // The prop bar arrow is toggled only when the bottom bar is not already shown.
                if (!ExplorePage.Instance._exploreOperateNode._bottomBarIsShow)
                {
                    ExplorePage.Instance._exploreOperateNode.PropBarArrow(true);
                }
                Miroza.Tutorial.TutorialManager.Instance.StartTutorial("Explore/" + "Ex_02", FinishTutorialAction);

               break;
            case 2:
                Debug.Log("Completed Explore Tutorial!");
                break;
        }
    }

    public void FinishTutorialAction()
    {
        ExploreDataBase.Instance.FinishTurorialAction();
        ExplorePage.Instance._exploreOperateNode.TurorialIsRunning(false);
        // StartTutorial runs again after the step is advanced and the running flag is cleared;
        // step 2 just logs.
        StartTutorial();
    }

    /// <summary>
    /// SetAllBuildingActive
    /// </summary>
    /// <param name="value"></param>
    public void SetAllBuildingActive(bool value)
    {
        // Only the direct children of the build layer are toggled. Turning them on also restarts
        // playback through BuildingPlay, which recalculates the score.
        for (int i = 0; i < _buildLayer.transform.childCount; i++)
        {
            _buildLayer.transform.GetChild(i).gameObject.SetActive(value);
        }
        if (value)
        {
            BuildingPlay();
        }
    }
}

/// <summary>
/// Holds the material sets for one renderer. Orgin is read slot by slot, parallel to the renderer's
/// materials. _state records the last state ExploreUtils.SetMaterial applied, which lets it destroy
/// the materials it generated for Select.
/// </summary>
public class ExploreMatSet : MonoBehaviour
{
    public State _state;
    public Material[] Orgin;
    public Material Alpha;
    public Material Select;

    public enum State
    {
        Orgin,
        Alpha,
        Select
    }
}
