/*
 * Stores two lists of level ids under a fixed tag as a JSON object whose values are sorted,
 * pipe-separated strings, and builds the main level list from the art config. AddLevel queues a
 * level for animation and records its model id as done, LevelDone removes it from the queue, and
 * both save at once.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Miroza.Config;
using Miroza.SaveData;
using System.Text;

public class ModuleCenterBuildingSaveData : ISaveData {

    public static ModuleCenterBuildingSaveData Instance {
        get {
            return SaveDataUtils.GetSaveData<ModuleCenterBuildingSaveData>();
        }
    }

    /// <summary>
    /// Built from config on first read, but if no item has a nonzero model id the list stays empty
    /// and is rebuilt on every read.
    /// </summary>
    public List<int> MainLevelList {
        get {
            if (m_MainLevellist.Count == 0) {
                FillMainLevelList();
            }
            return m_MainLevellist;
        }
    }

    private List<int> m_MainLevellist = new List<int>();

    public List<int> m_WaitingForAnimateLevelList = new List<int>();

    public List<int> m_AlreadyDoneList = new List<int>();

    public string SaveTag() {
        return "ModuleCenterBuildingSaveData";
    }

    public string SaveAsJson() {
        JsonData jsonData = new JsonData();

        jsonData["waitingList"] = GetListToString(m_WaitingForAnimateLevelList);
        jsonData["doneList"] = GetListToString(m_AlreadyDoneList);

        return jsonData.ToJson();
    }

    private string GetListToString(List<int> list) {
        StringBuilder builder = new StringBuilder();
        // Sorts the caller's list in place, so saving also reorders the live field; for example
        // [3, 1, 2] is written as "1|2|3", and an empty list as an empty string.
        list.Sort();
        for (int i = 0; i < list.Count; i++) {
            if (i == 0) {
                builder.Append(list[0].ToString());
            }
            else {
                builder.Append("|" + list[i].ToString());
            }
        }
        return builder.ToString();
    }

    public void LoadFromJson(string json) {
        JsonData jsonData = JsonMapper.ToObject(json);
        // A missing key falls back to an empty string and so to an empty list; an entry that is
        // not an integer makes int.Parse throw.
        m_WaitingForAnimateLevelList = GetStringToList(jsonData.TryGetString("waitingList", string.Empty));
        m_AlreadyDoneList = GetStringToList(jsonData.TryGetString("doneList", string.Empty));
    }

    private List<int> GetStringToList(string levelDatas) {
        List<int> list = new List<int>();
        if (!string.IsNullOrEmpty(levelDatas)) {
            string[] levels = levelDatas.Split('|');
            foreach (var data in levels) {
                list.Add(int.Parse(data));
            }
        }
        return list;
    }

    public void AddLevel(int levelID) {
        if (!m_WaitingForAnimateLevelList.Contains(levelID)) {
            m_WaitingForAnimateLevelList.Add(levelID);
        }

        StepArtConfigItem item = ConfigUtils.GetConfig<GearStepArtConfig>().Get(levelID);
        // Unlike the waiting list, the model id is added without a duplicate check, so repeated
        // calls for one level add it again.
        m_AlreadyDoneList.Add(item.modelId);

        SaveDataUtils.Save<ModuleCenterBuildingSaveData>();
    }

    public void LevelDone(int levelID) {
        if (m_WaitingForAnimateLevelList.Contains(levelID)) {
            m_WaitingForAnimateLevelList.Remove(levelID);
        }
        
        SaveDataUtils.Save<ModuleCenterBuildingSaveData>();
    }

    private void FillMainLevelList() {
        m_MainLevellist.Clear();

        // The keys are copied into a new list before the loop runs over them.
        List<int> list = new List<int>(ConfigUtils.GetConfig<GearStepArtConfig>()._items.Keys);
        foreach (var id in list) {
            if (ConfigUtils.GetConfig<GearStepArtConfig>().Get(id).modelId != 0) {
                m_MainLevellist.Add(id);
            }
        }
    }
}
