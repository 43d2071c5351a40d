/*
 * Drives the play-page operation panel for a layered gear puzzle. Init wires every panel button
 * and registers click handlers, and DelayInit registers per-state actions one frame later. A click
 * raycasts into the scene and selects an obstacle, gear wheel, escapement part or axis column.
 * Selection and layer changes (layers 2, 4 and 6) swap materials, while play and pause start or
 * stop auto-rotation together with chains, motor animators, escapement parts and audio. The
 * selected object and gear data are shared through GearHelpManager.Instance, and level rules and
 * remaining part counts come from PlayTaskData.
 */
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
/// <summary>
/// Inspector fields hold panel buttons and shared materials. The private fields hold selection,
/// fade and auto-rotation state for one play page, and several Action properties let other nodes
/// hook into layer change, selection, empty clicks, play and pause.
/// </summary>
public class PlayOperateNode : Node, IGearOperateBase
{
	public GameObject _clockwiseBtn;
	public GameObject _delBtn;
	public GameObject _delChainBtn;
	public GameObject _resetBtn;
	public GameObject _upLayerBtn;
	public GameObject _downLayerBtn;
	public Material _colomnMat;
	public Material _selectMat;
	public GameObject _drawChainBtn;
	public GameObject _cancelDrawChainBtn;
	public GameObject _operateGearBtn;
	public GameObject _outputBtn;
	public GameObject _clearDataBtn;
	public GameObject _returnBtn;
	public GameObject _finishBtn;
	public GameObject _playBtn;
	public GameObject _playReverse;
	public GameObject _pauseBtn;
	public GameObject _tipBallReset;
	public GameObject _tipBallGo;
	public Toggle _selectAxis;
	public Toggle _selectBaffle;
	public GameObject _rightArrow;
	public GameObject _leftArrow;
	public ScrollRect _propBtnScroll;
	public GameObject _showSpeedBtn;
	public GameObject _closeSpeedBtun;
	public GameObject _tipGoParent;
	public Material _escapeMat;
	public Material _escapeTranMat;
	/// <summary>
	/// Indexed by layer / 2 - 1, so layers 2, 4 and 6 read entries 0, 1 and 2.
	/// </summary>
	public Texture[] _escapeLayTex;
	public GameObject _correctBtn;
	/// <summary>
	/// SetShowColorAlpha writes the _Color alpha of these material assets, so every renderer that
	/// shares one of them fades with it.
	/// </summary>
	public Material[] _showCorrectAry;
	public GameObject _successEffect;

	private bool _selAxisAble;
	/// <summary>
	/// Counts tip-ball reset presses, and every third press shows the correct button.
	/// </summary>
	private int _tipballResetCount;
	/// <summary>
	/// _fadeIn and _fadeInTime are started by BeginFadeIn and advanced by FadeInCorrect.
	/// </summary>
	private bool _fadeIn;
	private float _fadeInTime;
	/// <summary>
	/// Star count saved by ShowFinishBtn for the info node.
	/// </summary>
	private int _finishStarCount;

	private const int Play1Index = 1;

	/// <summary>
	/// Music volume used while the machine sound plays. Pausing or leaving group view sets it back
	/// to 1.
	/// </summary>
	private readonly float _bgmFadeOutVol = 0.4f;

