/*
 * Parses task conditions from JSON into GearTaskConfigItem values keyed by each entry's "id"
 * field. Each task has optional groups: a target axis with speed direction and comparison, a
 * target wheel with layer and axis, and count comparisons for wheels, chains and axes; a group is
 * read only when its leading field is non-empty. Absent groups get -1 ids or NoLimit comparisons,
 * and absent second parameters stay 0.
 */
using System.Collections.Generic;
using System.Globalization;
using Miroza;
using Miroza.Config;
using LitJson;
using UnityEngine;

/// <summary>
/// Task table filled by Fill and fetched through the shared Instance.
/// </summary>
public class GearTaskConfig : IConfig
{

    /// <summary>
    /// How a measured value is compared with a task's first and second parameters.
    /// </summary>
    public enum GearTaskConfigValueCompare
    {
        /// <summary>
        /// 没限制
        /// </summary>
        NoLimit = 0,

        /// <summary>
        /// 相当
        /// </summary>
        Equal = 1,

        /// <summary>
        /// 大于
        /// </summary>
        GreaterThan = 2,

        /// <summary>
        /// 小于
        /// </summary>
        LessThan = 3,

        /// <summary>
        /// 不可等于，只取2个参数
        /// </summary>
        Between = 4,
    }

    /// <summary>
    /// Required turning direction of the target axis, cast from "axlDirection".
    /// </summary>
    public enum GearTaskConfigSpeedDirect
    {
        /// <summary>
        /// 没任何限制
        /// </summary>
        NoLimit = 0,

        /// <summary>
        /// 向右
        /// </summary>
        Clockwise = 1,

        /// <summary>
        /// 向左
        /// </summary>
        AntiClockwise = 2
    }

    /// <summary>
    /// One task's parsed conditions; as a struct, fields Fill skips keep their defaults of 0, null
    /// or the zero enum member.
    /// </summary>
    public struct GearTaskConfigItem
    {
        /// <summary> 任务ID</summary>
        public int _id;

        /// <summary>
        /// 目标轴ID
        /// </summary>
        public int _aimAxis;

        /// <summary>
        /// 速度方向
        /// </summary>
        public GearTaskConfigSpeedDirect _axisSpeedDirection;

        /// <summary>
        /// 轴速度比较方式
        /// </summary>
        public GearTaskConfigValueCompare _axisSpeedType;

        /// <summary>
        /// 轴速度参数1
        /// </summary>
        public float _axisSpeedParam1;

        /// <summary>
        /// 轴速度参数2
        /// </summary>
        public float _axisSpeedParam2;


        /// <summary>
        /// 目标轴名称
        /// </summary>
        public string _axisName;


        /// <summary>
        /// 提示小球
        /// </summary>
        public string _tipball;


        /// <summary>
        /// 目标齿轮ID
        /// </summary>
        public int _aimWheel;

        /// <summary>
        /// Zero-based layer of the target wheel; Fill subtracts 1 from the config value, so "2"
        /// becomes 1.
        /// </summary>
        public int _wheelInLayer;

        /// <summary>
        /// Set to -1 when a target wheel is given without "wheelInAxlId".
        /// </summary>
        public int _wheelInAxisId;

        /// <summary>
        /// 齿轮数量比较方式
        /// </summary>
        public GearTaskConfigValueCompare _wheelCountType;

        /// <summary>
        /// 齿轮数量参数1
        /// </summary>
        public int _wheelCountParam1;

        /// <summary>
        /// 齿轮数量参数2
        /// </summary>
        public int _wheelCountParam2;


        /// <summary>
        /// 链条数量比较方式
        /// </summary>
        public GearTaskConfigValueCompare _chainCountType;

        /// <summary>
        /// 链条数量参数1
        /// </summary>
        public int _chainCountParam1;

        /// <summary>
        /// 链条数量参数2
        /// </summary>
        public int _chainCountParam2;


        /// <summary>
        /// 轴数量比较方式
        /// </summary>
        public GearTaskConfigValueCompare _axisCountType;

        /// <summary>
        /// 轴数量参数1
        /// </summary>
        public int _axisCountParam1;

        /// <summary>
        /// 轴数量参数2
        /// </summary>
        public int _axisCountParam2;
    }

    /// <summary>
    /// Task items keyed by the id read from each entry.
    /// </summary>
    public Dictionary<int, GearTaskConfigItem> items = new Dictionary<int, GearTaskConfigItem>();
    public static GearTaskConfig Instance
    {
        get
        {
            return ConfigUtils.GetConfig<GearTaskConfig>();
        }
    }
    public GearTaskConfigItem Get(int index)
    {
        // Throws KeyNotFoundException for an id that was not loaded.
        return items[index];
    }

