/*
 * Explore park save data built on GearData. The base class holds the gear state; this class adds
 * the placed buildings (keyed by a running index), a count for each building id, and park
 * progress: level, score, received gift, tutorial step and a daily gift string. SaveAsJson adds
 * three string fields, "buildData", "buildCountData" and "parkData", to the base JSON, using
 * records separated by '|' with parts separated by '_' or ','. InitObjFromConditionJson parses
 * these fields back and has ExploreManager instantiate each building while it reads them. Instance
 * goes through SaveDataUtils, and Save writes only when ExploreManager is in Own mode.
 */
using System.Collections.Generic;
using Miroza.SaveData;
using UnityEngine;
using LitJson;

/// <summary>
/// 公园数据
/// </summary>
public class ExploreDataBase : GearData, IGearDataBase
{   
    /// <summary>
    /// Highest park level; the Level setter does not clamp to it.
    /// </summary>
    public static readonly int MaxLevel = 13;

    /// <summary>
    /// 建筑道具数据
    /// </summary>
    public class BuildData
    {
        /// <summary>
        /// Key of this record in _buildDataDic, assigned by PutBuilding.
        /// </summary>
        public int _index;
        public int _buildId;
        /// <summary>
        /// Scene object for the building; it is not part of the saved string and is recreated on
        /// load.
        /// </summary>
        public GameObject _obj;
        public Vector3 _position;
        public Quaternion _rotation;
        /// <summary>
        /// Index of the gear axis this building is bound to, matched against
        /// GetGearAxisIndexByGameObject and GetGearAxisDataByIndex.
        /// </summary>
        public int _relaAxis;

        public BuildData()
        {
            
        }

        /// <summary>
        /// Parses the form written by ToString: index_buildId_position_rotation_relaAxis. An empty
        /// string leaves every field at its default. Fewer than five parts throws
        /// IndexOutOfRangeException, and a non-numeric id throws FormatException. The split runs on
        /// every '_', so the position and rotation strings must not contain '_'.
        /// </summary>
        public BuildData(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return;
            }
            string[] parmList = str.Split('_');
            _index = int.Parse(parmList[0]);
            _buildId = int.Parse(parmList[1]);
            _position = GearMiscUtils.StringToVector3(parmList[2]);
            _rotation = GearMiscUtils.StringToQuaternion(parmList[3]);
            _relaAxis = int.Parse(parmList[4]);
        }

