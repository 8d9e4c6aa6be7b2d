using Assets.Core.HyperEngine.Scripts.Engine.Config;
using UnityEngine;

namespace Assets.Core.HyperEngine.Scripts.UnityObjects
{
    public abstract class HyperBehaviour<TConfig> : MonoBehaviour where TConfig : BaseGameConfiguration
    {
        protected TConfig Config => ConfigManager.GetLoadedConfig<TConfig>();

        protected virtual void Awake()
        {
            OnHyperAwake();
        }

        protected virtual void OnDestroy()
        {
            OnHyperDestroy();
        }

        protected abstract void OnHyperAwake();

        protected abstract void OnHyperDestroy();
    }
}
