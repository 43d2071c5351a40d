/*
 * Parses step records for the level state machine from JSON into GearStepConfigItem values keyed
 * by each entry's "id" field. Fill turns the "items" field into a type-to-count dictionary, keeps
 * only positive axis ids, collects related task ids and casts the result mode. Fill only adds to
 * items, so a repeated id throws.
 */
using System;
using System.Collections.Generic;
using Miroza;
using Miroza.Config;
using LitJson;

/// <summary>
/// 迷你关卡FSM具体步骤的配置文件
/// </summary>
public class GearStepConfig : IConfig
{
    /// <summary>
    /// How a step's check result is handled; cast directly from the JSON "result" integer.
    /// </summary>
    public enum StepResultDeal
    {
        /// <summary>
        /// 不通过也不进行重置，如果不通过则等待玩家动作直到通过为止
        /// </summary>
        Pass = 0,
        /// <summary>
        /// 没有通过检测也不进行重置
        /// </summary>
        NoPassNoReset = 1,
        /// <summary>
        /// 检测不通过进行重置
        /// </summary>
        NoPassReset = 2
    }

    /// <summary>
    /// One step's parsed settings; Fill always assigns the limit dictionary and the axis and task
    /// lists, empty when their field is empty.
    /// </summary>
    public struct GearStepConfigItem
    {

        /// <summary>
        /// 步骤ID
        /// </summary>
        public int _id;

        /// <summary>
        /// 步骤限制，这整个字典代表了在步骤开始的时候玩家机关布置情况的限制，0代表没有齿轮数量限制
        /// 0	1	齿轮
        /// 1	2	静止齿轮
        /// 2	3	电机
        /// 3	4	弹簧
        /// 4	5	离合齿轮
        /// 5	6	链条
        /// 6	7	延长轴
        /// 7	8	释放卡爪
        /// 8	9	机械手臂(吸盘招降扳手)
        /// 9	10	链条电机
        /// 10	11	齿轮电机
        /// 11	12	电机冲量点
        /// </summary>
        public Dictionary<int, int> _gearObjLimit;

        /// <summary>
        /// Set when an "items" entry has a non-numeric type, which also stops parsing of the
        /// remaining entries.
        /// </summary>
        public bool _escapement;

        public Dictionary<int, int> _orginPropCount;

        public Dictionary<int, int> _orginExtraDic;

        /// <summary>
        /// 是否可以延长轴
        /// </summary>
        public bool _extend;

        /// <summary>
        /// 转动期间需要进行转动的最少轴集合
        /// </summary>
        public List<int> _targetAxisList;

        /// <summary>
        /// 建议玩家所在的层
        /// </summary>
        public int _suggestedLayer;

        /// <summary>
        /// 在动力机关装子部件瞬间执行
        /// </summary>
        public bool _immediately;

        /// <summary>
        /// 本步骤相关的任务ID列表
        /// </summary>
        public List<int> _relaTasks;

        /// <summary>
        /// 本步骤结果的处理方式
        /// </summary>
        public StepResultDeal _failDeal;

        /// <summary>
        /// 本Step可以直接使用的接口名
        /// </summary>
        public string _stepAction;


        /// <summary>
        /// 结果事件，成功
        /// </summary>
        public string _successAction;

        /// <summary>
        /// 结果事件，失败
        /// </summary>
        public string _failAction;

        /// <summary>
        /// 提示语
        /// </summary>
        public string _tip;

        /// <summary>
        /// 校正角度 以0度为始，开始机关部分
        /// </summary>
        public string _correctAngle;
    }

    /// <summary>
    /// Step items keyed by the id read from each entry.
    /// </summary>
    public Dictionary<int, GearStepConfigItem> items = new Dictionary<int, GearStepConfigItem>();
    public static GearStepConfig Instance
    {
        get
        {
            return ConfigUtils.GetConfig<GearStepConfig>();
        }
    }

    public GearStepConfigItem Get(int index)
    {
        // Throws KeyNotFoundException for an id that was not loaded.
        return items[index];
    }

