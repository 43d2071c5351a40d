/*
 * Holds per-cell art settings, filled once through ConfigUtils and keyed by each entry's numeric
 * id field. Fill parses each entry of the JSON object, reading floats with the invariant culture
 * so a decimal point parses the same under any device locale; Get returns the stored item or
 * default(StepArtConfigItem).
 */
using System.Collections.Generic;
using System.Globalization;
using Miroza.Config;
using LitJson;

/// <summary>
/// 棋格齿轮和中心建筑部件的美术配置，以棋格id为键
/// </summary>
public class GearStepArtConfig : IConfig
{
    public Dictionary<int, StepArtConfigItem> _items = new Dictionary<int, StepArtConfigItem>();

    public static GearStepArtConfig Instance
    {
        get
        {
            return ConfigUtils.GetConfig<GearStepArtConfig>();
        }
    }

    public void Fill(string jsonstr)
    {
        JsonData jsondata = JsonMapper.ToObject(jsonstr);
        foreach (string key in jsondata.Keys)
        {
            JsonData iitem = jsondata[key];
            StepArtConfigItem item = new StepArtConfigItem();
            // A missing or non-numeric id makes int.Parse throw, and a repeated id makes Add
            // throw.
            item.id = int.Parse(iitem.TryGetString("id", string.Empty));
            item.rotateSpeed = float.Parse(iitem.TryGetString("rotateSpeed", "0"), CultureInfo.InvariantCulture);
            item.relatedPoint = int.Parse(iitem.TryGetString("relatedPoint", "0"));
            // 0 means the point gives no part of the centre building.
            item.modelId = int.Parse(iitem.TryGetString("modelId", "0"));
            // Scale defaults to 1 when absent, unlike the other numeric fields.
            item.modelScale = float.Parse(iitem.TryGetString("modelScale", "1"), CultureInfo.InvariantCulture);
            _items.Add(item.id, item);
        }
    }

    public StepArtConfigItem Get(int id)
    {
        // An unknown id (0: none) gives an empty item.
        if (_items.ContainsKey(id))
            return _items[id];
        return default(StepArtConfigItem);
    }
}
