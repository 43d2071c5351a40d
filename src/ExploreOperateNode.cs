/*
 * Runs the editing screen of an exploration park, which has two modes: Build, where buildings and
 * decorations are placed by a long press followed by a drag, and Gear, where gears are picked on
 * layers 2, 4 and 6, and gears or chains are deleted, chains are drawn and rotation is played or
 * paused. Init wires every button and creates one prop button per building config. Open and
 * Refresh then sort those buttons and fill the top panel. Each frame, Update runs a hold-to-drag
 * state machine for placed buildings and a timer that hides the bottom bar. The selection lives in
 * two singletons, GearHelpManager._select for gears and ExploreManager._currentSelectBuilding for
 * buildings, and most methods read or clear them. Edits are saved through GearDataBase.Save as
 * they happen. In Own mode, the data and score are also sent by HTTP when the player leaves.
 */
using UnityEngine;
using System.Collections.Generic;
using Miroza.UI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System;
using DG.Tweening;

public class ExploreOperateNode : Node, IGearOperateBase
{
    public GameObject _clockwiseBtn;
    public GameObject _delBtn;
    public GameObject _delChainBtn;
    public GameObject _delBuildBtn;
    /// <summary>
    /// Far off-screen spot used to park the bottom bar and the cancel-chain button while a drag or
    /// chain mode hides them; IdleState restores the bar by resetting its anchored position.
    /// </summary>
    private Vector3 _hidePosition = new Vector3(10000f, 10000f);
    public GameObject _resetBtn;
    public GameObject _changeLayerGo;
    public GameObject _upLayerBtn;
    public GameObject _downLayerBtn;
    public Material _selectMat;
    public Material _colomnMat;
    public GameObject _drawChainBtn;
    public GameObject _cancelDrawChainBtn;
    public GameObject _returnBtn;
    public GameObject _playBtn;
    public GameObject _pauseBtn;
    public GameObject _buildDragDelete;
    public GameObject _gearDragDelete;
    /// <summary>
    /// Current mode of the screen; only SwitchItemType writes it, and CheckHoldBuilding,
    /// CheckPropBarUI and SelectBuildingObj branch on it.
    /// </summary>
    public OperateType _operateType;

    public enum OperateType
    {
        Build,
        Gear
    }

    public Toggle _selectBuildTog;
    public Toggle _selectDecorateTog;
    public GameObject _bottomUpArrow;
    public GameObject _bottomDownArrow;
    public GameObject _switchGearBtn;
    public GameObject _switchBuildBtn;
    public Transform _bottomBar;
    public GameObject _showInfoBtn;
    public GameObject _hideInfoBtn;
    /// <summary>
    /// True while every info label of the current mode is shown; OnShowInfoBtnClick toggles it and
    /// RefreshShowInfoBtn copies it from the info node's per-mode flag when the mode changes.
    /// </summary>
    public bool _isShowAllInfo = false;

    #region Prop
    public GameObject _decorateView;
    public GameObject _buildView;
    public GameObject _buildPanel;
    public GameObject _gearPanel;
    public ScrollRect _gearScrollView;
    public Transform _gearBtnParent;
    public GameObject _propBtnPrefab;
    public ScrollRect _buildScrollView;
    public Transform _buildingBtnParent;
    public ScrollRect _decorateScrollView;
    public Transform _decorateBtnParent;
    /// <summary>
    /// Whether the bottom prop bar is slid up; PropBarArrow sets it after starting the tween, and
    /// CheckPropBarUI uses it to choose between the auto-hide timer and tap-to-show.
    /// </summary>
    public bool _bottomBarIsShow = false;
    /// <summary>
    /// Seconds a press must stay still on a building before the drag starts; Init loads it from
    /// ExploreConstantData.
    /// </summary>
    private float _holdBuildingTimer;
    /// <summary>
    /// Resources folder prefix; drag previews load "Explore/Build_&lt;id&gt;" from it and the prop
    /// buttons receive it in Init.
    /// </summary>
    private readonly string _buildingPrefabPath = "Explore";
    #endregion

    #region PropBottom
    public GameObject _propScrollViewLeftArrow;
    public GameObject _propScrollViewRightArrow;
    #endregion

    #region TopPanel
    public GameObject _topPanel;
    public GameObject _dragBuildInfoPanel;
    public Text _taskProgressText;
    public Text _levelText;
    public Text _scoreText;
    public Text _motorNumberText;
    public Slider _taskProgressSlider;
    public GameObject _levelUp;
    /// <summary>
    /// One-shot callbacks for the next chain drawing: the success one fires from
    /// DrawChainSucceedCallback, the failure one from the cancel button, and each is set to null
    /// after it runs.
    /// </summary>
    public System.Action _drawChainSucceed;
    public System.Action _drawChainFail;
    #endregion

    public GameObject _likeUserPanel;

    /// <summary>
    /// Backing fields of the public callback properties below; the shown code only stores and
    /// returns them.
    /// </summary>
    System.Action _pauseAutoRotCallback;
    System.Action _playAutoRotCallback;
    System.Action _changeLayerCallback;

    /// <summary>
    /// _autoRotate is whether gears turn this frame; _shouldRot remembers that rotation should
    /// resume after an edit, which is why the delete handlers call PlayAutoRot when it is set.
    /// </summary>
    bool _autoRotate = false;
    bool _shouldRot = false;
    bool _isReverse = false;
    bool _selAxisAble = false;
    bool _pausePropBarTimer = false;
    /// <summary>
    /// Tap detection for showing the bottom bar: set on a press that did not hit UI; _clkTimer
    /// counts held time and a release under _clkDelay (0.3 s) counts as a tap.
    /// </summary>
    bool _onPressUnClkUI = false;
    bool _tutorialIsRunning = false;
    GameObject _lastSelect = null;
    float _clkTimer = 0.0f;    
    float _clkDelay = 0.3f;
    float _propBarTimer;
    readonly float _bgmFadeOutVol = 0.4f;
    /// <summary>
    /// Hold-to-drag state plus the time held and the movement summed since the hold began;
    /// CheckHoldBuilding resets all of them on each press and on release.
    /// </summary>
    HoldBuildingType _holdBuildingType;
    Vector2 _holdMoveDelta;
    float _holdTimer = 0;
    /// <summary>
    /// Whether the current press started on a building, away from UI; it is cleared once the finger
    /// moves before the hold time passes.
    /// </summary>
    bool _clickOnBuilding = false;

    #region BuildingMat
    public Material _shadowMaterial;
    public Material _errorShadowMaterial;
    #endregion

    #region  DragBuilding
    /// <summary>
    /// _mineShadow is the preview object moved during a building drag; _relaColumn is the axis
    /// column it snaps to, or null when none is under it.
    /// </summary>
    GameObject _mineShadow = null;
    GameObject _relaColumn;
    float _rotV3Time = 0.0f;
    /// <summary>
    /// Idle until the hold time passes, Hold once the drag preview exists but the finger has barely
    /// moved, HoldMove once the summed movement passes 1 unit and the preview follows the touch.
    /// </summary>
    private enum HoldBuildingType
    {
        Idle,
        Hold,
        HoldMove
    }
    #endregion

    #region DragEndEffect
    /// <summary>
    /// _localization is true while the preview sits at a valid drop spot and picks its material.
    /// The three error flags record why a spot is invalid, and EndDragBuidling turns them into a
    /// message.
    /// </summary>
    bool _localization = false;
    int _dragBuildingId;
    BuildingConfigItem _dragBuildingItem;
    bool _errorOverFlow;
    bool _errorBoomBuilding;
    bool _errorNotAxis;
    #endregion

    /// <summary>
    /// Registers every button handler once, builds the prop buttons, hides the delete buttons and
    /// the level-up button, and resets the top panel to the plain view through id 0. It also hooks
    /// the gear and building pick handlers into GearUIUtils; OnDestroy clears them.
    /// </summary>
    public override void Init(params object[] args)
    {
        base.Init(args);

        UIUtils.RegisterButton(_resetBtn.name, delegate ()
        {
            GearHelpManager.Instance.CameraOperateBase.Reset();
        }, _resetBtn.transform.parent);

        // Layers are 2, 4 and 6. Up steps down by 2 only while the index is above 2, so it stops
        // at 2; down stops at 6. For example, 4 goes up to 2, and a second press does nothing.
        UIUtils.RegisterButton(_upLayerBtn.name, delegate ()
        {
            int index = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
            if (index > 2)
            {
                index -= 2;
                SelectLayer(index);
            }
        }, _upLayerBtn.transform.parent);

        UIUtils.RegisterButton(_downLayerBtn.name, delegate ()
        {
            int index = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
            if (index < 6)
            {
                index += 2;
                SelectLayer(index);
            }
        }, _downLayerBtn.transform.parent);

        UIUtils.RegisterButton(_delBtn.name, delegate ()
        {
            DeleteSelGear();
        }, _delBtn.transform.parent);

        UIUtils.RegisterButton(_delBuildBtn.name, delegate ()
        {
            DeleteBuilding();
        }, _delBuildBtn.transform.parent);

        // Removes every chain of the selected wheel and records it as a removal (_isAdd false)
        // with no wheel index, so the operation history holds only the chain dictionary. After
        // that it hides the speed info, resumes rotation if it was on, and saves.
        UIUtils.RegisterButton(_delChainBtn.name, delegate ()
        {
            GearData.GearWheelData data = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select);
            List<int> brokeChainIndex = new List<int>();
            GearData.OperateRecord operateRecord = new GearData.OperateRecord()
            {
                _isAdd = false,
                _chainDic = GearHelpManager.Instance.GearDataBase.RemoveChain(data, brokeChainIndex),
                _wheelIndex = -1
            };
            GearHelpManager.Instance.AddOperateRecord(operateRecord);
            _delChainBtn.SetActive(false);
            PageManager.Instance.CurrentPage.GetNode<ExploreGearInfoNode>().HideShowSpeed();
            if (_ShouldAutoRoting)
            {
                PlayAutoRot();
            }
            GearHelpManager.Instance.GearDataBase.Save();
        }, _delChainBtn.transform.parent);

