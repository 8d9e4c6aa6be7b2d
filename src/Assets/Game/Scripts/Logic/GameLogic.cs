/*
 * Judges a selected group of fish and raises one outcome event. Any bad fish fails the selection,
 * mixed groups are incompatible, and two or more fish of one group merge into the largest before
 * the match event fires. The events are static, so subscribers must remove themselves when
 * destroyed.
 */
using System;
using System.Linq;

namespace Assets.Game.Scripts.Logic
{
	public static class GameLogic
    {
        public static event Action CaughtBadFish;
        public static event Action CaughtIncompatibleFish;
        public static event Action<Fish[]> CaughtFishMatch;
        public static event Action<Fish> FishCleared;

        public static void FishSelected(Fish[] fish)
        {
            if (fish == null || fish.Length == 0)
                return;

            if (fish.Any(f => f.Group == Fish.BadFishGroup))
            {
                CaughtBadFish?.SafeInvoke();
                return;
            }

            // A lone fish that is not bad raises no event.
            if (fish.Length < 2)
                return;

            if (fish.Any(f => f.Group != fish[0].Group))
            {
                CaughtIncompatibleFish?.SafeInvoke();
                return;
            }
          

            // Merging runs before CaughtFishMatch, so listeners see the combined result.
            CombineFish(fish);

            CaughtFishMatch?.SafeInvoke(fish);
        }

        public static void FishClearing(Fish fish)
        {
            FishCleared.Invoke(fish);
        }


        private static void CombineFish(Fish[] fish)
        {
            // Получаем самую большую рыбку
            var main = fish.First(f => f.Size == fish.Max(f2 => f2.Size));

            foreach(var f in fish)
            {
                if (main == f)
                    continue;

                main.CombineFish(f);
            }
        }
    }
}
