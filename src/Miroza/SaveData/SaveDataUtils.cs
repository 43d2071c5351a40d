using System;
using System.Collections.Generic;
using UnityEngine;

namespace Miroza.SaveData
{
    /// <summary>
    /// Keeps one instance of each save data type and stores it as JSON in PlayerPrefs under its
    /// SaveTag.
    /// </summary>
    public static class SaveDataUtils
    {
        private static Dictionary<Type, ISaveData> _saveDatas = new Dictionary<Type, ISaveData>();

        /// <summary>
        /// The instance is made and loaded from storage on first use.
        /// </summary>
        public static T GetSaveData<T>() where T : ISaveData, new()
        {
            if (!_saveDatas.ContainsKey(typeof(T)))
            {
                _saveDatas.Add(typeof(T), new T());
                Load<T>();
            }
            return (T)_saveDatas[typeof(T)];
        }

        /// <summary>
        /// Reloads the instance from storage; with nothing stored it is left as it is.
        /// </summary>
        public static void Load<T>() where T : ISaveData, new()
        {
            T data = GetSaveData<T>();
            if (PlayerPrefs.HasKey(data.SaveTag()))
            {
                data.LoadFromJson(PlayerPrefs.GetString(data.SaveTag()));
            }
        }

        public static void Save<T>() where T : ISaveData, new()
        {
            T data = GetSaveData<T>();
            PlayerPrefs.SetString(data.SaveTag(), data.SaveAsJson());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Drops the instances, so the next use makes new ones from storage.
        /// </summary>
        public static void ClearAll()
        {
            _saveDatas.Clear();
        }
    }
}
