using System.Collections.Generic;
using LitJson;
using Miroza.Config;

/// <summary>
/// Text table: each id holds its text in every Language, in the order of the enum, e.g.
/// {"10018":["teeth","齿"]}. A text may hold {0}-style places for GetStringById's arguments.
/// </summary>
public class LocalizationConfig : IConfig
{
    /// <summary>
    /// Static, so the language chosen stays when the table is loaded again.
    /// </summary>
    private static Language _currentLanguage = Language.Chinese;

    private Dictionary<int, string[]> _texts = new Dictionary<int, string[]>();

    public static LocalizationConfig Instance
    {
        get
        {
            return ConfigUtils.GetConfig<LocalizationConfig>();
        }
    }

    public Language CurrentLanguage
    {
        get { return _currentLanguage; }
        set { _currentLanguage = value; }
    }

    public void Fill(string jsonstr)
    {
        JsonData jd = JsonMapper.ToObject(jsonstr);
        foreach (string key in jd.Keys)
        {
            string[] texts = new string[(int)Language.LanguageCount];
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i] = (string)jd[key][i];
            }
            _texts.Add(int.Parse(key), texts);
        }
    }

    public string GetStringById(int id, params object[] args)
    {
        return string.Format(_texts[id][(int)_currentLanguage], args);
    }
}
