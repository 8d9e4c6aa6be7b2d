/*
 * Loads and saves the progress record as one JSON string under a single PlayerPrefs key, so a save
 * followed by a load round-trips all four public fields.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    // The player's saved progress, kept in PlayerPrefs as JSON. Level 0 means nothing saved yet.
    public class PlayerProgression
    {
        private const string PrefsKey = "PlayerProgression";

        public int Level;
        public int HighScore;
        public bool DidTurorial;
        public int Currency;

        public static PlayerProgression LoadPlayerProgress()
        {
            var json = PlayerPrefs.GetString(PrefsKey);
            // A missing or empty saved string gives a fresh record with every field at its
            // default.
            if (string.IsNullOrEmpty(json))
            {
                return new PlayerProgression();
            }
            return JsonConvert.DeserializeObject<PlayerProgression>(json);
        }

        public static void SavePlayerProgress(PlayerProgression progression)
        {
            // Replaces any earlier save.
            PlayerPrefs.SetString(PrefsKey, JsonConvert.SerializeObject(progression));
        }
    }
}
