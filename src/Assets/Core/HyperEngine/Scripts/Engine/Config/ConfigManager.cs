using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Core.HyperEngine.Scripts.Engine.Config
{
    public static class ConfigManager
    {
        private static readonly Dictionary<Type, BaseGameConfiguration> _configs =
            new Dictionary<Type, BaseGameConfiguration>();

        // One config per type, made on first request and filled from the JSON resource named
        // after the type, when there is one.
        public static T GetLoadedConfig<T>() where T : BaseGameConfiguration
        {
            BaseGameConfiguration config;
            if (!_configs.TryGetValue(typeof(T), out config))
            {
                config = ScriptableObject.CreateInstance<T>();
                var json = Resources.Load<TextAsset>(typeof(T).Name);
                if (json != null)
                {
                    JsonConvert.PopulateObject(json.text, config);
                }
                _configs[typeof(T)] = config;
            }
            return (T)config;
        }
    }
}
