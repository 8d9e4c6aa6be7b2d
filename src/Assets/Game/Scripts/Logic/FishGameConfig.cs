/*
 * Fish game settings asset, built on BaseGameConfiguration: speed multipliers for bad and good
 * fish, starting lives (1 to 10 in the inspector) and the combo count that spawns currency. The
 * JsonProperty fields are included in Newtonsoft serialization.
 */
using Assets.Core.HyperEngine.Scripts.Engine.Config;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Game.Scripts.Logic
{
    [CreateAssetMenu(fileName = "New fish game configuration", menuName = "Hyper Engine/Fish game configuration file", order = 90)]
    public class FishGameConfig : BaseGameConfiguration
    {
        [JsonProperty]
        public float BadFishSpeedMultiplier = 2f;
        [JsonProperty]
        public float GoodFishSpeedMultiplier = 1f;
        [JsonProperty, Range(1, 10)] 
        public int StartingLives = 5;
        [JsonProperty]
        public int CombosToSpawnCurrency = 5;
    }
}
