/*
 * Runs the level loop: it reads the saved level, listens to the player's catch events, and on each
 * level change clears the field, waits, builds that level's settings from an authored table and
 * keeps spawning pigeons until the next change. Catches add to a per-level counter, and reaching
 * the required count advances the level. Every tenth level is a boss level that only ends through
 * the boss catch. StartNewLevel is the one path into a level and stops both coroutines first, so
 * only one spawn loop runs at a time.
 */
using Assets.Game.Scripts.Logic;
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Game.Scripts.Entities
{
	public class PigeonSpawner : MonoSingleton<PigeonSpawner>
	{
		[SerializeField] private GameObject _pigeonPrefab;
		[SerializeField] private GameObject _bossPrefab;

		[SerializeField] private LevelData[] _levels;
		private LevelData _currentLevelData;

		int _caughtPigeons;
		int _currentLevel = 1;
		public int CurrentLevel => _currentLevel;

		private Coroutine _spawningRoutine;
		private Coroutine _levelGenerationRoutine;

		public event Action<int> LevelCompleted;
		public event Action<int, int> LevelChanged;
		public event Action<int> LevelProgression;

    protected override void InternalInit()
    {
    }

    protected override void InternalOnDestroy()
    {
			LevelChanged = null;
			LevelCompleted = null;
    }

    public void Init()
    {
			// A saved value of 0 is treated as no save and starts at level 1.
			_currentLevel = GameManager.SavedLevel;
			
			if (_currentLevel == 0)
				_currentLevel = 1;

			// Unsubscribing before subscribing keeps repeated Init calls from attaching the
			// handlers twice.
			Player.instance.CaughtPigeons -= OnCaughtPigeons;
			Player.instance.CaughtBoss -= OnBossCaought;
			Player.instance.CaughtPigeons += OnCaughtPigeons;
			Player.instance.CaughtBoss += OnBossCaought;

			StartNewLevel();
		}

		private void OnCaughtPigeons(Collider[] pigeons)
		{
			// On boss levels (multiples of 10) catches do not count, and only the boss catch ends
			// the level.
			if (_currentLevel % 10 == 0)
				return;

			// Counts every collider the player reported, not only pigeon-tagged ones.
			_caughtPigeons += pigeons.Length;
			LevelProgression?.SafeInvoke(_caughtPigeons);

			// Completion is skipped while the player is dead.
			if (_caughtPigeons >= _currentLevelData.RequiredPigeons && !Player.instance.IsDead)
			{
				LevelCompleted?.SafeInvoke(_currentLevel);
				_currentLevel++;
				StartNewLevel();
			}
		}

		public void OnBossCaought()
		{
			// Reports the progress bar as full before advancing.
			LevelProgression?.SafeInvoke(_currentLevelData.RequiredPigeons);
			LevelCompleted?.SafeInvoke(_currentLevel);
			_currentLevel++;
			StartNewLevel();
		}

		public void LevelUp()
		{
			LevelCompleted?.SafeInvoke(_currentLevel);
			_currentLevel++;
			StartNewLevel();
		}

		public void LevelDown()
		{
			LevelCompleted?.SafeInvoke(_currentLevel);
			_currentLevel--;
			StartNewLevel();
		}

		private void StartNewLevel()
		{
			// The counter resets and old pigeons fly out before the delayed generation, so the new
			// level starts from an empty field.
			_caughtPigeons = 0;
			ClearPreviousLevel();

			if (_spawningRoutine != null)
				StopCoroutine(_spawningRoutine);
			if (_levelGenerationRoutine != null)
				StopCoroutine(_levelGenerationRoutine);
			_levelGenerationRoutine = StartCoroutine(DelayedLevelGeneration());
		}

		private void ClearPreviousLevel()
		{
			var pigeons = FindObjectsOfType<Pigeon>();
			var eggs = FindObjectsOfType<Egg>();

			foreach (var pigeon in pigeons)
			{
				pigeon.FlyOut();
			}

			foreach (var egg in eggs)
			{
				Destroy(egg.gameObject);
			}
		}

		private IEnumerator DelayedLevelGeneration()
		{
			float delaytime = 3.3f;

			// There is no delay when the level equals the saved one, such as the level Init
			// starts; other levels wait 3.3 seconds.
			if (_currentLevel == GameManager.SavedLevel)
			{
				delaytime = 0f;
			}
			yield return new WaitForSeconds(delaytime);

			GenerateLevel();

			// LevelChanged fires only after generation, so listeners receive the new
			// RequiredPigeons.
			LevelChanged?.SafeInvoke(_currentLevel, _currentLevelData.RequiredPigeons);
		}
		

		private void GenerateLevel()
		{
			_currentLevelData = new LevelData();

			// Levels cycle by their last digit: level 13 uses _levels[2], and every level ending
			// in 0 is a boss level using the last entry, so the table needs at least nine entries.
			var mod = _currentLevel % 10;

			// BOSS LEVEL
			if (mod == 0)
			{
				_currentLevelData = _levels[_levels.Length - 1].Clone();

				CreateBoss();

				// The boss-level cap grows slowly: level 20 gives round(4 + 2) = 6 pigeons on
				// screen.
				_currentLevelData.MaxPigeonsOnScreen = Mathf.RoundToInt(4f + _currentLevel / 10f);
			}
			else
			{
				_currentLevelData = _levels[mod - 1].Clone();

				// Past the authored table the cap grows with the level, e.g. level 25 gives
				// round(14 + 2.5) = 16, and the required count is taken from the last entry.
				if (_currentLevel >= _levels.Length)
				{
					_currentLevelData.MaxPigeonsOnScreen = Mathf.RoundToInt(14f + _currentLevel / 10f);
					_currentLevelData.RequiredPigeons = _levels[_levels.Length - 1].RequiredPigeons;
				}
			}

			if (_spawningRoutine != null)
				StopCoroutine(_spawningRoutine);
			_spawningRoutine = StartCoroutine(TimedSpawning());
		}

		private IEnumerator TimedSpawning()
		{
			// Reads the level data current at this iteration; null means no level has been
			// generated yet and ends the loop.
			var data = _currentLevelData;
			if (data == null)
				yield break;

			yield return new WaitForSeconds(data.SpawnRate);

			// The count includes the boss, since it carries a Pigeon component.
			var currentAmount = FindObjectsOfType<Pigeon>().Length;

			if (currentAmount < data.MaxPigeonsOnScreen)
			{
				var pigeon = Instantiate(_pigeonPrefab, transform).GetComponent<Pigeon>();

				// Variance is halved: speed 5 with variance 2 gives a value between 4 and 6.
				var varSpeed = data.PigeonSpeed + Random.Range(-data.PigeonSpeedVariance, data.PigeonSpeedVariance) * 0.5f;
				var varTemper = data.PigeonTemper + Random.Range(-data.PigeonTemperVariance, data.PigeonTemperVariance) * 0.5f;

				pigeon.SetBehavior(varSpeed, varTemper);

				pigeon.FlyIn();
			}

			// Each iteration starts a fresh coroutine and stores its handle, so StopCoroutine on
			// _spawningRoutine targets the latest iteration.
			_spawningRoutine = StartCoroutine(TimedSpawning());
		}

		void CreateBoss()
		{
			var boss = Instantiate(_bossPrefab, transform).GetComponent<Boss>();
			
			// Boss skins cycle through 1 to 5 by decade: level 30 gives 3, and level 50 gives 0,
			// which becomes 5.
			var skin = (_currentLevel / 10) % 5;

			if (skin == 0)
				skin = 5;

			// The second argument grows with the level, for example 0.6 at level 30.
			boss.SetBossBahavior(skin, _currentLevel * 0.02f);

			var pigeon = boss.GetComponent<Pigeon>();
			pigeon.IsBoss = true;
			// The skin arrays are zero-based, hence skin - 1.
			pigeon.Skinner.SetSkin(skin - 1);
			
			pigeon.FlyIn();
		}

		public void SetHatchedPigeonBehavior(Pigeon pigeon)
		{
			// Hatched pigeons get the level's base speed and temper with no random variance.
			pigeon.SetBehavior(_currentLevelData.PigeonSpeed, _currentLevelData.PigeonTemper);
		}
	}
}
