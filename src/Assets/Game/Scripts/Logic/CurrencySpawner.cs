/*
 * Turns fish matches into currency drops. Matched fish are counted, and each time the count passes
 * the configured threshold, a batch sized by the current level is spawned one object at a time. It
 * listens to the static match event from Start until it is destroyed.
 */
using Assets.Core.HyperEngine.Scripts.UnityObjects;
using Assets.Game.Scripts.Entities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.Scripts.Logic
{
	public class CurrencySpawner : HyperBehaviour<FishGameConfig>
	{
		[SerializeField] private CurrencyObject _currencyPrefab;
        [SerializeField] private int _currencyPerLevel;

		private int _counter;
		[SerializeField] private float _delayBetweenSpawns = 100;

		private void OnCaughtFishMatch(Fish[] fishes)
		{
			_counter += fishes.Length;

			// The remainder carries over: with threshold 5 and counter 4, a match of 3 spawns one
			// batch and leaves 2. At most one batch spawns per match.
			if (_counter >= Config.CombosToSpawnCurrency)
			{
				_counter -= Config.CombosToSpawnCurrency;
				SpawnCurrency();
			}
		}

        private void SpawnCurrency()
        {
            StartCoroutine(SpawnCurrencyInternal(FishSpawner.instance.CurrentLevel * _currencyPerLevel));
        }

        private IEnumerator SpawnCurrencyInternal(int count)
		{
			int spawnCount = 0;
			// Objects appear one per _delayBetweenSpawns seconds, and a count of 0 spawns nothing.
			while (spawnCount < count)
			{
				var currency = Instantiate(_currencyPrefab, transform);
				currency.Init();
				yield return new WaitForSeconds(_delayBetweenSpawns);
				spawnCount++;
			}
		}

	void Start()
	{
			GameLogic.CaughtFishMatch += OnCaughtFishMatch;
		}

    protected override void OnHyperDestroy()
    {
			GameLogic.CaughtFishMatch -= OnCaughtFishMatch;
		}

		
    protected override void OnHyperAwake()
    {
    }

  }

}
