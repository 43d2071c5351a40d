using System;
using System.Collections.Generic;
using Miroza.Config;
using LitJson;

/// <summary>
/// 模块棋格配置，以id为键
/// </summary>
public class StepPointConfig : IConfig
{
    public Dictionary<int, StepPointConfigItem> _items = new Dictionary<int, StepPointConfigItem>();

    public static StepPointConfig Instance
    {
        get
        {
            return ConfigUtils.GetConfig<StepPointConfig>();
        }
    }

    public void Fill(string jsonstr)
    {
        JsonData jsondata = JsonMapper.ToObject(jsonstr);
        foreach (string key in jsondata.Keys)
        {
            JsonData iitem = jsondata[key];
            StepPointConfigItem item = new StepPointConfigItem();
            item.id = int.Parse(iitem.TryGetString("id", string.Empty));
            item.nextId = int.Parse(iitem.TryGetString("nextId", "0"));
            item.stepPointType = (StepPointType)int.Parse(iitem.TryGetString("type", "0"));
            item.belong = int.Parse(iitem.TryGetString("belong", "0"));
            item.param = iitem.TryGetString("param", string.Empty);
            item.name = iitem.TryGetString("name", string.Empty);
            // Percent chance that the mascot stops on this point.
            item.rate = int.Parse(iitem.TryGetString("rate", "0"));
            item.score = int.Parse(iitem.TryGetString("score", "0"));
            item.dialog = iitem.TryGetString("dialog", string.Empty);
            item.isTerminal = int.Parse(iitem.TryGetString("isTerminal", "0")) == 1;
            _items.Add(item.id, item);
        }
    }

    public StepPointConfigItem Get(int id)
    {
        // An unknown id (0: none) gives an empty item.
        if (_items.ContainsKey(id))
            return _items[id];
        return default(StepPointConfigItem);
    }

    /// <summary>
    /// The point that follows the given one through its nextId.
    /// </summary>
    public StepPointConfigItem GetNext(int id)
    {
        return _items[_items[id].nextId];
    }

    /// <summary>
    /// Sum of the scores of the points the filter selects.
    /// </summary>
    public int GetScore(Func<StepPointConfigItem, bool> filter)
    {
        int score = 0;
        foreach (StepPointConfigItem item in _items.Values)
        {
            if (filter(item))
            {
                score += item.score;
            }
        }
        return score;
    }
}