        // Entering chain drawing hides the gear labels and the return button; the cancel handler
        // below reverses both and fires the failure callback once.
        UIUtils.RegisterButton("BottomBar/GearPanel/DrawChain", delegate ()
        {
            ChainManager.Instance.BeginDrawChain(DrawChainSucceedCallback);
            ExplorePage.Instance._exploreInfoNode.HideAllGearInfo();
            _returnBtn.SetActive(false);
        }, transform);

        UIUtils.RegisterButton("CancelDrawChain", delegate ()
        {
            ChainManager.Instance.EndDrawChain();
            ExplorePage.Instance._exploreInfoNode.ShowAllGearInfo();
            _returnBtn.SetActive(true);
            if(_drawChainFail != null)
            {
                _drawChainFail();
                _drawChainFail = null;
            }
        }, transform);

        // Asks for confirmation first; anything other than OK leaves the screen unchanged.
        UIUtils.RegisterButton(_returnBtn.name, delegate ()
        {
            PromptManager.Instance.MessageBox(PromptManager.Type.CheckTip, LocalizationConfig.Instance.GetStringById(70002), (PromptManager.Result reset) =>
            {
                if (reset != PromptManager.Result.OK)
                {
                    return;
                }
                // In Own mode, leaving restores building materials, turns off show-all, uploads
                // the gear data as JSON and the score, and deselects the building before going
                // back to the start node. In other modes, it drops the loaded JSON and reloads
                // this page's data instead.
                if (ExploreManager.Instance.Mode.Equals(ExploreManager.ExploreMode.Own))
                {
                    ExploreUtils.SetMaterial(ExploreManager.Instance._buildLayer.transform, ExploreMatSet.State.Orgin);
                    if (_isShowAllInfo)
                    {
                        OnShowInfoBtnClick();
                    }
                    HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_UpdateData, null, GearHelpManager.Instance.GearDataBase.SaveAsJson());
                    HttpConnection.Instance.Request(HttpConnection.Instance.Url_Explore_UpdateScore, null, ExploreDataBase.Instance.Score.ToString());
                    if (ExploreManager.Instance._currentSelectBuilding != null)
                    {
                        ExplorePage.Instance._exploreInfoNode.HideBuildingInfo(ExploreManager.Instance._currentSelectBuilding);
                        ExploreManager.Instance._currentSelectBuilding = null;
                    }
                    ParentPage.GetNode<ExploreStartNode>().Open();
                    ParentPage.GetNode<ExploreShareBtnNode>().Close(false);
                    Close();
                }
                else
                {
                    ExplorePage._json = null;
                    ExploreManager.Instance.ClearExplore();
                    ExplorePage.Instance.LoadData();
                    ParentPage.GetNode<ExploreShareBtnNode>().Close(false);
                    ParentPage.GetNode<ExploreWorkShowNode>().Open();
                    ParentPage.GetNode<ExploreWorkShowNode>().BackFromLearn();
                    ParentPage.GetNode<ExploreStartNode>().Open();
                    Close();
                }
            });

        }, _returnBtn.transform.parent);

        UIUtils.RegisterButton(_playBtn.name, delegate ()
        {
            PlayAutoRot();
        }, _playBtn.transform.parent);

        // The pause button passes false, so _ShouldAutoRoting becomes false and later deletions or
        // drops do not restart rotation by themselves.
        UIUtils.RegisterButton(_pauseBtn.name, delegate ()
        {
            PauseAutoRot(false);
        }, _pauseBtn.transform.parent);

        #region BottomBar

        // Each listener ignores the new toggle value and always shows its own view.
        _selectBuildTog.onValueChanged.AddListener(delegate (bool a)
         {
             SwitchBuildType(BuildType.Building);
         });

        _selectDecorateTog.onValueChanged.AddListener(delegate (bool a)
         {
             SwitchBuildType(BuildType.Decorate);
         });

        #region Prop
        UIUtils.RegisterButton(_propScrollViewLeftArrow.name, delegate ()
        {
            
        }, _propScrollViewLeftArrow.transform.parent);

        UIUtils.RegisterButton(_propScrollViewRightArrow.name, delegate ()
         {
            
         }, _propScrollViewRightArrow.transform.parent);
        #endregion

        UIUtils.RegisterButton(_switchBuildBtn.name, delegate ()
        {
            SwitchItemType(ExploreOperateNode.OperateType.Build);
        }, _switchBuildBtn.transform.parent);

        UIUtils.RegisterButton(_switchGearBtn.name, delegate ()
         {
             SwitchItemType(ExploreOperateNode.OperateType.Gear);
         }, _switchGearBtn.transform.parent);
        #endregion

        UIUtils.RegisterButton(_showInfoBtn.name, delegate ()
        {
            OnShowInfoBtnClick();
        }, _showInfoBtn.transform.parent);

        UIUtils.RegisterButton(_hideInfoBtn.name, delegate ()
        {
            OnShowInfoBtnClick();
        }, _hideInfoBtn.transform.parent);

        // Hides the button, shows a floating tip and asks ExploreManager to raise the level;
        // RefreshInfoUI shows it again once the score reaches the next demand.
        UIUtils.RegisterButton(_levelUp.name, delegate ()
         {
             _levelUp.SetActive(false);
             PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(30109), null);
             ExploreManager.Instance.ExploreLevelUp();
         }, _levelUp.transform.parent);

        UIUtils.RegisterButton("icon", delegate ()
        {
            ParentPage.GetNode<ExploreWorkShowNode>().LikeUser(RefreshLikeUserUI);
        }, _likeUserPanel.transform);

        // InitOperateStatus must run before any Refresh, because RefreshGearPropOperateBtn sorts
        // the children it creates.
        InitOperateStatus();
        _delChainBtn.SetActive(false);
        _delBtn.SetActive(false);
        _levelUp.SetActive(false);

        _playBtn.SetActive(true);
        _pauseBtn.SetActive(false);

        SetTopPanel(0, null);
        _holdBuildingTimer = ExploreConstantData.Instance.HoldBuildingMoveTimer;
        // Both handlers run on a click: CustomSetSelectObj acts only in the OperateGear state, and
        // SelectBuildingObj acts only while the explore state is Running.
        GearUIUtils.RegisterCustomClickAction(CustomSetSelectObj);
        GearUIUtils.RegisterCustomClickAction(SelectBuildingObj);
    }

    public override void Close(bool destroy = false)
    {
        base.Close(destroy);
        AudioManager.Instance.StopSfx();
    }

    public void InitStatus()
    {
        SwitchItemType(ExploreOperateNode.OperateType.Build);
    }

    void OnDestroy()
    {
        GearUIUtils.ClearCustomClickAction();
    }

    /// <summary>
    /// The hold-drag check runs before the prop bar check, so a press on a building is read for
    /// dragging in the same frame the bar timer is reset.
    /// </summary>
    private void Update()
    {
        CheckHoldBuilding();
        CheckPropBarUI();
    }

    public void ShowFinishBtn(bool isShow, int count)
    {
       
    }

    public System.Action PauseAutoRotCallback
    {
        get
        {
            return _pauseAutoRotCallback;
        }

        set
        {
            _pauseAutoRotCallback = value;
        }
    }

    /// <summary>
    /// should=true keeps a memory that rotation was running, so a later edit can resume it;
    /// should=false clears it. Either way rotation, chains and building animation stop, and every
    /// motor whose Animator has a controller gets IsShock set to false.
    /// </summary>
    public void PauseAutoRot(bool should = true)
    {
        _shouldRot = should && _autoRotate;
        _autoRotate = false;
        _playBtn.SetActive(true);
        _pauseBtn.SetActive(false);
        PageManager.Instance.CurrentPage.GetNode<ExploreGearInfoNode>().InfoStatusPaused();
        ChainManager.Instance.PauseRotateChain();
        ExploreManager.Instance.BuildingPause();
        List<int> motors = GearHelpManager.Instance.GearDataBase.GetAllMotor();
        for (int i = 0; i < motors.Count; i++)
        {
            GameObject go = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(motors[i])._relaObj;
            Animator an = go.transform.GetComponent<Animator>();
            if (an != null && an.runtimeAnimatorController != null)
            {
                go.GetComponent<Animator>().SetBool("IsShock", false);
            }
        }
    }

    public System.Action PlayAutoRotCallback
    {
        get
        {
            return _playAutoRotCallback;
        }

        set
        {
            _playAutoRotCallback = value;
        }
    }

    public System.Action ChangeLayerCallback
    {
        get
        {
            return _changeLayerCallback;
        }

        set
        {
            _changeLayerCallback = value;
        }
    }

    /// <summary>
    /// chgShow swaps the play/pause buttons; check and isViewMode are not read here. _autoRotate
    /// takes the result of GearModuleManager.ResetAutoRotDic, and AutoRotateByDic turns gears only
    /// while it is true. The motor shake starts in a coroutine because a motor's Animator may not
    /// yet be initialized.
    /// </summary>
    public void PlayAutoRot(bool chgShow = true, bool check = true, bool isReverse = false, bool isViewMode = false)
    {
        _shouldRot = true;
        _isReverse = isReverse;
        if (chgShow)
        {
            _pauseBtn.SetActive(true);
            _playBtn.SetActive(false);
        }

        _autoRotate = GearModuleManager.ResetAutoRotDic();

        if (_autoRotate)
        {
            ChainManager.Instance.GoOnRotateChain();
        }
        GearHelpManager.Instance.GearInfoBase.ResetShowSpeed();
        ChainManager.Instance.GoOnRotateChain();
        PageManager.Instance.CurrentPage.GetNode<ExploreGearInfoNode>().InfoStatusPlaying();
        ExploreManager.Instance.BuildingPlay();
        StartCoroutine(DelayPlayMotorAnimator());
    }

    /// <summary>
    /// Waits frame by frame until each motor's Animator reports isInitialized before setting
    /// IsShock, and stops early if the gear database goes away. With no motors at all, the looping
    /// sound effect is stopped.
    /// </summary>
    private IEnumerator DelayPlayMotorAnimator()
    {
        List<int> motors = GearHelpManager.Instance.GearDataBase.GetAllMotor();
        for (int i = 0; i < motors.Count; i++)
        {
            if(GearHelpManager.Instance.GearDataBase == null)
            {
                yield break;
            }
            GameObject go = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(motors[i])._relaObj;
            while (go != null && go.GetComponent<Animator>().isInitialized == false)
            {
                yield return null;
            }
            if (go != null)
            {
                go.GetComponent<Animator>().SetBool("IsShock", true);
            }
        }
        if (motors.Count.Equals(0))
        {
            AudioManager.Instance.StopSfx();
        }
    }

    public bool _IsAutoRotating
    {
        get
        {
            return _autoRotate;
        }
    }

    public bool _ShouldAutoRoting
    {
        get
        {
            return _shouldRot;
        }
    }

    public bool IsReverse
    {
        get
        {
            return _isReverse;
        }
    }

    /// <summary>
    /// Registered in Open as the action of the OperateGear state; it turns the gears through
    /// GearModuleManager only while auto rotation is on, in the direction given by _isReverse.
    /// </summary>
    void AutoRotateByDic()
    {
        if (_autoRotate)
        {
            GearModuleManager.AutoAntiClockwiseRot(_isReverse);
        }
    }

    /// <summary>
    /// Deletes the selected gear, recording an operation for each removal. An escape wheel also
    /// takes with it the last pendulum and the last release catch found among the special objects,
    /// and each gets its own record before the wheel's.
    /// </summary>
    void DeleteSelGear()
    {
        if (GearHelpManager.Instance._select.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel)
        {
            GearData.GearWheelData data = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select);
            var opRecord = GearHelpManager.Instance.GearDataBase.RemoveGearAndRela(data);
            GearHelpManager.Instance.AddOperateRecord(opRecord);
        }
        else
        {
            GearData.GearSpecialObjData data = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(GearHelpManager.Instance._select);
            if(data._objType == GearObjType.EscapeWheel)
            {
                List<int> list = GearHelpManager.Instance.GearDataBase.GetAllGearSpecial();
                int pendulumIndex = -1;
                int releaseCatchIndex = -1;
                foreach (int i in list)
                {
                    if(GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(i)._objType == GearObjType.EscapePendulum)
                    {
                        pendulumIndex = i;
                    }
                    else if (GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(i)._objType == GearObjType.EscapeReleaseCatch)
                    {
                        releaseCatchIndex = i;
                    }
                }
                if (pendulumIndex != -1)
                {
                    var pOpRecord = GearHelpManager.Instance.GearDataBase.RemoveGearAndRela(GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(pendulumIndex));
                    GearHelpManager.Instance.AddOperateRecord(pOpRecord);
                }
                if (releaseCatchIndex != -1)
                {
                    var rcOpRecord = GearHelpManager.Instance.GearDataBase.RemoveGearAndRela(GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(releaseCatchIndex));
                    GearHelpManager.Instance.AddOperateRecord(rcOpRecord);
                }
            }
            var opRecord = GearHelpManager.Instance.GearDataBase.RemoveGearAndRela(data);
            GearHelpManager.Instance.AddOperateRecord(opRecord);
        }
        // After any removal, the gear count, the buttons and the labels are refreshed, rotation
        // resumes if it was running before, and the data is saved.
        GearHelpManager.Instance.GearInfoBase.HideGearCount();
        RefreshBtnSts();
        HideDeleteUI();
        ExplorePage.Instance._exploreInfoNode.RefreshAllGearInfo();
        if (_ShouldAutoRoting)
        {
            PlayAutoRot();
        }
        GearHelpManager.Instance.GearDataBase.Save();
    }

    /// <summary>
    /// Deletes the given building, or the selected one when none is passed; nothing happens when
    /// both are null. Building 11 is one shared object that is only moved far away; any other
    /// building is destroyed at once, before the panel and prop buttons refresh.
    /// </summary>
    public void DeleteBuilding(GameObject go = null)
    {
        if(go == null)
        {
            go = ExploreManager.Instance._currentSelectBuilding;
        }
        if (go != null)
        {
            SetDeleteBuildingBtnActive(false);
            ExplorePage.Instance._exploreInfoNode.HideBuildingInfo(go);
            ExploreDataBase.Instance.RemoveCurrentSelectBuilding(go);
            if (go.Equals(ExploreManager.Instance._build_11))
            {
                go.transform.position = Vector3.one * 10000f;
            }
            else
            {
                DestroyImmediate(go);
            }
            SetTopPanel(0, null);
            RefreshGearPropOperateBtn();
            ExploreManager.Instance._currentSelectBuilding = null;
        }
    }

    /// <summary>
    /// Enters the Running state and sets OperateGear as the gear state. AutoRotateByDic is
    /// unregistered before it is registered, so repeated opens leave one copy. The layer is picked
    /// a frame later through DelaySelectLayer.
    /// </summary>
    public override void Open()
    {
        base.Open();
        ExploreManager.Instance.SetState(ExploreManager.ExploreState.Running);
        GearOperateStateController.Instance.UnRegisterStateAction(GearOperateStateController.GearOperateState.OperateGear, AutoRotateByDic);
        GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.OperateGear, AutoRotateByDic);
        GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
        StartCoroutine(DelaySelectLayer());
        Refresh();
        if (ExploreManager.Instance.Mode.Equals(ExploreManager.ExploreMode.Own))
        {
            ParentPage.GetNode<ExploreShareBtnNode>().Open();
        }
    }

    public override void Refresh()
    {
        base.Refresh();
        RefreshInfoUI();
        RefreshLikeUserUI();
        RefreshGearPropOperateBtn();
    }

    /// <summary>
    /// Makes index the current layer: the two other layers get material 0, and the current one gets
    /// its normal material back. The "Show" child shown is index/2-1, so 2, 4 and 6 map to 0, 1 and
    /// 2. Each of the column shader's _C1.._C3 flags is 1 only for its own layer. The selected
    /// gear's tint and the chain mode layer are then redone.
    /// </summary>
    public void SelectLayer(int index)
    {
        GearHelpManager.Instance.CameraOperateBase.SetCurrentLayerIndex(index);
        for (int i = 0; i < 3; ++i)
        {
            int layer = (i + 1) * 2;
            if (layer != index)
            {
                GearMatUse.SetMatByLayer(layer, 0);
            }
            else
            {
                GearMatUse.ResetCurrentNormalMat();
            }
        }
        GearUIUtils.ShowOneChild(_upLayerBtn.transform.parent.FindChild("Show"), index / 2 - 1);
        _colomnMat.SetInt("_C1", index == 2 ? 1 : 0);
        _colomnMat.SetInt("_C2", index == 4 ? 1 : 0);
        _colomnMat.SetInt("_C3", index == 6 ? 1 : 0);
        ResetSelectMat();
        ChainManager.Instance.ReSelectLayerInChainMode();
    }

    /// <summary>
    /// Gives all three layers material 0, with none kept as current.
    /// </summary>
    public void TransAllLayer()
    {
        for (int i = 0; i < 3; ++i)
        {
            int layer = (i + 1) * 2;
            GearMatUse.SetMatByLayer(layer, 0);
        }
    }

    /// <summary>
    /// Redraws the selected gear wheel. On the current layer it uses the gear's own special
    /// material 1. Otherwise it uses _selectMat tinted with that layer's color at alpha 150/255.
    /// The object is hidden while the material changes and then shown again with the highlight on.
    /// Other object types are left unchanged.
    /// </summary>
    public void ResetSelectMat()
    {
        if (GearHelpManager.Instance._select != null)
        {
            Material selMat = null;
            if (GearHelpManager.Instance._select.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel)
            {
                GearHelpManager.Instance._select.SetActive(false);
                selMat = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select)._layer == GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex() ? GearHelpManager.Instance._select.transform.FindChild("Obj").GetComponent<GearMatUse>()._specialMatAry[1] : _selectMat;
                int layerIndex = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select)._layer;
                if (layerIndex == 2)
                {
                    _selectMat.SetColor("_Color", new Color(219f / 255f, 82f / 255f, 117f / 255f, 150f / 255f));
                }
                else if (layerIndex == 4)
                {
                    _selectMat.SetColor("_Color", new Color(255f / 255f, 194f / 255f, 91f / 255f, 150f / 255f));
                }
                else if (layerIndex == 6)
                {
                    _selectMat.SetColor("_Color", new Color(112f / 255f, 137f / 255f, 185f / 255f, 150f / 255f));
                }
                GearMatUse.SetMatByObj(GearHelpManager.Instance._select.transform, selMat);
                GearHelpManager.Instance._select.SetActive(true);
                GearHelpManager.Instance._select.GetComponent<HighlightableObject>().ConstantOnImmediate();
            }
        }
    }

    /// <summary>
    /// Picks a gear under the touch. The previous selection's "Radius" child is turned off during
    /// the raycast so that it cannot be hit, then turned back on for that same object. Hits come
    /// from layers "9" and "11" in the order set by GearMiscUtils. Each hit's grandparent is taken
    /// as the gear root.
    /// </summary>
    void CustomSetSelectObj()
    {
        if (!GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.OperateGear))
        {
            return;
        }
        _lastSelect = GearHelpManager.Instance._select;
        SetRadiusCollider(_lastSelect, false);
        Ray ray = Camera.main.ScreenPointToRay(InputUtils.GetTouchPosition());
        RaycastHit[] hitAry = null;
        hitAry = Physics.RaycastAll(ray, Camera.main.farClipPlane, 1 << LayerMask.NameToLayer("9") | 1 << LayerMask.NameToLayer("11"));
        GearMiscUtils.GetOrderedRaycastAry(hitAry, Camera.main);
        if (hitAry.Length > 0)
        {
            GameObject curSelect = hitAry[0].transform.parent.parent.gameObject;
            // When _selAxisAble is set, the first hit is taken even if it is a column; otherwise
            // the first non-column hit wins. When every hit is a column, the selection stays as it
            // was.
            if (_selAxisAble)
            {
                SetHitSelect(curSelect);
            }
            else
            {
                for (int i = 0; i < hitAry.Length; ++i)
                {
                    curSelect = hitAry[i].transform.parent.parent.gameObject;
                    if (!curSelect.GetComponent<CylinderMeshGenerator>().IsColumn)
                    {
                        SetHitSelect(curSelect);
                        break;
                    }
                }
            }
        }
        else
        {
            CancelSelectObj();
        }
        SetRadiusCollider(_lastSelect, true);
    }

    void SetRadiusCollider(GameObject go, bool val)
    {
        if (go != null)
        {
            Transform t = go.transform.FindChild("Radius");
            if (t != null)
            {
                t.gameObject.SetActive(val);
            }
        }
    }

    /// <summary>
    /// A column hit only reports its axis index and type to PlayConfigHelpNode, gives it material 1
    /// and drops the gear selection. A gear hit becomes the selection, shows its type info and
    /// fires the ClickNothing callback.
    /// </summary>
    void SetHitSelect(GameObject curSelect)
    {
        if (curSelect.GetComponent<CylinderMeshGenerator>().IsColumn)
        {
            PageManager.Instance.CurrentPage.GetNode<PlayConfigHelpNode>().SetSelectInfo(GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(curSelect.gameObject), (int)GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(curSelect.gameObject)._axisType);
            GearMatUse.SetMatByObj(curSelect.transform, 1);
            CancelSelectObj();
        }
        else
        {
            SetNewSelectObj(curSelect);
            ShowGearTypeInfo(GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(curSelect));
            ClickNothingFunc();
        }
    }

    /// <summary>
    /// Finds the gear button whose _gearType matches the wheel and passes that button's icon sprite
    /// to the info node; a null wheel shows nothing.
    /// </summary>
    void ShowGearTypeInfo(GearData.GearWheelData wd)
    {
        if(wd == null)
        {
            return;
        }
        Sprite icon;
        for (int i = 0; i < _gearBtnParent.childCount; i++)
        {
            ExploreDragGearBtn btn = _gearBtnParent.GetChild(i).GetComponent<ExploreDragGearBtn>();
            if (btn != null)
            {
                if (btn._gearType.Equals(wd._gearType))
                {
                    icon = _gearBtnParent.GetChild(i).FindChild("icon").GetComponent<Image>().sprite;
                    ExplorePage.Instance._exploreInfoNode.ShowGearTypeInfo(wd._gearType, icon);
                }
            }
        }
    }

    public System.Action<GameObject> SelectGameObjectCallback
    {
        get
        {
            return _setNewSelectObjCallback;
        }

        set
        {
            _setNewSelectObjCallback = value;
        }
    }

    /// <summary>
    /// Used only in Build mode and not through UI. A hit on layer "12" gives its grandparent as the
    /// building: the old selection gets its original material back and the new one gets the select
    /// material. Its info label changes, for Building type only and only when show-all is off. A
    /// miss clears everything.
    /// </summary>
    void SelectBuildingObj()
    {
        if (!ExploreManager.Instance.State.Equals(ExploreManager.ExploreState.Running))
        {
            return;
        }
        if (GearUIUtils.IsClickUI())
        {
            return;
        }
        switch (_operateType)
        {
            case OperateType.Build:
                Ray ray = Camera.main.ScreenPointToRay(InputUtils.GetTouchPosition());
                RaycastHit[] hitAry = null;
                hitAry = Physics.RaycastAll(ray, Camera.main.farClipPlane, 1 << LayerMask.NameToLayer("12"));
                if (hitAry.Length > 0)
                {
                    GameObject curSelect = hitAry[0].transform.parent.parent.gameObject;
                    SetBuildingNotSelectState();
                    SetBuildingSelectState(curSelect);
                    SetDeleteBuildingBtnActive(true);
                    if (!_isShowAllInfo)
                    {
                        BuildingConfigItem config = ExploreDataBase.Instance.GetbuildingConfigItem(curSelect);
                        if (config._buildingType.Equals(BuildType.Building) && ExploreManager.Instance._currentSelectBuilding != curSelect)
                        {
                            if(ExploreManager.Instance._currentSelectBuilding != null)
                            {
                                ExplorePage.Instance._exploreInfoNode.HideBuildingInfo(ExploreManager.Instance._currentSelectBuilding);
                            }
                            ExplorePage.Instance._exploreInfoNode.ShowBuildingInfo(curSelect);
                        }
                    }
                    ExplorePage.Instance._exploreOperateNode.SetTopPanel(curSelect);
                    ExploreManager.Instance._currentSelectBuilding = curSelect;
                }
                else
                {
                    SetBuildingNotSelectState();
                    ExploreManager.Instance._currentSelectBuilding = null;
                    SetDeleteBuildingBtnActive(false);
                    ExplorePage.Instance._exploreOperateNode.SetTopPanel(0, null);
                    if (!_isShowAllInfo)
                    {
                        ExplorePage.Instance._exploreInfoNode.HideAllBuildingInfo();
                    }
                }
                break;
            case OperateType.Gear:

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same as the miss branch of SelectBuildingObj; used before a drag begins and when switching
    /// to Gear mode.
    /// </summary>
    public void ResetBuildingState()
    {
        SetBuildingNotSelectState();
        ExploreManager.Instance._currentSelectBuilding = null;
        SetDeleteBuildingBtnActive(false);
        ExplorePage.Instance._exploreOperateNode.SetTopPanel(0, null);
        if (!_isShowAllInfo)
        {
            ExplorePage.Instance._exploreInfoNode.HideAllBuildingInfo();
        }
    }

    /// <summary>
    /// In Other mode the button is always hidden, whatever is passed.
    /// </summary>
    void SetDeleteBuildingBtnActive(bool b)
    {
        if (_delBuildBtn == null)
        {
            return;
        }
        if (ExploreManager.Instance.Mode.Equals(ExploreManager.ExploreMode.Other))
        {
            b = false;
        }
        _delBuildBtn.SetActive(b);
    }

    void SetBuildingSelectState(GameObject go)
    {
        if(go == null)
        {
            return;
        }
        ExploreUtils.SetMaterial(go.transform, ExploreMatSet.State.Select);
    }

    void SetBuildingNotSelectState()
    {
        if(ExploreManager.Instance == null)
        {
            return;
        }
        if (ExploreManager.Instance._currentSelectBuilding != null)
        {
            GameObject building = ExploreManager.Instance._currentSelectBuilding;
            ExploreUtils.SetMaterial(building.transform, ExploreMatSet.State.Orgin);
        }
    }

    /// <summary>
    /// Does nothing during a tutorial. While the bar is up in Build mode and not paused, time
    /// builds up, and once it reaches PropHideTimer the bar slides down; any press resets that
    /// time. While the bar is down, a tap off the UI that lasts under 0.3 s slides it back up.
    /// </summary>
    void CheckPropBarUI()
    {
        if (_tutorialIsRunning)
        {
            return;
        }
        if (_bottomBarIsShow)
        {
            if (!_pausePropBarTimer)
            {
                switch (_operateType)
                {
                    case OperateType.Build:
                        _propBarTimer += Time.deltaTime;
                        if (_propBarTimer >= ExploreConstantData.Instance.PropHideTimer)
                        {
                            _propBarTimer = 0;
                            PropBarArrow(false);
                        }
                        break;
                    case OperateType.Gear:
                        break;
                    default:
                        break;
                }
            }
            if (InputUtils.OnPressed())
            {
                _propBarTimer = 0.0f;
            }
        }
        else
        {
            if (InputUtils.OnPressed() && !GearUIUtils.IsClickUI())
            {
                _onPressUnClkUI = true;
                _clkTimer = 0.0f;
            }
            else if (InputUtils.OnHeld())
            {
                _clkTimer += Time.deltaTime;
            }
            else if (InputUtils.OnReleased() && _clkTimer < _clkDelay && _onPressUnClkUI)
            {
                _clkTimer = 0.0f;
                _onPressUnClkUI = false;
                PropBarArrow(true);
            }
        }
        // Holding the screen with the bar up pauses the hide timer, and the release ends the
        // pause.
        if (InputUtils.OnHeld() && _bottomBarIsShow)
        {
            _pausePropBarTimer = true;
        }
        else if (InputUtils.OnReleased())
        {
            _pausePropBarTimer = false;
        }
    }

    public void TurorialIsRunning(bool b)
    {
        _tutorialIsRunning = b;
    }

    /// <summary>
    /// Hold-to-drag for placed buildings, used only in Build mode and never in Other mode. A press
    /// on a layer "12" building arms it. Moving more than 0.2 in the Idle state cancels. Staying
    /// still longer than _holdBuildingTimer starts the drag. A summed movement over 1 switches to
    /// following the touch. Releasing from Hold or HoldMove drops the building.
    /// </summary>
    void CheckHoldBuilding()
    {
        if(_operateType.Equals(OperateType.Gear))
        {
            return;
        }
        if(ExploreManager.Instance != null)
        {
            if (ExploreManager.Instance.Mode.Equals(ExploreManager.ExploreMode.Other))
            {
                return;
            }
        }
        if (InputUtils.OnPressed())
        {
            _holdTimer = 0;
            _holdBuildingType = HoldBuildingType.Idle;
            _clickOnBuilding = ClickOnBuilding() && !GearUIUtils.IsClickUI();
        }
        else if (InputUtils.OnHeld() && _clickOnBuilding)
        {
            switch (_holdBuildingType)
            {
                case HoldBuildingType.Idle:
                    if(InputUtils.GetTouchDeltaPosition(0).magnitude > 0.2f)
                    {
                        _clickOnBuilding = false;
                        break;
                    }
                    _holdTimer += Time.deltaTime;
                    if (_holdTimer > _holdBuildingTimer)
                    {
                        _holdBuildingType = HoldBuildingType.Hold;
                        _holdTimer = 0;
                        _holdMoveDelta = Vector3.zero;
                        BeginDragBuilding();
                    }
                    break;
                case HoldBuildingType.Hold:
                    _holdMoveDelta += InputUtils.GetTouchDeltaPosition();
                    if (_holdMoveDelta.magnitude > 1f)
                    {
                        _holdBuildingType = HoldBuildingType.HoldMove;
                    }
                    break;
                case HoldBuildingType.HoldMove:
                    DragBuilding();
                    break;
                default:
                    break;
            }
        }
        else if (InputUtils.OnReleased() && !_holdBuildingType.Equals(HoldBuildingType.Idle))
        {
            _holdBuildingType = HoldBuildingType.Idle;
            _holdTimer = 0;
            _clickOnBuilding = false;
            _holdMoveDelta = Vector3.zero;
            EndDragBuidling();
        }
    }

    bool ClickOnBuilding()
    {
        Ray ray = Camera.main.ScreenPointToRay(InputUtils.GetTouchPosition());
        RaycastHit[] hitAry = null;
        hitAry = Physics.RaycastAll(ray, Camera.main.farClipPlane, 1 << LayerMask.NameToLayer("12"));
        if (hitAry.Length > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Turns camera dragging off, then takes the building under the touch and records its id and
    /// config. The original is deleted at once through DeleteBuilding, and a preview is created in
    /// its place facing the build layer's center at its own height. Building 11 reuses its shared
    /// object and does not turn to face the center.
    /// </summary>
    void BeginDragBuilding()
    {
        ExploreCameraControl.Instance.SetDragEnableSts(false);
        Ray ray = Camera.main.ScreenPointToRay(InputUtils.GetTouchPosition());
        RaycastHit[] hitAry = null;
        hitAry = Physics.RaycastAll(ray, Camera.main.farClipPlane, 1 << LayerMask.NameToLayer("12"));
        if (hitAry.Length > 0)
        {
            ResetBuildingState();
            GameObject go = hitAry[0].transform.parent.parent.gameObject;
            ExploreDataBase.BuildData bd = ExploreDataBase.Instance.GetBuildingData(go);
            _dragBuildingItem = BuildingConfig.Instance.Get(bd._buildId);
            _dragBuildingId = bd._buildId;
            Vector3 pos = go.transform.position;
            DeleteBuilding(go);
            if (_dragBuildingId.Equals(11))
            {
                _mineShadow = ExploreManager.Instance._build_11;
            }
            else
            {
                _mineShadow = Instantiate(ResourceLoadUtils.Load<GameObject>(_buildingPrefabPath + "/Build_" + bd._buildId.ToString()));
            }
            _mineShadow.transform.SetParent(ExploreManager.Instance._buildLayer.transform);
            _mineShadow.SetActive(true);
            _mineShadow.transform.position = pos;
            _mineShadow.transform.localRotation = Quaternion.identity;
            Vector3 look = ExploreManager.Instance._buildLayer.transform.position;
            look.y = _mineShadow.transform.position.y;
            if (!_dragBuildingId.Equals(11))
            {
                _mineShadow.transform.LookAt(look);
            }
            _relaColumn = null;
            // Maps how far the look-at object's up vector leans from world up into 0.2..0.4. A dot
            // of 1 gives 0 and then 0.2; a dot of 0 gives 0.5 and then 0.3; a dot of -1 gives 1
            // and then 0.4.
            _rotV3Time = Vector3.Dot(Vector3.up, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.up);
            _rotV3Time = 1.0f - (_rotV3Time + 1.0f) * 0.5f;
            _rotV3Time = (_rotV3Time + 1.0f) * 0.2f;
            // Dragging a Building turns the other buildings transparent and shows the gear layer,
            // so that the axis columns can be seen; a Decorate changes neither.
            switch (_dragBuildingItem._buildingType)
            {
                case BuildType.Building:
                    ExploreUtils.SetMaterial(ExploreManager.Instance._buildLayer.transform, ExploreMatSet.State.Alpha);
                    ExploreGroundManager.Instance.SetGearLayerActive(true);
                    break;
                case BuildType.Decorate:
                    break;
                default:
                    break;
            }
            PropBtnBase._draging = true;
            DragBuildState();
            SetTopPanel(bd._buildId, null);
            SetDragBuildingAxisState(bd._buildId);
            ExploreCameraControl.Instance.CheckEdge(true);
            // The preview starts out marked valid until the first DragBuilding check.
            _localization = true;
            ChgLocalization();
            AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Drop"));
        }
    }

    /// <summary>
    /// Moves the preview each frame under a point raised by 5% of the screen height above the
    /// touch, pushed 0.1 toward the camera's forward direction. A NaN result means no world
    /// position was found, and the preview stays where it is.
    /// </summary>
    void DragBuilding()
    {
        if (_mineShadow == null)
        {
            Debug.LogWarning("BuildingShador is Null!");
            return;
        }
        Vector2 touch = InputUtils.GetTouchPosition() + new Vector2(0, Screen.height * 0.05f);
        Vector3 worldPos = ExploreCameraControl.Instance.GetWorldPosByTouch(touch, ExploreManager.Instance._buildLayer.transform);

        if (float.IsNaN(worldPos.x))
        {
            return;
        }
        worldPos += GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward * 0.1f;
        _mineShadow.transform.position = worldPos;
        _mineShadow.transform.localRotation = Quaternion.identity;
        Vector3 look = ExploreManager.Instance._buildLayer.transform.position;
        look.y = _mineShadow.transform.position.y;
        if (!_dragBuildingId.Equals(11))
        {
            _mineShadow.transform.LookAt(look);
        }
        _localization = true;
        _relaColumn = GearModuleManager.GetAxisGearAttachTo(_mineShadow, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, touch);
        switch (_dragBuildingItem._buildingType)
        {
            // A Building must sit on an axis column: without one it is invalid, and with one it
            // snaps to the column's x and z at its own height before the bounds and overlap
            // checks. A Decorate skips the column and is checked only for bounds and overlap.
            case BuildType.Building:
                _errorNotAxis = _relaColumn == null;
                if(_relaColumn == null)
                {
                    _localization = false;
                }
                else
                {
                    _mineShadow.transform.position = new Vector3(_relaColumn.transform.position.x, _mineShadow.transform.position.y, _relaColumn.transform.position.z);
                    _errorOverFlow = ExploreGroundManager.Instance.CheckBuildOutOfBounds(_dragBuildingId, _mineShadow.transform.position);
                    _errorBoomBuilding = ExploreGroundManager.Instance.CheckBoomBuild(_dragBuildingId, _mineShadow.transform.position);
                    _localization = !_errorOverFlow && !_errorBoomBuilding;
                }
                break;
            case BuildType.Decorate:
                _errorOverFlow = ExploreGroundManager.Instance.CheckBuildOutOfBounds(_dragBuildingId, _mineShadow.transform.position);
                _errorBoomBuilding = ExploreGroundManager.Instance.CheckBoomBuild(_dragBuildingId, _mineShadow.transform.position);
                _localization = !_errorOverFlow && !_errorBoomBuilding;
                break;
            default:
                break;
        }
        ChgLocalization();
    }

    /// <summary>
    /// The local position and rotation are read before the preview is destroyed, or, for building
    /// 11, moved off-screen. BeginDragBuilding already removed the original, so only a valid drop
    /// outside the delete area creates a building again.
    /// </summary>
    void EndDragBuidling()
    {
        Vector3 look = ExploreManager.Instance._buildLayer.transform.position;
        look.y = _mineShadow.transform.position.y;
        if (!_dragBuildingId.Equals(11))
        {
            _mineShadow.transform.LookAt(look);
        }
        Vector3 pos = _mineShadow.transform.localPosition;
        Quaternion rot = _mineShadow.transform.localRotation;
        if (!_dragBuildingId.Equals(11))
        {
            Destroy(_mineShadow);
        }
        else
        {
            _mineShadow.transform.position = Vector3.one * 10000;
        }
        if (!GearDelArea._delete)
        {
            if (_localization)
            {
                // The new building keeps the index of the column it snapped to. Its stock count
                // goes down by 1, the score is recalculated and saved, and the prop buttons
                // refresh through the gear operate interface.
                ExploreDataBase.BuildData nbd = new ExploreDataBase.BuildData();
                nbd._position = pos;
                nbd._rotation = rot;
                nbd._buildId = _dragBuildingId;
                if (_relaColumn != null)
                {
                    nbd._relaAxis = GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(_relaColumn);
                }
                nbd._obj = ExploreManager.Instance.InstantiateBuild(nbd);
                ExploreDataBase.Instance.PutBuilding(nbd);
                ExploreDataBase.Instance.ChangeBuildCount(nbd._buildId, -1);
                ExploreDataBase.Instance.CalculateScore();
                GearHelpManager.Instance.GearDataBase.Save();
                GearHelpManager.Instance.GearOperateBase.RefreshGearPropOperateBtn();
                switch (_dragBuildingItem._buildingType)
                {
                    case BuildType.Building:
                        ExploreGroundManager.Instance.ClearCoverDecorate(_dragBuildingId, nbd._obj.transform.position);
                        ExplorePage.Instance._exploreInfoNode.DragEndBuilding(nbd._obj);
                        break;
                    case BuildType.Decorate:
                        break;
                    default:
                        break;
                }
                AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Drop"));
                PlayAutoRot();
            }
            else if (_errorNotAxis)
            {
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(30100), null);
            }
            else if (_errorBoomBuilding)
            {
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(30101), null);
            }
            else if (_errorOverFlow)
            {
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(30102), null);
            }
        }
        if(GearDelArea.Instance != null)
        {
            GearDelArea.Instance.OnPointerExit(null);
        }
        // Always runs, whatever the drop result: it restores building materials for a Building
        // drag, shows the bar and the return button again, resumes rotation, re-enables the
        // camera, and clears the drag config.
        switch (_dragBuildingItem._buildingType)
        {
            case BuildType.Building:
                ExploreUtils.SetMaterial(ExploreManager.Instance._buildLayer.transform, ExploreMatSet.State.Orgin);
                ExploreGroundManager.Instance.SetGearLayerActive(false);
                ExplorePage.Instance._exploreInfoNode.HideAllGearInfo();
                break;
            case BuildType.Decorate:
                break;
            default:
                break;
        }
        PropBtnBase._draging = false;
        IdleState();
        SetTopPanel(0, null);
        SetIdleAxisState();
        ExploreCameraControl.Instance.SetDragEnableSts(true);
        _dragBuildingItem = new BuildingConfigItem();
        ExploreCameraControl.Instance.CheckEdge(false);
    }

    /// <summary>
    /// Sets the preview's first child, its children and their children to the valid or the error
    /// shadow material; deeper meshes keep theirs. sharedMaterial is assigned, so the renderers
    /// share these two materials and no copies are made.
    /// </summary>
    void ChgLocalization()
    {
        Material m = _localization ? _shadowMaterial : _errorShadowMaterial;
        Transform t = _mineShadow.transform.GetChild(0);
        if (t.GetComponent<MeshRenderer>() != null)
        {
            t.GetComponent<MeshRenderer>().sharedMaterial = m;
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            if (t.GetChild(i).GetComponent<MeshRenderer>() != null)
            {
                t.GetChild(i).GetComponent<MeshRenderer>().sharedMaterial = m;
            }
            for (int j = 0; j < t.GetChild(i).childCount; ++j)
            {
                if (t.GetChild(i).GetChild(j).GetComponent<MeshRenderer>() != null)
                {
                    t.GetChild(i).GetChild(j).GetComponent<MeshRenderer>().sharedMaterial = m;
                }
            }
        }
    }
    System.Action _clickNothiongCallback;
    public System.Action ClickNothing
    {
        get
        {
            return _clickNothiongCallback;
        }

        set
        {
            _clickNothiongCallback = value;
        }
    }

    void ClickNothingFunc()
    {
        if (_clickNothiongCallback != null)
        {
            _clickNothiongCallback();
        }
    }

    /// <summary>
    /// In Other mode both delete buttons stay hidden. Otherwise delete follows whether anything is
    /// selected, and delete-chain shows only for a selected wheel that has at least one chain.
    /// </summary>
    void RefreshBtnSts()
    {
        if (_delBtn == null)
        {
            return;
        }
        if (ExploreManager.Instance.Mode.Equals(ExploreManager.ExploreMode.Other))
        {
            _delBtn.SetActive(false);
            _delChainBtn.SetActive(false);
            return;
        }
        _delBtn.SetActive(GearHelpManager.Instance._select != null);
        if (GearHelpManager.Instance._select != null && GearHelpManager.Instance._select.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel)
        {
            _delChainBtn.SetActive(GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select)._relaChainList.Count > 0);
        }
        else
        {
            _delChainBtn.SetActive(false);
        }
    }

    System.Action<GameObject> _setNewSelectObjCallback;

    /// <summary>
    /// Restores the selected object and then clears the selection. A wheel's children return to the
    /// Default layer. It gets its normal material back if it is on the current layer, or material 0
    /// otherwise. The highlight goes off and the type info is hidden. Does nothing when nothing is
    /// selected.
    /// </summary>
    public void CancelSelectObj()
    {
        if (GearHelpManager.Instance._select != null)
        {
            GearHelpManager.Instance._select.SetActive(false);
            if (GearHelpManager.Instance._select.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel)
            {
                foreach (Transform go in GearHelpManager.Instance._select.transform.FindChild("Obj"))
                {
                    go.gameObject.layer = LayerMask.NameToLayer("Default");
                }
                if (GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select)._layer == GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex())
                {
                    GearMatUse.ResetNormalMatByObj(GearHelpManager.Instance._select.transform, true);
                }
                else
                {
                    GearMatUse.SetMatByObj(GearHelpManager.Instance._select.transform, 0);
                }
            }
            else
            {
                GearMatUse.ResetNormalMatByObj(GearHelpManager.Instance._select.transform, true);
            }
            HideDeleteUI();
            GearHelpManager.Instance._select.GetComponent<HighlightableObject>().ConstantOffImmediate();
            GearHelpManager.Instance._select.SetActive(true);
            ExplorePage.Instance._exploreInfoNode.HideGearTypeInfo();
            GearHelpManager.Instance._select = null;
        }
    }

    /// <summary>
    /// The old selection is canceled first, so only one object is ever highlighted. A wheel's
    /// children move to layer "8", and the view switches to the wheel's layer through SelectLayer,
    /// which also redoes the selection tint.
    /// </summary>
    public void SetNewSelectObj(GameObject go)
    {
        CancelSelectObj();
        GearHelpManager.Instance._select = go;
        GearMatUse.SetMatByObj(go.transform, 1);
        if (go.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel)
        {
            foreach (Transform t in go.transform.FindChild("Obj"))
            {
                t.gameObject.layer = LayerMask.NameToLayer("8");
            }
        }
        go.GetComponent<HighlightableObject>().ConstantOn(ExploreConstantData.Instance.GearSelectColor);
        if (GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select) != null)
        {
            SelectLayer(GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select)._layer);
        }
        RefreshBtnSts();
    }

    /// <summary>
    /// Exactly one of the two chain buttons is visible for OperateGear or DrawChain; any other
    /// state hides both.
    /// </summary>
    public void ChangeGearOperateState(GearOperateStateController.GearOperateState state)
    {
        GearOperateStateController.Instance.SetGearOperateState(state);
        _drawChainBtn.SetActive(state.Equals(GearOperateStateController.GearOperateState.OperateGear));
        _cancelDrawChainBtn.SetActive(state.Equals(GearOperateStateController.GearOperateState.DrawChain));
    }

    /// <summary>
    /// One button per config item, named by its id so that SortProp can parse it. Building and
    /// Decorate items go under their own scroll views; an item of any other type is not parented to
    /// either view.
    /// </summary>
    public void InitOperateStatus()
    {
        foreach (BuildingConfigItem item in BuildingConfig.Instance._items.Values)
        {
            GameObject g = Instantiate(_propBtnPrefab);
            g.SetActive(true);
            g.name = item._id.ToString();
            switch (item._buildingType)
            {
                case BuildType.Building:
                    g.transform.SetParent(_buildingBtnParent);
                    break;
                case BuildType.Decorate:
                    g.transform.SetParent(_decorateBtnParent);
                    break;
                default:
                    break;
            }
            g.transform.localPosition = Vector3.zero;
            g.transform.localRotation = Quaternion.identity;
            g.transform.localScale = Vector3.one;
            ExploreDragPropBtn dp = g.GetComponent<ExploreDragPropBtn>();
            int count = ExploreDataBase.Instance.GetBuildCount(item._id);
            dp.Init(item._id, item._buildingType, _buildingPrefabPath, count);
        }
    }

    IEnumerator DelaySelectLayer()
    {
        yield return null;
        SelectLayer(2);
    }

    /// <summary>
    /// Refreshes every prop button and then sorts only the active ones in each view, so hidden
    /// buttons keep their sibling positions.
    /// </summary>
    public void RefreshGearPropOperateBtn()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < _buildingBtnParent.childCount; ++i)
        {
            _buildingBtnParent.GetChild(i).GetComponent<ExploreDragPropBtn>().Refresh();
            if (_buildingBtnParent.GetChild(i).gameObject.activeInHierarchy)
            {
                list.Add(_buildingBtnParent.GetChild(i));
            }
        }
        SortProp(list);
        list.Clear();
        for (int i = 0; i < _decorateBtnParent.childCount; ++i)
        {
            _decorateBtnParent.GetChild(i).GetComponent<ExploreDragPropBtn>().Refresh();
            if (_decorateBtnParent.GetChild(i).gameObject.activeInHierarchy)
            {
                list.Add(_decorateBtnParent.GetChild(i));
            }
        }
        SortProp(list);
    }

    /// <summary>
    /// 刷新信息的UI，例如，等级进度，马力，等级，分数。
    /// </summary>
    public void RefreshInfoUI()
    {
        // The progress bar is score over the next level's demand: 30 out of 120 fills it to 0.25.
        // The level-up button shows once the score reaches the demand. The motor text reads
        // "count/limit".
        ParkConfigItem currentPark = ParkConfig.Instance.Get(ExploreDataBase.Instance.Level);
        if (ExploreDataBase.Instance.Level.Equals(ExploreDataBase.MaxLevel) || ExploreManager.Instance.Mode.Equals(ExploreManager.ExploreMode.Other))
        {
            _taskProgressText.transform.parent.gameObject.SetActive(false);
        }
        _taskProgressText.text = currentPark._levelUpDemandScore.ToString();
        _taskProgressSlider.value = (float)ExploreDataBase.Instance.Score / (float)currentPark._levelUpDemandScore;
        _levelUp.SetActive(ExploreDataBase.Instance.Score >= currentPark._levelUpDemandScore);
        _levelText.text = ExploreDataBase.Instance.Level.ToString();
        _scoreText.text = ExploreDataBase.Instance.Score.ToString();
        _motorNumberText.text = ExploreDataBase.Instance.GetMotorCount() + "/" + currentPark._motorUpperLimit.ToString();
        if (ExploreManager.Instance.Mode.Equals(ExploreManager.ExploreMode.Other))
        {
            PropBarArrow(false);
        }
    }

    /// <summary>
    /// The like panel appears only in Other mode; its icon is full white when the user is already
    /// liked and dark at 0.4 alpha when not.
    /// </summary>
    void RefreshLikeUserUI()
    {
        _likeUserPanel.SetActive(ExploreManager.Instance.Mode.Equals(ExploreManager.ExploreMode.Other));
        if (_likeUserPanel.activeSelf)
        {
            UserData user = ParentPage.GetNode<ExploreWorkShowNode>().GetCurrentUserData();
            if(user != null)
            {
                _likeUserPanel.transform.Find("Text").GetComponent<Text>().text = user.UserLikeCount.ToString();
                bool isIked = user.IsLikedUser;
                if (isIked)
                {
                    _likeUserPanel.transform.Find("icon").GetComponent<Image>().color = Color.white;
                }
                else
                {
                    _likeUserPanel.transform.Find("icon").GetComponent<Image>().color = new Color(0, 0, 0, 0.4f);
                }
            }
        }
    }

    /// <summary>
    /// Sorts by numeric name, highest first, then moves each button to the first sibling in that
    /// order, which leaves them lowest first. For example, ids 3, 2, 1 end up as 1, 2, 3. Building
    /// 11 is then moved to the very front.
    /// </summary>
    void SortProp(List<Transform> list)
    {
        for (int i = 0; i < list.Count - 1; ++i)
        {
            for (int j = i + 1; j < list.Count; ++j)
            {
                if (int.Parse(list[i].name) < int.Parse(list[j].name))
                {
                    Transform tTem = list[i];
                    list[i] = list[j];
                    list[j] = tTem;
                }
            }
        }
        int lay = -1;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].name.Equals("11"))
            {
                lay = i;
            }
            list[i].SetAsFirstSibling();
        }
        if (!lay.Equals(-1))
        {
            list[lay].SetAsFirstSibling();
        }
    }

    /// <summary>
    /// Slides the bar to a y position measured from the page's vertical center. Shown is half the
    /// page height down; hidden is lower by the bar's height, less 37 units that stay visible. With
    /// a page 1334 high and a bar 300 high, shown is -667 and hidden is -930. Other mode always
    /// hides it.
    /// </summary>
    public void PropBarArrow(bool b)
    {
        if (ExploreManager.Instance.Mode.Equals(ExploreManager.ExploreMode.Other))
        {
            b = false;
        }
        float y = 0.0f;
        Vector2 sd = PageManager.Instance.CurrentPage.GetComponent<RectTransform>().rect.size;
        if (b)
        {
            y = -sd.y * 0.5f;
        }
        else
        {
            y = -_bottomBar.GetComponent<RectTransform>().sizeDelta.y - sd.y * 0.5f + 37;
        }
        _bottomDownArrow.SetActive(!_bottomBarIsShow);
        _bottomUpArrow.SetActive(_bottomBarIsShow);
        _bottomBar.DOLocalMoveY(y, 0.3f).SetEase(Ease.OutBounce);
        _bottomBarIsShow = b;
    }

    /// <summary>
    /// Build mode shows the buildings in their original materials, hides the gear layer, turns off
    /// show-all and any gear selection, and plays music at full volume. Gear mode clears the
    /// building selection, makes buildings transparent and then hides them, raises the bar, lowers
    /// the music to 0.4, and loops the machine sound when motors exist.
    /// </summary>
    void SwitchItemType(OperateType type)
    {
        switch (type)
        {
            case OperateType.Build:
                if (_selectBuildTog.isOn)
                {
                    SwitchBuildType(BuildType.Building);
                }
                else
                {
                    SwitchBuildType(BuildType.Decorate);
                }
                if (_isShowAllInfo)
                {
                    OnShowInfoBtnClick();
                }
                ExploreUtils.SetMaterial(ExploreManager.Instance._buildLayer.transform, ExploreMatSet.State.Orgin);
                ExplorePage.Instance._exploreInfoNode.SetBuildState();
                ExploreGroundManager.Instance.SetGearLayerActive(false);
                ExploreManager.Instance.SetAllBuildingActive(true);
                HideDeleteUI();
                CancelSelectObj();
                AudioManager.Instance.SetMusicVolumn(1f);
                AudioManager.Instance.StopSfx();
                break;
            case OperateType.Gear:
                ResetBuildingState();
                ExploreUtils.SetMaterial(ExploreManager.Instance._buildLayer.transform, ExploreMatSet.State.Alpha);
                ExplorePage.Instance._exploreInfoNode.SetGearState();
                ExploreGroundManager.Instance.SetGearLayerActive(true);
                PropBarArrow(true);
                ExploreManager.Instance.SetAllBuildingActive(false);
                AudioManager.Instance.SetMusicVolumn(_bgmFadeOutVol);
                if (!ExploreDataBase.Instance.GetAllMotor().Count.Equals(0))
                {
                    AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Machine"), true, true);
                }
                break;
            default:
                break;
        }
        _operateType = type;
        _buildPanel.SetActive(_operateType.Equals(OperateType.Build));
        _gearPanel.SetActive(_operateType.Equals(OperateType.Gear));
        _switchBuildBtn.SetActive(_operateType.Equals(OperateType.Gear));
        _switchGearBtn.SetActive(_operateType.Equals(OperateType.Build));
        _changeLayerGo.SetActive(_operateType.Equals(OperateType.Gear));
        // The level progress shows only in Build mode, below the maximum level, and outside Other
        // mode.
        _taskProgressText.transform.parent.gameObject.SetActive(_operateType.Equals(OperateType.Build) && !ExploreDataBase.Instance.Level.Equals(ExploreDataBase.MaxLevel) && !ExploreManager.Instance.Mode.Equals(ExploreManager.ExploreMode.Other));
        RefreshShowInfoBtn(type);
        ExplorePage.Instance._exploreInfoNode.HideGearTypeInfo();
    }

    /// <summary>
    /// The chosen toggle gets a transparent background and the other a white one.
    /// </summary>
    void SwitchBuildType(BuildType type)
    {
        _decorateView.SetActive(type.Equals(BuildType.Decorate));
        _buildView.SetActive(type.Equals(BuildType.Building));
        _selectBuildTog.transform.FindChild("Background").GetComponent<Image>().color = type == BuildType.Building ? new Color(1, 1, 1, 0) : Color.white;
        _selectDecorateTog.transform.FindChild("Background").GetComponent<Image>().color = type == BuildType.Decorate ? new Color(1, 1, 1, 0) : Color.white;
    }

    /// <summary>
    /// Shows the delete area and parks the bar off-screen while a building is dragged; labels
    /// hidden for the drag come back in IdleState.
    /// </summary>
    public void DragBuildState()
    {
        _buildDragDelete.SetActive(true);
        _bottomBar.localPosition = _hidePosition;
        if (_isShowAllInfo)
        {
            ExplorePage.Instance._exploreInfoNode.HideAllBuildingInfo();
        }
    }

    public void DragGearState()
    {
        _gearDragDelete.SetActive(true);
        _bottomBar.localPosition = _hidePosition;
        if (_isShowAllInfo)
        {
            ExplorePage.Instance._exploreInfoNode.HideAllGearInfo();
        }
    }

    /// <summary>
    /// Returns from any drag state: it hides both delete areas, puts the bar back, parks the
    /// cancel-chain button, resumes rotation, and shows the labels again if show-all is on for the
    /// current mode.
    /// </summary>
    public void IdleState()
    {
        _buildDragDelete.SetActive(false);
        _gearDragDelete.SetActive(false);
        _bottomBar.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        _bottomBar.gameObject.SetActive(true);
        _returnBtn.SetActive(true);
        _cancelDrawChainBtn.transform.position = _hidePosition;
        PlayAutoRot();
        switch (_operateType)
        {
            case OperateType.Build:
                if (_isShowAllInfo)
                {
                    ExplorePage.Instance._exploreInfoNode.ShowAllBuildingInfo();
                }
                break;
            case OperateType.Gear:
                if (_isShowAllInfo)
                {
                    ExplorePage.Instance._exploreInfoNode.ShowAllGearInfo();
                }
                break;
            default:
                break;
        }
    }

    void HideDeleteUI()
    {
        if (_delChainBtn == null || _delBtn == null)
        {
            return;
        }
        _delChainBtn.SetActive(false);
        _delBtn.SetActive(false);
    }

    public void ReplaceCameraShader()
    {
        // Draws with the replacement shader only those objects whose shader has a CouldBeBlack
        // tag; ResetCameraShader goes back to normal drawing.
        Camera.main.SetReplacementShader(Shader.Find("Custom/BlackScreenEffect"), "CouldBeBlack");
    }

    public void ResetCameraShader()
    {
        Camera.main.ResetReplacementShader();
    }

    #region TopPanel
    public void ExitInfoPanel()
    {
    }

    /// <summary>
    /// Looks up the building's data and shows its speed panel with the live handle.
    /// </summary>
    public void SetTopPanel(GameObject go)
    {
        SetTopPanel(ExploreDataBase.Instance.GetBuildingData(go)._buildId, ExploreDataBase.Instance.GetBuildingData(go));
    }

    /// <summary>
    /// Id 0 shows the plain top panel, and Decorate ids leave the panel unchanged. Any other id
    /// shows a speed bar centered on (min+max)/2, with the best range placed and sized in
    /// proportion to the width. For min 0, max 100, best 60 to 80 and a width of 200: mid is 50,
    /// the best block shifts 40 right and is 40 wide, and the left part is 120 wide while the right
    /// is 40, each plus its own anchor offset.
    /// </summary>
    public void SetTopPanel(int buildId, ExploreDataBase.BuildData bd)
    {
        BuildingConfigItem cfg = BuildingConfig.Instance.Get(buildId);
        if (cfg._buildingType.Equals(BuildType.Decorate))
        {
            return;
        }
        if (cfg._id.Equals(0))
        {
            _topPanel.SetActive(true);
            _dragBuildInfoPanel.SetActive(false);
        }
        else
        {
            _topPanel.SetActive(false);
            _dragBuildInfoPanel.SetActive(true);
            _dragBuildInfoPanel.transform.FindChild("icon").GetComponent<Image>().sprite = ResourceLoadUtils.Load<Sprite>("Explore/Icon/icon_building_" + cfg._id.ToString());
            Transform sll = _dragBuildInfoPanel.transform.FindChild("slider");
            Transform sle = sll.FindChild("handle");
            float sw = sll.GetComponent<RectTransform>().rect.width;
            RectTransform sl = sll.FindChild("sliderLeft").GetComponent<RectTransform>();
            RectTransform sm = sll.FindChild("sliderMid").GetComponent<RectTransform>();
            RectTransform sr = sll.FindChild("sliderRight").GetComponent<RectTransform>();
            sm.FindChild("bestScore").GetComponent<Text>().text = cfg._bestScore.ToString();
            sl.FindChild("lowScore").GetComponent<Text>().text = cfg._normalScore.ToString();
            sr.FindChild("uppScore").GetComponent<Text>().text = cfg._normalScore.ToString();
            sl.FindChild("scoreBg/score").GetComponent<Text>().text = cfg._minSpeed.ToString();
            sm.FindChild("left/score").GetComponent<Text>().text = cfg._bestSpeedLow.ToString();
            sm.FindChild("right/score").GetComponent<Text>().text = cfg._bestSpeedUpp.ToString();
            sr.FindChild("scoreBg/score").GetComponent<Text>().text = cfg._maxSpeed.ToString();
            float mid = (cfg._maxSpeed + cfg._minSpeed) * 0.5f;
            float realMid = (cfg._bestSpeedLow + cfg._bestSpeedUpp) * 0.5f;
            float mo = (realMid - mid) / (cfg._maxSpeed - mid) * (sw * 0.5f);
            mo = Mathf.Clamp(mo, -sw * 0.5f, sw * 0.5f);
            sm.localPosition = new Vector3(mo, sm.localPosition.y, sm.localPosition.z);
            float bestWidth = (float)(cfg._bestSpeedUpp - cfg._bestSpeedLow) / (float)(cfg._maxSpeed - cfg._minSpeed) * sw;
            sm.sizeDelta = new Vector2(bestWidth, sm.sizeDelta.y);
            sl.sizeDelta = new Vector2(sw * 0.5f + sm.localPosition.x - bestWidth * 0.5f + Mathf.Abs(sl.anchoredPosition.x), sl.sizeDelta.y);
            sr.sizeDelta = new Vector2(sw * 0.5f - sm.localPosition.x - bestWidth * 0.5f + Mathf.Abs(sr.anchoredPosition.x), sr.sizeDelta.y);
            // With no building data, as during a drag, only the ranges are shown, with no handle
            // or bubbles.
            if (bd == null)
            {
                sle.gameObject.SetActive(false);
                sm.FindChild("bubble").gameObject.SetActive(false);
                sl.FindChild("bubble").gameObject.SetActive(false);
                sr.FindChild("bubble").gameObject.SetActive(false);
            }
            else
            {
                GearData.GearAxisData gad = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(bd._relaAxis);
                if (gad == null)
                {
                    return;
                }
                GameObject gov = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(bd._relaAxis)._relaAxisGo;
                // The handle uses the absolute speed of the linked axis, on the same scale: with
                // the numbers above, 90 gives 80. A speed in 60..80 is best, one in 0..60 is low,
                // and one in 80..100 is high. A speed outside 0..100 hides the handle and every
                // bubble.
                float cur = Mathf.Abs(GearModuleManager.GetSpeedByGameObject(gov)._floatVal);
                float tmid = (cfg._maxSpeed + cfg._minSpeed) * 0.5f;
                float tmo = (cur - tmid) / (cfg._maxSpeed - tmid) * (sw * 0.5f);
                tmo = Mathf.Clamp(tmo, -sw * 0.5f, sw * 0.5f);
                sle.localPosition -= new Vector3(sle.localPosition.x, 0, 0);
                sle.localPosition += new Vector3(tmo, 0, 0);
                bool best = cur >= cfg._bestSpeedLow && cur <= cfg._bestSpeedUpp;
                bool low = cur >= cfg._minSpeed && cur < cfg._bestSpeedLow;
                bool upp = cur > cfg._bestSpeedUpp && cur <= cfg._maxSpeed;
                bool tip = !best && !low && !upp;
                sm.FindChild("bubble").gameObject.SetActive(best && !tip);
                sl.FindChild("bubble").gameObject.SetActive(low && !tip);
                sr.FindChild("bubble").gameObject.SetActive(upp && !tip);
                if (!tip)
                {
                    if (best)
                    {
                        SetTopPanelBubbleBgSize(sm);
                        sm.FindChild("bubble/score").GetComponent<Text>().text = cfg._bestScore.ToString();
                    }
                    else if (low)
                    {
                        SetTopPanelBubbleBgSize(sl);
                        sl.FindChild("bubble/score").GetComponent<Text>().text = cfg._normalScore.ToString();
                    }
                    else if (upp)
                    {
                        SetTopPanelBubbleBgSize(sr);
                        sr.FindChild("bubble/score").GetComponent<Text>().text = cfg._normalScore.ToString();
                    }
                }
                sle.gameObject.SetActive(!tip);
            }
        }
    }

    /// <summary>
    /// Gives the bubble's left and right parts half of the width not used by its middle: a 200-wide
    /// bubble with an 80-wide middle gets 60 on each side.
    /// </summary>
    void SetTopPanelBubbleBgSize(RectTransform t)
    {
        RectTransform bd = t.FindChild("bubble").GetComponent<RectTransform>();
        RectTransform left = bd.FindChild("left").GetComponent<RectTransform>();
        RectTransform right = bd.FindChild("right").GetComponent<RectTransform>();
        float width = Mathf.Abs(bd.rect.width - bd.FindChild("mid").GetComponent<RectTransform>().rect.width) * 0.5f;
        left.sizeDelta = new Vector2(width, left.sizeDelta.y);
        right.sizeDelta = new Vector2(width, right.sizeDelta.y);
    }
    #endregion

    /// <summary>
    /// Shared by the show and hide buttons. In Gear mode, showing all info also makes buildings
    /// visible again, and hiding it hides them.
    /// </summary>
    void OnShowInfoBtnClick()
    {
        _isShowAllInfo = !_isShowAllInfo;
        switch (_operateType)
        {
            case OperateType.Build:
                if (_isShowAllInfo)
                {
                    ExplorePage.Instance._exploreInfoNode.ShowAllBuildingInfo();
                }
                else
                {
                    ExplorePage.Instance._exploreInfoNode.HideAllBuildingInfo();
                }
                break;
            case OperateType.Gear:
                if (_isShowAllInfo)
                {
                    ExploreManager.Instance.SetAllBuildingActive(true);
                    ExplorePage.Instance._exploreInfoNode.ShowAllGearInfo();
                }
                else
                {
                    ExploreManager.Instance.SetAllBuildingActive(false);
                    ExplorePage.Instance._exploreInfoNode.HideAllGearInfo();
                }
                break;
            default:
                break;
        }
        _showInfoBtn.SetActive(!_isShowAllInfo);
        _hideInfoBtn.SetActive(_isShowAllInfo);
    }

    /// <summary>
    /// Follows the info node's show-all flag for the given mode, so switching modes keeps each
    /// mode's own setting.
    /// </summary>
    void RefreshShowInfoBtn(OperateType type)
    {
        bool isShowAll = false;
        switch (type)
        {
            case OperateType.Build:
                isShowAll = ExplorePage.Instance._exploreInfoNode._isShowAllBuildInfo;
                break;
            case OperateType.Gear:
                isShowAll = ExplorePage.Instance._exploreInfoNode._isShowAllGearInfo;
                break;
            default:
                break;
        }
        _showInfoBtn.SetActive(!isShowAll);
        _hideInfoBtn.SetActive(isShowAll);
        _isShowAllInfo = isShowAll;
    }

    void DrawChainSucceedCallback()
    {
        // The park keeps the new chain, as it keeps a deleted one.
        GearHelpManager.Instance.GearDataBase.Save();
        // Fires only once per drawing, because it is cleared right after.
        if(_drawChainSucceed != null)
        {
            _drawChainSucceed();
            _drawChainSucceed = null;
        }
    }

    /// <summary>
    /// Colors every axis column by its absolute speed against the dragged building's config. With
    /// best 60 to 80 and a range of 0 to 100, 70 is best, 30 is normal and 120 does not turn it.
    /// Gear objects are hidden so that the columns stand out.
    /// </summary>
    public void SetDragBuildingAxisState(int buildingId)
    {
        BuildingConfigItem item = BuildingConfig.Instance.Get(buildingId);
        Transform t = ExploreManager.Instance._gearParent.transform.FindChild("Column");
        for (int i = 0; i < t.childCount; ++i)
        {
            float v = Mathf.Abs(GearModuleManager.GetSpeedByGameObject(t.GetChild(i).gameObject)._floatVal);
            if (v >= item._bestSpeedLow && v <= item._bestSpeedUpp)
            {
                SetAxisMaterial(t.GetChild(i), ExploreConstantData.Instance.BestRotateAxisMaterial);
            }
            else if (v >= item._minSpeed && v <= item._maxSpeed)
            {
                SetAxisMaterial(t.GetChild(i), ExploreConstantData.Instance.NormalRotateAxisMaterial);
            }
            else
            {
                SetAxisMaterial(t.GetChild(i), ExploreConstantData.Instance.NotRotateAxisMaterial);
            }
        }
        GearModuleManager.HideAllGearObj();
    }

    /// <summary>
    /// Sets every column back to the idle material and shows the gear objects again;
    /// EndDragBuidling calls it after each drag.
    /// </summary>
    public void SetIdleAxisState()
    {
        Transform t = ExploreManager.Instance._gearParent.transform.FindChild("Column");
        for (int i = 0; i < t.childCount; ++i)
        {
            SetAxisMaterial(t.GetChild(i), ExploreConstantData.Instance.IdleAxisMaterial);
        }
        GearModuleManager.ShowAllGearObj();
    }

    /// <summary>
    /// Expects each column to have an Obj/CL_zhuzi child with a MeshRenderer.
    /// </summary>
    void SetAxisMaterial(Transform Axis, Material m)
    {
        Axis.FindChild("Obj/CL_zhuzi").GetComponent<MeshRenderer>().sharedMaterial = m;
    }
}