    public void Fill(string jsonstr)
    {
        JsonData jsondata = JsonMapper.ToObject(jsonstr);
        foreach (string key in jsondata.Keys)
        {
            JsonData iitem = jsondata[key];
            GearStepConfigItem item = new GearStepConfigItem();
            int id = int.Parse(iitem.TryGetString("id", string.Empty));
            item._id = id;

            string gearObjlimitString = iitem.TryGetString("items", string.Empty);//步骤限制
            Dictionary<int, int> gearObjLimitDic = new Dictionary<int, int>();
            if (!string.IsNullOrEmpty(gearObjlimitString))
            {
                // The format is "type$count" pairs joined by '|', e.g. "1$3|6$0" gives {1:3, 6:0}.
                string[] gearObjLimitArray = gearObjlimitString.Split('|');

                foreach (var gearObjLimits in gearObjLimitArray)
                {
                    string[] gearObjLimit = gearObjLimits.Split('$');
                    int gearObjtype = 0;
                    // The first part is tested with TryParse; a non-numeric type such as "e$1"
                    // sets _escapement and breaks, so pairs after it are dropped while pairs
                    // before it stay.
                    if (int.TryParse(gearObjLimit[0], out gearObjtype))
                    {
                        int gearKey = int.Parse(gearObjLimit[0]);
                        // A numeric type with no '$' part makes gearObjLimit[1] throw
                        // IndexOutOfRangeException, and a repeated type makes Add throw.
                        int gearVaule = int.Parse(gearObjLimit[1]);
                        gearObjLimitDic.Add(gearKey, gearVaule);
                    }
                    else
                    {
                        item._escapement = true;
                        break;
                    }
                }
            }
            item._gearObjLimit = gearObjLimitDic;//设置步骤限制

            item._correctAngle = iitem.TryGetString("correctAngle", string.Empty);

            // Only 1 allows extending; other integers leave it false.
            item._extend = int.Parse(iitem.TryGetString("extend", string.Empty)) == 1;//设置是否可以延长轴

            string axlString = iitem.TryGetString("axls", string.Empty);//设置旋转的轴
            List<int> axlList =new List<int>();
            if (!string.IsNullOrEmpty(axlString))
            {
                string[] axlArray = axlString.Split('|');

                for (int i = 0; i < axlArray.Length; i++)
                {
                    // Only positive ids are kept, so "0|3|-1|5" gives [3, 5].
                    if(int.Parse(axlArray[i]) > 0)
                        axlList.Add(int.Parse(axlArray[i]));
                }
            }
            item._targetAxisList = axlList;

            // Layer and immediately are required integers; int.Parse throws when they fall back to
            // empty.
            item._suggestedLayer = int.Parse(iitem.TryGetString("layer", string.Empty));//设置建议所在的层
            item._immediately = int.Parse(iitem.TryGetString("immediately", string.Empty)) == 1;//是否瞬时完成

            // A fresh list is assigned before the variable is reused, so _targetAxisList and
            // _relaTasks stay separate lists.
            axlList = new List<int>();
            string taskeString = iitem.TryGetString("taskId", string.Empty);//设置关联的任务ID
            if (!string.IsNullOrEmpty(taskeString))
            {
                string[] taskeArray = taskeString.Split('|');
                for (int i = 0; i < taskeArray.Length; i++)
                {
                    axlList.Add(int.Parse(taskeArray[i]));
                }
            }
            item._relaTasks = axlList;

            // Cast without a range check, so values outside 0 to 2 survive as bare numbers.
            item._failDeal = (StepResultDeal)int.Parse(iitem.TryGetString("result", string.Empty));//结果类型
            item._stepAction = iitem.TryGetString("stepAction", string.Empty);//可直接使用的接口名

            // A missing success action falls back to the text "null", whereas a missing fail
            // action falls back to an empty string.
            item._successAction = iitem.TryGetString("successAction","null");//结果事件 成功
            item._failAction = iitem.TryGetString("failAction", string.Empty);//结果事件 失败

            item._tip = iitem.TryGetString("tip", string.Empty);//提示语

            items.Add(id, item);
        }
    }
}
