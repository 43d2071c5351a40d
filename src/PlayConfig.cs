/*
 * Reads a JSON object whose every value describes one Play scene and stores each as a
 * PlayConfigItem keyed by that item's own "id" field, not by the JSON key. Instance hands out the
 * table that ConfigUtils holds, and Get looks entries up in it.
 */
using System.Collections.Generic;
using Miroza.Config;
using LitJson;

/// <summary>
/// Play场景配置，以Play序号为键（棋格的belong）
/// </summary>
public class PlayConfig : IConfig
{
    public Dictionary<int, PlayConfigItem> _items = new Dictionary<int, PlayConfigItem>();

    public static PlayConfig Instance
    {
        get
        {
            return ConfigUtils.GetConfig<PlayConfig>();
        }
    }

    public void Fill(string jsonstr)
    {
        JsonData jsondata = JsonMapper.ToObject(jsonstr);
        foreach (string key in jsondata.Keys)
        {
            JsonData iitem = jsondata[key];
            PlayConfigItem item = new PlayConfigItem();
            // An entry without an id, or with any field here that is not a whole number, makes
            // int.Parse throw, which ends the fill part way and keeps the entries added before it.
            item.id = int.Parse(iitem.TryGetString("id", string.Empty));
            item.name = iitem.TryGetString("name", string.Empty);
            item.res = iitem.TryGetString("res", string.Empty);
            item.count = int.Parse(iitem.TryGetString("count", "0"));
            // Only the exact text "1" turns the star on, so "2" or "true" gives false.
            item.showStar = int.Parse(iitem.TryGetString("showStar", "0")) == 1;
            // Dictionary.Add throws on an id that is already present, so two entries sharing an id
            // stop the fill at the second one.
            _items.Add(item.id, item);
        }
    }

    public PlayConfigItem Get(int id)
    {
        // An unknown id (0: none) gives an empty item.
        if (_items.ContainsKey(id))
            return _items[id];
        return default(PlayConfigItem);
    }
}
