/*
 * Holds the shared access points for the gear editor: a lazily created singleton stores five
 * interface implementations passed to SetHelpInterface, exposes them through read-only properties,
 * and also holds the currently selected object. It also keeps a bounded undo/redo history of add
 * and delete records. AddOperateRecord drops the redo tail after the cursor, appends, trims the
 * list to five and moves the cursor to the end. BackToPrevious undoes the record at the cursor by
 * applying its opposite, and FrontToNext reapplies the next one. Both replay through GearDataBase
 * and GearOperateBase, so SetHelpInterface must have been called first.
 */
using UnityEngine;
using System.Collections.Generic;

public class GearHelpManager : MonoBehaviour
{
    /// <summary>
    /// 自动拖动齿轮
    /// </summary>
    public bool _autoDragGear = false;

    private static GearHelpManager _instance ;
    /// <summary>
    /// If no instance exists, a new GameObject carrying this component is created; OnDestroy clears
    /// the field, so the next access builds another one.
    /// </summary>
    public static GearHelpManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("GearHelpManager");
                _instance = go.AddComponent<GearHelpManager>();
            }
            return _instance;
        }
    }
    void OnDestroy()
    {
        _instance = null;
    }

    public GameObject _select;

    //--------------------------------------------界面基础接口
    IPageBase _pageBase;
    ICameraOperateBase _cameraOperateBase;
    IGearInfoBase _gearInfoBase;
    IGearOperateBase _gearOperateBase;
    IGearDataBase _gearDataBase;

    public void SetHelpInterface(
        IPageBase pb,
        ICameraOperateBase cb,
        IGearInfoBase ib,
        IGearOperateBase ob,
        IGearDataBase db)
    {
        _pageBase = pb;
        _cameraOperateBase = cb;
        _gearInfoBase = ib;
        _gearOperateBase = ob;
        _gearDataBase = db;
    }

    public IPageBase PageBase
    {
        get { return _pageBase; }
    }

    public ICameraOperateBase CameraOperateBase
    {
        get {  return _cameraOperateBase; }
    }
    public IGearInfoBase GearInfoBase
    {
        get { return _gearInfoBase; }
    }
    public IGearOperateBase GearOperateBase
    {
        get { return _gearOperateBase; }
    }
    public IGearDataBase GearDataBase
    {
        get { return _gearDataBase; }
    }

    /// <summary>
    /// 操作记录列表
    /// </summary>
    List<GearData.OperateRecord> _recordList = new List<GearData.OperateRecord>();    // 操作记录列表
    /// <summary>
    /// Index of the last applied record; -1 means there is nothing to undo, and records after the
    /// cursor are available for redo.
    /// </summary>
    int _recordCursor = -1;        // 操作记录光标

    public void AddOperateRecord(GearData.OperateRecord or)
    {
        // A new operation discards the redo tail. For example, with 4 records and the cursor at 1,
        // indexes 2 and 3 are removed before the append, leaving 3 records.
        if (_recordList.Count > _recordCursor + 1)
        {
            _recordList.RemoveRange(_recordCursor + 1, _recordList.Count - (_recordCursor + 1));
        }
        _recordList.Add(or);

        // Only the last five records are kept; on reaching six, the oldest is dropped, and because
        // the cursor is then reset to Count - 1 it still points at the newest record.
        if (_recordList.Count > 5)
        {
            _recordList.RemoveAt(0);
        }
        _recordCursor = _recordList.Count - 1;
    }

    public void BackToPrevious()
    {
        if (_recordCursor > -1)
        {
            GearData.OperateRecord curOr = _recordList[_recordCursor];
            // Undo applies the inverse: an add record is undone by removing the object, and a
            // delete record by adding it back.
            if (curOr._isAdd)
            {
                DeleteAddOperate(curOr);
            }
            else
            {
                AdddeleteOperate(curOr);
            }
            _recordCursor--;

            GearOperateBase.RefreshGearPropOperateBtn();

            GearModuleManager.ResetAutoRotDic();
        }
    }

    public void FrontToNext()
    {
        // Redo applies the record as it was recorded and moves the cursor onto it. Like undo, it
        // refreshes the operate buttons and resets the rotation dictionary.
        if (_recordCursor < _recordList.Count - 1)
        {
            int index = _recordCursor + 1;
            GearData.OperateRecord curOr = _recordList[index];
            if (curOr._isAdd)
            {
                AdddeleteOperate(curOr);
            }
            else
            {
                DeleteAddOperate(curOr);
            }
            _recordCursor++;

            GearOperateBase.RefreshGearPropOperateBtn();

            GearModuleManager.ResetAutoRotDic();
        }
    }

    /// <summary>
    /// 添加物体以后，通过这个函数删除物体
    /// </summary>
    private void DeleteAddOperate(GearData.OperateRecord curOr)
    {
        // The record kind is chosen by field: a wheel index other than -1 means a gear, otherwise
        // a non-empty chain dictionary means a chain, otherwise non-empty special objects; a
        // record with none of these does nothing.
        if (curOr._wheelIndex != -1)
        {//齿轮时
            GearData.GearWheelData wheel = curOr._wheelData;
            GearDataBase.RemoveGearAndRela(wheel);
        }
        else if (curOr._chainDic != null && curOr._chainDic.Count > 0)
        {//链条时
            GearData.GearWheelData wheel = curOr._wheelData;
            GearDataBase.RemoveChain(wheel, GearDataBase.GetConfigChainList());
        }
        else if (curOr._specialDic != null && curOr._specialDic.Count > 0)
        {//特殊物体
            foreach (GearData.GearSpecialObjData so in curOr._specialDic.Values)
            {
                GearDataBase.RemoveGearAndRela(so);
            }
        }
    }
    /// <summary>
    /// 删除物体以后，添加物体
    /// </summary>
    private void AdddeleteOperate(GearData.OperateRecord curOr)
    {
        if (curOr._wheelIndex != -1)
        {//齿轮时
            GearData.GearWheelData wheel = curOr._wheelData;
            // The gear is restored at its recorded index, then reattached to its recorded axis if
            // there is one, and then any recorded axes are restored under their original keys.
            GearDataBase.AddGearWheel(wheel, false, curOr._wheelIndex, false);
            if (curOr._relaAxisId != -1)
            {
                GearDataBase.AddGearToAxis(wheel,
                    GearDataBase.GetGearAxisDataByIndex(curOr._relaAxisId));
            }
            if (curOr._axisDic != null && curOr._axisDic.Count > 0)
            {//如果存在齿轮轴
                GearData.GearAxisData axis = null;
                foreach (var item in curOr._axisDic)
                {
                    axis = item.Value;
                    GearDataBase.AddGearAxis(axis, false, item.Key, false);
                }
            }
        }
        else if (curOr._chainDic != null && curOr._chainDic.Count > 0)
        {//链条时
            foreach (var item in curOr._chainDic)
            {
                GearDataBase.AddGearChain(item.Value, false, item.Key);
            }
        }
        else if (curOr._specialDic != null && curOr._specialDic.Count > 0)
        {//特殊物体
            foreach (var item in curOr._specialDic)
            {
                // Each special object is re-added under its original key and, when the record
                // names an axis, attached to that axis.
                GearDataBase.AddGearSpecialObj(item.Value, false, item.Key, false);
                if (curOr._relaAxisId != -1)
                {
                    GearDataBase.AddSpecialToAxis(item.Value,
                        GearDataBase.GetGearAxisDataByIndex(curOr._relaAxisId));
                }
            }
            if (curOr._axisDic != null && curOr._axisDic.Count > 0)
            {//如果存在齿轮轴
                GearData.GearAxisData axis = null;
                foreach (var item in curOr._axisDic)
                {
                    axis = item.Value;
                    GearDataBase.AddGearAxis(axis, false, item.Key, false);
                }
            }
        }
    }
}
