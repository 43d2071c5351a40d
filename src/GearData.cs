/*
 * Keeps the editable state of one gear puzzle: wheels, axes, belt chains and special objects. Each
 * kind lives in an id→data dictionary, and each has a reverse GameObject→id dictionary except
 * chains. One shared counter, index, hands out ids to all four kinds. The add methods instantiate
 * prefabs from "Play/" plus the type name and register them. The remove methods unlink, destroy
 * and return an OperateRecord of what was dropped. The JSON has four string fields ("wheelData",
 * "axisData", "drawData", "specialData"). Records are joined by '|', the id is split from the
 * record by '^', fields by '_', list items by ',', chain segments by '$', and segment parts by
 * '#'. LoadFromJson only stores text, and InitObjFromSaveJson later rebuilds the scene from it.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Miroza.SaveData;

/// <summary>
/// 一整个解密环境的数据数据 Save/Load Json Data
/// </summary>
public abstract class GearData : ISaveData
{

    #region 结构

    /// <summary>
    /// 机关齿轮数据
    /// </summary>
    public class GearWheelData
    {
        /// <summary>
        /// Not serialized; AddGearWheel fills it with the instantiated object, and ToString reads
        /// its transform, so it must be set before saving.
        /// </summary>
        public GameObject _relaWheelGo;
        public Vector3 _gearPos;
        public Quaternion _gearRot;
        public int _layer;
        public GearType _gearType;
        public int _relaAxis = 0;//轴id，这里是机关数据中的轴id
        /// <summary>
        /// Ids of touching wheels. AddNearGear writes the link on both wheels and RemoveGearAndRela
        /// clears it from the neighbours, so the relation stays symmetric.
        /// </summary>
        public List<int> _nearGearList = new List<int>();
        /// <summary>
        /// Ids of chains in _chainDic that use this wheel; AddGearChain appends here and
        /// RemoveChain removes from here.
        /// </summary>
        public List<int> _relaChainList = new List<int>();

        /// <summary>
        /// Refreshes _gearPos and _gearRot from the live transform first, then writes
        /// "pos_rot_layer_type_axis_near_chain"; for example near wheels [3,5] and chain [7] end in
        /// "_3,5_7", and empty lists leave empty fields. Because parsing splits on '_', the
        /// position and rotation strings must not contain '_'.
        /// </summary>
        public override string ToString()
        {
            string saveStr = string.Empty;
            _gearPos = _relaWheelGo.transform.localPosition;
            _gearRot = _relaWheelGo.transform.localRotation;
            saveStr +=
                GearMiscUtils.Vector2ToString(_gearPos) + "_" +
                GearMiscUtils.QuaternionToString(_gearRot) + "_" +
                _layer + "_" +
                ((int)_gearType) + "_" +
                _relaAxis + "_";
            for (int i = 0; i < _nearGearList.Count; i++)
            {
                saveStr += _nearGearList[i];
                if (i != _nearGearList.Count - 1)
                {
                    saveStr += ",";
                }
            }
            saveStr += "_";
            for (int i = 0; i < _relaChainList.Count; i++)
            {
                saveStr += _relaChainList[i];
                if (i != _relaChainList.Count - 1)
                {
                    saveStr += ",";
                }
            }
            return saveStr;
        }

        /// <summary>
        /// Reverses ToString by field position. A null input becomes empty so Split has a string to
        /// work on. _relaWheelGo stays null until AddGearWheel instantiates the wheel.
        /// </summary>
        public static GearWheelData GetDataFromString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                str = string.Empty;
            }
            GearWheelData data = new GearWheelData();
            string[] values = str.Split('_');
            data._gearPos = GearMiscUtils.StringToVector2(values[0]);
            data._gearRot = GearMiscUtils.StringToQuaternion(values[1]);
            data._layer = int.Parse(values[2]);
            data._gearType = (GearType)int.Parse(values[3]);
            data._relaAxis = int.Parse(values[4]);
            // An empty list field such as the one between "_4__" yields no neighbours rather than
            // an int.Parse of "".
            if (!string.IsNullOrEmpty(values[5]))
            {
                string[] nearIndex = values[5].Split(',');
                foreach (var item in nearIndex)
                {
                    data._nearGearList.Add(int.Parse(item));
                }
            }
            // The chain field is read only when present, so records with six fields still load,
            // with an empty chain list.
            if (values.Length > 6 && !string.IsNullOrEmpty(values[6]))
            {
                string[] chainIndex = values[6].Split(',');
                foreach (var item in chainIndex)
                {
                    data._relaChainList.Add(int.Parse(item));
                }
            }
            return data;
        }
    }

    /// <summary>
    /// 轮轴数据
    /// </summary>
    public class GearAxisData
    {
        public GameObject _relaAxisGo;
        public Vector3 _axisPos;
        public Quaternion _axisRot;
        public AxisType _axisType;
        public List<int> _relaWheelList = new List<int>();
        public List<int> _relaSpecialList = new List<int>();
        public List<int> _relaObstacleList = new List<int>();

        /// <summary>
        /// Writes "pos_rot_type_wheels_specials_obstacles". Position is read straight from the
        /// GameObject without updating _axisPos, while _axisRot is refreshed first.
        /// </summary>
        public override string ToString()
        {
            string saveStr = string.Empty;
            _axisRot = _relaAxisGo.transform.localRotation;
            saveStr += GearMiscUtils.Vector2ToString(_relaAxisGo.transform.localPosition) + "_" +
                GearMiscUtils.QuaternionToString(_axisRot) + "_";
            saveStr += ((int)_axisType) + "_";
            for (int i = 0; i < _relaWheelList.Count; i++)
            {
                saveStr += _relaWheelList[i];
                if (i != _relaWheelList.Count - 1)
                {
                    saveStr += ",";
                }
            }
            saveStr += "_";
            for (int i = 0; i < _relaSpecialList.Count; i++)
            {
                saveStr += _relaSpecialList[i];
                if (i != _relaSpecialList.Count - 1)
                {
                    saveStr += ",";
                }
            }
            saveStr += "_";
            for (int i = 0; i < _relaObstacleList.Count; i++)
            {
                saveStr += _relaObstacleList[i];
                if (i != _relaObstacleList.Count - 1)
                {
                    saveStr += ",";
                }
            }
            return saveStr;
        }

        /// <summary>
        /// Parses the axis record by position; wheel and special lists are required fields
        /// (possibly empty), and the obstacle list is read only if a sixth field exists.
        /// </summary>
        public static GearAxisData GetDataFromString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                str = string.Empty;
            }
            GearAxisData data = new GearAxisData();
            string[] values = str.Split('_');
            data._axisPos = GearMiscUtils.StringToVector2(values[0]);
            data._axisRot = GearMiscUtils.StringToQuaternion(values[1]);
            data._axisType = (AxisType)int.Parse(values[2]);
            if (!string.IsNullOrEmpty(values[3]))
            {
                string[] gearIndex = values[3].Split(',');
                foreach (var item in gearIndex)
                {
                    data._relaWheelList.Add(int.Parse(item));
                }
            }
            if (!string.IsNullOrEmpty(values[4]))
            {
                string[] gearIndex = values[4].Split(',');
                foreach (var item in gearIndex)
                {
                    data._relaSpecialList.Add(int.Parse(item));
                }
            }
            if (values.Length > 5 && !string.IsNullOrEmpty(values[5]))
            {
                string[] obstacles = values[5].Split(',');
                foreach (var item in obstacles)
                {
                    data._relaObstacleList.Add(int.Parse(item));
                }
            }
            return data;
        }
    }

    /// <summary>
    /// 线段
    /// </summary>
    public struct ChainLine
    {
        public Vector3 StartPoint;
        public Vector3 EndPoint;

        public ChainLine(Vector3 startPoint, Vector3 endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public float Distance()
        {
            return Vector3.Distance(StartPoint, EndPoint);
        }

        public override string ToString()
        {
            string saveStr = GearMiscUtils.Vector2ToString(StartPoint) + "_" + GearMiscUtils.Vector2ToString(EndPoint);
            return saveStr;
        }

        /// <summary>
        /// Expects exactly the "start_end" shape; any z is whatever StringToVector2 yields, and
        /// ChainData.GetDataFromString zeroes it afterwards.
        /// </summary>
        public static ChainLine GetDataFromString(string str)
        {
            ChainLine chainline = new ChainLine();
            string[] values = str.Split('_');
            chainline.StartPoint = GearMiscUtils.StringToVector2(values[0]);
            chainline.EndPoint = GearMiscUtils.StringToVector2(values[1]);
            return chainline;
        }
    }

    /// <summary>
    /// 单个齿轮皮带数据
    /// </summary>
    public class ChainData
    {
        public GameObject _gear;
        /// <summary>
        /// The generated belt mesh object; it is not serialized and is used by
        /// GetGearObjIndexByGameObject to map a clicked model back to its chain id.
        /// </summary>
        public GameObject _chainModle;
        public ChainLine _line;
        public CommonTangentType _tangentType;

        public override string ToString()
        {
            // Uses '#' instead of '_' as separator because the embedded ChainLine already contains
            // '_'. The gear is saved by its wheel id, which is -1 if the GameObject is not
            // registered as a wheel.
            string saveStr = (GearHelpManager.Instance.GearDataBase.GetGearWheelIndexByGameObject(_gear)) + "#" + _line.ToString() + "#" + ((int)_tangentType);
            return saveStr;
        }

        /// <summary>
        /// Resolves the saved wheel id through GearHelpManager.Instance.GearDataBase, so the wheels
        /// must already be registered there; an unknown id leaves _gear null.
        /// </summary>
        public static ChainData GetDataFromString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                str = string.Empty;
            }
            string[] values = str.Split('#');
            int gearId = int.Parse(values[0]);
            ChainData data = new ChainData();

            GearWheelData wd = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(gearId);
            if (wd != null)
            {
                data._gear = wd._relaWheelGo;
            }

            data._line = ChainLine.GetDataFromString(values[1]);
            // Both ends are forced onto the z = 0 plane, matching the zeroing done for wheels,
            // axes and specials when they are placed.
            float z = 0.0f;
            data._line.StartPoint.z = z;
            data._line.EndPoint.z = z;
            data._tangentType = (CommonTangentType)int.Parse(values[2]);
            return data;
        }
    }

    /// <summary>
    /// 关卡内机关或陷阱数据
    /// </summary>
    public class GearSpecialObjData
    {
        public GameObject _relaObj;
        public Vector3 _gearPos;
        public Quaternion _gearRot;
        public int _relaAxis;
        public int _layer;
        public GearObjType _objType;
        public int _extraInfo;

        /// <summary>
        /// Field order here is "pos_rot_axis_type_layer_extra", which differs from GearWheelData,
        /// where layer comes before type and axis; GetDataFromString must use the same order.
        /// </summary>
        public override string ToString()
        {
            string saveStr = string.Empty;
            _gearPos = _relaObj.transform.localPosition;
            _gearRot = _relaObj.transform.localRotation;
            saveStr +=
                GearMiscUtils.Vector2ToString(_gearPos) + "_" +
                GearMiscUtils.QuaternionToString(_gearRot) + "_" +
                _relaAxis + "_" +
                ((int)_objType) + "_" +
                _layer + "_" +
                _extraInfo;
            return saveStr;
        }

        public static GearSpecialObjData GetDataFromString(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                str = string.Empty;
            }
            GearSpecialObjData data = new GearSpecialObjData();
            string[] values = str.Split('_');
            data._gearPos = GearMiscUtils.StringToVector2(values[0]);
            data._gearRot = GearMiscUtils.StringToQuaternion(values[1]);
            data._relaAxis = int.Parse(values[2]);
            data._objType = (GearObjType)int.Parse(values[3]);
            data._layer = int.Parse(values[4]);
            // _extraInfo is optional and stays 0 when a record has only five fields.
            if (values.Length > 5)
            {
                data._extraInfo = int.Parse(values[5]);
            }
            return data;
        }
    }

    /// <summary>
    /// Values are cast to int in save strings and the names are used as prefab paths in
    /// AddGearWheel, so renaming or renumbering a member breaks existing data or prefab loading.
    /// </summary>
    public enum GearType
    {
        None = 0,
        SixGear = 6,
        EightGear = 8,
        TenGear = 10,
        TwelveGear = 12,
        SixteenGear = 16,
        EighteenGear = 18,
        TwentyGear = 20,
        TwentyFourGear = 24,
        ThirtyGear = 30,
    }

    /// <summary>
    /// Saved as its int value in each ChainData record, so the numbers must not change.
    /// </summary>
    public enum CommonTangentType
    {
        InnerLeft = 0,
        InnerRight = 1,
        OuterLeft = 2,
        OuterRight = 3,
    }

    /// <summary>
    /// A Fixed axis is never removed automatically when its last wheel or special object is
    /// deleted; only Normal axes are.
    /// </summary>
    public enum AxisType
    {
        Normal = 0,
        Fixed = 1,
    }

    #endregion

    public abstract string SaveTag();

    /// <summary>
    /// id计数，防止id重复
    /// </summary>
    protected int index = 0;

    /// <summary>
    /// Returned by both RemoveGearAndRela overloads. _relaAxisId is -1 when the axis was removed
    /// along with the object (it is then in _axisDic), otherwise it is the id of the axis that
    /// stayed. _wheelIndex is -1 for special objects.
    /// </summary>
    public struct OperateRecord
    {
        public bool _isAdd;
        public int _wheelIndex;
        public GearWheelData _wheelData;
        public int _relaAxisId;
        public Dictionary<int, GearAxisData> _axisDic;
        public Dictionary<int, List<ChainData>> _chainDic;
        public Dictionary<int, GearSpecialObjData> _specialDic;
    }

    /// <summary>
    /// Each *QueueDic maps id→data and its partner dictionary maps GameObject→id; the add and
    /// remove methods update both together, and lookups by GameObject go through the reverse map.
    /// </summary>
    protected Dictionary<int, GearWheelData> _wheelQueueDic = new Dictionary<int, GearWheelData>();
    private Dictionary<GameObject, int> _wheelDic = new Dictionary<GameObject, int>();
    private Dictionary<int, GearAxisData> _axisQueueDic = new Dictionary<int, GearAxisData>();
    private Dictionary<GameObject, int> _axisDic = new Dictionary<GameObject, int>();
    protected Dictionary<int, GearSpecialObjData> _specialObjQueueDic = new Dictionary<int, GearSpecialObjData>();
    private Dictionary<GameObject, int> _specialObjDic = new Dictionary<GameObject, int>();
    private Dictionary<int, List<ChainData>> _chainDic = new Dictionary<int, List<ChainData>>();
    /// <summary>
    /// Text given to LoadFromJson, held until InitObjFromSaveJson builds objects from it.
    /// </summary>
    private string _loadJson;

    //条件固定的对象，免得当做保存的数据导出
    private List<int> _configWheelList = new List<int>();
    /// <summary>
    /// Ids recorded while loading a condition JSON. RemoveGearAndRela passes the chain list to
    /// RemoveChain so listed chains survive wheel deletion.
    /// </summary>
    private List<int> _configAxisList = new List<int>();
    private List<int> _configChainList = new List<int>();
    private List<int> _configSpecialList = new List<int>();

    protected GearData() { }

    /// <summary>
    /// Returns a copy of the map, so callers can modify it without changing registration; the keys
    /// and values themselves are shared.
    /// </summary>
    public Dictionary<GameObject, int> GetWheelDic()
    {
        return new Dictionary<GameObject, int>(_wheelDic);
    }

    public void ClearAll()
    {
        _wheelQueueDic.Clear();
        _wheelDic.Clear();
        _axisQueueDic.Clear();
        _axisDic.Clear();
        _chainDic.Clear();
        _specialObjQueueDic.Clear();
        _specialObjDic.Clear();
        //条件固定的对象记录
        _configWheelList.Clear();
        _configAxisList.Clear();
        _configChainList.Clear();
        _configSpecialList.Clear();
    }

    public List<int> GetConfigWheelList()
    {
        // Returns the live lists rather than copies, so callers that modify them change what
        // counts as a fixed object.
        return _configWheelList;
    }

    public List<int> GetConfigAxisList()
    {
        return _configAxisList;
    }

    public List<int> GetConfigChainList()
    {
        return _configChainList;
    }

    /// <summary>
    /// Rebuilds everything from a JSON with the four string fields. Each record is "id^data" and
    /// records are joined by '|'. The order matters: axes come first because a wheel with a
    /// non-zero _relaAxis is snapped to that axis's _axisPos. Wheels come before chains because
    /// ChainData looks up wheels by id. isFree only affects whether chains go into
    /// _configChainList; wheels, axes and specials are always recorded as config objects.
    /// </summary>
    public virtual void InitObjFromConditionJson(string json, bool isFree)
    {
        ClearAll();
        JsonData jd = JsonMapper.ToObject(json);
        int maxIndex = 0;

        //初始化齿轮轴
        string axisStr = jd.TryGetString("axisData", string.Empty);
        if (!string.IsNullOrEmpty(axisStr))
        {
            string[] axises = axisStr.Split('|');
            for (int i = 0; i < axises.Length; i++)
            {
                var singleAxisStr = axises[i];
                string[] values = singleAxisStr.Split('^');
                int id = int.Parse(values[0]);
                GearAxisData gd = GearAxisData.GetDataFromString(values[1]);
                // AddGearAxis with isInit true skips registration, so the loaded id is registered
                // here, and the reverse map is filled once the GameObject exists.
                _axisQueueDic.Add(id, gd);
                AddGearAxis(gd, true);
                _axisDic.Add(gd._relaAxisGo, id);
                _configAxisList.Add(id);
                if (id > maxIndex)
                {
                    maxIndex = id;
                }
            }
        }

        //初始化齿轮
        string wheelStr = jd.TryGetString("wheelData", string.Empty);
        if (!string.IsNullOrEmpty(wheelStr))
        {
            string[] wheels = wheelStr.Split('|');
            for (int i = 0; i < wheels.Length; i++)
            {
                var singleGearStr = wheels[i];
                string[] values = singleGearStr.Split('^');
                int id = int.Parse(values[0]);
                // Each wheel record already carries its neighbour and chain ids, so no links are
                // rebuilt here; they come back exactly as saved.
                GearWheelData gd = GearWheelData.GetDataFromString(values[1]);
                _wheelQueueDic.Add(id, gd);
                AddGearWheel(gd, true);
                _wheelDic.Add(gd._relaWheelGo, id);
                _configWheelList.Add(id);
                if (id > maxIndex)
                {
                    maxIndex = id;
                }
            }
        }

        //初始化皮带
        string chainStr = jd.TryGetString("drawData", string.Empty);
        if (!string.IsNullOrEmpty(chainStr))
        {
            string[] chains = chainStr.Split('|');
            for (int i = 0; i < chains.Length; i++)
            {
                var singleChainStr = chains[i];
                string[] values = singleChainStr.Split('^');
                int id = int.Parse(values[0]);
                List<ChainData> cd = new List<ChainData>();
                // A belt's segments are joined by '$'; empty pieces are skipped, so a trailing '$'
                // does no harm.
                string[] chainsPack = values[1].Split('$');
                foreach (var item in chainsPack)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        ChainData gcd = ChainData.GetDataFromString(item);
                        cd.Add(gcd);
                    }
                }
                // With isInit true, AddGearChain only builds the mesh; wheel chain lists come from
                // the wheel records, and the chain list is stored in _chainDic on the next line.
                AddGearChain(cd, true);
                _chainDic.Add(id, cd);
                if (!isFree)
                {
                    _configChainList.Add(id);
                }
                if (id > maxIndex)
                {
                    maxIndex = id;
                }
            }
            // Called once after all chains are built rather than per chain.
            ChainManager.Instance.GenerateArcLink();
        }

        //初始化特殊机关
        string spoStr = jd.TryGetString("specialData", string.Empty);
        if (!string.IsNullOrEmpty(spoStr))
        {
            string[] spos = spoStr.Split('|');
            for (int i = 0; i < spos.Length; i++)
            {
                var singleGearStr = spos[i];
                string[] values = singleGearStr.Split('^');
                int id = int.Parse(values[0]);
                GearSpecialObjData sod = GearSpecialObjData.GetDataFromString(values[1]);
                // Same pattern as the axes: AddGearSpecialObj with isInit true only instantiates
                // and positions the object, and the loaded id is registered here.
                _specialObjQueueDic.Add(id, sod);
                AddGearSpecialObj(sod, true);
                _specialObjDic.Add(sod._relaObj, id);
                _configSpecialList.Add(id);
                if (id > maxIndex)
                {
                    maxIndex = id;
                }
            }
        }
        // The next id continues after the largest id seen in any of the four sections, because all
        // kinds share one counter. For example, axes 1 and 2, wheels 3 and 5 and chain 7 give
        // index 8; with no records at all index becomes 1.
        index = maxIndex + 1;
    }

    public virtual void InitDefaultObj() { }

    /// <summary>
    /// Stored JSON is loaded with isFree true, so its chains are not treated as fixed. With nothing
    /// stored, the subclass's InitDefaultObj runs instead; the base version does nothing.
    /// </summary>
    public virtual void InitObjFromSaveJson()
    {
        if (!string.IsNullOrEmpty(_loadJson))
        {
            InitObjFromConditionJson(_loadJson, true);
        }
        else
        {
            InitDefaultObj();
        }
    }

    /// <summary>
    /// Only keeps the text; no objects are created until InitObjFromSaveJson is called.
    /// </summary>
    public virtual void LoadFromJson(string json)
    {
        _loadJson = json;
    }

    /// <summary>
    /// Produces the JSON read by InitObjFromConditionJson. Sections are written as wheels, axes,
    /// chains, then specials, each in dictionary enumeration order. Each record is "id^" plus the
    /// record's ToString, with '|' between records and none after the last.
    /// </summary>
    public virtual string SaveAsJson()
    {
        JsonData jd = new JsonData();
        //先描述齿轮对象
        string gearStr = string.Empty;
        int gearIndex = 0;
        int wheelCount = _wheelQueueDic.Keys.Count;
        foreach (var item in _wheelQueueDic.Keys)
        {
            //保存数据要根据齿轮位置和轴位置来存储
            _wheelQueueDic[item]._relaWheelGo.transform.localPosition = GetGearAxisDataByIndex(_wheelQueueDic[item]._relaAxis)._relaAxisGo.transform.localPosition;
            gearStr += item + "^" + _wheelQueueDic[item].ToString();
            // gearIndex counts records written so far, so the separator is omitted after the last
            // one; an empty dictionary writes an empty string.
            if (gearIndex != wheelCount - 1)
            {
                gearStr += "|";
            }
            gearIndex++;
        }
        jd["wheelData"] = gearStr;

        //先描述轴对象
        string axisStr = string.Empty;
        gearIndex = 0;
        wheelCount = _axisQueueDic.Keys.Count;
        foreach (var item in _axisQueueDic.Keys)
        {
            axisStr += item + "^" + _axisQueueDic[item].ToString();
            if (gearIndex != wheelCount - 1)
            {
                axisStr += "|";
            }
            gearIndex++;
        }
        jd["axisData"] = axisStr;

        //再描述齿轮线坐标
        string drawStr = string.Empty;
        gearIndex = 0;
        int pairCount = _chainDic.Keys.Count;
        // A belt becomes "id^seg$seg$…", and each segment is written as
        // "wheelId#start_end#tangent".
        foreach (var item in _chainDic.Keys)
        {
            var value = _chainDic[item];
            string singlePair = string.Empty;
            for (int i = 0; i < value.Count; i++)
            {
                singlePair += value[i].ToString();
                if (i != value.Count - 1)
                {
                    singlePair += "$";
                }
            }
            drawStr += item + "^" + singlePair;
            if (gearIndex != pairCount - 1)
            {
                drawStr += "|";
            }
            gearIndex++;
        }
        jd["drawData"] = drawStr;

        //描述特殊机关
        string specialObjStr = string.Empty;
        gearIndex = 0;
        wheelCount = _specialObjQueueDic.Keys.Count;
        foreach (var item in _specialObjQueueDic.Keys)
        {
            //保存数据要根据齿轮位置和轴位置来存储
            if (_specialObjQueueDic[item]._objType != GearObjType.EscapeReleaseCatch)
            {
                // EscapeReleaseCatch objects are excluded here and in AddGearSpecialObj, so they
                // keep their own position instead of snapping to an axis.
                _specialObjQueueDic[item]._relaObj.transform.localPosition = GetGearAxisDataByIndex(_specialObjQueueDic[item]._relaAxis)._relaAxisGo.transform.localPosition;
            }
            specialObjStr += item + "^" + _specialObjQueueDic[item].ToString();
            if (gearIndex != wheelCount - 1)
            {
                specialObjStr += "|";
            }
            gearIndex++;
        }
        jd["specialData"] = specialObjStr;
        return jd.ToJson();
    }

    /// <summary>
    /// 获取基础马达centre头数据
    /// </summary>
    /// <returns></returns>
    public List<GameObject> GetMotorAxis()
    {
        // Collects the axis GameObject of every GearMotor special object; each motor's _relaAxis
        // must be a registered axis.
        List<GameObject> motorAxisList = new List<GameObject>();
        foreach (var item in _specialObjQueueDic.Values)
        {
            if (item._objType == GearObjType.GearMotor)
            {
                motorAxisList.Add(GetGearAxisDataByIndex(item._relaAxis)._relaAxisGo);
            }
        }
        return motorAxisList;
    }

    /// <summary>
    /// Returns the axis of the first EscapeWheel found in enumeration order, or null when there is
    /// none.
    /// </summary>
    public GameObject GetEscapeAxis()
    {
        GameObject axis = null;
        foreach (var item in _specialObjQueueDic.Values)
        {
            if (item._objType == GearObjType.EscapeWheel)
            {
                axis = GetGearAxisDataByIndex(item._relaAxis)._relaAxisGo;
                break;
            }
        }
        return axis;
    }

    public GameObject GetEscapeWheel()
    {
        GameObject escape = null;
        foreach (var item in _specialObjQueueDic.Values)
        {
            if (item._objType == GearObjType.EscapeWheel)
            {
                escape = item._relaObj;
                break;
            }
        }
        return escape;
    }

    /// <summary>
    /// Same search as GetEscapeWheel but for EscapeReleaseCatch; null when absent.
    /// </summary>
    public GameObject GetEscapeReleaseCatch()
    {
        GameObject escape = null;
        foreach (var item in _specialObjQueueDic.Values)
        {
            if (item._objType == GearObjType.EscapeReleaseCatch)
            {
                escape = item._relaObj;
                break;
            }
        }
        return escape;
    }

    public GameObject GetEscapePendulum()
    {
        GameObject escape = null;
        foreach (var item in _specialObjQueueDic.Values)
        {
            if (item._objType == GearObjType.EscapePendulum)
            {
                escape = item._relaObj;
                break;
            }
        }
        return escape;
    }

    /// <summary>
    /// False both when the axis is unregistered and when none of its wheels sits on the given
    /// layer.
    /// </summary>
    public bool AxisHasLayerGear(int layer, GameObject axisObj)
    {
        bool has = false;
        if (_axisDic.ContainsKey(axisObj))
        {
            foreach (var item in _axisQueueDic[_axisDic[axisObj]]._relaWheelList)
            {
                if (_wheelQueueDic[item]._layer == layer)
                {
                    has = true;
                    break;
                }
            }
        }
        return has;
    }

    #region 齿轮及parent, id相关映射数据

    #region 齿轮数据接口

    /// <summary>
    /// 根据齿轮id查找齿轮数据
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public GearWheelData GetGearWheelDataByIndex(int index)
    {
        // Returns null instead of throwing, which the ByGameObject wrappers rely on: an unknown
        // object maps to -1, and then to null.
        if (!_wheelQueueDic.ContainsKey(index))
        {
            return null;
        }
        return _wheelQueueDic[index];
    }

    /// <summary>
    /// 通过齿轮Obj找id
    /// </summary>
    public int GetGearWheelIndexByGameObject(GameObject go)
    {
        if (!_wheelDic.ContainsKey(go))
        {
            return -1;
        }
        return _wheelDic[go];
    }

    /// <summary>
    /// 通过对象找id
    /// </summary>
    public int GetGearObjIndexByGameObject(GameObject go)
    {
        // Wheels are checked first, then axes, then chain models; special objects are not searched
        // and give -1. For chains, the scan has no break, so the last matching chain id in
        // enumeration order is returned.
        int index = -1;
        if (_wheelDic.ContainsKey(go))
        {
            index = _wheelDic[go];
        }
        else if (_axisDic.ContainsKey(go))
        {
            index = _axisDic[go];
        }
        else
        {
            foreach (var item in _chainDic.Keys)
            {
                List<ChainData> chain = _chainDic[item];
                for (int i = 0; i < chain.Count; i++)
                {
                    if (chain[i]._chainModle == go)
                    {
                        index = item;
                    }
                }
            }
        }
        return index;
    }

    /// <summary>
    /// 根据齿轮Object查找齿轮数据
    /// </summary>
    public GearWheelData GetGearWheelDataByGameObject(GameObject go)
    {
        return GetGearWheelDataByIndex(GetGearWheelIndexByGameObject(go));
    }

    public List<int> GetAllGearWheel()
    {
        List<int> allGear = new List<int>();
        foreach (var item in _wheelQueueDic.Keys)
        {
            allGear.Add(item);
        }
        return allGear;
    }

    public int GetGearWheelCount()
    {
        // Counts the reverse map, which holds the same entries as _wheelQueueDic because both are
        // updated together.
        return _wheelDic.Count;
    }

    /// <summary>
    /// Linear scan over every wheel, comparing its stored _gearType.
    /// </summary>
    public int GetGearWheelCount(GearData.GearType type)
    {
        int count = 0;
        foreach (var item in _wheelQueueDic.Values)
        {
            if (item._gearType == type)
            {
                count++;
            }
        }
        return count;
    }
    #endregion

    #region 轴数据接口
    public List<int> GetAllGearAxis()
    {
        List<int> allGear = new List<int>();
        foreach (var item in _axisQueueDic.Keys)
        {
            allGear.Add(item);
        }
        return allGear;
    }

    public int GetGearAxisCount()
    {
        // Same as the wheel count: the reverse map size equals the number of registered axes.
        return _axisDic.Count;
    }

    public int GetGearAxisCount(GearData.AxisType type)
    {
        int count = 0;
        foreach (var item in _axisQueueDic.Values)
        {
            if (item._axisType == type)
            {
                count++;
            }
        }
        return count;
    }
    #endregion

    #region 皮带数据接口 


    public int GetGearChainCount()
    {
        return _chainDic.Count;
    }

    public Dictionary<int, List<ChainData>> GetAllGearChain()
    {
        // A copy of the dictionary; the per-chain lists inside are shared, so editing them changes
        // stored chains.
        return new Dictionary<int, List<ChainData>>(_chainDic);
    }
    #endregion

    /// <summary>
    /// 根据轮轴id查找轮轴数据
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public GearAxisData GetGearAxisDataByIndex(int index)
    {
        if (!_axisQueueDic.ContainsKey(index))
        {
            return null;
        }
        return _axisQueueDic[index];
    }


    // 特殊机关数据接口
    /// <summary>
    /// 根据特殊机关Object查找数据
    /// </summary>
    public GearSpecialObjData GetGearSpecialDataByGameObject(GameObject go)
    {
        return GetGearSpecialDataByIndex(GetGearSpecialIndexByGameObject(go));
    }

    /// <summary>
    /// 根据特殊机关id查找特殊机关数据
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public GearSpecialObjData GetGearSpecialDataByIndex(int index)
    {
        if (!_specialObjQueueDic.ContainsKey(index))
        {
            return null;
        }
        return _specialObjQueueDic[index];
    }

    /// <summary>
    /// 通过特殊机关Obj找id
    /// </summary>
    public int GetGearSpecialIndexByGameObject(GameObject go)
    {
        if (!_specialObjDic.ContainsKey(go))
        {
            return -1;
        }
        return _specialObjDic[go];
    }

    public List<int> GetAllGearSpecial()
    {
        List<int> allGear = new List<int>();
        foreach (var item in _specialObjQueueDic.Keys)
        {
            allGear.Add(item);
        }
        return allGear;
    }

    public List<int> GetAllMotor()
    {
        List<int> allGear = new List<int>();
        foreach (var item in _specialObjQueueDic)
        {
            if (item.Value._objType == GearObjType.GearMotor)
            {
                allGear.Add(item.Key);
            }
        }
        return allGear;
    }


    /// <summary>
    /// 通过轮轴Obj找id
    /// </summary>
    public int GetGearAxisIndexByGameObject(GameObject go)
    {
        if (!_axisDic.ContainsKey(go))
        {
            return -1;
        }
        return _axisDic[go];
    }

    /// <summary>
    /// 根据轮轴Object查找轮轴数据
    /// </summary>
    public GearAxisData GetGearAxisDataByGameObject(GameObject go)
    {
        return GetGearAxisDataByIndex(GetGearAxisIndexByGameObject(go));
    }

    /// <summary>
    /// 根据皮带id查找皮带列表数据
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public List<ChainData> GetGearChainDataByIndex(int index)
    {
        if (!_chainDic.ContainsKey(index))
        {
            return null;
        }
        return _chainDic[index];
    }

    /// <summary>
    /// 获取对象parent轴
    /// </summary>
    public GameObject GetAxisObjByGearObj(GameObject go)
    {
        // Wheels are looked up before special objects. The _axisQueueDic indexer, unlike
        // GetGearAxisDataByIndex, requires the referenced axis id to be registered.
        if (_wheelDic.ContainsKey(go))
        {
            GearWheelData wheelData = GetGearWheelDataByGameObject(go);
            return _axisQueueDic[wheelData._relaAxis]._relaAxisGo;
        }
        else if (_specialObjDic.ContainsKey(go))
        {
            GearSpecialObjData sodData = GetGearSpecialDataByGameObject(go);
            return _axisQueueDic[sodData._relaAxis]._relaAxisGo;
        }
        return null;
    }
    #endregion

    #region I Ko To Ri

    /// <summary>
    /// 增加特殊机关对象
    /// </summary>
    public GameObject AddGearSpecialObj(GearData.GearSpecialObjData sod, bool isInit = false, int addIndex = -1, bool isCorrectData = false)
    {
        //增加
        GameObject specialObj = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/" + sod._objType.ToString(), false));
        specialObj.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetLayerParent(sod._layer).transform);
        sod._gearPos.z = 0;
        specialObj.transform.localScale = Vector3.one;
        specialObj.transform.localPosition = sod._gearPos;
        specialObj.transform.localRotation = sod._gearRot;

        // With isCorrectData the object is only placed; _relaObj is not linked and nothing is
        // registered or assigned an id.
        if (isCorrectData)
        {
            return specialObj;
        }

        //有轮轴时对齐轮轴位置
        if (sod._relaAxis != 0 && sod._objType != GearObjType.EscapeReleaseCatch)
        {
            specialObj.transform.localPosition = GetGearAxisDataByIndex(sod._relaAxis)._axisPos;
        }

        // GearSpecialObjData is a class, so data and sod are the same instance; that is why the
        // GearPointer branch can read sod._relaObj right after this assignment.
        GearSpecialObjData data = sod;
        data._relaObj = specialObj;//关联obj

        //如果是指针，那就显示指针皮带
        if (sod._objType == GearObjType.GearPointer)
        {
            // _extraInfo selects which child under "Obj" is shown, and ShowOneChild receives it as
            // the child index.
            GearUIUtils.ShowOneChild(sod._relaObj.transform.FindChild("Obj"), sod._extraInfo);
        }

        // isInit leaves registration to the loader, which supplies the saved id. Otherwise, -1
        // takes the next counter value, and a given addIndex reuses that id, so it must not
        // already be registered.
        if (!isInit)
        {
            if (addIndex == -1)
            {
                addIndex = index;
                index++;
            }
            _specialObjQueueDic.Add(addIndex, data);
            _specialObjDic.Add(specialObj, addIndex);
        }
        return specialObj;
    }

    /// <summary>
    /// 绑定轴和特殊机关的关系
    /// </summary>
    public void AddSpecialToAxis(GearSpecialObjData sod, GearAxisData xd)
    {
        sod._relaAxis = GetGearAxisIndexByGameObject(xd._relaAxisGo);
        xd._relaSpecialList.Add(_specialObjDic[sod._relaObj]);
    }

    /// <summary>
    /// 增加齿轮
    /// </summary>
    public GameObject AddGearWheel(GearWheelData wheelData, bool isInit = false, int addIndex = -1, bool isCorrectData = false)
    {
        //增加
        GameObject gear = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/" + wheelData._gearType.ToString(), false));
        gear.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetLayerParent(wheelData._layer).transform);
        wheelData._gearPos.z = 0;
        gear.transform.localScale = Vector3.one;
        gear.transform.localPosition = wheelData._gearPos;
        gear.transform.localRotation = wheelData._gearRot;

        // For prefabs whose "Obj" child has exactly three children, the layer picks one: layer 2
        // shows child 0, layer 4 child 1, layer 6 child 2.
        if (gear.transform.FindChild("Obj").childCount == 3)
        {
            GearUIUtils.ShowOneChild(gear.transform.FindChild("Obj"), wheelData._layer / 2 - 1);
        }

        if (isCorrectData)
        {
            return gear;
        }

        //有轮轴时对齐轮轴位置
        if (wheelData._relaAxis != 0)
        {
            gear.transform.localPosition = GetGearAxisDataByIndex(wheelData._relaAxis)._axisPos;
        }

        GearWheelData data = wheelData;
        data._relaWheelGo = gear;//关联gameobject

        // A fresh id (addIndex -1) links to no neighbours here; AddNearGear does that afterwards.
        // A given addIndex re-adds this id to each neighbour still listed in the data, so those
        // neighbour ids must exist in _wheelQueueDic.
        if (!isInit)
        {
            if (addIndex == -1)
            {
                addIndex = index;
                index++;
            }
            else
            {
                foreach (var item in data._nearGearList)
                {
                    _wheelQueueDic[item]._nearGearList.Add(addIndex);
                }
            }
            _wheelQueueDic.Add(addIndex, data);
            _wheelDic.Add(gear, addIndex);
        }
        return gear;
    }

    /// <summary>
    /// 绑定齿轮相临的齿轮
    /// </summary>
    public void AddNearGear(GearWheelData wd, List<GameObject> nearList)
    {
        foreach (var item in nearList)
        {
            wd._nearGearList.Add(_wheelDic[item]);
            GetGearWheelDataByGameObject(item)._nearGearList.Add(_wheelDic[wd._relaWheelGo]);
        }
    }

    /// <summary>
    /// 绑定齿轮和齿轮轴的关系
    /// </summary>
    public void AddGearToAxis(GearWheelData wd, GearAxisData xd)
    {

        xd._relaWheelList.Add(_wheelDic[wd._relaWheelGo]);
        wd._relaAxis = _axisDic[xd._relaAxisGo];
    }

    /// <summary>
    /// 增加轮轴
    /// </summary>
    public GameObject AddGearAxis(GearAxisData axisData, bool isInit = false, int addIndex = -1, bool isCorrectData = false)
    {
        //增加
        GameObject axis = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/" + GearObjType.GearAxis.ToString(), false));
        axis.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetColumnParent().transform);
        axis.transform.localScale = Vector3.one;
        axisData._axisPos.z = 0;
        axis.transform.localPosition = axisData._axisPos;
        axis.transform.localRotation = axisData._axisRot;

        GearAxisData data = axisData;
        data._relaAxisGo = axis;//关联gameobject

        if (isCorrectData)
        {
            return axis;
        }

        if (!isInit)
        {
            if (addIndex == -1)
            {
                addIndex = index;
                index++;
            }
            _axisQueueDic.Add(addIndex, data);
            _axisDic.Add(axis, addIndex);
        }
        return axis;
    }

    /// <summary>
    /// 增加齿轮和齿轮的连线
    /// </summary>
    /// <param name="drawList"></param>
    public void AddGearChain(List<ChainData> drawList, bool isInit = false, int addIndex = -1)
    {
        // The list is copied so later changes to the caller's list do not alter the stored chain.
        List<ChainData> data = new List<ChainData>(drawList);
        bool hasIndex = addIndex != -1;

        // Every segment's gear must be a registered wheel, because each one gets the chain id
        // added to its _relaChainList.
        if (!isInit)
        {
            if (addIndex == -1)
            {
                addIndex = index;
                index++;
            }
            for (int i = 0; i < data.Count; i++)
            {
                GearWheelData wd = GetGearWheelDataByGameObject(data[i]._gear);
                wd._relaChainList.Add(addIndex);
            }
            _chainDic.Add(addIndex, data);
        }

        // The mesh is built only when loading or when an explicit id is given. A brand-new chain
        // (not init, addIndex -1) is registered without a model, and GenerateModel receives the
        // caller's list, not the copy.
        if (isInit || hasIndex)
        {
            ChainManager.Instance.GenerateModel(drawList, null);
        }
    }

    /// <summary>
    /// 延迟生成
    /// </summary>
    /// <param name="drawList"></param>
    /// <returns></returns>
    private IEnumerator DelayGenerateChain(List<ChainData> drawList)
    {
        yield return new WaitForSeconds(0.02f);
        ChainManager.Instance.GenerateModel(drawList, null);
    }

    /// <summary>
    /// 删除齿轮和关联项
    /// </summary>
    public OperateRecord RemoveGearAndRela(GearWheelData wd)
    {
        OperateRecord or = new OperateRecord();
        or._isAdd = false;
        or._axisDic = new Dictionary<int, GearAxisData>();

        //删链条
        Dictionary<int, List<ChainData>> removedChain = RemoveChain(wd, GetConfigChainList());
        or._chainDic = removedChain;

        //删齿轮
        int wheelIndex = GetGearWheelIndexByGameObject(wd._relaWheelGo);
        or._wheelIndex = wheelIndex;
        or._wheelData = wd;
        or._specialDic = null;
        GameObject axisObj = GetAxisObjByGearObj(wd._relaWheelGo);
        // The wheel is taken out of each neighbour's list. wd keeps its own _nearGearList, and
        // that copy travels in the record through or._wheelData.
        foreach (var item in wd._nearGearList)
        {
            var nearWheel = GetGearWheelDataByIndex(item);
            nearWheel._nearGearList.Remove(wheelIndex);
        }
        _wheelQueueDic.Remove(wheelIndex);
        _wheelDic.Remove(wd._relaWheelGo);
        GameObject.DestroyImmediate(wd._relaWheelGo);

        //删轴
        int axisIndex = GetGearAxisIndexByGameObject(axisObj);
        GearAxisData axisd = GetGearAxisDataByGameObject(axisObj);

        // The axis goes with the wheel only if this wheel was its last one, the axis is Normal and
        // carries no specials. It is then saved in the record and removed through the virtual
        // RemoveGearAxis. Otherwise only this wheel's id is dropped from the axis.
        if (axisd._relaWheelList.Count == 1 && axisd._axisType == AxisType.Normal && axisd._relaSpecialList.Count == 0)
        {
            or._relaAxisId = -1;
            or._axisDic.Add(axisIndex, axisd);
            RemoveGearAxis(axisObj);
        }
        else
        {
            or._relaAxisId = axisIndex;
            axisd._relaWheelList.Remove(wheelIndex);
        }

        return or;
    }

    /// <summary>
    /// 删除轴
    /// </summary>
    /// <param name="axisObj"></param>
    public virtual void RemoveGearAxis(GameObject axisObj)
    {
        // An unregistered object gives id -1, and the Remove calls then do nothing, but the
        // GameObject is still destroyed.
        int axisIndex = GetGearAxisIndexByGameObject(axisObj);
        _axisQueueDic.Remove(axisIndex);
        _axisDic.Remove(axisObj);
        GameObject.DestroyImmediate(axisObj);
    }

    /// <summary>
    /// 删除特殊机关和关联项
    /// </summary>
    public OperateRecord RemoveGearAndRela(GearSpecialObjData sod)
    {
        OperateRecord or = new OperateRecord();
        or._isAdd = false;
        or._wheelIndex = -1;
        or._specialDic = new Dictionary<int, GearSpecialObjData>();
        or._axisDic = new Dictionary<int, GearAxisData>();
        or._relaAxisId = -1;


        //删特殊机关
        int specialIndex = GetGearSpecialIndexByGameObject(sod._relaObj);
        GameObject axisObj = GetAxisObjByGearObj(sod._relaObj);
        int axisIndex = sod._relaAxis;
        GearAxisData axisd = GetGearAxisDataByGameObject(axisObj);

        // The type is read from the CylinderMeshGenerator component, not from sod._objType. Only
        // these five types are removed; any other type returns a record with nothing changed.
        if (sod._relaObj.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearMotor ||
            sod._relaObj.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.GearPointer ||
            sod._relaObj.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.EscapeReleaseCatch ||
            sod._relaObj.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.EscapePendulum ||
            sod._relaObj.GetComponent<CylinderMeshGenerator>()._objType == GearObjType.EscapeWheel)
        {
            or._specialDic.Add(specialIndex, sod);
            _specialObjQueueDic.Remove(specialIndex);
            _specialObjDic.Remove(sod._relaObj);
            GameObject.DestroyImmediate(sod._relaObj);

            // Removes the axis when this special was its only attachment and the axis is Normal.
            // This path removes it inline and does not call RemoveGearAxis, so a subclass override
            // is not run here.
            if (axisd._relaWheelList.Count == 0 && axisd._relaSpecialList.Count == 1 && axisd._axisType == AxisType.Normal)
            {
                or._axisDic.Add(axisIndex, axisd);
                _axisQueueDic.Remove(GetGearAxisIndexByGameObject(axisObj));
                _axisDic.Remove(axisObj);
                GameObject.DestroyImmediate(axisd._relaAxisGo);
            }
            else
            {
                or._relaAxisId = axisIndex;
                axisd._relaSpecialList.Remove(specialIndex);
            }
        }


        return or;
    }

    /// <summary>
    /// 删除齿轮连接
    /// </summary>
    public Dictionary<int, List<ChainData>> RemoveChain(GearWheelData wd, List<int> configChainList)
    {
        Dictionary<int, List<ChainData>> removeList = new Dictionary<int, List<ChainData>>();

        // Iterates over a copy because the unlinking loop below removes ids from every segment's
        // wheel, including wd, which would otherwise change the list being walked.
        List<int> list = new List<int>(wd._relaChainList);

        for (int i = 0; i < list.Count; i++)
        {
            int relaChainId = list[i];
            // Fixed chains are skipped entirely; they stay linked and are not part of the returned
            // dictionary.
            if (!configChainList.Contains(relaChainId))
            {
                List<ChainData> List = GetGearChainDataByIndex(relaChainId);
                if (List != null)
                {
                    // The returned copy keeps the segments after the stored list is destroyed and
                    // removed from _chainDic.
                    var value = new List<ChainData>(List);

                    removeList.Add(relaChainId, value);

                    //取消关联
                    for (int j = 0; j < List.Count; j++)
                    {
                        List<int> otherWheelRela = GetGearWheelDataByGameObject(List[j]._gear)._relaChainList;
                        otherWheelRela.Remove(relaChainId);
                    }

                    //删除该皮带记录
                    ChainManager.Instance.DestroyChain(_chainDic[relaChainId]);
                    ChainManager.Instance.DestroyArcLink(relaChainId);
                    _chainDic.Remove(relaChainId);
                }
            }
        }
        return removeList;
    }

    #endregion

    /// <summary>
    /// 找到当前层的gear
    /// </summary>
    public List<int> GetCurrentLayerGears()
    {
        // Compares each wheel's _layer with the camera's current layer index, which is fetched
        // again for every wheel.
        List<int> list = new List<int>();
        foreach (var item in _wheelQueueDic)
        {
            if (item.Value._layer.Equals(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex()))
            {
                list.Add(item.Key);
            }
        }
        return list;
    }

    /// <summary>
    /// 检查是否存在于链条里
    /// </summary>
    public bool ContainsChain(GameObject go)
    {
        // True as soon as any segment of any chain uses go as its gear; a segment with a null
        // _gear throws on the Equals call.
        foreach (var item in _chainDic.Values)
        {
            for (int i = 0; i < item.Count; i++)
            {
                if (item[i]._gear.Equals(go))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