        public override string ToString()
        { 
            return _index + "_" + _buildId + "_" + GearMiscUtils.Vector3ToString(_position) + "_" +
                   GearMiscUtils.QuaternionToString(_rotation) + "_" + _relaAxis;
        }
    }



    /// <summary>
    /// Last key handed out; PutBuilding increments it before use, so keys start at 1.
    /// </summary>
    private int _indexKey;

    private int _level;

    private int _score;

    private int _receivedGift;

    private int _tutorialStep;

    private string _dailyGift;

    private Dictionary<int, BuildData> _buildDataDic = new Dictionary<int, BuildData>();
    
    /// <summary>
    /// Count stored for each building id; removing a building adds 1 to its id's count.
    /// </summary>
    private Dictionary<int, int> _buildCountDic = new Dictionary<int, int>();

    public ExploreDataBase()
    {
    }

    public static ExploreDataBase Instance
    {
        get 
        {
            return SaveDataUtils.GetSaveData<ExploreDataBase>();
        }
    }

    public void Load()
    {
        SaveDataUtils.Load<ExploreDataBase>();
    }

    public void Save()
    {
        // In any other mode, changes stay in memory and are not written.
        if (ExploreManager.Instance.Mode.Equals(ExploreManager.ExploreMode.Own))
        {
            SaveDataUtils.Save<ExploreDataBase>();
        }
    }

    //============================公园相关=====================================

    /// <summary>
    /// 存储标签
    /// </summary>
    /// <returns></returns>
    public override string SaveTag()
    {
        return "ExploreData";
    }

    /// <summary>
    ///直接调用删除轴
    /// </summary>
    /// <param name="axisObj"></param>
    public override void RemoveGearAxis(GameObject axisObj)
    {
        // The axis index is looked up before the base call removes the axis. Only the first
        // building bound to that axis is deleted through the explore page.
        int index = GetGearAxisIndexByGameObject(axisObj);
        foreach (var item in _buildDataDic.Values)
        {
            if (item._relaAxis.Equals(index))
            {
                ExplorePage.Instance._exploreOperateNode.DeleteBuilding(item._obj);
                break;
            }
        }
        base.RemoveGearAxis(axisObj);
    }
    
    //============================公园相关=====================================
    /// <summary>
    /// 公园关卡
    /// </summary>
    public int Level
    {
        get
        {
            // A level of 0 (a fresh object) is replaced by 1 and stored, so Level never reads as
            // 0.
            if (_level.Equals(0))
            {
                _level = 1;
            }
            return _level;
        }
        set
        {
            if (!_level.Equals(value))
            {
                _level = value;
            }
        }
    }

    /// <summary>
    /// 公园分数
    /// </summary>
    public int Score
    {
        get
        {
            return _score;
        }
        set
        {
            if (!_score.Equals(value))
            {
                _score = value;
            }
        }
    }

    public int ReceivedGift
    {
        get
        {
            return _receivedGift;
        }
        set 
        {
            _receivedGift = value;
        }
    }

    public int TutorialStep {
        get 
        {
            return _tutorialStep;
        }
        set 
        {
            _tutorialStep = value;
        }
    }

    public string DailyGift
    {
        get
        {
            return _dailyGift;
        }
        set
        {
            _dailyGift = value;
        }
    }

    /// <summary>
    /// 获取马达数量
    /// </summary>
    /// <returns></returns>
    public int GetMotorCount()
    {
        // Counts the motor axes reported by the base gear data.
        return GetMotorAxis().Count;
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so callers that change it change the saved data.
    /// </summary>
    public Dictionary<int, BuildData> GetBuildDataDic()
    {
        return _buildDataDic;
    }

    public Dictionary<int,int> GetBuildCountDic()
    {
        return _buildCountDic;
    }
    /// <summary>
    /// 根据键值获取抽象的建筑数据
    /// </summary>
    /// <param name="index">传入唯一值</param>
    /// <returns></returns>
    public BuildData GetBuildingData(int index)
    {
        if (_buildDataDic.ContainsKey(index))
        {
            return _buildDataDic[index];
        }
        return null;
    }
    /// <summary>
    /// 根据obj获取建筑数据
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    public BuildData GetBuildingData(GameObject go)
    {
        // Linear scan that compares scene objects; returns null when no building uses go.
        foreach (BuildData item in _buildDataDic.Values)
        {
            if (item._obj.Equals(go))
            {
                return item;
            }
        }
        return null;
    }
    /// <summary>
    /// 根据齿轮轴索引获取绑定的建筑数据
    /// </summary>
    /// <param name="axis"></param>
    /// <returns></returns>
    public BuildData GetBuildingDataByAxis(int axis)
    {
        foreach (BuildData item in _buildDataDic.Values)
        {
            if (item._relaAxis.Equals(axis))
            {
                return item;
            }
        }
        return null;
    }
    /// <summary>
    /// 获取建筑Obj对象关联的建筑配置信息
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    public BuildingConfigItem GetbuildingConfigItem(GameObject go)
    {
        // An unknown object yields a new default config item rather than null.
        foreach (BuildData item in _buildDataDic.Values)
        {
            if (item._obj.Equals(go))
            {
               return BuildingConfig.Instance.Get(item._buildId);
            }
        }
        return new BuildingConfigItem();
    }

    /// <summary>
    /// Overwrites whatever index bd already had with a fresh key.
    /// </summary>
    public void PutBuilding(BuildData bd)
    {
        _indexKey++;
        bd._index = _indexKey;
        _buildDataDic.Add(_indexKey, bd);
    }

    /// <summary>
    /// Removing an unknown index does nothing.
    /// </summary>
    public void RemoveBuilding(int index)
    {
        if (_buildDataDic.ContainsKey(index))
        {
            _buildDataDic.Remove(index);
        }
    }

    public void RemoveAll()
    {
        // The values are copied into a list first because enumerating a Dictionary while it is
        // being changed throws. Each removal is passed to AddOperateRecord, and Save runs once
        // after the wheels and special objects are gone.
        List<GearWheelData> gearWheelList = new List<GearWheelData>(_wheelQueueDic.Values);

        foreach (var item in gearWheelList)
        {
            GearHelpManager.Instance.AddOperateRecord(GearHelpManager.Instance.GearDataBase.RemoveGearAndRela(item));
        }
        
        List<GearSpecialObjData> specialList = new List<GearSpecialObjData>(_specialObjQueueDic.Values);

        foreach (var item in specialList)
        {
            GearHelpManager.Instance.AddOperateRecord(GearHelpManager.Instance.GearDataBase.RemoveGearAndRela(item));
        }
        Save();
    }

    public void RemoveWheel()
    {
        // Same as RemoveAll but only for wheels, using a copied list for the same reason.
        List<GearWheelData> gearWheelList = new List<GearWheelData>(_wheelQueueDic.Values);

        foreach (var item in gearWheelList)
        {
            GearHelpManager.Instance.AddOperateRecord(GearHelpManager.Instance.GearDataBase.RemoveGearAndRela(item));
        }
        Save();
    }
    
    public void RemoveCurrentSelectBuilding(GameObject go = null)
    {
        // With no argument, the building currently selected in ExploreManager is removed.
        if (go == null)
        {
            go = ExploreManager.Instance._currentSelectBuilding;
        }
        
        if (go != null)
        {
            BuildData bd = GetBuildingData(go);
            RemoveBuilding(bd._index);
            // Adds one back to the stored count for this building id.
            ChangeBuildCount(bd._buildId , 1);
        }
        // Score is recalculated and the data saved even when there was nothing to remove.
        ExploreManager.Instance.CalculateScore();
        Save();
    }

    public void ChangeBuilding(BuildData bd)
    {
        // An index that is not stored is ignored, but Save still runs.
        if (_buildDataDic.ContainsKey(bd._index))
        {
            _buildDataDic[bd._index] = bd;
        }
        Save();
    }
    public int GetBuildCount(int id)
    {
        if (_buildCountDic.ContainsKey(id))
        {
            return  _buildCountDic[id];
        }
        return 0;
    }
    /// <summary>
    /// A known id has count added with no lower bound. An unknown id is stored only when count ≥ 0.
    /// Example: with id 7 absent, (7,-1) changes nothing, (7,1) stores 7→1, and a later (7,-1)
    /// leaves 7→0.
    /// </summary>
    public void ChangeBuildCount(int id,int count)
    {
        if (_buildCountDic.ContainsKey(id))
        {
            _buildCountDic[id] += count;
        }
        //只有新建建筑时（count为正数）才加入buildCountDic，防止删除该建筑时，下面启动在 _buildCountDic中增加建筑数量。
        else if (count >= 0)
        {
            _buildCountDic.Add(id,count);
        }
    }
    
    /// <summary>
    /// 用Json初始化对象
    /// </summary>
    /// <param name="json"></param>
    /// <param name="isFree"></param>
    public override void InitObjFromConditionJson(string json, bool isFree)
    {
        // The base gear state loads first, then the building tables are emptied and refilled, so
        // nothing remains from the previous object. StringToBuildData instantiates scene objects,
        // so ExploreManager must be ready at this point.
        base.InitObjFromConditionJson(json, isFree);
        ClearBuildingData();
        JsonData jd = JsonMapper.ToObject(json);
        string buildDataStr = jd.TryGetString("buildData", string.Empty);
        StringToBuildData(buildDataStr);

        string buildCountDataStr = jd.TryGetString("buildCountData", string.Empty);
        StringToBuildCount(buildCountDataStr);
        
        string parkDataStr = jd.TryGetString("parkData",string.Empty);
        if (string.IsNullOrEmpty(parkDataStr))
        {
            // Without park data, progress starts at level 1, score 0 and tutorial step 1.
            _indexKey = 0;
            _level = 1;
            _score = 0;
            _receivedGift = 0;
            _tutorialStep = 1;
            _dailyGift = string.Empty;
        }
        else
        {
            // Order is level_score_receivedGift_tutorialStep_dailyGift. Only the fifth piece
            // becomes the daily gift, so any text after a further '_' is dropped.
            string[] parmList = parkDataStr.Split('_');
            _level = int.Parse(parmList[0]);
            //关卡数为零则初始化为 1
            if (_level.Equals(0))
            {
                _level = 1;
            }
            _score = int.Parse(parmList[1]);
            _receivedGift = int.Parse(parmList[2]);
            _tutorialStep = int.Parse(parmList[3]);
            _dailyGift = parmList[4];
        }

    }

    /// <summary>
    /// 初始化齿轮道具为默认状态
    /// </summary>
    public override void InitDefaultObj()
    {
        base.InitDefaultObj();
        // Only the level is reset here; the other park fields keep their values.
        _level = 1;
    }

    /// <summary>
    /// 把所有数据整理成Json存储
    /// </summary>
    /// <returns></returns>
    public override string SaveAsJson()
    {
        // The base JSON is parsed and extended so the gear data and park data stay in one object.
        JsonData obj = JsonMapper.ToObject(base.SaveAsJson());
        
        //整理为固定格式，下下次载入时更好的转化成原格式
        //该数据保存建筑的信息，如建筑id、位置、旋转、关联轴等
        string buildDataStr = BuildDataToString();
        obj["buildData"] = buildDataStr;
        
        string buildCountDataStr = BuildCountToString();
        obj["buildCountData"] = buildCountDataStr;
        
        string parkDataStr = string.Empty;
        // Example: level 3, score 120, gift 0, step 2 with an empty daily gift gives "3_120_0_2_",
        // and splitting that string yields five parts with an empty last one.
        parkDataStr = _level + "_" + _score + "_" + _receivedGift + "_" + _tutorialStep + "_" + _dailyGift;
        obj["parkData"] = parkDataStr;

        return obj.ToJson();
    }

    #region 建筑相关

    /// <summary>
    /// 建筑数据转为字符串
    /// </summary>
    /// <returns></returns>
    private string BuildDataToString()
    {
        // The counter puts '|' between records but not before the first one; record order follows
        // dictionary enumeration.
        string str = string.Empty;
        int index = 0;
        foreach (BuildData item in _buildDataDic.Values)
        {
            if (index.Equals(0))
            {
                str = item.ToString();
            }
            else 
            {
                str = str + "|" + item.ToString();
            }
            index++;
        }
        return str;
    }
    /// <summary>
    /// 换成建筑数据
    /// </summary>
    /// <param name="str"></param>
    private void StringToBuildData(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        string[] list = str.Split('|');
        for (int i = 0; i < list.Length; i++) 
        {
            BuildData bd = new BuildData(list[i]);
            // Trace: saved indexes 1 and 2 with _indexKey 0. The first record raises _indexKey to
            // 1, then PutBuilding makes its key 2. The second record (2, not above 2) gets key 3.
            // Loaded buildings are therefore stored under newly assigned keys.
            if (bd._index > _indexKey)
            {
                _indexKey = bd._index;
            }
            // The scene object is created before the record is stored, so _obj is set for every
            // loaded building.
            bd._obj = ExploreManager.Instance.InstantiateBuild(bd);
            PutBuilding(bd);
        }
    }

    private void StringToBuildCount(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return;
        }
        string[] list = str.Split('|');
        for (int i = 0; i < list.Length; i++)
        {
            string[] temp = list[i].Split(',');
            // Each record is "id,count", for example "5,2|7,0". A duplicate id makes Add throw.
            _buildCountDic.Add(int.Parse(temp[0]),int.Parse(temp[1]));
        }
    }

    private string BuildCountToString()
    {
        string str = string.Empty;
        int index = 0;
        foreach (KeyValuePair<int, int> item in _buildCountDic)
        {
            if (index.Equals(0))
            {
                str = item.Key + "," + item.Value;
            }
            else
            {
                str = str + "|" + item.Key + "," + item.Value;
            }
            index++;
        }
        return str;
    }

    public void ClearBuildingData()
    {
        // Resets the key counter and empties both building tables.
        _indexKey = 0;
        _buildDataDic.Clear();
        _buildCountDic.Clear();
    }

    #endregion

    #region 其他逻辑

    /// <summary>
    /// 完成引导动作
    /// </summary>
    public void FinishTurorialAction()
    {
        // Goes through the property and then Save, so the step is only written in Own mode.
        TutorialStep++;
        Save();
    }

    /// <summary>
    /// 计算分数
    /// </summary>
    public void CalculateScore()
    {
        // Only FUN buildings add to the score. Their axis speed is taken as an absolute value. A
        // speed in the inclusive best range gives _bestScore; otherwise a speed strictly between
        // _minSpeed and _maxSpeed gives _normalScore; any other speed gives 0. Example: best 10–15
        // scoring 30, normal 5–20 scoring 10: speed -12 scores 30, 18 scores 10, and 5 scores 0.
        float score = 0;
        foreach (var item in _buildDataDic.Values)
        {
           BuildingConfigItem wheel = BuildingConfig.Instance.Get(item._buildId);
            switch(wheel._buildingType)
            {
                case BuildType.FUN:
                    // A FUN building whose axis is missing adds nothing to the score.
                    if (GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(item._relaAxis) == null)
                    {
                        break;    
                    }
                    
                    // The axis data is looked up again here; the check above ensures it exists.
                    GameObject go = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(item._relaAxis)._relaAxisGo;
                    GearMiscUtils.Fraction speed = GearModuleManager.GetSpeedByGameObject(go);
                    speed = new GearMiscUtils.Fraction(Mathf.Abs(speed._numerator), speed._denominator);
                    float rangeScore = 0;
                    
                    if (speed._floatVal >= wheel._bestSpeedLow &&
                        speed._floatVal <= wheel._bestSpeedUpp)
                    {
                       rangeScore = wheel._bestScore;
                    }
                    else if (speed._floatVal > wheel._minSpeed &&
                             speed._floatVal < wheel._maxSpeed)
                    {
                       rangeScore = wheel._normalScore;
                    }
                    // Abs makes a negative configured score count as positive.
                    score += Mathf.Abs(rangeScore);
                    break;
                default:
                    break;
            }
        }
        // The total is truncated to an int and is not saved here.
        _score = (int)(score);   
    }

    public void SetDailyGiftTime(string time)
    {
        // Stores the time string and saves it right away (only written in Own mode).
        _dailyGift = time;
        Save();
    }

    #endregion
}