	/// <summary>
	/// Each handler is looked up by the button's name under that button's parent transform, so the
	/// names must be unique within each parent.
	/// </summary>
	public override void Init(params object[] args)
	{
		base.Init(args);
		//清空
		{
			UIUtils.RegisterButton(_resetBtn.name, () =>
			{
				GearHelpManager.Instance.CameraOperateBase.Reset();
			}, _resetBtn.transform.parent);
		}
		//向上层
		{
			// Layers are the even indices 2, 4 and 6. Up subtracts 2 only above 2, so 6 goes to 4,
			// 4 goes to 2, and at 2 the press does nothing.
			UIUtils.RegisterButton(_upLayerBtn.name, () =>
			{
				int curIndex = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();

				if (curIndex > 2)
				{
					curIndex -= 2;
					SelectLayer(curIndex);
				}
			}, _upLayerBtn.transform.parent);
		}
		//向下
		{
			UIUtils.RegisterButton(_downLayerBtn.name, () =>
			{
				int curIndex = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();

				// Down adds 2 only below 6, so 2 goes to 4 and 4 goes to 6.
				if (curIndex < 6)
				{
					curIndex += 2;
					SelectLayer(curIndex);
				}
			}, _downLayerBtn.transform.parent);
		}
		//删除
		{
			UIUtils.RegisterButton(_delBtn.name, () =>
			{
				// DeleteSelGear needs a selection, and RefreshBtnSts shows this button only when
				// _select is set.
				DeleteSelGear();

				GearHelpManager.Instance.GearOperateBase.RefreshGearPropOperateBtn();

				PlayTipBallMove.ResetAllTipBall(false);

			}, _delBtn.transform.parent);
		}
		//删除链条
		{
			UIUtils.RegisterButton(_delChainBtn.name, () =>
			{
				var gear = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select);
				// Free levels pass an empty list to RemoveChain, and other levels pass the level's
				// configured chains.
				var configList = new List<int>();

				if (!PlayTaskData.Instance.IsFreeLevel())
				{
					configList = GearHelpManager.Instance.GearDataBase.GetConfigChainList();
				}

				// Stored as a removal record with no wheel index (-1) through AddOperateRecord.
				var record = new GearData.OperateRecord();
				record._isAdd = false;
				record._chainDic = GearHelpManager.Instance.GearDataBase.RemoveChain(gear, configList);
				record._wheelIndex = -1;
				GearHelpManager.Instance.AddOperateRecord(record);

				// Gear data is written to storage only while saving is enabled for the level.
				if (PlaySelectLevelNode._saveEnabled)
				{
					GearHelpManager.Instance.GearDataBase.Save();
				}

				_delChainBtn.SetActive(false);
				PlayTipBallMove.ResetAllTipBall(false);

				GearHelpManager.Instance.GearInfoBase.HideShowSpeed();

				// _shouldRot stays true across a PauseAutoRot(true), so the train restarts and
				// ResetAutoRotDic runs again without the removed chain.
				if (_ShouldAutoRoting)
				{
					PlayAutoRot(true, true);
				}
			}, _delChainBtn.transform.parent);
		}
		//画链条
		{
			UIUtils.RegisterButton(_drawChainBtn.name, () =>
			{
				// When _item1 is true the chain limit blocks drawing and _item2 is shown as a
				// floating tip. Otherwise chain drawing begins.
				var validResult = PlayTaskData.Instance.GetChainCountLimitValid();
				if (validResult._item1)
				{
					PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, validResult._item2, null);
				}
				else
				{
					ChainManager.Instance.BeginDrawChain(null);
				}
			}, _drawChainBtn.transform.parent);
		}
		//放弃画链条
		{
			UIUtils.RegisterButton(_cancelDrawChainBtn.name, () =>
			{
				// Buttons are refreshed after ending the drawing mode so the delete and chain
				// buttons match the current selection.
				ChainManager.Instance.EndDrawChain();
				RefreshBtnSts();
			}, _cancelDrawChainBtn.transform.parent);
		}
		//操作齿轮
		{
			UIUtils.RegisterButton(_operateGearBtn.name, () =>
			{
				ChangeGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
			}, _operateGearBtn.transform.parent);
		}
		//输出数据
		{
			UIUtils.RegisterButton(_outputBtn.name, () =>
			{
				Debug.Log(GearHelpManager.Instance.GearDataBase.SaveAsJson());
			}, _outputBtn.transform.parent);
		}
		//清理数据
		{
			UIUtils.RegisterButton(_clearDataBtn.name, () =>
			{
				#region 清理数据
				// Clears PlayerPrefs, save data and gear data, hides the gear count, then loads
				// the select scene.
				PlayerPrefs.DeleteAll();
				Miroza.SaveData.SaveDataUtils.ClearAll();
				GearHelpManager.Instance.GearDataBase.ClearAll();
				GearHelpManager.Instance.GearInfoBase.HideGearCount();
				#endregion
				LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("SelectScene", "SelectScenePage");
			}, _outputBtn.transform.parent);
		}
		//返回
		{
			UIUtils.RegisterButton(_returnBtn.name, () =>
			{
				// When the camera reports group view, the press runs OnSetGroup(true), which
				// restores the group UI and pauses rotation, and the page stays open.
				if (_showGruop)
				{
					OnSetGroup(true);
				}
				else
				{
					SetGoalNormalMaterial();
					GearHelpManager.Instance.GearDataBase.ClearAll();
					PageManager.Instance.OpenLastPage();
					PlayTutorialManager.Instance.StopTutorial(null);
					// The sound is stopped one frame after the page switch, through
					// DelayStopSound.
					StartCoroutine(DelayStopSound());
				}
			}, _returnBtn.transform.parent);
		}
		//开始
		{
			// Play starts visible and pause hidden. PlayAutoRot and PauseAutoRot swap them
			// afterwards.
			_playBtn.SetActive(true);
			_pauseBtn.SetActive(false);
			UIUtils.RegisterButton(_playBtn.name, () =>
			{
				// Does nothing on the Free level. Elsewhere it plays forward and sends the tip
				// balls on their way.
				if (!PlaySelectLevelNode.CurrentLevel.Equals(Level.Free))
				{
					_isReverse = false;
					PlayAutoRot();
					PlayTipBallMove.PlayToGo();
					_correctBtn.SetActive(false);
				}
			}, _playBtn.transform.parent);
		}
		//直接完成问题
		{
			_tipBallGo.SetActive(false);
			UIUtils.RegisterButton(_tipBallGo.name, () =>
			{
				// Sets both run flags on every PlayTipBallMove in the scene before rotation
				// starts, so all balls move at once.
				GearMatUse.ShowAllNormalMat();
				var ballAry = GameObject.FindObjectsOfType<PlayTipBallMove>();
				foreach (var ball in ballAry)
				{
					ball._StartRun = true;
					ball._Run = true;
				}

				PlayAutoRot();
				PlayTipBallMove.PlayToGo();
				_correctBtn.SetActive(false);
			}, _tipBallGo.transform.parent);
		}
		//倒带
		{
			UIUtils.RegisterButton(_playReverse.name, () =>
			{
				// Reverse is allowed on the Free level only while the debug flag is off, and on
				// other levels only when the level's engine is not Spring.
				if ((PlaySelectLevelNode.CurrentLevel.Equals(Level.Free) && !DebugConfigController.Instance._Debug) || (!PlaySelectLevelNode.CurrentLevel.Equals(Level.Free) &&
					GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel)._engine != GearLevelConfig.EngineType.Spring))
				{
					_isReverse = true;
					PlayAutoRot(true, true, true);
				}
			}, _playReverse.transform.parent);
		}
		//暂停
		{
			UIUtils.RegisterButton(_pauseBtn.name, () =>
			{
				// Passing false makes _shouldRot false, so later deletions do not restart
				// rotation.
				PauseAutoRot(false);
			}, _pauseBtn.transform.parent);
		}
		//齿轮重置
		{
			UIUtils.RegisterButton(_tipBallReset.name, () =>
			{
				PlayTipBallMove.ResetAllTipBall(true);
				// For layers 2, 4 and 6 the current layer gets its normal material and the others
				// get material 0.
				for (int i = 0; i < 3; i++)
				{
					int layer = (i + 1) * 2;
					if (layer != GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex())
					{
						GearMatUse.SetMatByLayer(layer, 0);
					}
					else
					{
						GearMatUse.ResetCurrentNormalMat();
					}
				}

				_tipBallReset.SetActive(false);

				//自动讲解提示板
				_tipballResetCount++;
				// Example: the third press sets the counter back to 0 and shows the correct
				// button, and the first and second presses hide it.
				if (_tipballResetCount >= 3)
				{
					_tipballResetCount = 0;
					_correctBtn.SetActive(true);
				}
				else
				{
					_correctBtn.SetActive(false);
				}

				// Stops every coroutine on this component, including a pending DelayHideCorrect,
				// DelaySelectLayer, ShowEff or DelayInit.
				StopAllCoroutines();

			}, _tipBallReset.transform.parent);
		}
		//选择轴功能
		{
			// The toggle decides whether a click takes the first hit directly, columns included,
			// or skips axis columns.
			_selectAxis.onValueChanged.AddListener((sel) =>
			{
				_selAxisAble = sel;
			});
		}
		//完成挑战
		{
			UIUtils.RegisterButton(_finishBtn.name, () =>
			{
				FinishCurLevel();
			}, _finishBtn.transform.parent);
		}
		//左右箭头
		{
			UIUtils.RegisterButton(_rightArrow.name, () =>
			{
				// The right arrow moves the content left by 1000 units, and the left arrow moves
				// it right.
				MoveArrowFunc(false);
			}, _rightArrow.transform.parent);

			UIUtils.RegisterButton(_leftArrow.name, () =>
			{
				MoveArrowFunc(true);
			}, _leftArrow.transform.parent);
		}
		//群体运动状态
		{
			UIUtils.RegisterButton(_showSpeedBtn.name, () =>
			{
				OnSetGroup(true);
			}, _showSpeedBtn.transform.parent);

			UIUtils.RegisterButton(_closeSpeedBtun.name, () =>
			{
				OnSetGroup(false);
			}, _closeSpeedBtun.transform.parent);
		}
		//Correct
		{
			UIUtils.RegisterButton(_correctBtn.name, () =>
			{
				// Only on non-free levels. The level's correct layout is loaded, the other UI is
				// hidden until DelayHideCorrect restores it, and the alpha fade restarts from 0.
				if (!PlayTaskData.Instance.IsFreeLevel())
				{
					PlayGearData.Instance.InitObjFromCorrectJson(GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel)._correctData);
					SetOtherCorrect(false);
					StartCoroutine(DelayHideCorrect());
					BeginFadeIn();
				}
			}, _correctBtn.transform.parent);
		}
		//初始隐藏的东西
		_finishBtn.SetActive(false);
		// Both handlers are registered for clicks. Each returns early when it doesn't apply:
		// baffle selection needs the baffle toggle on, and gear selection ignores clicks while it
		// is on.
		GearUIUtils.RegisterCustomClickAction(CustomSetSelectObj);
		GearUIUtils.RegisterCustomClickAction(CustomSelectBaffle);
		StartCoroutine(DelayInit());
		SetShowColorAlpha(1);
	}

	/// <summary>
	/// Sets _Color on every material in _showCorrectAry to white with the given alpha.
	/// </summary>
	private void SetShowColorAlpha(float alpha)
	{
		for (int i = 0; i < _showCorrectAry.Length; i++)
		{
			_showCorrectAry[i].SetColor("_Color", new Color(1, 1, 1, alpha));
		}
	}

	/// <summary>
	/// Shows or hides the named panel children used around the correct-answer display.
	/// </summary>
	private void SetOtherCorrect(bool val)
	{
		transform.FindChild("ShowGroup").gameObject.SetActive(val);
		transform.FindChild("ChangeLayer").gameObject.SetActive(val);
		transform.FindChild("ShowSpeedGroup").gameObject.SetActive(val);
		transform.FindChild("Return").gameObject.SetActive(val);
		transform.FindChild("ShowGroup/CorrectBtn").gameObject.SetActive(val);
	}

	/// <summary>
	/// Waits the configured time, cancels the correct data, shows the panel again and resets the
	/// escape texture to slot 0, which is layer 2.
	/// </summary>
	private IEnumerator DelayHideCorrect()
	{
		yield return new WaitForSeconds(PlayConstantData.Instance._correctDataTime);
		PlayGearData.Instance.CancelCorrectData();
		SetOtherCorrect(true);
		UpEscapeColor(0);
	}

	private void TutorialDeleteGear()
	{
		// Removes only the first wheel on the axis at index 25, if that axis has any, and records
		// the removal for undo.
		var axisWheelList = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(25)._relaWheelList;
		if (axisWheelList.Count > 0)
		{
			var wheelIndex = axisWheelList[0];
			var wheel = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(wheelIndex);
			GearHelpManager.Instance.AddOperateRecord(GearHelpManager.Instance.GearDataBase.RemoveGearAndRela(wheel));
		}
		GearHelpManager.Instance.GearOperateBase.RefreshGearPropOperateBtn();
		PlayTipBallMove.ResetAllTipBall(false);
		_tipBallReset.SetActive(false);
	}

	/// <summary>
	/// Clears the click handlers registered in Init, the tip balls and any playing sound effect.
	/// </summary>
	private void OnDestroy()
	{
		GearUIUtils.ClearCustomClickAction();
		PlayTipBallMove.ClearAllTipball();
		AudioManager.Instance.StopSfx();
	}

	private IEnumerator DelayStopSound()
	{
		yield return null;
		AudioManager.Instance.StopSound();
	}

	IEnumerator DelayInit()
	{
		// The registrations wait one frame. AutoRotateByDic runs in both the OperateGear and
		// ShowFormula states, and FadeInCorrect runs only in OperateGear.
		yield return null;
		GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.OperateGear, AutoRotateByDic);
		GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.ShowFormula, AutoRotateByDic);
		GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.OperateGear, FadeInCorrect);
	}

	/// <summary>
	/// 开始淡入淡出部分
	/// </summary>
	private void BeginFadeIn()
	{
		// Restarts the fade from 0. The next calls of FadeInCorrect raise the alpha.
		_fadeInTime = 0;
		_fadeIn = true;
	}

	/// <summary>
	/// Adds Time.deltaTime each call and clamps it to 0..1. Called once per frame, the alpha
	/// reaches 1 after about one second, which is about 60 calls at 60 fps, and then the fade
	/// stops.
	/// </summary>
	private void FadeInCorrect()
	{
		if (_fadeIn)
		{
			_fadeInTime += Time.deltaTime;
			_fadeInTime = Mathf.Clamp01(_fadeInTime);
			SetShowColorAlpha(_fadeInTime);

			if (_fadeInTime == 1)
			{
				_fadeIn = false;
			}
		}
	}
	/// <summary>
	/// 隐藏操作面板
	/// </summary>
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	/// <summary>
	/// 箭头滑动功能
	/// </summary>
	/// <param name="isLeft"></param>
	private void MoveArrowFunc(bool isLeft)
	{
		// The position is clamped to half the content width either way. Example: width 1600 and x
		// = -500, pressing right gives -1500, clamped to -800, and the move tweens linearly over
		// 0.25 s.
		var width = _propBtnScroll.content.sizeDelta.x;

		var outValue = _propBtnScroll.content.localPosition.x;
		var move = isLeft ? outValue + 1000 : outValue - 1000;

		var clamp = Mathf.Clamp(move, -width * 0.5f, width * 0.5f);

		_propBtnScroll.content.DOLocalMoveX(clamp, 0.25f).SetEase(Ease.Linear);
	}
	/// <summary>
	/// 显示完成按钮
	/// </summary>
	/// <param name="isShow"></param>
	public void ShowFinishBtn(bool isShow, int starCount)
	{
		// The star count is shown when the button is shown, and 0 stars when it is hidden.
		_finishStarCount = starCount;
		_finishBtn.SetActive(isShow);
		if (isShow)
		{
			ParentPage.GetNode<PlayInfoNode>().ShowStars(_finishStarCount);
		}
		else
		{
			ParentPage.GetNode<PlayInfoNode>().ShowStars(0);
		}

		// The scales and the play group position are reset, and the return button is hidden, for
		// both values of isShow.
		_tipBallGo.transform.localScale = Vector3.one;
		_tipBallReset.transform.localScale = Vector3.one;
		_playBtn.transform.localScale = Vector3.one;
		_playBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(820, 650);
		_returnBtn.SetActive(false);
	}
	/// <summary>
	/// 完成关卡
	/// </summary>
	private void FinishCurLevel()
	{
		// Opens the success node over the current page.
		var addNodeTemp = PageManager.Instance.CurrentPage.AddNode<GameSuccessNode>();
		// Default title "Play_" plus the level number. A non-empty item name is parsed as an int
		// localization id and replaces it.
		var name = "Play_" + (int)(PlaySelectLevelNode.CurrentLevel);
		if (!string.IsNullOrEmpty(ModuleLocalData.Instance.GetCurrentItem().name))
		{
			name = LocalizationConfig.Instance.GetStringById(int.Parse(ModuleLocalData.Instance.GetCurrentItem().name));
		}
		addNodeTemp.SetAttribute(name, false, LocalizationConfig.Instance.GetStringById(1119), string.Empty,
			string.Empty, false, string.Empty, false);
		// Continue returns to the previous page.
		addNodeTemp.SetAction("BtnGroup/BtnContinue", () =>
		{
			//回到播放的页面
			PageManager.Instance.OpenLastPage();

		});
		//更新本地数据的状态
		ModuleLocalData.Instance.UpdatePlayData(1, ModuleInfo.GetLevelItem().param, 3, string.Empty, true, Play1Index);
	}
	#region AutoRotate
	/// <summary>
	/// _autoRotate says whether the train is turning now. _shouldRot says whether it should turn
	/// again after an edit. _isReverse and _isViewMode are passed to the per-frame rotation.
	/// </summary>
	private System.Action _pauseAutoRotCallback;
	private bool _isViewMode;
	private bool _autoRotate;
	private bool _shouldRot;
	private bool _isReverse;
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
	/// 暂停回转
	/// </summary>
	/// <param name="should">相同的操作,界面会发生转动,不转但是需要自动转</param>
	public void PauseAutoRot(bool should = true)
	{
		// _shouldRot must be computed before _autoRotate is cleared. Example: while rotating,
		// PauseAutoRot(true) keeps _shouldRot true, and the pause button's false clears it.
		_shouldRot = should && _autoRotate;
		_autoRotate = false;
		_playBtn.SetActive(true);
		_pauseBtn.SetActive(false);

		InfoPanelNode.Instance.StopShowSpeedNodes();

		_showSpeedBtn.SetActive(false);
		_closeSpeedBtun.SetActive(true);

		// Chains, the escapement release catch, motor animators and audio are stopped along with
		// the gears.
		ChainManager.Instance.PauseRotateChain();

		if (GearHelpManager.Instance.GearDataBase.GetEscapeReleaseCatch() != null)
		{
			//在此处-提起释放器停顿
			GearHelpManager.Instance.GearDataBase.GetEscapeReleaseCatch().GetComponent<ReleaseCatch>().StopRun();
		}

		// Puts the music back to full volume, which undoes the 0.4 set by PlayAutoRot.
		AudioManager.Instance.SetMusicVolumn(1);
		AudioManager.Instance.StopSfx();

		// Other nodes hook in through PauseAutoRotCallback.
		if (_pauseAutoRotCallback != null)
		{
			_pauseAutoRotCallback();
		}

		// Turns off the "IsShock" animator flag on every motor model.
		var gearMotorList = GearHelpManager.Instance.GearDataBase.GetAllMotor();
		for (int i = 0; i < gearMotorList.Count; i++)
		{
			var gearModel = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(gearMotorList[i])._relaObj;
			gearModel.GetComponent<Animator>().SetBool("IsShock", false);
		}

		if (gearMotorList.Count.Equals(0))
		{
			AudioManager.Instance.StopSfx();
		}

		GearMatUse.NormalGearMaterial();
	}

	private System.Action _playAutoRotCallback;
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
	/// <summary>
	/// chgShow swaps the play and pause buttons. isReverse and isViewMode are stored for
	/// AutoRotateByDic, and _shouldRot is set to true even when nothing can turn.
	/// </summary>
	public void PlayAutoRot(bool chgShow = true, bool check = true, bool isReverse = false, bool isViewMode = false)
	{
		_shouldRot = true;
		_isReverse = isReverse;
		_isViewMode = isViewMode;
		if (chgShow)
		{
			_pauseBtn.SetActive(true);
			_playBtn.SetActive(false);
		}


		// ResetAutoRotDic is called twice, and only the second call's return value sets
		// _autoRotate.
		GearModuleManager.ResetAutoRotDic();
		_autoRotate = GearModuleManager.ResetAutoRotDic();

		// Only when rotation can run is the music lowered, the looping machine sound started and
		// the chains resumed.
		if (_autoRotate)
		{
			AudioManager.Instance.SetMusicVolumn(_bgmFadeOutVol);
			AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Machine"), true, true);

			ChainManager.Instance.GoOnRotateChain();
		}

		// With an escapement the release catch starts running, and a tick loop is added when a
		// pendulum exists.
		if (GearHelpManager.Instance.GearDataBase.GetEscapeReleaseCatch() != null)
		{
			GearHelpManager.Instance.GearDataBase.GetEscapeReleaseCatch().GetComponent<ReleaseCatch>().StartRun();

			if (GearHelpManager.Instance.GearDataBase.GetEscapePendulum() != null)
			{
				AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Tick"), true, true);
			}
		}


		// Turns on the "IsShock" animator flag on every motor model while rotating.
		var gearMotorList = GearHelpManager.Instance.GearDataBase.GetAllMotor();
		for (int i = 0; i < gearMotorList.Count; i++)
		{
			var gearModel = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(gearMotorList[i])._relaObj;
			gearModel.GetComponent<Animator>().SetBool("IsShock", true);
		}


		if (_playAutoRotCallback != null)
		{
			_playAutoRotCallback();
		}

		// Restores normal gear materials, the variant that ignores the layer.
		GearMatUse.NormalGearMaterialIgnoreLayer();
	}

	/// <summary>
	/// Read-only views of the rotation flags for other nodes.
	/// </summary>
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
	/// Registered as a state action in DelayInit. It turns gears only while _autoRotate is true,
	/// passing the stored direction and view-mode flags.
	/// </summary>
	private void AutoRotateByDic()
	{
		if (_autoRotate)
		{
			GearModuleManager.AutoAntiClockwiseRot(_isReverse, _isViewMode);
		}
	}
	#endregion
	/// <summary>
	/// 删除选中物体
	/// </summary>
	private void DeleteSelGear()
	{
		// In non-free levels an object from the level configuration cannot be deleted: a tip is
		// shown and nothing changes.
		if (!PlayTaskData.Instance.IsFreeLevel() && PlayTaskData.Instance.ExistInConfig(GearHelpManager.Instance._select))
		{
			PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(10047), null);
			return;
		}

		// Obstacles are removed from PlayGearData. Gear wheels and special parts are removed from
		// the gear database with an undo record.
		if (GearHelpManager.Instance._select.GetComponent<GearObstacleBase>() != null)
		{
			PlayGearData.Instance.RemovePlayObstacle(PlayGearData.Instance.GetPlayObstacleDataByGameObject(GearHelpManager.Instance._select));
		}
		else if (GearHelpManager.Instance._select.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel)
		{
			var delGear = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select);

			GearHelpManager.Instance.AddOperateRecord(GearHelpManager.Instance.GearDataBase.RemoveGearAndRela(delGear));

			// Also updates the task's extra-part check for this gear type.
			PlayTaskData.Instance.RemoveCheckExtra((int)delGear._gearType);
		}
		else
		{
			var delObj = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(GearHelpManager.Instance._select);

			if (delObj._objType == GearObjType.EscapeWheel)
			{
				//此处无法区分新加的机芯,所以将3个都进行删除
				var gearSpecialList = GearHelpManager.Instance.GearDataBase.GetAllGearSpecial();

				// When an escape wheel is deleted, the pendulum and release catch are removed as
				// well. If several parts of one type exist, the last one found is removed.
				int pendulumIndex = -1;
				int releaseCatchIndex = -1;

				foreach (var item in gearSpecialList)
				{
					if (GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(item)._objType == GearObjType.EscapePendulum)
					{
						pendulumIndex = item;
					}
					else if (GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(item)._objType == GearObjType.EscapeReleaseCatch)
					{
						releaseCatchIndex = item;
					}
				}

				// Each part removed pushes its own record, so deleting an escape wheel can add up
				// to three records.
				if (pendulumIndex != -1)
				{
					GearHelpManager.Instance.AddOperateRecord(GearHelpManager.Instance.GearDataBase.RemoveGearAndRela(GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(pendulumIndex)));
				}

				if (releaseCatchIndex != -1)
				{
					GearHelpManager.Instance.AddOperateRecord(GearHelpManager.Instance.GearDataBase.RemoveGearAndRela(GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(releaseCatchIndex)));
				}
			}

			// The selected part itself is removed after the companion parts.
			GearHelpManager.Instance.AddOperateRecord(GearHelpManager.Instance.GearDataBase.RemoveGearAndRela(delObj));
		}

		if (PlaySelectLevelNode._saveEnabled)
		{
			GearHelpManager.Instance.GearDataBase.Save();
		}

		// Selection, gear count, select info and buttons are cleared after the removal, then the
		// manual-rotation dictionary is rebuilt.
		GearHelpManager.Instance._select = null;
		GearHelpManager.Instance.GearInfoBase.HideGearCount();

		PageManager.Instance.CurrentPage.GetNode<PlayConfigHelpNode>().HideSelectInfo();

		RefreshBtnSts();

		GearModuleManager.ResetManualRotDic();

		InfoPanelNode.Instance.DeleteGear();

		//重新设置相位
		if (_ShouldAutoRoting)
		{
			// If rotation was running or paused with should = true, it restarts so the new layout
			// turns.
			PlayAutoRot(true, true);
		}
	}
	/// <summary>
	/// 设置为操作齿轮状态
	/// </summary>
	public void InitOperateStatus()
	{
		// The layer is chosen 0.08 s later, through DelaySelectLayer, after the state switch.
		GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
		StartCoroutine(DelaySelectLayer());
		RefreshGearPropOperateBtn();
	}

	private IEnumerator DelaySelectLayer()
	{
		yield return new WaitForSeconds(0.08f);
		// Only when the step suggests no layer (0) is layer 2 selected.
		if(PlayTaskData.Instance._curStep._suggestedLayer == 0)
		{
			SelectLayer(2);
		}
	}

	private System.Action _changeLayerCallback;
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
	/// 选中图层
	/// </summary>
	/// <param name="index"></param>
	public void SelectLayer(int index)
	{
		// The callback runs before the camera layer changes.
		if (_changeLayerCallback != null)
		{
			_changeLayerCallback();
		}

		GearHelpManager.Instance.CameraOperateBase.SetCurrentLayerIndex(index);
		// Every layer other than the chosen one gets its layer material, and the chosen layer gets
		// its normal material back.
		for (int i = 0; i < 3; i++)
		{
			//图层1
			var layer = (i + 1) * 2;
			if (layer != index)
			{
				GearMatUse.SetMatByLayer(layer);
			}
			else
			{
				GearMatUse.ResetCurrentNormalMat();
			}
		}
		// Integer division maps layers 2, 4 and 6 to slots 0, 1 and 2. Example: 4 / 2 - 1 = 1. An
		// odd index such as 3 also gives 0.
		var slibIndex = index / 2 - 1;
		UpEscapeColor(slibIndex);
		GearUIUtils.ShowOneChild(_upLayerBtn.transform.parent.FindChild("Show"), slibIndex);
		// Exactly one of the column flags is 1 for layers 2, 4 and 6, and none is for any other
		// index.
		_colomnMat.SetInt("_C1", index == 2 ? 1 : 0);
		_colomnMat.SetInt("_C2", index == 4 ? 1 : 0);
		_colomnMat.SetInt("_C3", index == 6 ? 1 : 0);
		// Re-applies the selection material for the new layer, then refreshes chain mode.
		ResetSelectMat();
		ChainManager.Instance.ReSelectLayerInChainMode();
	}
	/// <summary>
	/// 更新层的颜色
	/// </summary>
	/// <param name="slibIndex"></param>
	public void UpEscapeColor(int slibIndex)
	{
		// An existing escape wheel's own layer picks the texture and slibIndex is ignored.
		// Example: a wheel on layer 4 uses texture 1.
		var escapeWheel = GearHelpManager.Instance.GearDataBase.GetEscapeWheel();

		if (escapeWheel != null)
		{
			var escapeLayer = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(escapeWheel)._layer / 2 - 1;
			_escapeMat.SetTexture("_MainTex", _escapeLayTex[escapeLayer]);
			_escapeTranMat.SetTexture("_MainTex", _escapeLayTex[escapeLayer]);
		}
		else
		{
			// With no escape wheel, the caller's slot picks the texture.
			_escapeMat.SetTexture("_MainTex", _escapeLayTex[slibIndex]);
			_escapeTranMat.SetTexture("_MainTex", _escapeLayTex[slibIndex]);
		}
	}
	/// <summary>
	/// 将所有层的透明度改透明
	/// </summary>
	public void TransAllLayer()
	{
		// Unlike SelectLayer, no layer keeps its normal material.
		for (int i = 0; i < 3; i++)
		{
			//图层1
			var layer = (i + 1) * 2;
			GearMatUse.SetMatByLayer(layer);
		}
	}
	/// <summary>
	/// 重设选中物体body3的材质,被delete,选中不同图层的时候调用
	/// </summary>
	public void ResetSelectMat()
	{
		// Only gear wheels and escape wheels are re-tinted. Other selections are left as they are.
		if (GearHelpManager.Instance._select != null)
		{
			Material mat = null;
			int curLayer = 0;
			if (GearHelpManager.Instance._select.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel || GearHelpManager.Instance._select.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.EscapeWheel)
			{
				// The object is inactive while its material is swapped and is activated again
				// afterwards.
				GearHelpManager.Instance._select.SetActive(false);

				if (GearHelpManager.Instance._select.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel)
				{
					// A part on the current layer uses its own special material 1, and a part on
					// another layer uses the shared _selectMat.
					mat = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select)._layer ==
						GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex() ? GearHelpManager.Instance._select.transform.FindChild("Obj").GetComponent<GearMatUse>()._specialMatAry[1] : _selectMat;

					curLayer = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select)._layer;
				}
				else
				{
					mat = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(GearHelpManager.Instance._select)._layer ==
									GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex() ? GearHelpManager.Instance._select.transform.FindChild("Obj").GetComponent<GearMatUse>()._specialMatAry[1] : _selectMat;

					curLayer = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(GearHelpManager.Instance._select)._layer;
				}

				// _selectMat gets a fixed tint for each layer 2, 4 and 6 with the same alpha,
				// whether or not it is the material applied.
				if (curLayer == 2)
				{
					_selectMat.SetColor("_Color", new Color(0.85882354f, 0.32156864f, 0.45882353f, 0.5882353f));
				}
				else if (curLayer == 4)
				{
					_selectMat.SetColor("_Color", new Color(1, 0.7607843f, 0.35686275f, 0.5882353f));
				}
				else if (curLayer == 6)
				{
					_selectMat.SetColor("_Color", new Color(0.4392157f, 0.5372549f, 0.7254902f, 0.5882353f));
				}

				GearMatUse.SetMatByObj(GearHelpManager.Instance._select.transform, mat);
				GearHelpManager.Instance._select.SetActive(true);
				GearHelpManager.Instance._select.GetComponent<HighlightableObject>().ConstantOnImmediate();
			}
		}
	}
	/// <summary>
	/// 选中挡板
	/// </summary>
	private void CustomSelectBaffle()
	{
		if (_selectBaffle.isOn)
		{
			Ray ray = Camera.main.ScreenPointToRay(InputUtils.GetTouchPosition());
			RaycastHit[] hits;
			// Casts up to 300 units against the layer named "12" only.
			hits = Physics.RaycastAll(ray, 300, 1 << LayerMask.NameToLayer("12"));
			GearMiscUtils.GetOrderedRaycastAry(hits, Camera.main);

			if (hits.Length > 0)
			{
				// There is no break, so when several obstacles are hit, the last one processed is
				// left selected.
				for (int i = 0; i < hits.Length; i++)
				{
					// The obstacle component is looked for two levels above the collider.
					var curSelect = hits[i].transform.parent.parent;

					if (curSelect.GetComponent<GearObstacleBase>() != null)
					{
						PageManager.Instance.CurrentPage.GetNode<PlayConfigHelpNode>().SetSelectInfo(PlayGearData.Instance.GetPlayObstacleIndexByGameObject(curSelect.gameObject), -1);
						SetNewSelectObj(curSelect.gameObject);
					}
				}
			}
		}
	}

	private bool _tipBallMoving;
	public bool _TipBallMove
	{
		get
		{
			return _tipBallMoving;
		}

		set
		{
			_tipBallMoving = value;
		}
	}

	//进行齿轮选中操作
	private GameObject _lastSelect;
	/// <summary>
	/// Runs on every custom click.
	/// </summary>
	private void CustomSetSelectObj()
	{
		// Ignored while baffle selection is on or a tip ball is moving.
		if (_selectBaffle.isOn || _TipBallMove)
		{
			return;
		}

		// Outside OperateGear the click counts as a click on nothing.
		if (!GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.OperateGear))
		{
			ClickNothingFunc();
			return;
		}

		// In non-free levels, clicks are ignored while the tip-ball reset button is showing.
		if (!PlayTaskData.Instance.IsFreeLevel())
		{
			if (_tipBallReset.activeSelf)
			{
				return;
			}
		}

		//关掉Collider再点击
		_lastSelect = GearHelpManager.Instance._select;
		// The previous selection's "Radius" child is turned off during the raycast and turned on
		// again at the end, even if the selection changes.
		SetRadiusCollider(_lastSelect, false);

		//取消选中
		CancelSelectObj();
		// The old selection is cancelled before the ray is cast, so _select is null unless a new
		// object is chosen.
		Ray ray = Camera.main.ScreenPointToRay(InputUtils.GetTouchPosition());
		RaycastHit[] hits = null;
		// Only colliders on the layers named "9" and "11" are hit.
		hits = Physics.RaycastAll(ray, 300, 1 << LayerMask.NameToLayer("9") | 1 << LayerMask.NameToLayer("11"));
		GearMiscUtils.GetOrderedRaycastAry(hits, Camera.main);

		if (hits.Length > 0)
		{
			var curSelect = hits[0].transform.parent.parent.gameObject;

			// With axis selection on, the first hit is taken as it is, even a column.
			if (_selAxisAble)
			{
				SetHitSelect(curSelect);
			}
			else
			{
				// Otherwise the first obstacle or non-column hit is taken, and columns are counted
				// and skipped.
				int excludeCol = 0;
				for (int i = 0; i < hits.Length; i++)
				{
					curSelect = hits[i].transform.parent.parent.gameObject;
					if (hits[i].transform.GetComponent<GearObstacleBase>() != null)
					{
						SetHitSelect(hits[i].transform.gameObject);
						break;
					}

					if (!curSelect.GetComponent<CylinderMeshGenerator>().IsColumn)
					{
						SetHitSelect(curSelect);
						break;
					}

					excludeCol++;
				}

				// Example: three hits that are all columns make excludeCol 3, equal to the length,
				// so the click counts as a click on nothing.
				if (excludeCol == hits.Length)
				{
					ClickNothingFunc();
				}
			}
		}
		else
		{
			ClickNothingFunc();
		}

		// Turns the previous selection's "Radius" child on again, whether or not the selection
		// changed.
		SetRadiusCollider(_lastSelect, true);
	}
	/// <summary>
	/// 处理射线碰撞设置选中物体
	/// </summary>
	/// <param name="curSelect"></param>
	private void SetHitSelect(GameObject curSelect)
	{
		if (curSelect.GetComponent<GearObstacleBase>() != null)
		{
			SetNewSelectObj(curSelect);
		}
		else
		{
			if (curSelect.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel ||
				curSelect.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.EscapeWheel)
			{
				// In free levels a click on a wheel selects the part on the current layer that
				// sits on the same axis.
				if (PlayTaskData.Instance.IsFreeLevel())
				{
					var relaList = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(GearHelpManager.Instance.GearDataBase.GetAxisObjByGearObj(curSelect))._relaWheelList;
					//处理逃逸轮开始
					var escapeWheel = GearHelpManager.Instance.GearDataBase.GetEscapeWheel();
					// The escape wheel is taken when it shares the clicked axis and is on the
					// current layer.
					if (escapeWheel != null &&
						GearHelpManager.Instance.GearDataBase.GetAxisObjByGearObj(curSelect) == GearHelpManager.Instance.GearDataBase.GetEscapeAxis() &&
						GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(escapeWheel)._layer == GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex())
					{
						curSelect = escapeWheel;
					}
					//处理逃逸轮结束
					for (int i = 0; i < relaList.Count; i++)
					{
						// A wheel on this axis on the current layer replaces any earlier choice,
						// the escape wheel included.
						var delObj = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(relaList[i]);
						if (delObj._layer == GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex())
						{
							curSelect = delObj._relaWheelGo;
							break;
						}
					}
				}

				SetNewSelectObj(curSelect);
			}

			// Columns only get info and highlight material 1, and _select stays null.
			if (curSelect.GetComponent<CylinderMeshGenerator>().IsColumn)
			{
				if (curSelect.GetComponent<CylinderMeshGenerator>().IsColumn)
				{
					PageManager.Instance.CurrentPage.GetNode<PlayConfigHelpNode>().SetSelectInfo(GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(curSelect.gameObject), (int)GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(curSelect.gameObject)._axisType);
					GearMatUse.SetMatByObj(curSelect.transform, 1);
				}

				RefreshBtnSts();
			}
		}
	}
	/// <summary>
	/// 刷新按钮状态
	/// </summary>
	private void RefreshBtnSts()
	{
		// In free levels the clockwise group shows only for a selected gear wheel that is not in
		// the auto-rotate dictionary.
		if (PlayTaskData.Instance.IsFreeLevel() && _clockwiseBtn != null)
		{
			_clockwiseBtn.transform.parent.gameObject.SetActive(GearHelpManager.Instance._select != null &&
				GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select) != null &&
				!GearModuleManager.AutoRotateDic.ContainsKey(GearHelpManager.Instance._select));
		}

		// Delete shows for any selection except a configured object in a non-free level.
		if (_delBtn != null)
		{
			if (GearHelpManager.Instance._select != null)
			{
				if (!PlayTaskData.Instance.IsFreeLevel() && PlayTaskData.Instance.ExistInConfig(GearHelpManager.Instance._select))
				{
					_delBtn.SetActive(false);
				}
				else
				{
					_delBtn.SetActive(true);
				}
			}
			else
			{
				_delBtn.SetActive(false);
			}
		}
		// Only a selected gear wheel, not an obstacle, can show the delete-chain button.
		if ((GearHelpManager.Instance._select != null && GearHelpManager.Instance._select.GetComponent<GearObstacleBase>() == null && GearHelpManager.Instance._select.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel))
		{
			if (_delChainBtn != null)
			{
				var configChainList = GearHelpManager.Instance.GearDataBase.GetConfigChainList();
				var gearChainList = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select)._relaChainList;
				// Shown only when the wheel has chains and none of them is a configured chain.
				// Example: chains [3, 5] with configured [5] keeps it hidden.
				var showDelChain = gearChainList.Count > 0;

				for (int i = 0; i < gearChainList.Count; i++)
				{
					if (configChainList.Contains(gearChainList[i]))
					{
						showDelChain = false;
						break;
					}
				}

				_delChainBtn.SetActive(showDelChain);
			}
		}
		else
		{
			if (_delChainBtn != null)
			{
				_delChainBtn.SetActive(false);
			}
		}
	}
	/// <summary>
	/// 未选中物体的时候;
	/// </summary>
	private System.Action _clickNothiongCallback;
	/// <summary>
	/// Set by other nodes and invoked by ClickNothingFunc when a click selects nothing.
	/// </summary>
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
	private void ClickNothingFunc()
	{
		if (_clickNothiongCallback != null)
		{
			_clickNothiongCallback();
		}
	}
	/// <summary>
	/// Does nothing when go is null or has no "Radius" child.
	/// </summary>
	private void SetRadiusCollider(GameObject go, bool val)
	{
		if (go != null)
		{
			var pos = go.transform.FindChild("Radius");
			if (pos != null)
			{
				pos.gameObject.SetActive(val);
			}
		}
	}
	/// <summary>
	/// 取消选中物体
	/// </summary>
	public void CancelSelectObj()
	{
		// Undoes SetNewSelectObj: the object is turned off while its look changes, then on again.
		if (GearHelpManager.Instance._select != null)
		{
			GearHelpManager.Instance._select.SetActive(false);
			// The Obj children go back from layer "8" to "12" for obstacles or "Default" for other
			// objects.
			foreach (var t in GearHelpManager.Instance._select.transform.FindChild("Obj"))
			{
				var layer = GearHelpManager.Instance._select.GetComponent<GearObstacleBase>() != null ? "12" : "Default";
				((Transform)t).gameObject.layer = LayerMask.NameToLayer(layer);
			}

			// A gear wheel off the current layer gets material 0. Every other case gets its normal
			// material.
			if (GearHelpManager.Instance._select.GetComponent<CylinderMeshGenerator>() != null)
			{
				if (GearHelpManager.Instance._select.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel)
				{
					if (GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select)._layer ==
						GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex())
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
			}
			else
			{
				GearMatUse.ResetNormalMatByObj(GearHelpManager.Instance._select.transform, true);
			}
			GearHelpManager.Instance._select.GetComponent<HighlightableObject>().ConstantOffImmediate();
			GearHelpManager.Instance._select.SetActive(true);
		}

		// _select is cleared and the buttons refreshed even when nothing was selected.
		GearHelpManager.Instance._select = null;
		RefreshBtnSts();
	}

	private System.Action<GameObject> _setNewSelectObjCallback;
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
	/// 设置当前选中物体
	/// </summary>
	/// <param name="go"></param>
	public void SetNewSelectObj(GameObject go)
	{
		// The old selection is always cancelled first, so an early return below leaves nothing
		// selected.
		CancelSelectObj();

		// In non-free levels motors cannot be selected.
		if (!PlayTaskData.Instance.IsFreeLevel())
		{
			if (GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(go) != null)
			{
				if (GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(go)._objType == GearObjType.GearMotor)
				{
					return;
				}
			}
		}

		// Material 1 is applied to the new selection first. The matching index goes to the config
		// help node.
		GearHelpManager.Instance._select = go;
		GearMatUse.SetMatByObj(go.transform, 1);
		var index = -1;
		if (go.GetComponent<GearObstacleBase>() != null)
		{
			index = PlayGearData.Instance.GetPlayObstacleIndexByGameObject(go);
		}
		else if (go.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearWheel)
		{
			index = GearHelpManager.Instance.GearDataBase.GetGearWheelIndexByGameObject(go);
			InfoPanelNode.Instance.SetCurrentShowGameObject(go);
		}
		else
		{
			index = GearHelpManager.Instance.GearDataBase.GetGearSpecialIndexByGameObject(go);
		}

		// Moves every Obj child to layer "8". CancelSelectObj moves them back.
		foreach (Transform t in go.transform.FindChild("Obj"))
		{
			t.gameObject.layer = LayerMask.NameToLayer("8");
		}

		go.GetComponent<HighlightableObject>().ConstantOn(new Color(180 / 255f, 1f, 0, 255f));
		PageManager.Instance.CurrentPage.GetNode<PlayConfigHelpNode>().SetSelectInfo(index, -1);

		// Selecting a wheel or the escape wheel switches to its layer. SelectLayer also calls
		// ResetSelectMat, which re-tints it for that layer.
		if (GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select) != null)
		{
			SelectLayer(GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select)._layer);
		}
		else if (GearHelpManager.Instance._select == GearHelpManager.Instance.GearDataBase.GetEscapeWheel())
		{
			SelectLayer(GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByGameObject(GearHelpManager.Instance._select)._layer);
		}

		RefreshBtnSts();

		// The callback receives the object that was passed in, after the buttons are refreshed.
		if (_setNewSelectObjCallback != null)
		{
			_setNewSelectObjCallback(go);
		}
	}
	/// <summary>
	/// 进入画链条模式或者操作齿轮模式
	/// </summary>
	/// <param name="state"></param>
	public void ChangeGearOperateState(GearOperateStateController.GearOperateState state)
	{
		GearOperateStateController.Instance.SetGearOperateState(state);

		// Each button leads to the other mode. In any state other than OperateGear or DrawChain
		// both are hidden.
		_drawChainBtn.SetActive(state.Equals(GearOperateStateController.GearOperateState.OperateGear));
		_operateGearBtn.SetActive(state.Equals(GearOperateStateController.GearOperateState.DrawChain));
	}
	/// <summary>
	/// 刷新齿轮按钮
	/// </summary>
	public void RefreshGearPropOperateBtn()
	{
		var trans = _propBtnScroll.content;

		// Non-free levels show the buttons from the step's part counts and collect the usable
		// types for auto-matching.
		if (!PlayTaskData.Instance.IsFreeLevel())
		{
			var curIncludeList = new List<GearData.GearType>();
			for (int i = 0; i < trans.childCount; i++)
			{
				var btn = trans.GetChild(i).GetComponent<GearPropOperateBtn>();

				// In escapement steps each escapement button shows a count of 1 while its part is
				// absent and hides once the part exists. The loop then moves on to the next child.
				if (PlayTaskData.Instance._curStep._escapement)
				{
					//如果是机芯就刷新UI
					if (trans.GetChild(i).GetComponent<EscapeWheelOperateBtn>() != null || trans.GetChild(i).GetComponent<ReleaseCatchOperateBtn>() != null ||
						trans.GetChild(i).GetComponent<PendulumOperateBtn>() != null)
					{
						if (trans.GetChild(i).GetComponent<EscapeWheelOperateBtn>() != null)
						{
							if (GearHelpManager.Instance.GearDataBase.GetEscapeAxis() != null)
							{
								trans.GetChild(i).gameObject.SetActive(false);
							}
							else
							{
								trans.GetChild(i).gameObject.SetActive(true);
								trans.GetChild(i).FindChild("number").gameObject.SetActive(true);
								trans.GetChild(i).FindChild("number/Text").GetComponent<Text>().text = "1";
							}
						}
						else if (trans.GetChild(i).GetComponent<ReleaseCatchOperateBtn>() != null)
						{
							if (GearHelpManager.Instance.GearDataBase.GetEscapeReleaseCatch() != null)
							{
								trans.GetChild(i).gameObject.SetActive(false);
							}
							else
							{
								trans.GetChild(i).gameObject.SetActive(true);
								trans.GetChild(i).FindChild("number").gameObject.SetActive(true);
								trans.GetChild(i).FindChild("number/Text").GetComponent<Text>().text = "1";
							}
						}
						else if (trans.GetChild(i).GetComponent<PendulumOperateBtn>() != null)
						{
							if (GearHelpManager.Instance.GearDataBase.GetEscapePendulum() != null)
							{
								trans.GetChild(i).gameObject.SetActive(false);
							}
							else
							{
								trans.GetChild(i).gameObject.SetActive(true);

								trans.GetChild(i).FindChild("number").gameObject.SetActive(true);
								trans.GetChild(i).FindChild("number/Text").GetComponent<Text>().text = "1";
							}
						}
						continue;
					}
				}

				// Children without GearPropOperateBtn are hidden, and this includes escapement
				// buttons in steps without escapement.
				if (btn == null)
				{
					//新加的机芯按钮关闭
					trans.GetChild(i).gameObject.SetActive(false);
				}
				else
				{
					//如果没有现实剩余物体直接续关闭
					var numberText = trans.GetChild(i).FindChild("number/Text").GetComponent<Text>();
					// A count of -1 or more enables the type. Below -1 the button is hidden and
					// the type left out.
					var gearEnable = PlayTaskData.Instance.GetUseAbledGearCount(btn._gearType) >= -1;
					trans.GetChild(i).gameObject.SetActive(gearEnable);

					//当前存在蓝色符合UI
					_propBtnScroll.transform.parent.FindChild("bgAlpha").gameObject.SetActive(gearEnable);
					// Both background objects are set for each button, so the last prop button
					// checked decides them.
					_propBtnScroll.transform.parent.FindChild("bgBlue").gameObject.SetActive(gearEnable);

					if (gearEnable)
					{
						var count = PlayTaskData.Instance.GetUseAbledGearCount(btn._gearType);

						// Example: count 2 shows "2". Count 0 hides the button but still lists the
						// type for auto-matching.
						if (count >= 0)
						{
							numberText.transform.parent.gameObject.SetActive(true);
							count = PlayTaskData.Instance.GetUseAbledGearCount(btn._gearType);
							numberText.text = count.ToString();
							curIncludeList.Add(btn._gearType);
							if (count == 0)
							{
								trans.GetChild(i).gameObject.SetActive(false);
							}
						}
						else if (count == -1)
						{
							// -1 hides the number badge and keeps the button and the type.
							numberText.transform.parent.gameObject.SetActive(false);
							curIncludeList.Add(btn._gearType);
						}
					}
				}
			}

			// Auto-matching is limited to the types collected above.
			GearAutoMatchManager.Instance.ResetAutoMatchGear(curIncludeList);
		}
		else
		{
			// Free levels show every prop button with its number cleared. Other buttons show only
			// in debug mode.
			for (int i = 0; i < trans.childCount; i++)
			{
				//当前列表包含机芯Debug状态可以添加,否则就不能添加
				if (!DebugConfigController.Instance._Debug && trans.GetChild(i).GetComponent<GearPropOperateBtn>() == null)
				{
					trans.GetChild(i).gameObject.SetActive(false);
				}
				else
				{
					trans.GetChild(i).gameObject.SetActive(true);
					var numberText = trans.GetChild(i).FindChild("number/Text");
					if (numberText != null)
					{
						numberText.GetComponent<Text>().text = string.Empty;
					}
				}
			}
		}

		// The config help node is closed and the debug-only controls are hidden for both level
		// kinds.
		ParentPage.GetNode<PlayConfigHelpNode>().Close(false);


		_selectAxis.gameObject.SetActive(false);
		_selectBaffle.gameObject.SetActive(false);

		_outputBtn.gameObject.SetActive(false);
		_playReverse.gameObject.SetActive(false);
		_clearDataBtn.SetActive(false);
		RefreshBtnSts();
	}

	public void ReplaceCameraShader()
	{
		// While set, the main camera renders objects whose shaders carry the "CouldBeBlack" tag
		// with the replacement shader.
		Camera.main.SetReplacementShader(Shader.Find("Custom/BlackScreenEffect"), "CouldBeBlack");
	}

	public void ResetCameraShader()
	{
		Camera.main.ResetReplacementShader();
	}

	/// <summary>
	/// With true it restores the ShowGroup UI and mission panel, leaves rotation stopped and sets
	/// audio back to normal. With false it starts view-mode rotation with speed nodes and machine
	/// sound.
	/// </summary>
	private void OnSetGroup(bool finish = false)
	{
		transform.Find("ShowGroup").gameObject.SetActive(finish);
		PlayCameraCtl.Instance.ShowGroup(finish);
		ParentPage.GetNode<InfoPanelNode>().transform.Find("MissionPanelParent").gameObject.SetActive(finish);

		if (finish)
		{
			InfoPanelNode.Instance.StopShowSpeedNodes();
			// PlayAutoRot followed by PauseAutoRot(false) resets the rotation dictionary and
			// leaves rotation stopped with _shouldRot false.
			PlayAutoRot();
			PauseAutoRot(false);
			_returnBtn.SetActive(!_finishBtn.activeSelf);
		}
		else
		{
			// View-mode rotation; AutoRotateByDic passes the view-mode flag on.
			PlayAutoRot(true, true, false, true);
			InfoPanelNode.Instance.StartShowSpeedNodes();
			_returnBtn.SetActive(true);
			PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(70001), null);
		}

		_showSpeedBtn.SetActive(!finish);
		_closeSpeedBtun.SetActive(finish);

		// Full volumes when the group view is restored. Otherwise the machine loop plays, plus a
		// tick loop with a pendulum, at the lowered music volume.
		if (finish)
		{
			AudioManager.Instance.StopSfx();
			AudioManager.Instance.SetSfxVolumn(1);
			AudioManager.Instance.SetMusicVolumn(1);
		}
		else
		{
			AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Machine"), true, true);
			if (GearHelpManager.Instance.GearDataBase.GetEscapePendulum() != null)
			{
				AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Tick"), true, true);
			}
			AudioManager.Instance.SetMusicVolumn(_bgmFadeOutVol); ;
		}
	}

	public override void Refresh()
	{
		// Runs the level-based hiding after the base refresh.
		base.Refresh();

		//根据配置文件显示特定UI
		HideUIByLevelConfig();
	}

	/// <summary>
	/// Objects hidden for the current level, so the next refresh can show them again.
	/// </summary>
	private List<Transform> _hideUIs = new List<Transform>();
	private void HideUIByLevelConfig()
	{
		//首先将之前隐藏UI,重新显示
		for (int i = 0; i < _hideUIs.Count; i++)
		{
			// Shows the earlier hidden objects again first, so hides from one level do not carry
			// into the next.
			_hideUIs[i].gameObject.SetActive(true);
		}
		_hideUIs.Clear();

		//配置文件没有自由挑战
		var curLevel = (int)(PlaySelectLevelNode.CurrentLevel);
		// Levels not in the config hide nothing, and paths that are not found are skipped.
		if (GearLevelConfig.Instance.items.ContainsKey(curLevel))
		{
			var hideUIList = GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel)._hideButtons;
			for (int i = 0; i < hideUIList.Count; i++)
			{
				var showUI = transform.Find(hideUIList[i]);
				if (showUI != null)
				{
					showUI.gameObject.SetActive(false);
					_hideUIs.Add(showUI);
				}
			}
		}
	}

	public void SetBaffleActive(bool b)
	{
		GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.Find("ObstacleGear").gameObject.SetActive(b);
	}

	private GameObject _tipballParent;
	/// <summary>
	/// Finds "TipballParent" the first time and searches again once the cached object is destroyed.
	/// </summary>
	public GameObject _tbParent
	{
		get
		{
			if (_tipballParent == null)
			{
				_tipballParent = GameObject.Find("TipballParent");
			}
			return _tipballParent;
		}
	}

	/// <summary>
	/// Turning the parent on also calls PlayTipBallMove.ReRun.
	/// </summary>
	public void SetTipballActive(bool b)
	{
		_tbParent.SetActive(b);

		if (b)
		{
			PlayTipBallMove.ReRun();
		}
	}

	/// <summary>
	/// 将齿轮和小球设置为普通材质
	/// </summary>
	public Material _tipBallGoalMaterial;
	public void SetGoalNormalMaterial()
	{
		GameObject tbp = GameObject.Find("TipballParent");
		for (int i = 0; i < tbp.transform.childCount; i++)
		{
			var node = tbp.transform.GetChild(i);
			// Children named "goal" and boxes with PlayBoxAnimator are skipped, and every other
			// child must have PlayTipBallMove.
			if (!node.name.Contains("goal") && node.GetComponent<PlayBoxAnimator>() == null)
			{
				node.GetComponent<PlayTipBallMove>().OutAlphaSts();
			}
		}
		PlayTipBallMove.ReRun();

		// Goal material goes back to an opaque unlit texture shader.
		_tipBallGoalMaterial.shader = Shader.Find("Unlit/Texture");
	}

	/// <summary>
	/// 将小球设置为半透明
	/// </summary>
	public void SetGoalAlpha()
	{
		// Every child whose name does not contain "goal" needs PlayTipBallMove.
		GameObject tbp = GameObject.Find("TipballParent");
		for (int i = 0; i < tbp.transform.childCount; i++)
		{
			var node = tbp.transform.GetChild(i);
			if (!node.name.Contains("goal"))
			{
				node.GetComponent<PlayTipBallMove>().ChangeToAlphaSts();
			}
		}

		// The goal material gets a transparent shader and a fixed tint.
		_tipBallGoalMaterial.shader = Shader.Find("Custom/TranTexColor");
		_tipBallGoalMaterial.SetColor("_Color", new Color(1, 1, 0.7294118f, 0.3137255f));
	}

	public GameObject _openEffect;


	public void ShowOpenEffect()
	{
		StartCoroutine(ShowEff());
	}

	private IEnumerator ShowEff()
	{
		// The effect spawns 0.15 s after the call at the task's success position, and the fly
		// sound plays 1.8 s after that.
		yield return new WaitForSeconds(0.15f);
		var ef = GameObject.Instantiate(_openEffect);
		ef.name = "PlayEffect";
		ef.transform.position = PlayTaskData.Instance.GetSuccessFinalPos();
		yield return new WaitForSeconds(1.8f);
		AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Fly"), false, true);
	}

	/// <summary>
	/// Reads the group-view flag from the camera controller.
	/// </summary>
	private bool _showGruop
	{
		get
		{
			return PlayCameraCtl.Instance._showGroup;
		}
	}

	/// <summary>
	/// The "Mask" child is shown while operation is disabled and hidden while it is enabled.
	/// </summary>
	public void SetOpEnable(bool enabled)
	{
		transform.FindChild("Mask").gameObject.SetActive(!enabled);
	}
}
