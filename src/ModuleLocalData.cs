/*
 * Keeps the board's save record: the mascot's step id, each step point's state, the Play level
 * records, share counts and the tutorial flag, fetched through SaveDataUtils.GetSaveData. The
 * constructor seeds it from StepPointConfig and PlayConfig, and each method that changes it saves
 * straight after. SaveAsJson writes the keys step, tutorial, states, play and share, and
 * LoadFromJson reads them back; FenlatixScore and CalcScoreAction are not part of the JSON.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Miroza.Config;
using Miroza.SaveData;

/// <summary>
/// 模块本地数据：提宝所在棋格、棋格状态、Play关卡记录和分享记录
/// </summary>
public class ModuleLocalData : ISaveData
{
    public static ModuleLocalData Instance
    {
        get
        {
            return SaveDataUtils.GetSaveData<ModuleLocalData>();
        }
    }

    /// <summary>
    /// 提宝所在棋格id
    /// </summary>
    public int Step;

    /// <summary>
    /// 棋格状态，以棋格id为键；没有记录的棋格为Unpass
    /// </summary>
    public Dictionary<int, StepPointState> StepPointStates = new Dictionary<int, StepPointState>();

    /// <summary>
    /// Play关卡记录：Play序号（棋格的belong）→ 关卡id（棋格的param）→ 记录
    /// </summary>
    public Dictionary<int, Dictionary<string, PlayLevelData>> GetPlayData = new Dictionary<int, Dictionary<string, PlayLevelData>>();

    /// <summary>
    /// 各渠道的分享次数
    /// </summary>
    public Dictionary<string, int> ShareNotes = new Dictionary<string, int>();

    /// <summary>
    /// 模块教程是否完成
    /// </summary>
    public bool IsFinishTutorial;

    /// <summary>
    /// 科学套餐分数，由CalcScoreAction算出
    /// </summary>
    public Int FenlatixScore { get; set; }

    /// <summary>
    /// 计算分数
    /// </summary>
    public Func<Int> CalcScoreAction;

    public ModuleLocalData()
    {
        // The mascot starts on the Start point.
        foreach (StepPointConfigItem item in ConfigUtils.GetConfig<StepPointConfig>()._items.Values)
        {
            // If several items are Start points, the last one enumerated wins; with none, Step
            // stays 0.
            if (item.stepPointType == StepPointType.Start)
            {
                Step = item.id;
            }
        }
        // Every configured Play gets an empty level map here, because IsItemFinish and
        // UpdatePlayData index GetPlayData directly and would throw for a missing Play id.
        foreach (int id in ConfigUtils.GetConfig<PlayConfig>()._items.Keys)
        {
            GetPlayData.Add(id, new Dictionary<string, PlayLevelData>());
        }
    }

    /// <summary>
    /// 提宝是否已走到终点
    /// </summary>
    public bool IsFinish
    {
        get { return GetCurrentItem().isTerminal; }
    }

    public StepPointConfigItem GetCurrentItem()
    {
        return ConfigUtils.GetConfig<StepPointConfig>().Get(Step);
    }

    public StepPointState GetStepPointState(int id)
    {
        StepPointState state;
        // On a miss, TryGetValue leaves default(StepPointState), so a point with no entry reads as
        // the enum's zero value.
        StepPointStates.TryGetValue(id, out state);
        return state;
    }

    /// <summary>
    /// A point's state only moves forward (Unpass, Pass, Ready, Finish): a finished point stays finished.
    /// </summary>
    public void ChangeStep(StepPointConfigItem item, StepPointState state)
    {
        // Save runs even when RaiseState changes nothing. For example, ChangeStep(item, Pass) on a
        // Finish point leaves Finish stored and still saves.
        RaiseState(item.id, state);
        SaveDataUtils.Save<ModuleLocalData>();
    }

    /// <summary>
    /// 提宝沿nextId前进count格，经过和到达的棋格为Pass
    /// </summary>
    public void MoveStep(int count)
    {
        // Each pass moves one point along GetNext. For example, Step 3 with next points 4 then 5
        // and count 2 ends on 5, with 4 and 5 raised to Pass. A count of 0 or less moves nothing
        // but still saves.
        for (int i = 0; i < count; i++)
        {
            Step = ConfigUtils.GetConfig<StepPointConfig>().GetNext(Step).id;
            RaiseState(Step, StepPointState.Pass);
        }
        SaveDataUtils.Save<ModuleLocalData>();
    }

    private void RaiseState(int id, StepPointState state)
    {
        // This relies on the enum values rising in order. A missing id reads as the default, so
        // the first raise adds its entry.
        if (GetStepPointState(id) < state)
        {
            StepPointStates[id] = state;
        }
    }

    public void FinishModuleTutorial()
    {
        IsFinishTutorial = true;
        SaveDataUtils.Save<ModuleLocalData>();
    }

    /// <summary>
    /// A Play point is finished once its level (param) is finished in its Play (belong).
    /// </summary>
    public bool IsItemFinish(StepPointConfigItem item)
    {
        PlayLevelData data;
        // A level with no record counts as not finished; a belong that is not a key of GetPlayData
        // throws.
        return GetPlayData[item.belong].TryGetValue(item.param, out data) && data.IsFinish;
    }

    public void UpdatePlayData(int isFinishTutorial, string id, int rank, string recordData, bool isFinish, int playIndex)
    {
        PlayLevelData data = new PlayLevelData();
        data.Id = id;
        data.IsFinish = isFinish;
        data.Rank = rank;
        data.RecordData = recordData;
        data.IsFinishTutorial = isFinishTutorial;
        // This replaces any earlier record for the level as a whole, so rank and record data are
        // not merged.
        GetPlayData[playIndex][id] = data;
        SaveDataUtils.Save<ModuleLocalData>();
    }

    public string SaveTag()
    {
        return "ModuleLocalData";
    }

    public string SaveAsJson()
    {
        JsonData jsonData = new JsonData();
        jsonData["step"] = Step;
        jsonData["tutorial"] = IsFinishTutorial;
        // Each nested object goes through NewObject, so an empty dictionary still writes as {},
        // which LoadFromJson walks with Keys.
        JsonData states = NewObject();
        foreach (var pair in StepPointStates)
        {
            // Ids are written as string keys, because JSON object keys are strings, and states as
            // ints; LoadFromJson parses both back.
            states[pair.Key.ToString()] = (int)pair.Value;
        }
        jsonData["states"] = states;
        JsonData plays = NewObject();
        foreach (var play in GetPlayData)
        {
            JsonData levels = NewObject();
            foreach (PlayLevelData data in play.Value.Values)
            {
                JsonData level = new JsonData();
                level["finish"] = data.IsFinish;
                level["rank"] = data.Rank;
                level["record"] = data.RecordData;
                level["tutorial"] = data.IsFinishTutorial;
                // Levels are keyed by data.Id, which UpdatePlayData sets to the same id as the
                // dictionary key.
                levels[data.Id] = level;
            }
            plays[play.Key.ToString()] = levels;
        }
        jsonData["play"] = plays;
        JsonData shares = NewObject();
        foreach (var pair in ShareNotes)
        {
            shares[pair.Key] = pair.Value;
        }
        jsonData["share"] = shares;
        return jsonData.ToJson();
    }

    private static JsonData NewObject()
    {
        JsonData jsonData = new JsonData();
        jsonData.SetJsonType(JsonType.Object);
        return jsonData;
    }

    public void LoadFromJson(string json)
    {
        JsonData jsonData = JsonMapper.ToObject(json);
        Step = (int)jsonData["step"];
        IsFinishTutorial = (bool)jsonData["tutorial"];
        // States and share notes are cleared before loading, but GetPlayData is not. Plays in the
        // save replace their whole level map, while Plays made by the constructor and absent from
        // the save keep their empty map.
        StepPointStates.Clear();
        foreach (string key in jsonData["states"].Keys)
        {
            StepPointStates.Add(int.Parse(key), (StepPointState)(int)jsonData["states"][key]);
        }
        foreach (string key in jsonData["play"].Keys)
        {
            Dictionary<string, PlayLevelData> levels = new Dictionary<string, PlayLevelData>();
            foreach (string id in jsonData["play"][key].Keys)
            {
                JsonData level = jsonData["play"][key][id];
                PlayLevelData data = new PlayLevelData();
                data.Id = id;
                data.IsFinish = (bool)level["finish"];
                data.Rank = (int)level["rank"];
                data.RecordData = (string)level["record"];
                // The level's tutorial value is an int, unlike the top-level bool tutorial.
                data.IsFinishTutorial = (int)level["tutorial"];
                levels.Add(id, data);
            }
            // The indexer is used rather than Add, so a saved Play id already seeded by the
            // constructor is overwritten instead of throwing.
            GetPlayData[int.Parse(key)] = levels;
        }
        ShareNotes.Clear();
        foreach (string key in jsonData["share"].Keys)
        {
            ShareNotes.Add(key, (int)jsonData["share"][key]);
        }
    }
}
