using System;
using System.Collections.Generic;
using UnityEngine;

namespace Miroza.Config
{
    /// <summary>
    /// Keeps one filled instance of each config, read from the TextAsset Config/&lt;TypeName&gt;.
    /// </summary>
    public static class ConfigUtils
    {
        private static Dictionary<Type, IConfig> _configs = new Dictionary<Type, IConfig>();

        /// <summary>
        /// Fills a new instance from the data and keeps it in place of any earlier one.
        /// </summary>
        public static void LoadConfig(Type type)
        {
            IConfig config = (IConfig)Activator.CreateInstance(type);
            config.Fill(Resources.Load<TextAsset>("Config/" + type.Name).text);
            _configs[type] = config;
        }

        /// <summary>
        /// Loads the config on first use.
        /// </summary>
        public static T GetConfig<T>() where T : IConfig
        {
            if (!_configs.ContainsKey(typeof(T)))
            {
                LoadConfig(typeof(T));
            }
            return (T)_configs[typeof(T)];
        }
    }
}