    public void Fill(string jsonstr)
    {
        JsonData jsondata = JsonMapper.ToObject(jsonstr);
        // The outer JSON keys only select entries; the stored key is the "id" field.
        foreach (string key in jsondata.Keys)
        {
            JsonData iitem = jsondata[key];
            GearTaskConfigItem item = new GearTaskConfigItem();
            // The id is required: int.Parse throws when it falls back to empty.
            int id = int.Parse(iitem.TryGetString("id", string.Empty));
            item._id = id;

            //关于轴
            string aimAxisString = iitem.TryGetString("aimAxl", string.Empty);
            // Without "aimAxl" the axis group is skipped and _aimAxis is -1, leaving direction and
            // speed type at NoLimit and the speeds at 0.
            if (!string.IsNullOrEmpty(aimAxisString))
            {
                item._aimAxis = int.Parse(aimAxisString);//取得目标ID
                // The direction is cast unchecked, so values other than 0 to 2 stay as bare
                // numbers.
                item._axisSpeedDirection = (GearTaskConfigSpeedDirect)int.Parse(iitem.TryGetString("axlDirection", string.Empty));//读取速度方向
                item._axisSpeedType = (GearTaskConfigValueCompare)int.Parse(iitem.TryGetString("axlSpeedType", string.Empty));//速度比较方式
                // Once an axis is named, direction, speed type and first speed are required; the
                // second speed is optional.
                item._axisSpeedParam1 = float.Parse(iitem.TryGetString("axlSpeedParam1", string.Empty), CultureInfo.InvariantCulture);//速度参数1          
                string s = iitem.TryGetString("axlSpeedParam2", string.Empty);
                if (!string.IsNullOrEmpty(s))
                {
                    item._axisSpeedParam2 = float.Parse(s, CultureInfo.InvariantCulture);//速度参数2 
                }
                item._axisName = iitem.TryGetString("axlName", string.Empty);//目标轴名称
            }
            else { item._aimAxis = -1; }


            // The tip ball name is read for every task, outside any group.
            item._tipball = iitem.TryGetString("tipball", string.Empty);//提示小球

            //齿轮数量
            string wheelIdString = iitem.TryGetString("aimWheel", string.Empty);//取得目标齿轮ID
            if (!string.IsNullOrEmpty(wheelIdString))
            {
                // Without "aimWheel" this group is skipped and _aimWheel is -1, so _wheelInLayer
                // and _wheelInAxisId keep 0.
                item._aimWheel = int.Parse(wheelIdString);//目标齿轮的ID

                string inlayer = iitem.TryGetString("wheelInLayer", string.Empty);
                if (!string.IsNullOrEmpty(inlayer))
                {
                    // A target wheel without "wheelInLayer" keeps the default 0, which equals a
                    // config value of 1.
                    item._wheelInLayer = int.Parse(inlayer) - 1;//所在的层
                }

                string wheelinAxis = iitem.TryGetString("wheelInAxlId", string.Empty);//所在的轴
                if (!string.IsNullOrEmpty(wheelinAxis))
                {
                    item._wheelInAxisId = int.Parse(wheelinAxis);
                }
                else item._wheelInAxisId = -1;
            }
            else { item._aimWheel = -1; }


            string wheelcountTypeString = iitem.TryGetString("wheelCountType", string.Empty);//目标齿轮数量
            // The wheel, chain and axis count groups each switch on their type field: empty means
            // NoLimit, otherwise param1 is required and param2 stays 0 unless given.
            if (!string.IsNullOrEmpty(wheelcountTypeString))
            {
                // Example: type 4 with params 2 and 5 gives Between over 2 and 5.
                item._wheelCountType = (GearTaskConfigValueCompare)int.Parse(wheelcountTypeString);
                item._wheelCountParam1 = int.Parse(iitem.TryGetString("wheelCountParam1", string.Empty));
                string wheelcountTypeEString = iitem.TryGetString("wheelCountParam2", string.Empty);
                if (!string.IsNullOrEmpty(wheelcountTypeEString))
                {
                    item._wheelCountParam2 = int.Parse(wheelcountTypeEString);
                }
            }
            else { item._wheelCountType = GearTaskConfigValueCompare.NoLimit; }




            //关于链条
            string chaincountTypeString = iitem.TryGetString("chainCountType", string.Empty);//链条数量
            if (!string.IsNullOrEmpty(chaincountTypeString))
            {
                item._chainCountType = (GearTaskConfigValueCompare)int.Parse(chaincountTypeString);
                item._chainCountParam1 = int.Parse(iitem.TryGetString("chainCountParam1", string.Empty));
                string chaincountTypeEString = iitem.TryGetString("chainCountParam2", string.Empty);
                if (!string.IsNullOrEmpty(chaincountTypeEString))
                {
                    item._chainCountParam2 = int.Parse(chaincountTypeEString);
                }
            }
            else { item._chainCountType = GearTaskConfigValueCompare.NoLimit; }


            //轴数量
            string axlcountTypeString = iitem.TryGetString("axlCountType", string.Empty);
            if (!string.IsNullOrEmpty(axlcountTypeString))
            {
                item._axisCountType = (GearTaskConfigValueCompare)int.Parse(axlcountTypeString);
                // An axis count type without "axlCountParam1" makes int.Parse throw, so the first
                // parameter must accompany any type.
                item._axisCountParam1 = int.Parse(iitem.TryGetString("axlCountParam1", string.Empty));
                string axlcountTypeEString = iitem.TryGetString("axlCountParam2", string.Empty);
                if (!string.IsNullOrEmpty(axlcountTypeEString))
                {
                    item._axisCountParam2 = int.Parse(axlcountTypeEString);
                }
            }
            else { item._axisCountType = GearTaskConfigValueCompare.NoLimit; }

            // A repeated id makes Dictionary.Add throw ArgumentException.
            items.Add(id, item);
        }
    }
}
