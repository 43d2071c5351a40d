/*
 * Parses level settings from a JSON object into GearLevelConfigItem records keyed by each entry's
 * "id" field, and serves them by that id through Get. Fill reads every field as a string and
 * converts it: integer flags compare against 1 or 0, pipe-separated fields become lists, the
 * engine speed becomes a fraction and scales parse with the invariant culture. Fill adds to items
 * without clearing it, so each id may appear once across all loads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Miroza;
using Miroza.Config;
using LitJson;

/// <summary>
/// Level table filled by Fill and reached through the shared Instance.
/// </summary>
public class GearLevelConfig : IConfig {

    /// <summary>
    /// Power source of a level; the JSON "engine" integer is cast to it directly.
    /// </summary>
    public enum EngineType : int
    {
        None = 0,
        /// <summary>
        /// 电机
        /// </summary>
        Motor = 1,
        /// <summary>
        /// 弹簧
        /// </summary>
        Spring = 2
    }

    /// <summary>
    /// Scene backdrop of a level; the JSON "background" integer is cast to it directly.
    /// </summary>
    public enum LevelBackground
    {
        /// <summary>
        /// 普通背景
        /// </summary>
        General = 0,
        /// <summary>
        /// 钟表背景
        /// </summary>
        Clock = 1,
        /// <summary>
        /// 自行车背景
        /// </summary>
        Bicycle = 2
    }

    /// <summary>
    /// One level's parsed settings; Fill assigns every list field, so none of them is null after
    /// parsing.
    /// </summary>
    public struct GearLevelConfigItem
    {
        public int _id;

        public string _name;

        public string _music;

        public LevelBackground _background;

        /// <summary>
        /// 动力来源
        /// </summary>
        public EngineType _engine;

        /// <summary>
        /// 电机的恒定速度
        /// </summary>
        public GearMiscUtils.Fraction _engineSpeed;

        /// <summary>
        /// 不同视角下试用的视野ID，0对应俯视图
        /// </summary>
        public List<int> _cameraAngle;

        /// <summary>
        /// 弹簧可以提供的圈数
        /// </summary>
        public int _springCycles;

        /// <summary>
        /// 游戏中齿轮的数量上限
        /// </summary>
        public int _maxGears;

        /// <summary>
        /// 游戏中链条的数量上限
        /// </summary>
        public int _maxChains;

        /// <summary>
        /// 游戏中轴的数量
        /// </summary>
        public int _maxAxis;

        /// <summary>
        /// Step ids from the pipe-separated "steps" field, kept in config order.
        /// </summary>
        public List<int> _steps;
        /// <summary>
        /// 第一颗星条件
        /// </summary>
        public int _star1;

        public string _taskDescription1;

        /// <summary>
        /// 第二颗星条件
        /// </summary>
        public List<int> _taskId2;

        public int _star2;

        public string _taskDescription2;

        /// <summary>
        /// 第三颗星条件
        /// </summary>
        public List<int> _taskId3;

        public int _star3;

        public string _taskDescription3;

        /// <summary>
        /// 隐藏的功能
        /// </summary>
        public List<string> _hideButtons;

        /// <summary>
        /// 完成之后需要的正确的数据
        /// </summary>
        public string _levelData;

        public bool _autoWatch;//是否自动观察

		/// <summary>
		/// 是否自动切换层
		/// </summary>
		public bool _isAutoLayerShift;

        /// <summary>
        /// 需要接收装配的小游戏齿轮ID
        /// </summary>
        public int _receiveBuildId;

        /// <summary>
        /// 接受装配小游戏齿轮的初始大小
        /// </summary>
        public float _receiveBuildBeginSize;

        /// <summary>
        /// 接受装配小游戏齿轮的最终大小
        /// </summary>
        public float _receiveBuildEndSize;

        /// <summary>
        /// 是否接受装配小游戏齿轮隐藏装配机信
        /// </summary>
        public bool _isHideMachine;

		/// <summary>
		/// Raw "correctData" string, stored unparsed.
		/// </summary>
		public string _correctData;
    }

    /// <summary>
    /// Level items keyed by the id read from each entry.
    /// </summary>
    public Dictionary<int, GearLevelConfigItem> items = new Dictionary<int, GearLevelConfigItem>();
    public static GearLevelConfig Instance
    {
        get
        {
            return ConfigUtils.GetConfig<GearLevelConfig>();
        }
    }

    public GearLevelConfig.GearLevelConfigItem Get(int index)
    {
        // Throws KeyNotFoundException when no level with this id was loaded.
        return items[index];
    }

    public void Fill(string jsonstr)
    {
        JsonData jsondata = JsonMapper.ToObject(jsonstr);
        // The outer JSON keys only select entries; the stored key is the entry's own "id" field.
        foreach (string key in jsondata.Keys)
        {
            JsonData iitem = jsondata[key];
            GearLevelConfigItem item = new GearLevelConfigItem();
            // int.Parse throws FormatException when the lookup yields the empty default, so an
            // entry without a numeric id stops the whole load.
            int id = int.Parse(iitem.TryGetString("id", string.Empty));

            item._id = id;
            item._name = iitem.TryGetString("name", string.Empty);

            item._music = iitem.TryGetString("music", string.Empty);

            // Only the value 1 enables auto watch; any other integer leaves it off.
            item._autoWatch = int.Parse(iitem.TryGetString("autoWatch", string.Empty)) == 1;//是否自动观察


            // The integers are cast without range checks, so a value with no named member is kept
            // as a bare enum number.
            item._background = (LevelBackground)int.Parse(iitem.TryGetString("background", string.Empty));//背景
            item._engine = (EngineType)int.Parse(iitem.TryGetString("engine", string.Empty));//动力来源
            // Here any nonzero value enables layer shifting, unlike autoWatch, which needs exactly
            // 1.
            item._isAutoLayerShift = int.Parse(iitem.TryGetString("layerShift", string.Empty)) == 0 ? false : true;//是否自动切换层


            string cameraAngleString = iitem.TryGetString("cameraAngle", string.Empty);//每种观察使用的视角
            List<int> cameraAngleList = new List<int>();
            // An empty field yields an empty list rather than null.
            if (!string.IsNullOrEmpty(cameraAngleString))
            {
                // Split on '|', so "0|2|3" gives [0, 2, 3]; an empty piece from a trailing bar
                // makes int.Parse throw.
                string[] cameraArray = cameraAngleString.Split('|');
                foreach (var camera in cameraArray)
                {
                    cameraAngleList.Add(int.Parse(camera));
                }
            }
            item._cameraAngle = cameraAngleList;//设置视角

            string speedString = iitem.TryGetString("engineSpeed", string.Empty);
            // An empty speed field splits into one empty piece, which int.Parse rejects, so every
            // level needs an engine speed.
            string[] speedArray = speedString.Split('/');
            // Example: "3/4" gives numerator 3 and denominator 4; "5" has one part, so the
            // denominator defaults to 1.
            GearMiscUtils.Fraction speed = new GearMiscUtils.Fraction(int.Parse(speedArray[0].Trim()), speedArray.Length == 2 ? int.Parse(speedArray[1].Trim()) : 1, null);
            item._engineSpeed = speed;//读取动力信息





            // Spring cycles and the gear, chain and axis limits are required integers; Fill has no
            // fallback for them.
            item._springCycles = int.Parse(iitem.TryGetString("springCycles", string.Empty));
            item._maxGears = int.Parse(iitem.TryGetString("maxGears", string.Empty));
            item._maxChains = int.Parse(iitem.TryGetString("maxChains", string.Empty));
            // The axis count is read from the "maxAxls" key.
            item._maxAxis = int.Parse(iitem.TryGetString("maxAxls", string.Empty));

            string stepsString = iitem.TryGetString("steps", string.Empty);//读取步骤列表
            List<int> stepls = new List<int>();
            if (!string.IsNullOrEmpty(stepsString))
            {
                string[] stepsArray = stepsString.Split('|');
                foreach (var step in stepsArray)
                {
                    stepls.Add(int.Parse(step));
                }
            }
            item._steps = stepls;//设置步骤列表


            item._star1 = int.Parse(iitem.TryGetString("star1", string.Empty));//一星条件
            item._taskDescription1 = iitem.TryGetString("taskDescription1", string.Empty);


            // Task ids for the second and third stars are trimmed before parsing and default to an
            // empty list when the field is empty.
            string taskId2String = iitem.TryGetString("taskId2", string.Empty);//二星条件
            if (!string.IsNullOrEmpty(taskId2String))
            {
                string[] taskId2Array = taskId2String.Split('|');
                List<int> taskId2List = new List<int>();
                foreach (var taskId in taskId2Array)
                {
                    taskId2List.Add(int.Parse(taskId.Trim()));
                }
                item._taskId2 = taskId2List;
            }
            else
            {
                item._taskId2 = new List<int>();
            }
            item._star2 = int.Parse(iitem.TryGetString("star2", string.Empty));
            item._taskDescription2 = iitem.TryGetString("taskDescription2", string.Empty);


            string taskId3String = iitem.TryGetString("taskId3", string.Empty);//三星条件
            if (!string.IsNullOrEmpty(taskId3String))
            {
                string[] taskId3Array = taskId3String.Split('|');
                List<int> taskId3List = new List<int>();
                foreach (var taskId in taskId3Array)
                {
                    taskId3List.Add(int.Parse(taskId.Trim()));
                }
                item._taskId3 = taskId3List;
            }
            else
            {
                item._taskId3 = new List<int>();
            }
            item._star3 = int.Parse(iitem.TryGetString("star3", string.Empty));
            item._taskDescription3 = iitem.TryGetString("taskDescription3", string.Empty);


            string hideButtonsString = iitem.TryGetString("hideButtons", string.Empty);//隐藏按钮
            List<string> hideButtonList = new List<string>();
            if (!string.IsNullOrEmpty(hideButtonsString))
            {
                string[] hideButtonsArray = hideButtonsString.Split('|');
                foreach (var hideButton in hideButtonsArray)
                {
                    // Button names are trimmed, so " a | b " yields "a" and "b".
                    hideButtonList.Add(hideButton.Trim());
                }
            }
            item._hideButtons = hideButtonList;

            item._levelData = iitem.TryGetString("levelData", string.Empty);

            // Like the other integer fields, a build id that falls back to empty makes int.Parse
            // throw, so every level entry must carry one.
            item._receiveBuildId = int.Parse(iitem.TryGetString("buildId", string.Empty));//接受接受装配的小游戏齿轮ID
            // float.Parse uses the invariant culture, so a decimal point is read the same on every
            // locale.
            item._receiveBuildBeginSize = float.Parse(iitem.TryGetString("buildInitScale", string.Empty), CultureInfo.InvariantCulture);//接受装配的小游戏齿轮的初始大小
            item._receiveBuildEndSize = float.Parse(iitem.TryGetString("buildFinalScale", string.Empty), CultureInfo.InvariantCulture);//接受装配的小游戏齿轮的最终大小
            // Only 1 sets the flag; other values leave it false.
            item._isHideMachine = int.Parse(iitem.TryGetString("hideMachine", string.Empty)) == 1 ? true : false;//是否接受装配小游戏齿轮隐藏装配机

			item._correctData = iitem.TryGetString("correctData", string.Empty);//过关数据
            // Dictionary.Add throws ArgumentException on a repeated id, including one already
            // loaded by an earlier Fill call.
            items.Add(id, item);
        }
    }
}
