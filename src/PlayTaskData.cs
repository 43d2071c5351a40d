/*
 * Keeps the play state of the current level step as one lazily created shared object, and checks
 * the player's gear layout against the step's tasks. ResetCurStep must run first for each step: it
 * records obstacle transforms, sets up per-type gear allowances, highlights target axes, spawns
 * tipballs and starts the step's tutorial script. TipBallResult later picks the success or fail
 * action for _curStep and plays it, then fades the UI back. Limit and allowance methods compare
 * level config maxima with the parts the player added beyond the config-placed ones. UI fades run
 * frame by frame through actions registered with GearOperateStateController, and they share
 * _fadeList and _fadeTimeLength.
 */
using UnityEngine;
using Action = System.Action;
using Math = System.Math;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Miroza.UI;
using Miroza.Tutorial;
using UnityEngine.UI;
using DG.Tweening;
using StructUtils;

public class PlayTaskData
{
	/// <summary>
	/// Backing field for Instance. Clear sets it to null, so the next read of Instance builds a
	/// fresh object with empty dictionaries and no current step.
	/// </summary>
	private static PlayTaskData _instance;
	public PlayTaskData()
	{
	}
	/// <summary>
	/// Creates the object on first read. Every caller then shares it until Clear is called.
	/// </summary>
	public static PlayTaskData Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PlayTaskData();
			}
			return _instance;
		}
	}

	public bool ShouldGetBuild()
	{
		int currentModelId = GetCurrentModelId();
		// A model id of 0 means the step has no model. Otherwise the model is still to be earned
		// only while the building save data's done list lacks it. For example, id 5 not in the
		// list gives true.
		bool b = (currentModelId != 0) && (!ModuleCenterBuildingSaveData.Instance.m_AlreadyDoneList.Contains(currentModelId));
		return b;
	}


	/// <summary>
	/// 生成成功抽象模型
	/// </summary>
	public void GenerateModel()
	{
		// Free levels never spawn the box. ShouldGetBuild then filters out steps without a model
		// or with one already done.
		if (!IsFreeLevel())
		{
			if (ShouldGetBuild())
			{
				// The box is parented under TipballParent, the same object the tipballs are loaded
				// into, and placed where GetSuccessModelPos computes.
				GameObject go = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/Play_Box"));
				go.transform.SetParent(GameObject.Find("TipballParent").transform);
				go.transform.position = GetSuccessModelPos();
				go.GetComponent<PlayBoxAnimator>().PlayAnimator("RotAndUpDown");
			}
		}
	}

	/// <summary>
	/// 获取当前模型ID
	/// </summary>
	public int GetCurrentModelId()
	{
		// The step art entry is keyed by the id of the module's current item, and modelId is read
		// from that entry.
		StepArtConfigItem stepArtConfigItem = GearStepArtConfig.Instance.Get(ModuleLocalData.Instance.GetCurrentItem().id);
		return stepArtConfigItem.modelId;
	}

	public GameObject GetSuccessTipball()
	{
		// The name matches the one LoadTipBall gives, so this needs ResetCurStep to have set
		// _firstTipballId and spawned that ball. GameObject.Find returns null when no such object
		// exists.
		GameObject tipballGo = GameObject.Find("Tipball_" + _firstTipballId);
		return tipballGo;
	}


	/// <summary>
	/// 获取成功的出口位置
	/// </summary>
	/// <returns></returns>
	public Vector3 GetSuccessFinalPos()
	{
		// Lifts the exit point above the success tipball by _finalBoxPos along world up.
		return GetSuccessTipball().transform.position + Vector3.up * PlayConstantData.Instance._finalBoxPos;
	}
	/// <summary>
	/// 获得成功抽象模型的位置
	/// </summary>
	/// <returns></returns>
	public Vector3 GetSuccessModelPos()
	{
		// Free levels have no success model, so the origin is returned.
		if(IsFreeLevel())
		{
   			return UnityEngine.Vector3.zero;
		}

        UnityEngine.Vector3 modelPos = Vector3.zero;
		// Scans every tipball in the scene. modelPos is overwritten on each match, so if several
		// success aim-point balls exist the last one found wins. If there are none, the result
		// stays Vector3.zero.
		PlayTipBallMove[] objs = GameObject.FindObjectsOfType<PlayTipBallMove>();
		foreach( PlayTipBallMove move in objs)
		{
			TipballConfig.TipballConfigItem item = TipballConfig.Instance.Get(move.GetId());
			if(item._resultType==TipballConfig.ResultType.Success && item._aimType==TipballConfig.TipballAimType.AimPoint)
			{
				string posParam = item._aimParam;
				// _aimParam holds "x|y". Both parts are parsed with the invariant culture, so '.'
				// is the decimal mark in any locale, and z comes from TipballParent. For example,
				// "1.5|2" with parent z 3 gives (1.5, 2, 3), then the 0.6 drop gives (1.5, 1.4,
				// 3).
				string[] tempPosAry = posParam.Split('|');
				modelPos = new Vector3(float.Parse(tempPosAry[0], CultureInfo.InvariantCulture),float.Parse(tempPosAry[1], CultureInfo.InvariantCulture),GameObject.Find("TipballParent").transform.position.z);
				modelPos += Vector3.down *0.6f;
			}
		}
		return modelPos;
	}

	public void Clear()
	{
		// Only the static reference is dropped. Anyone still holding this object keeps its fields
		// as they are.
		_instance = null;
	}

	/// <summary>
	/// Current step config, set by ResetCurStep. Nearly every other method reads it, so they need
	/// ResetCurStep to have run at least once.
	/// </summary>
	public GearStepConfig.GearStepConfigItem _curStep;
	/// <summary>
	/// Tutorial script name chosen by TipBallResult. The literal string "null" means the step has
	/// no feedback for that result.
	/// </summary>
	private string _actionString;
	private int _tempCurrentLevel;
	/// <summary>
	/// True when _curStep is the final entry of the level's _steps list. FeedBackUIFadeIn reads it.
	/// </summary>
	private	bool _isLastStep;
	/// <summary>
	/// Invoked at most once, after the feedback tutorial completes, then cleared.
	/// </summary>
	private Action _dialogCallback;
	/// <summary>
	/// Id of the first tipball listed by the current step's tasks. GetSuccessTipball and
	/// _CenterTipballId read it.
	/// </summary>
	private int _firstTipballId;

	/// <summary>
	/// Called when a tipball run ends. It stores the callback, works out whether this is the last
	/// step, picks the action and starts feedback.
	/// </summary>
	public void TipBallResult(TipballConfig.ResultType resultType, Action callback = null)
	{
		_dialogCallback = callback;
		_tempCurrentLevel = (int)PlaySelectLevelNode.CurrentLevel;
		// Compares the step id with the last element of the level's step list. For example, with
		// _steps [101, 102, 103], step 103 gives true.
		_isLastStep = _curStep._id == GearLevelConfig.Instance.Get(_tempCurrentLevel)._steps[GearLevelConfig.Instance.Get(_tempCurrentLevel)._steps.Count - 1];
		bool autoWatch = false;
		if (resultType == TipballConfig.ResultType.Success)
		{
			// Only a success may auto-open the speed watch after the script.
			autoWatch = true;
			_actionString = _curStep._successAction;
		}
		else
		{
			_actionString = _curStep._failAction;
		}
		StartFeedBack(autoWatch);
	}

	private void StartFeedBack(bool autoWatch = false)
	{
		// When the action is "null", the UI is not hidden, no script plays, and the stored
		// callback is not run from here.
		if (!string.Equals(_actionString, "null"))
		{
			// Hides every graphic at once before the script plays. FeedBackUIFadeIn restores the
			// UI afterwards, when the step rules call for it.
			AllUIFadeImmediately();
			TriggerTutorialScript(autoWatch);
		}
	}

	private void TriggerTutorialScript(bool autoWatch)
	{
		// The completion delegate runs the UI fade-in logic first, then the optional watch, then
		// the callback. The callback is nulled after its call, so it fires once per TipBallResult.
		TutorialManager.Instance.StartTutorial(_actionString, delegate
		{
			FeedBackUIFadeIn();
			if (autoWatch)
			{
				AutoShowWatch();
			}
			if (_dialogCallback != null)
			{
				_dialogCallback();
				_dialogCallback = null;
			}
		});
	}

	private void AutoShowWatch()
	{
		// Only levels whose config enables _autoWatch are affected. It reuses the close-speed
		// button's own click handlers instead of calling them directly.
		if (GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel)._autoWatch)
		{
			PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._closeSpeedBtun.GetComponent<Button>().onClick.Invoke();
		}

	}

	private void FeedBackUIFadeIn()
	{
		// On level_3, a success starts the level tutorial here. TutorialScriptCompleteCallback
		// skips level_3 for the same tutorial.
		if (PlaySelectLevelNode.CurrentLevel == Level.level_3 && _actionString == _curStep._successAction)
		{
			PlayTutorialManager.Instance.StartTutorialByLevel(PlayCameraCtl.Instance._tutorial);
		}
		// Immediate steps fade the UI in and, once the fade completes, go back in the help manager
		// and refresh the prop buttons. Otherwise only the last step fades the UI in; other steps
		// leave it hidden after the script.
		if (_curStep._immediately)
		{
			AllUIFadeIn(delegate
			{
				GearHelpManager.Instance.BackToPrevious();
				GearHelpManager.Instance.GearOperateBase.RefreshGearPropOperateBtn();
			});
		}
		else if (_isLastStep)
		{
			AllUIFadeIn();
		}
	}

	/// <summary>
	/// Returns whether the first star's tasks pass and the star total. The star1 tasks are the
	/// related tasks of the level's last step; star2 and star3 are added only when star1 passed.
	/// For example, star values 1/2/3 with task2 passing and task3 failing give (true, 3).
	/// </summary>
	private Tuple<bool, int> GetCompleteTaskCount(int level)
	{
		int countSum = 0;
		bool justTask1 = true;
		level = (int)PlaySelectLevelNode.CurrentLevel;
		List<int> localTaskIds1 = GearStepConfig.Instance.Get(GearLevelConfig.Instance.Get(level)._steps[GearLevelConfig.Instance.Get(level)._steps.Count - 1])._relaTasks;
		if (GetTaskItemValid(localTaskIds1))
		{
			countSum += GearLevelConfig.Instance.Get(level)._star1;
		}
		else
		{
			justTask1 = false;
		}
		List<int> localTaskIds2 = GearLevelConfig.Instance.Get(level)._taskId2;
		if (justTask1 && GetTaskItemValid(localTaskIds2))
		{
			countSum += GearLevelConfig.Instance.Get(level)._star2;
		}
		List<int> localTaskIds3 = GearLevelConfig.Instance.Get(level)._taskId3;
		if (justTask1 && GetTaskItemValid(localTaskIds3))
		{
			countSum += GearLevelConfig.Instance.Get(level)._star3;
		}
		Tuple<bool, int> tp = new Tuple<bool, int>(justTask1, countSum);
		return tp;
	}

	/// <summary>
	/// 判定当前任务是否完成
	/// </summary>
	/// <param name="checkTasks"></param>
	/// <returns></returns>
	private bool GetTaskItemValid(List<int> checkTasks)
	{
		// Starts as true, so an empty task list passes. The first failing check breaks out with
		// false. Tasks with a non-empty _tipball skip every check in this loop and so count as
		// passing.
		bool returnValue = true;
		for (int i = 0; i < checkTasks.Count; i++)
		{
			//未对任务进行遍历处理，只处理了需要的任务
			GearTaskConfig.GearTaskConfigItem curCheckTask = GearTaskConfig.Instance.Get(checkTasks[i]);
			if (string.IsNullOrEmpty(curCheckTask._tipball))
			{
				// For _aimAxis, -1 means no axis speed requirement, -2 means any axis the player
				// added, and any other value is the index of one specific axis.
				if (curCheckTask._aimAxis != -1)
				{
					//转轴速度任务
					GameObject targetAxis = null;
					if (curCheckTask._aimAxis != -2)
					{
						targetAxis = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(curCheckTask._aimAxis)._relaAxisGo;
						if (!IsAxisRotTaskValid(curCheckTask, targetAxis))
						{
							LogManager.Log(targetAxis.name + "..." + targetAxis.transform.GetSiblingIndex() + "...转速不符合要求..." + curCheckTask._id);
							returnValue = false;
							break;
						}
					}
					else
					{
						// Only axes missing from the config axis list, meaning those the player
						// added, are tried. The first one that meets the speed rule is enough.
						List<int> axisList = GearHelpManager.Instance.GearDataBase.GetAllGearAxis();
						bool anyValid = false;
						for (int j = 0; j < axisList.Count; j++)
						{
							int curAxisIndex = axisList[j];
							if (!GearHelpManager.Instance.GearDataBase.GetConfigAxisList().Contains(curAxisIndex))
							{
								//只要有一个新的轴满足转速要求就行
								if (IsAxisRotTaskValid(curCheckTask, GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(curAxisIndex)._relaAxisGo))
								{
									anyValid = true;
									break;
								}
							}
						}
						if (!anyValid)
						{
							LogManager.Log("新轴...转速不符合要求..." + curCheckTask._id);
							returnValue = false;
							break;
						}
					}
				}
				// An _aimWheel of -1 means the task has no wheel placement requirement.
				if (curCheckTask._aimWheel != -1 && !IsWheelLayerAxisValid(curCheckTask))
				{
					returnValue = false;
					break;
				}
				// The added gear and chain counts are checked with the task's compare types. A
				// NoLimit type passes whatever the count.
				if (!IsValueCompareValid(curCheckTask._wheelCountType, GetAddGearCount(), curCheckTask._wheelCountParam1, curCheckTask._wheelCountParam2))
				{
					returnValue = false;
					break;
				}
				if (!IsValueCompareValid(curCheckTask._chainCountType, GetAddChainCount(), curCheckTask._chainCountParam1, curCheckTask._chainCountParam2))
				{
					returnValue = false;
					break;
				}
			}
		}
		return returnValue;
	}

	/// <summary>
	///是否符合转速任务
	/// </summary>
	/// <param name="curCheckTask"></param>
	/// <param name="axisObj"></param>
	/// <returns></returns>
	private bool IsAxisRotTaskValid(GearTaskConfig.GearTaskConfigItem curCheckTask, GameObject axisObj)
	{
		bool returnValue = false;
		// AntiClockwise expects a positive speed and any other setting a negative one. The sign is
		// tested only when the direction is not NoLimit. For example, Clockwise with speed -30
		// gives -1 * -30 = 30 > 0, which passes.
		int checkDirection = curCheckTask._axisSpeedDirection == GearTaskConfig.GearTaskConfigSpeedDirect.AntiClockwise ? 1 : -1;
		float param1 = curCheckTask._axisSpeedParam1;
		float param2 = curCheckTask._axisSpeedParam2;
		// An axis that is not auto-rotating counts as speed 0, so GreaterThan with a positive
		// param1 fails for it.
		float curRotSpeed = GearModuleManager.AutoRotateDic.ContainsKey(axisObj) ? GearModuleManager.AutoRotateDic[axisObj]._floatVal : 0;
		returnValue = IsValueCompareValid(curCheckTask._axisSpeedType, curRotSpeed, param1, param2);
		if (returnValue && curCheckTask._axisSpeedDirection != GearTaskConfig.GearTaskConfigSpeedDirect.NoLimit)
		{
			returnValue = checkDirection * curRotSpeed > 0;
		}
		return returnValue;
	}

	/// <summary>
	/// Compares the absolute value, so the rotation sign never matters here. Equal allows 0.001
	/// tolerance against |param1|, GreaterThan and LessThan are inclusive, and Between is the
	/// inclusive range param1..param2. Types not listed give false. For example, -5 with Between
	/// 3..6 gives true.
	/// </summary>
	private bool IsValueCompareValid(GearTaskConfig.GearTaskConfigValueCompare type, float value, float param1, float param2)
	{
		bool returnValue = false;
		switch (type)
		{
			case GearTaskConfig.GearTaskConfigValueCompare.NoLimit:
				returnValue = true;
				break;
			case GearTaskConfig.GearTaskConfigValueCompare.Equal:
				returnValue = Mathf.Abs(Mathf.Abs(value) - Mathf.Abs(param1)) < 0.001f;
				break;
			case GearTaskConfig.GearTaskConfigValueCompare.GreaterThan:
				returnValue = Math.Abs(value) >= param1;
				break;
			case GearTaskConfig.GearTaskConfigValueCompare.LessThan:
				returnValue = Math.Abs(value) <= param1;
				break;
			case GearTaskConfig.GearTaskConfigValueCompare.Between:
				returnValue = (Math.Abs(value) >= param1 && Math.Abs(value) <= param2);
				break;
		}
		return returnValue;
	}

	/// <summary>
	/// 是否符合轮指定轮子指定轴指定层
	/// </summary>
	/// <param name="curCheckTask"></param>
	/// <returns></returns>
	private bool IsWheelLayerAxisValid(GearTaskConfig.GearTaskConfigItem curCheckTask)
	{
		// Searches only the player-added wheels, not the config-placed ones, for one that matches
		// the task's type, layer and axis. The first match returns true.
		bool returnValue = false;
		List<int> wheelList = GearHelpManager.Instance.GearDataBase.GetAllGearWheel();
		int expectGearType = curCheckTask._aimWheel;
		for (int i = 0; i < wheelList.Count; i++)
		{
			int curWheelIndex = wheelList[i];
			if (!GearHelpManager.Instance.GearDataBase.GetConfigWheelList().Contains(curWheelIndex))
			{
				GearData.GearWheelData curWheelData = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(curWheelIndex);
				// An _aimWheel of 0 accepts any gear type. Other values must equal the wheel's
				// _gearType cast to int.
				if (expectGearType != 0 && (int)curWheelData._gearType != expectGearType)
				{
					continue;
				}
				bool layerValid = true;
				bool axisValid = true;
				if (curCheckTask._wheelInLayer > 0)
				{
					// Wheel layers are stored doubled: task layer 2 matches _layer 4. This is the
					// same doubling used by SelectLayer(_suggestedLayer * 2).
					layerValid = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(curWheelIndex)._layer == curCheckTask._wheelInLayer * 2;
				}
				if (layerValid && curCheckTask._wheelInAxisId > 0)
				{
					// A _wheelInAxisId of 0 or less accepts any axis, and so does a _wheelInLayer
					// of 0 or less for layers.
					axisValid = (GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(curWheelIndex)._relaAxis == curCheckTask._wheelInAxisId);
				}
				if (layerValid && axisValid)
				{
					returnValue = true;
					break;
				}
			}
		}
		return returnValue;
	}


	/// <summary>
	/// 获取某类齿轮配置的数量
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	private int GetWheelConfigType(GearData.GearType type)
	{
		// Counts the config-placed wheels whose gear type equals the argument.
		int returnValue = 0;
		List<int> wheelConfigList = GearHelpManager.Instance.GearDataBase.GetConfigWheelList();
		for (int i = 0; i < wheelConfigList.Count; i++)
		{
			if (GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(wheelConfigList[i])._gearType == type)
			{
				returnValue++;
			}
		}
		return returnValue;
	}

	/// <summary>
	/// 重置到关卡开始的状态
	/// </summary>
	public void ResetToStepOrgin()
	{
		// Restores only objects recorded by RcordOrginSts: local position, world rotation and
		// local scale. It iterates the position dictionary's keys, and ReCursionRecord adds each
		// object to all three dictionaries together.
		foreach (GameObject item in _orginPosDic.Keys)
		{
			item.transform.localPosition = _orginPosDic[item];
			item.transform.rotation = _orginRotDic[item];
			item.transform.localScale = _orginScaleDic[item];
		}
	}

	/// <summary>
	/// Start-of-step transform snapshots keyed by object. They are refilled by RcordOrginSts and
	/// read by ResetToStepOrgin.
	/// </summary>
	Dictionary<GameObject, Vector3> _orginPosDic = new Dictionary<GameObject, Vector3>();
	Dictionary<GameObject, Quaternion> _orginRotDic = new Dictionary<GameObject, Quaternion>();
	Dictionary<GameObject, Vector3> _orginScaleDic = new Dictionary<GameObject, Vector3>();
	/// <summary>
	/// Original shared materials per axis, saved before the axis is highlighted. An entry is added
	/// once and never replaced, so it keeps the materials seen first, across steps.
	/// </summary>
	Dictionary<GameObject, Material[]> _axisMatDic = new Dictionary<GameObject, Material[]>();
	/// <summary>
	/// Extra per-gear-type allowance, keyed by gear type. RemoveCheckExtra increases it and
	/// UseCheckExtra decreases it. It outlives steps and is copied into each non-extended step's
	/// _orginExtraDic.
	/// </summary>
	Dictionary<int, int> _globalGearPropDic = new Dictionary<int, int>();
	/// <summary>
	/// 记录备走步骤开始的状态
	/// </summary>
	private void RcordOrginSts()
	{
		// Dictionary.Add throws on a duplicate key, so the old snapshot must be cleared before
		// recording again.
		_orginPosDic.Clear();
		_orginRotDic.Clear();
		_orginScaleDic.Clear();
		// The walk starts from the camera's look-at object and covers its whole subtree.
		ReCursionRecord(GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform);
	}

	private void ReCursionRecord(Transform parent)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform curChild = parent.GetChild(i);
			// Only children with obstacle data are recorded, but the recursion below still enters
			// every child, so nested obstacles are captured too.
			PlayGearData.PlayObstacleData curData = PlayGearData.Instance.GetPlayObstacleDataByGameObject(curChild.gameObject);
			if (curData != null)
			{
				_orginPosDic.Add(curChild.gameObject, curChild.localPosition);
				_orginRotDic.Add(curChild.gameObject, curChild.rotation);
				_orginScaleDic.Add(curChild.gameObject, curChild.localScale);
				// Capstan obstacles also snapshot three sub-parts at fixed child paths, so those
				// parts reset together with the capstan.
				if (curData._obType == PlayGearData.ObstacleType.GearCapstan)
				{
					Transform topTrans = curChild.FindChild("Obj/Top");
					_orginPosDic.Add(topTrans.gameObject, topTrans.localPosition);
					_orginRotDic.Add(topTrans.gameObject, topTrans.rotation);
					_orginScaleDic.Add(topTrans.gameObject, topTrans.localScale);

					Transform LineTrans = curChild.FindChild("Obj/Line");
					_orginPosDic.Add(LineTrans.gameObject, LineTrans.localPosition);
					_orginRotDic.Add(LineTrans.gameObject, LineTrans.rotation);
					_orginScaleDic.Add(LineTrans.gameObject, LineTrans.localScale);

					Transform BaffleTrans = curChild.FindChild("Obj/Baffle");
					_orginPosDic.Add(BaffleTrans.gameObject, BaffleTrans.localPosition);
					_orginRotDic.Add(BaffleTrans.gameObject, BaffleTrans.rotation);
					_orginScaleDic.Add(BaffleTrans.gameObject, BaffleTrans.localScale);
				}
			}
			// Depth-first: each child's subtree is finished before its next sibling.
			ReCursionRecord(curChild);
		}
	}

	/// <summary>
	/// Read-only view of _firstTipballId for other classes.
	/// </summary>
	public int _CenterTipballId
	{
		get
		{
			return _firstTipballId;
		}
	}
	/// <summary>
	/// 重置当前步骤  进行初始化工作
	/// </summary>
	/// <param name="step"></param>
	public void ResetCurStep(GearStepConfig.GearStepConfigItem step)
	{
		// Taken before anything else in the step changes, so ResetToStepOrgin returns objects to
		// this step's starting state.
		RcordOrginSts();

		// A step id of 0 is the setup case. The step is only stored, with no allowance or
		// highlight setup.
		if (step._id != 0)
		{
			//非初始化情况下
			if (step._extend)
			{
				step._gearObjLimit = _curStep._gearObjLimit;
				step._orginPropCount = _curStep._orginPropCount;
				step._orginExtraDic = _curStep._orginExtraDic;
				_curStep = step;
			}
			else
			{
				_curStep = step;
				_curStep._orginPropCount = new Dictionary<int, int>();
				// Seeds this step's extras from the current global extras.
				_curStep._orginExtraDic = new Dictionary<int, int>(_globalGearPropDic);
				if (_curStep._orginExtraDic == null)
				{
					_curStep._orginExtraDic = new Dictionary<int, int>();
				}
				// Counts the wheels present at step start, by type. For example, three wheels of
				// type 2 give {2: 3}. GetUseAbledGearCount and RemoveCheckExtra use this as the
				// baseline.
				List<int> curGearsInLevel = GearHelpManager.Instance.GearDataBase.GetAllGearWheel();
				for (int i = 0; i < curGearsInLevel.Count; i++)
				{
					int gearType = (int)GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(curGearsInLevel[i])._gearType;
					if (_curStep._orginPropCount.ContainsKey(gearType))
					{
						_curStep._orginPropCount[gearType] = _curStep._orginPropCount[gearType] + 1;
					}
					else
					{
						_curStep._orginPropCount.Add(gearType, 1);
					}
				}
			}
			if (_curStep._suggestedLayer != 0)
			{
				GearHelpManager.Instance.GearOperateBase.SelectLayer(_curStep._suggestedLayer * 2);
			}

			// Every axis first gets its special material in two slots, with its originals saved
			// once. Then each listed target axis above 0 gets its original materials back, so
			// targets look normal and all other axes look special.
			if (_curStep._targetAxisList.Count > 0)
			{
				List<int> curAxisInLevel = GearHelpManager.Instance.GearDataBase.GetAllGearAxis();
				for (int i = 0; i < curAxisInLevel.Count; i++)
				{
					Transform axis = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(curAxisInLevel[i])._relaAxisGo.transform;
					if (!_axisMatDic.ContainsKey(axis.gameObject))
					{
						_axisMatDic.Add(axis.gameObject, axis.gameObject.GetComponentInChildren<MeshRenderer>().sharedMaterials);
					}
					axis.gameObject.GetComponentInChildren<MeshRenderer>().sharedMaterials =
						new Material[] { axis.GetComponentInChildren<GearMatUse>()._specialMatAry[0], axis.GetComponentInChildren<GearMatUse>()._specialMatAry[0] };
				}
				for (int i = 0; i < _curStep._targetAxisList.Count; i++)
				{
					if (_curStep._targetAxisList[i] > 0)
					{
						Transform axis = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(_curStep._targetAxisList[i])._relaAxisGo.transform;
						axis.gameObject.GetComponentInChildren<MeshRenderer>().sharedMaterials = _axisMatDic[axis.gameObject];
					}
				}
			}
		}
		else
		{
			_curStep = step;
		}
		// Runs for the setup case and for normal steps alike.
		MonitorBaffle.Instance.SetMonitorObj(_curStep._correctAngle);
       	GearHelpManager.Instance.GearOperateBase.RefreshGearPropOperateBtn();
		if (_curPlayMissionTipQuad != null)
		{
			_curPlayMissionTipQuad.Close(true);
			_curPlayMissionTipQuad = null;
		}
		// For each related task with a tipball spec "id|id|...", the tip UI parent's children are
		// cleared, the first id becomes _firstTipballId, and every id is loaded. GenerateModel
		// runs inside this loop, once per related task.
		for (int i = 0; i < _curStep._relaTasks.Count; i++)
		{
			int taskId = _curStep._relaTasks[i];
			string valueStr = GearTaskConfig.Instance.Get(taskId)._tipball;
			if (!string.IsNullOrEmpty(valueStr))
			{
				GearUIUtils.DestroyChildren(PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._tipGoParent.transform.FindChild("Parent"));
				string[] paramAry = valueStr.Split('|');
				for (int j = 0; j < paramAry.Length; j++)
				{
					if (j == 0)
					{
						_firstTipballId = int.Parse(paramAry[j]);
					}
					LoadTipBall(TipballConfig.Instance.Get(int.Parse(paramAry[j])));
				}
			}
			GenerateModel();

		}
		// The step argument and _curStep are the same object by now, whichever branch ran. With
		// "null", no intro script runs and ShowDestinationPanel is not reached from here.
		if (!string.Equals(step._stepAction, "null"))
		{
			AllUIFadeImmediately();
			TutorialManager.Instance.StartTutorial(step._stepAction, TutorialScriptCompleteCallback);
		}
	}

	Dictionary<string, PlayTipBallGoal> _goalDic = new Dictionary<string, PlayTipBallGoal>();
	/// <summary>
	/// Goals are keyed by param. The first goal registered for a param is kept, and later ids are
	/// still attached to that kept goal.
	/// </summary>
	public void AddToGoal(string param, PlayTipBallGoal goal, int id)
	{
		if (!_goalDic.ContainsKey(param))
		{
			_goalDic.Add(param, goal);
		}
		_goalDic[param].AddAttachTipball(id);
	}

	/// <summary>
	/// 加载TipBall
	/// </summary>
	/// <param name="config">Config.</param>
	private void LoadTipBall(TipballConfig.TipballConfigItem config)
	{
		GameObject tipBallGo = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/PlayTipBallMove"));
		Transform tipBallParent = GameObject.Find("TipballParent").transform;
		// Moves TipballParent to the layer-9 parent's position on every load, so balls spawn
		// relative to that layer.
		tipBallParent.position = GearHelpManager.Instance.CameraOperateBase.GetLayerParent(9).transform.position;
		tipBallGo.transform.SetParent(tipBallParent);
		// GetSuccessTipball finds balls by this name.
		tipBallGo.name = "Tipball_" + config._id;
		tipBallGo.GetComponent<PlayTipBallMove>().ResetTipballByConfig(config);
	}

	private void TutorialScriptCompleteCallback()
	{
		// Runs when the step's intro script ends. Level_3 skips the level tutorial here because
		// FeedBackUIFadeIn starts it on success.
		ShowDestinationPanel();
		if (PlaySelectLevelNode.CurrentLevel == Level.level_3)
		{
			return;
		}
		PlayTutorialManager.Instance.StartTutorialByLevel(PlayCameraCtl.Instance._tutorial);
	}
	private PlayMissionTipQuadNode _curPlayMissionTipQuad;
	private PlayMissionNode _playMissionNode;
	private void ShowDestinationPanel()
	{
		// Closes any previous mission panel first, so only one is open at a time.
		if (_playMissionNode != null)
		{
			_playMissionNode.Close(true);
			_playMissionNode = null;
		}
		_playMissionNode = PageManager.Instance.CurrentPage.AddNode<PlayMissionNode>(true);
    	this._playMissionNode.SetFirstGoalText(this._curStep._tip);
    	this._playMissionNode.SetInfo(GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel));
		// Brings back the UI hidden by AllUIFadeImmediately in ResetCurStep.
		AllUIFadeIn();
		if (_curStep._suggestedLayer != 0)
		{
			GearHelpManager.Instance.GearOperateBase.SelectLayer(_curStep._suggestedLayer * 2);
		}

	}

	/// <summary>
	/// 限制是否要显示移动
	/// </summary>
	/// <param name="type">Type.</param>
	public Tuple<bool, string> IsWheelCountLimitInValid(GearData.GearType type)
	{
		// Returns whether the limit is reached, plus the message. Free levels are never limited,
		// and a _maxGears of 0 or less means unlimited. For example, a max of 3 with 3 added gives
		// true.
		bool b = false;
		string str = string.Empty;
		Level ct = PlaySelectLevelNode.CurrentLevel;
		if (ct != Level.Free)
		{
			if (GearLevelConfig.Instance.Get((int)ct)._maxGears <= 0)
			{
				b = false;
			}
			else
			{
				b = GetAddGearCount() >= GearLevelConfig.Instance.Get((int)ct)._maxGears;
				str = LocalizationConfig.Instance.GetStringById(10078);
			}
		}
		return new Tuple<bool, string>(b, str);
	}

	public int GetAddGearCount()
	{
		// Player-added gears are the total wheel count minus the config-placed wheels.
		return GearHelpManager.Instance.GearDataBase.GetGearWheelCount() - GearHelpManager.Instance.GearDataBase.GetConfigWheelList().Count;
	}



	/// <summary>
	/// 获取当前类型轮子减去轮子数量
	/// </summary>
	/// <returns>The use abled gear count.</returns>
	/// <param name="type">Type.</param>
	public int GetUseAbledGearCount(GearData.GearType type)
	{
		// Returns -2 when the step has no gear limits, or when the type is absent from both the
		// step limits and the global extras. It returns -1 when the type has no positive
		// allowance. Otherwise it returns limit + extra + start count - current count. For
		// example, 2 + 1 + 3 - 5 = 1.
		if (_curStep._gearObjLimit.Count == 0)
		{
			return -2;
		}

		if (!_curStep._gearObjLimit.ContainsKey((int)type) && !_globalGearPropDic.ContainsKey((int)type))
		{
			return -2;
		}
		int initValue = (_curStep._gearObjLimit.ContainsKey((int)type)) ? _curStep._gearObjLimit[(int)type] : 0;
		int result = -1;
		if (initValue > 0 || (_curStep._orginExtraDic.ContainsKey((int)type) && _curStep._orginExtraDic[(int)type] > 0) || _globalGearPropDic.ContainsKey((int)type))
		{
			int oringPropCount = 0;
			if (_curStep._orginPropCount.ContainsKey((int)type))
			{
				oringPropCount = _curStep._orginPropCount[(int)type];
			}
			int orginExtra = _curStep._orginExtraDic.ContainsKey((int)type) ? _curStep._orginExtraDic[(int)type] : 0;
			result = (initValue + orginExtra + oringPropCount) - GearHelpManager.Instance.GearDataBase.GetGearWheelCount(type);
		}
		return result;
	}

	/// <summary>
	/// 移除类型后检查是否要增加全局补充
	/// </summary>
	/// <param name="gearType">Type.</param>
	public void RemoveCheckExtra(int gearType)
	{
		// Free levels and types with a non-positive configured limit are skipped. A missing limit
		// counts as -1. For example, limit 1, start count 2 and current count 2 give 3 > 3, which
		// is false, so no extra is added.
		if (IsFreeLevel())
		{
			return;
		}
		if (_curStep._gearObjLimit.ContainsKey(gearType) && _curStep._gearObjLimit[gearType] <= 0)
		{
			return;
		}
		int yuSheValue = _curStep._gearObjLimit.ContainsKey(gearType) ? _curStep._gearObjLimit[gearType] : -1;
		int initValue = 0;
		if (_curStep._orginPropCount.ContainsKey(gearType))
		{
			initValue = _curStep._orginPropCount[gearType];
		}
		if (GearHelpManager.Instance.GearDataBase.GetGearWheelCount((GearData.GearType)gearType) + 1 > yuSheValue + initValue)
		{
			//配置过多  增加全局补充
			if (_globalGearPropDic.ContainsKey(gearType))
			{
				_globalGearPropDic[gearType] = _globalGearPropDic[gearType] + 1;
			}
			else
			{
				_globalGearPropDic.Add(gearType, 1);
			}
		}
	}
	/// <summary>
	/// 添加类型轮子补充后调用
	/// </summary>
	/// <param name="gearType">Type.</param>
	public void UseCheckExtra(int gearType)
	{
		if (IsFreeLevel())
		{
			return;
		}
		// Consumes one global extra only when the step has a positive limit for the type and an
		// extra is left, so the count never drops below zero.
		if (_curStep._gearObjLimit.ContainsKey(gearType) && _curStep._gearObjLimit[gearType] > 0)
		{
			if (_globalGearPropDic.ContainsKey(gearType) && _globalGearPropDic[gearType] > 0)
			{
				//设定轮子数量
				_globalGearPropDic[gearType] = _globalGearPropDic[gearType] - 1;
			}
		}
	}


	/// <summary>
	///限制是否要显示移动
	/// </summary>
	/// <returns>The axis count limit in valid.</returns>
	public Tuple<bool, string> IsAxisCountLimitInValid()
	{
		bool b = false;
		string str = string.Empty;
		Level ct = PlaySelectLevelNode.CurrentLevel;
		if (ct != Level.Free)
		{
			// The limit is reached when the added axes are at or above _maxAxis. The message is
			// looked up only in that case.
			b = GetAddAxisCount() >= GearLevelConfig.Instance.Get((int)ct)._maxAxis;
			if (b)
			{
				str = LocalizationConfig.Instance.GetStringById(10079);
			}
		}
		return new Tuple<bool, string>(b, str);
	}

	public int GetAddAxisCount()
	{
		return GearHelpManager.Instance.GearDataBase.GetGearAxisCount() - GearHelpManager.Instance.GearDataBase.GetConfigAxisList().Count;
	}

	/// <summary>
	///限制是否要显示移动
	/// </summary>
	/// <returns>The chain count limit in valid.</returns>
	public Tuple<bool, string> GetChainCountLimitValid()
	{
		bool b = false;
		string str = string.Empty;
		Level ct = PlaySelectLevelNode.CurrentLevel;
		if (ct != Level.Free)
		{
			// Total chains compared against config chains plus _maxChains, which amounts to added
			// chains ≥ _maxChains.
			b = GearHelpManager.Instance.GearDataBase.GetGearChainCount() >= GearHelpManager.Instance.GearDataBase.GetConfigChainList().Count + GearLevelConfig.Instance.Get((int)ct)._maxChains;
			if (b)
			{
				str = LocalizationConfig.Instance.GetStringById(10080);
			}
		}
		return new Tuple<bool, string>(b, str);
	}

	public int GetAddChainCount()
	{
		return GearHelpManager.Instance.GearDataBase.GetGearChainCount() - GearHelpManager.Instance.GearDataBase.GetConfigChainList().Count;
	}



	/// <summary>
	/// Waits 0.1 seconds, then shows s as a floating tip. As an iterator it only runs when started
	/// as a coroutine.
	/// </summary>
	IEnumerator Floating(string s)
	{
		yield return new WaitForSeconds(0.1f);
		PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, s, null);
	}

	public bool ExistInConfig(int index)
	{
		// On free levels nothing counts as config-placed. Otherwise the index is looked up in the
		// wheel, axis and chain config lists.
		return IsFreeLevel() ? false : (GearHelpManager.Instance.GearDataBase.GetConfigWheelList().Contains(index) || GearHelpManager.Instance.GearDataBase.GetConfigAxisList().Contains(index) || GearHelpManager.Instance.GearDataBase.GetConfigChainList().Contains(index));
	}

	public bool ExistInConfig(GameObject obj)
	{
		return ExistInConfig(GearHelpManager.Instance.GearDataBase.GetGearObjIndexByGameObject(obj));
	}

	public bool IsFreeLevel()
	{
		return PlaySelectLevelNode.CurrentLevel.Equals(Level.Free);

	}

	public static bool _showTip = false;

	/// <summary>
	/// Graphics touched by the current fade. AllUIFadeOut, AllUIFadeIn and AllUIFadeImmediately
	/// each replace it.
	/// </summary>
	List<MaskableGraphic> _fadeList = new List<MaskableGraphic>();
	Action _UIFadeOutCallback;

	/// <summary>
	/// Seconds left in the current fade, counting down from 1. Fade and Show both decrement it, so
	/// if both are registered at once they consume the same timer.
	/// </summary>
	float _fadeTimeLength;
	/// <summary>
	/// 全部显示的过渡效果
	/// </summary>
	public void AllUIFadeOut(Action callback = null)
	{
		// Collects every graphic under the root canvas, including inactive ones. It blocks
		// operation input until Fade finishes about one second later.
		_UIFadeOutCallback = callback;
		_fadeList = new List<MaskableGraphic>(PageManager.Instance.CurrentPage.RootCanvas.GetComponentsInChildren<MaskableGraphic>(true));
		_fadeTimeLength = 1f;
		PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetOpEnable(false);
		GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.All, Fade);

	}
	private void Fade()
	{
		// Alpha follows the remaining time, capped by UIAlphaLimit. For example, with m_Alpha 0.5
		// the alpha holds at 0.5 until the time drops below 0.5, then follows it down. GearDelArea
		// graphics and objects named "Mask" are left untouched.
		_fadeTimeLength -= Time.deltaTime;
		foreach (var item in _fadeList)
		{
			// Unity's object truthiness skips graphics destroyed since the list was built.
			if (item)
			{
				if (item.GetComponent<GearDelArea>() != null || item.name == "Mask")
				{
					continue;
				}
				UIAlphaLimit uIAlphaLimit = item.transform.GetComponent<UIAlphaLimit>();
				if (uIAlphaLimit != null)
				{
					if (_fadeTimeLength > uIAlphaLimit.m_Alpha)
					{
						item.color = new Color(item.color.r, item.color.g, item.color.b, uIAlphaLimit.m_Alpha);
					}
					else
					{
						item.color = new Color(item.color.r, item.color.g, item.color.b, _fadeTimeLength);
					}
				}
				else
				{
					item.color = new Color(item.color.r, item.color.g, item.color.b, _fadeTimeLength);
				}
			}
		}
		// At zero the timer is clamped, the action is unregistered, input is re-enabled and the
		// callback runs.
		if (_fadeTimeLength <= 0f)
		{
			_fadeTimeLength = 0f;
			GearOperateStateController.Instance.UnRegisterStateAction(GearOperateStateController.GearOperateState.All, Fade);
			PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetOpEnable(true);
			if (_UIFadeOutCallback != null)
			{
				_UIFadeOutCallback();
			}
		}
	}

	private Action _UIFadeInCallback;
	/// <summary>
	/// The mirror of Fade: alpha rises as 1 minus the remaining time, capped at m_Alpha. For
	/// example, with m_Alpha 0.8 the alpha climbs to 0.8 and holds there.
	/// </summary>
	private void Show()
	{
		_fadeTimeLength -= Time.deltaTime;
		foreach (var item in _fadeList)
		{
			if (item)
			{
				if (item.GetComponent<GearDelArea>() != null || item.name == "Mask")
				{
					continue;
				}
				UIAlphaLimit uIAlphaLimit = item.transform.GetComponent<UIAlphaLimit>();
				if (uIAlphaLimit != null)
				{
					if (1 - _fadeTimeLength > uIAlphaLimit.m_Alpha)
					{
						item.color = new Color(item.color.r, item.color.g, item.color.b, uIAlphaLimit.m_Alpha);
					}
					else
					{
						item.color = new Color(item.color.r, item.color.g, item.color.b, 1 - _fadeTimeLength);
					}
				}
				else
				{
					item.color = new Color(item.color.r, item.color.g, item.color.b, 1 - _fadeTimeLength);
				}
			}
		}
		if (_fadeTimeLength <= 0f)
		{
			_fadeTimeLength = 0f;
			GearOperateStateController.Instance.UnRegisterStateAction(GearOperateStateController.GearOperateState.All, Show);
			// Input is re-enabled only if the page still has a PlayOperateNode.
			if (PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>() != null)
			{
				PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetOpEnable(true);
			}
			if (_UIFadeInCallback != null)
			{
				_UIFadeInCallback();
			}
		}
	}

	public void AllUIFadeIn(Action callback = null)
	{
		_UIFadeInCallback = callback;
		_fadeList = new List<MaskableGraphic>(PageManager.Instance.CurrentPage.RootCanvas.GetComponentsInChildren<MaskableGraphic>(true));
		_fadeTimeLength = 1f;
		GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.All, Show);
		if (PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>() != null)
		{
			PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetOpEnable(false);
		}

	}


	/// <summary>
	/// Sets alpha to 0 at once for every graphic except GearDelArea; here "Mask" is hidden as well.
	/// Input stays disabled until a later fade re-enables it.
	/// </summary>
	public void AllUIFadeImmediately()
	{
		_fadeList = new List<MaskableGraphic>(PageManager.Instance.CurrentPage.RootCanvas.GetComponentsInChildren<MaskableGraphic>(true));
		PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetOpEnable(false);
		foreach (MaskableGraphic graphic in _fadeList)
		{
			if (graphic.GetComponent<GearDelArea>() != null)
			{
				continue;
			}
			graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, 0);
		}
	}

	Action _tipBallAnimationCallback;
	RectTransform _tipBallUIRect;
	public void CreateTipBallAnimation(Action callback = null)
	{
		_tipBallAnimationCallback = callback;
		GameObject tipballGo = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/TipBallUIAnimation"));
		tipballGo.transform.SetParent(PageManager.Instance.CurrentPage.RootCanvas.transform);
		_tipBallUIRect = tipballGo.GetComponent<RectTransform>();
		_tipBallUIRect.localScale = Vector3.one;
		// The start is near the bottom-left corner, offset by the scaled width. The end is the
		// same offset from the top-left, using Screen.height.
		float startX = _tipBallUIRect.sizeDelta.x * TDRAxisRotateSpeedBoxNode.CalcRatio();
		_tipBallStartPos = new Vector3(startX, startX, 0);
		_tipBallDestPos = new Vector3(startX, Screen.height - startX, 0);
		_tipBallAnimationTimer = 1f;
		GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.All, TipBallAnimation);
	}
	float _tipBallAnimationTimer;
	Vector3 _tipBallDestPos;
	Vector3 _tipBallStartPos;
	private void TipBallAnimation()
	{
		// Time is scaled by 3, so the animation lasts about a third of a second. The callback runs
		// before the UI object is destroyed.
		_tipBallAnimationTimer -= Time.deltaTime * 3;
		if (_tipBallAnimationTimer <= 0f)
		{
			_tipBallAnimationTimer = 0f;
			GearOperateStateController.Instance.UnRegisterStateAction(GearOperateStateController.GearOperateState.All, TipBallAnimation);
			if (_tipBallAnimationCallback != null)
			{
				_tipBallAnimationCallback();
			}
			GameObject.Destroy(_tipBallUIRect.gameObject);
		}
		// Interpolates with t = 1 - timer, shrinking the ball from scale 1 to 0.37 while it moves
		// from start to destination.
		_tipBallUIRect.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.37f, 1 - _tipBallAnimationTimer);
		_tipBallUIRect.position = Vector3.Lerp(_tipBallStartPos, _tipBallDestPos, 1 - _tipBallAnimationTimer);
	}

}
