/*
 * Converts catches to points: a match of n scores 10·n², e.g. 3 gives 90; fish size scores 100
 * each.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Logic
{
    public static class ScoreLogic
    {
        public static int GetScoreFromMatch(int count)
        {
            return Mathf.FloorToInt(count * (count * 10));
        }

        public static int GetScoreFromClearedFish(int fishSize)
        {
            return 100 * fishSize;
        }
    }
}
