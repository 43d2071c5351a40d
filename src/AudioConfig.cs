using System.Collections.Generic;
using LitJson;
using Miroza.Config;

/// <summary>
/// Sound table: each key names a sound with its id and the clip it plays, e.g.
/// {"Gear":{"id":1,"clip":"Audio/Gear"}}.
/// </summary>
public class AudioConfig : IConfig
{
    private Dictionary<string, int> _ids = new Dictionary<string, int>();
    private Dictionary<int, string> _clips = new Dictionary<int, string>();

    public static AudioConfig Instance
    {
        get
        {
            return ConfigUtils.GetConfig<AudioConfig>();
        }
    }

    public void Fill(string jsonstr)
    {
        JsonData jd = JsonMapper.ToObject(jsonstr);
        foreach (string key in jd.Keys)
        {
            int id = (int)jd[key]["id"];
            _ids.Add(key, id);
            _clips.Add(id, (string)jd[key]["clip"]);
        }
    }

    public int GetIdByKey(string key)
    {
        return _ids[key];
    }

    public string GetClipById(int id)
    {
        return _clips[id];
    }
}
