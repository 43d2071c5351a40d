/*
 * Loads the encyclopedia entries from a JSON object whose values each carry an id, a title and a
 * content. Missing fields become empty strings. Get and IsEntriesActive read the parsed table, and
 * the active check also looks at the saved record of opened entries.
 */
using System.Collections.Generic;
using Miroza.Config;
using LitJson;

/// <summary>
/// 百科词条配置，以词条id为键
/// </summary>
public class BaiKeEntryConfig : IConfig
{
    public struct BaiKeEntryConfigItem
    {
        public string _id;
        public string _title;
        public string _content;
    }

    public Dictionary<string, BaiKeEntryConfigItem> _items = new Dictionary<string, BaiKeEntryConfigItem>();

    public static BaiKeEntryConfig Instance
    {
        get
        {
            return ConfigUtils.GetConfig<BaiKeEntryConfig>();
        }
    }

    public void Fill(string jsonstr)
    {
        JsonData jsondata = JsonMapper.ToObject(jsonstr);
        foreach (string key in jsondata.Keys)
        {
            JsonData iitem = jsondata[key];
            BaiKeEntryConfigItem item = new BaiKeEntryConfigItem();
            item._id = iitem.TryGetString("id", string.Empty);
            item._title = iitem.TryGetString("title", string.Empty);
            item._content = iitem.TryGetString("content", string.Empty);
            // Entries are keyed by their inner "id" field, not by the outer JSON key. A repeated
            // id makes Dictionary.Add throw.
            _items.Add(item._id, item);
        }
    }

    public BaiKeEntryConfigItem Get(string id)
    {
        // An unknown id throws KeyNotFoundException.
        return _items[id];
    }

    /// <summary>
    /// Entries are ids joined by '|' (a Wiki point's param); true once the player has opened them all.
    /// </summary>
    public bool IsEntriesActive(string entries)
    {
        // For example, "a|b" is true only when both a and b are in the opened list; the first one
        // missing returns false.
        foreach (string id in entries.Split('|'))
        {
            if (!CompleteBaiKeExamination.Instance._activeEntries.Contains(id))
            {
                return false;
            }
        }
        return true;
    }
}
