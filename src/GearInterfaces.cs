/*
 * Contracts through which the gear editor's parts talk to one another: camera control, gear data
 * storage, info display, operation state and the page itself. IPageBase.SetHelpInterface hands a
 * page all five parts, including an IPageBase, so implementations hold direct references to each
 * other. The data contract keeps wheels, axes, chains and special objects both as int-indexed
 * records and as scene GameObjects, with lookups in each direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Layers are chosen by int index. Drag enabling is exposed both as IsDragEnabled/SetDragEnableSts
/// and as the DragEnable property, and the formula view is a pair of calls, TransToFormulaView and
/// RecoverFromFormulaView.
/// </summary>
public interface ICameraOperateBase
{
	GameObject GetColumnParent();
	GameObject GetLookAtObj();
	int GetCurrentLayerIndex();
	void SetCurrentLayerIndex(int index);
	GameObject GetLayerParent(int layer);
	GameObject GetCurrentLayerParent();
	void OnDragGear(Action callback = null);
	void EndDragGear(Action callback = null);
	void Reset();
	Vector3 GetWorldPosByTouch(Vector2 touchPosition, int layerIndex = -1);
	bool IsDragEnabled();
	void SetDragEnableSts(bool val);
	bool DragEnable { get; set; }
	bool DragOther { get; set; }
	void TransToFormulaView();
	void RecoverFromFormulaView();
}

/// <summary>
/// AddGearWheel, AddGearAxis and AddGearSpecialObj take the same three optional flags and return
/// the created GameObject, which the ByGameObject lookups then map back to its data and index.
/// </summary>
public interface IGearDataBase
{
	void InitObjFromSaveJson();
	void InitObjFromConditionJson(string json, bool isFree);
	void Save();
	void Load();
	GameObject AddGearWheel(GearData.GearWheelData wheelData, bool isInit = false, int addIndex = -1, bool isCorrectData = false);
	List<int> GetCurrentLayerGears();
	bool ContainsChain(GameObject go);
	GearData.GearWheelData GetGearWheelDataByIndex(int index);
	GearData.GearWheelData GetGearWheelDataByGameObject(GameObject go);
	void AddGearChain(List<GearData.ChainData> drawList, bool isInit = false, int addIndex = -1);
	int GetGearWheelIndexByGameObject(GameObject go);
	List<GearData.ChainData> GetGearChainDataByIndex(int index);
	Dictionary<int, List<GearData.ChainData>> GetAllGearChain();
	GameObject GetAxisObjByGearObj(GameObject go);
	GearData.GearAxisData GetGearAxisDataByGameObject(GameObject go);
	GameObject AddGearAxis(GearData.GearAxisData axisData, bool isInit = false, int addIndex = -1, bool isCorrectData = false);
	void AddGearToAxis(GearData.GearWheelData wd, GearData.GearAxisData xd);
	void AddNearGear(GearData.GearWheelData wd, List<GameObject> nearList);
	GearData.GearAxisData GetGearAxisDataByIndex(int index);
	List<int> GetAllGearWheel();
	List<int> GetAllGearSpecial();
	List<int> GetAllGearAxis();
	List<int> GetAllMotor();
	int GetGearWheelCount();
	int GetGearAxisCount();
	int GetGearWheelCount(GearData.GearType type);
	int GetGearAxisCount(GearData.AxisType type);
	int GetGearChainCount();
	int GetGearObjIndexByGameObject(GameObject go);
	/// <summary>
	/// Overloaded for wheels and special objects; both return an OperateRecord, while
	/// RemoveGearAxis returns nothing.
	/// </summary>
	GearData.OperateRecord RemoveGearAndRela(GearData.GearWheelData wd);
	void RemoveGearAxis(GameObject axisObj);
	GearData.OperateRecord RemoveGearAndRela(GearData.GearSpecialObjData sod);
	List<GameObject> GetMotorAxis();
	void ClearAll();
	string SaveAsJson();
	/// <summary>
	/// Takes an int list of the kind GetConfigChainList returns, and gives back chains in the same
	/// dictionary shape as GetAllGearChain.
	/// </summary>
	Dictionary<int, List<GearData.ChainData>> RemoveChain(GearData.GearWheelData wd, List<int> configChainList);
	int GetGearAxisIndexByGameObject(GameObject go);
	GearData.GearSpecialObjData GetGearSpecialDataByGameObject(GameObject go);
	GameObject AddGearSpecialObj(GearData.GearSpecialObjData sod, bool isInit = false, int addIndex = -1, bool isCorrectData = false);
	void AddSpecialToAxis(GearData.GearSpecialObjData sod, GearData.GearAxisData xd);
	GearData.GearSpecialObjData GetGearSpecialDataByIndex(int index);
	int GetGearSpecialIndexByGameObject(GameObject go);
	/// <summary>
	/// Exposes the GameObject-to-int map as one dictionary, so a caller can scan it instead of
	/// making one lookup call per object.
	/// </summary>
	Dictionary<GameObject, int> GetWheelDic();
	GameObject GetEscapeAxis();
	GameObject GetEscapeWheel();
	GameObject GetEscapeReleaseCatch();
	GameObject GetEscapePendulum();
	List<int> GetConfigWheelList();
	List<int> GetConfigAxisList();
	List<int> GetConfigChainList();
}

/// <summary>
/// Display-only calls: show and hide pairs for the error tip, counts and speed, plus resets for the
/// count and speed readouts.
/// </summary>
public interface IGearInfoBase
{
	void SetContant(Level level);
	void SetInfoContant(string desc1, string desc2, string desc3);
	void ShowErrorTip(string text);
	void HideErrorTip();
	void ShowRatioText(string gearStr, string speedStr, float speed);
	void ShowEspecialCount(int count);
	void ShowSelectCount();
	void HideGearCount();
	void ResetShowCount();
	void ResetShowSpeed();
	void ShowSelectSpeed();
	void HideShowSpeed();
}

/// <summary>
/// The five callbacks are settable properties rather than events, so assigning one replaces the
/// previous delegate instead of adding to it.
/// </summary>
public interface IGearOperateBase
{
	void InitOperateStatus();
	void RefreshGearPropOperateBtn();
	void ShowFinishBtn(bool isShow, int starCount);
	void PauseAutoRot(bool should = true);
	Action PauseAutoRotCallback { get; set; }
	Action PlayAutoRotCallback { get; set; }
	Action<GameObject> SelectGameObjectCallback { get; set; }
	Action ClickNothing { get; set; }
	Action ChangeLayerCallback { get; set; }
	bool _ShouldAutoRoting { get; }
	bool IsReverse { get; }
	/// <summary>
	/// All four flags are optional, so a bare PlayAutoRot() passes chgShow and check as true and
	/// isReverse and isViewMode as false.
	/// </summary>
	void PlayAutoRot(bool chgShow = true, bool check = true, bool isReverse = false, bool isViewMode = false);
	void ChangeGearOperateState(GearOperateStateController.GearOperateState state);
	void SetNewSelectObj(GameObject go);
	void SelectLayer(int index);
	void ReplaceCameraShader();
	void ResetCameraShader();
	void CancelSelectObj();
	void TransAllLayer();
}

public interface IPageBase
{
	void SetHelpInterface(IPageBase pb, ICameraOperateBase cb, IGearInfoBase ib, IGearOperateBase ob, IGearDataBase db);
	void DragWheelMode();
	void CancelEspecialMode();
	void DrawChainMode();
}
