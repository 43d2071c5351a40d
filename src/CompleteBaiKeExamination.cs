/*
 * Keeps the saved record of opened encyclopedia entries, right-answered questions, and today's
 * scores per question. Every change is saved at once through SaveDataUtils. The lists are written
 * as '|'-joined strings, together with the record's day and an object of today's scores. On load,
 * that day decides whether the saved scores still count.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Miroza.SaveData;

/// <summary>
/// 百科和测试的完成记录
/// </summary>
public class CompleteBaiKeExamination : ISaveData
{
    public static CompleteBaiKeExamination Instance
    {
        get
        {
            return SaveDataUtils.GetSaveData<CompleteBaiKeExamination>();
        }
    }

    /// <summary>
    /// 已打开的百科词条id
    /// </summary>
    public List<string> _activeEntries = new List<string>();

    /// <summary>
    /// 已答对的题目id
    /// </summary>
    public List<string> _completeQuestions = new List<string>();

    /// <summary>
    /// 今天答对的题目id和得分；换天后清空
    /// </summary>
    public Dictionary<string, int> _completeTodaysDic = new Dictionary<string, int>();

    /// <summary>
    /// Set when the record is created: the local date as a four-digit year, then month and day.
    /// </summary>
    private string _today = Today();

    private static string Today()
    {
        return DateTime.Now.ToString("yyyyMMdd");
    }

    public void ActiveEntry(string id)
    {
        // Duplicates are skipped, but the record is saved even when the id was already there.
        if (!_activeEntries.Contains(id))
        {
            _activeEntries.Add(id);
        }
        SaveDataUtils.Save<CompleteBaiKeExamination>();
    }

    public void CompleteQuestion(string id, int score)
    {
        // The day change is checked only here. Scores from an earlier day are cleared on the first
        // right answer of a new day.
        if (!_today.Equals(Today()))
        {
            _today = Today();
            _completeTodaysDic.Clear();
        }
        if (!_completeQuestions.Contains(id))
        {
            _completeQuestions.Add(id);
        }
        // The indexer overwrites, so answering the same question right again today replaces its
        // score.
        _completeTodaysDic[id] = score;
        SaveDataUtils.Save<CompleteBaiKeExamination>();
    }

    public string SaveTag()
    {
        return "CompleteBaiKeExamination";
    }

    public string SaveAsJson()
    {
        JsonData jsonData = new JsonData();
        // An empty list is written as an empty string, and RemoveEmptyEntries in LoadFromJson
        // turns that back into an empty list.
        jsonData["entries"] = string.Join("|", _activeEntries);
        jsonData["questions"] = string.Join("|", _completeQuestions);
        jsonData["day"] = _today;
        JsonData today = new JsonData();
        // The node is marked as an object, so it is written as one even when there are no scores.
        today.SetJsonType(JsonType.Object);
        foreach (var pair in _completeTodaysDic)
        {
            today[pair.Key] = pair.Value;
        }
        jsonData["today"] = today;
        return jsonData.ToJson();
    }

    public void LoadFromJson(string json)
    {
        JsonData jsonData = JsonMapper.ToObject(json);
        _activeEntries = new List<string>(((string)jsonData["entries"]).Split('|', StringSplitOptions.RemoveEmptyEntries));
        _completeQuestions = new List<string>(((string)jsonData["questions"]).Split('|', StringSplitOptions.RemoveEmptyEntries));
        // _today is not taken from the file. Saved scores are kept only when the file's day
        // matches the day this record was created.
        _completeTodaysDic.Clear();
        // Scores of an earlier day are not today's.
        if (_today.Equals((string)jsonData["day"]))
        {
            foreach (string key in jsonData["today"].Keys)
            {
                _completeTodaysDic.Add(key, (int)jsonData["today"][key]);
            }
        }
    }
}
