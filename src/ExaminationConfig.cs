/*
 * Holds the quiz questions, filled once through ConfigUtils and kept in _items. Fill turns each
 * entry of the JSON object into an item; Get looks one up, and IsQuestionsComplete checks a
 * '|'-joined id list against CompleteBaiKeExamination.Instance._completeQuestions.
 */
using System.Collections.Generic;
using Miroza.Config;
using LitJson;

/// <summary>
/// 测试题目配置，以题目id为键
/// </summary>
public class ExaminationConfig : IConfig
{
    public struct ExaminationConfigItem
    {
        public string _id;
        public string _question;
        /// <summary>
        /// 选项，配置中以'|'分隔
        /// </summary>
        public string[] _options;
        /// <summary>
        /// 正确选项的序号，从0开始
        /// </summary>
        public int _answer;
        public int _score;
    }

    public Dictionary<string, ExaminationConfigItem> _items = new Dictionary<string, ExaminationConfigItem>();

    public static ExaminationConfig Instance
    {
        get
        {
            return ConfigUtils.GetConfig<ExaminationConfig>();
        }
    }

    public void Fill(string jsonstr)
    {
        JsonData jsondata = JsonMapper.ToObject(jsonstr);
        foreach (string key in jsondata.Keys)
        {
            JsonData iitem = jsondata[key];
            ExaminationConfigItem item = new ExaminationConfigItem();
            item._id = iitem.TryGetString("id", string.Empty);
            item._question = iitem.TryGetString("question", string.Empty);
            // A missing options value still yields one empty option, since Split returns at least
            // one part.
            item._options = iitem.TryGetString("options", string.Empty).Split('|');
            item._answer = int.Parse(iitem.TryGetString("answer", "0"));
            item._score = int.Parse(iitem.TryGetString("score", "0"));
            // The entry's id field, not its JSON key, becomes the key, and a repeated id makes Add
            // throw.
            _items.Add(item._id, item);
        }
    }

    public ExaminationConfigItem Get(string id)
    {
        // An unknown id throws KeyNotFoundException.
        return _items[id];
    }

    /// <summary>
    /// Questions are ids joined by '|' (a Test point's param); true once each was answered right.
    /// </summary>
    public bool IsQuestionsComplete(string questions)
    {
        // E.g. "3|7" is complete only when both ids are recorded; the first missing one returns
        // false.
        foreach (string id in questions.Split('|'))
        {
            if (!CompleteBaiKeExamination.Instance._completeQuestions.Contains(id))
            {
                return false;
            }
        }
        return true;
    }
}
