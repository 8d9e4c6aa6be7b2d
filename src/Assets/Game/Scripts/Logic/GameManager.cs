/*
 * Runs one round of the pigeon game. On start it records the saved level, zeroes the score, shows
 * the mini tutorial or starts the pigeon spawner, and subscribes to player, spawner,
 * continue-screen and lobby events. Caught pigeons become score plus a pop-up notice. A newly
 * completed level is saved to progression, followed by a delayed "Well Done!" notice and, when the
 * completed level is 2 or higher, a delayed interstitial. A player death leads, after a short
 * wait, to a one-time continue offer or to the game over screen. OnHyperDestroy removes the Start
 * subscriptions, the spawner's only while it still exists.
 */
using System.Collections;
using Assets.Core.HyperEngine.Scripts.UnityObjects;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Entities;
using Assets.Game.Scripts.Gameplay;
using Assets.Game.Scripts.Logic;
using Assets.Game.Scripts.UI;
using Assets.Scripts.Managers;
using Assets.Scripts.UI;
using Jell.Shared;
using UnityEngine;

namespace Assets.Game.Scripts.Logic
{
    public class GameManager : HyperGame<FishGameData, FishGameConfig>
    {

        [SerializeField] private TextAdapter _scoresText;
        [SerializeField] private GameOverScreen _gameOverScreen;
        [SerializeField] private ParticleSystem _levelUpParticles = null;
        [SerializeField] private GameObject _miniTutorial;
        [SerializeField] private TextAdapter _scoreNotifier;
        [SerializeField] private TextAdapter _levelUpNotifier;
        [SerializeField] private PigeonSpawner _pigeonSpawner;
        [SerializeField] private HitScaler _scoreUpdateScaler;
        [SerializeField] private ContinueScreen _continueScreen = null;


        /// <summary>
        /// Set once the player takes the continue offer; it blocks a second offer in DelayedEndGame
        /// and skips the interstitial in GameOver.
        /// </summary>
        private bool _didContinue;
        private Coroutine _hideScoreRoutine;
        private Coroutine _hideLevelUpRoutine;

        /// <summary>
        /// Static copy of the level that progression held when this manager started.
        /// </summary>
        public static int SavedLevel;

        private void Start()
        {
            SavedLevel = Progression.Level;
            SetScore(0);

            // The spawner is only initialized here once the tutorial is done; otherwise
            // TutorialFinished initializes it.
            if (!Progression.DidTurorial)
            {
                _miniTutorial.SetActive(true);
            }
            else
            {
                PigeonSpawner.instance.Init();
            }

            Player.instance.Died += EndGame;
            Player.instance.CaughtPigeons += OnCaughtPigeons;
            PigeonSpawner.instance.LevelCompleted += OnLevelCompleted;
            ContinueScreen.Continue += OnContinue;
            ContinueScreen.PressedRV += PlayerContinued;
            _scoreNotifier.text = string.Empty;
            Lobby.ShowTutorial += ShowTutorial;
            SharedUi.instance.ShowBackButtonInGame = false;
        }

        public void ShowTutorial()
        {
            _miniTutorial.SetActive(true);
            // Every pigeon in the scene is destroyed and the spawner disabled, so the tutorial
            // plays on an empty field.
            var pigeons = FindObjectsOfType<Pigeon>();
            foreach (var pigeon in pigeons)
            {
                Destroy(pigeon.gameObject);
            }

            _pigeonSpawner.gameObject.SetActive(false);
        }
        public void TutorialFinished()
        {
            // The flag is saved before the spawner and player restart, so a later Start skips
            // straight to the spawner.
            Progression.DidTurorial = true;
            PlayerProgression.SavePlayerProgress(Progression);
            _miniTutorial.SetActive(false);
            Lobby.instance.UpdateLobbyButtons(true);
            _pigeonSpawner.gameObject.SetActive(true);
            _pigeonSpawner.Init();
            Bubble.instance.StopGrow();
            Player.instance.Init();
        }

        private void OnLevelCompleted(int level)
        {
            // Only a level beyond the saved one counts: with Progression.Level 3, completing level
            // 2 returns here, while completing level 3 raises it to 4.
            if (level + 1 <= Progression.Level) return;
            StartCoroutine(DelayedLevelUpNotification());

            if (level >= 2 && IronSourceManager.instance != null)
            {
                StartCoroutine(DelayedInterstitial());
            }

            // Progression is updated after the check above and saved at once.
            Progression.Level = level + 1;
            PlayerProgression.SavePlayerProgress(Progression);

            if (_levelUpParticles != null)
            {
                _levelUpParticles.Play();
            }

            AnalyticsManager.SendLevelUpEvent(Progression.Level);
        }

        IEnumerator DelayedInterstitial()
        {
            yield return new WaitForSeconds(2);
            IronSourceManager.instance.ShowInterstitial();
        }

        void OnApplicationFocus(bool hasFocus)
        {
            // Losing focus releases the finger, so a drag in progress does not stay held while the
            // app is in the background.
            if (!hasFocus)
                Player.instance.OnFingerUp();
        }

        protected override void OnHyperScoreChanged(int newScore)
        {
            base.OnHyperScoreChanged(newScore);
            // "N0" adds group separators in the current culture, e.g. 12345 shows as 12,345.
            _scoresText.text = newScore.ToString("N0");

            if (_scoreUpdateScaler != null)
            {
                _scoreUpdateScaler.Hit(newScore);
            }
        }

        void OnCaughtPigeons(Collider[] pigeons)
        {
            // Score grows with the square of the catch size: 3 pigeons give 90 points.
            var scoreAmount = ScoreLogic.GetScoreFromMatch(pigeons.Length);
            IncreaseScore(scoreAmount);
            NotifyScore(pigeons.Length, scoreAmount);
        }

        IEnumerator DelayedLevelUpNotification()
        {
            yield return new WaitForSeconds(1.5f);
            NotifyLevelUp();
        }

        void NotifyLevelUp()
        {
            // The color is taken from the score notifier with alpha forced to 1, so the notice
            // shows fully even if a fade left it transparent.
            var color = _scoreNotifier.color;
            color.a = 1;
            _levelUpNotifier.color = color;
            // Scale starts at zero; the first tween update replaces it with (0.8, 1.2), and the
            // elastic ease settles it at (1, 1) as val goes from 1 to 0.
            _levelUpNotifier.transform.localScale = Vector3.zero;
            _levelUpNotifier.text = "Well Done!";
            LeanTween.cancel(_levelUpNotifier.gameObject);
            LeanTween.value(_levelUpNotifier.gameObject, 1, 0, .5f)
                .setOnUpdate((val) =>
                {
                    _levelUpNotifier.transform.localScale = new Vector2(1 - val * .2f, 1 + val * .2f);
                })
                .setEase(LeanTweenType.easeOutElastic);

            // Stopping the older hide routine keeps it from fading a newer notice early.
            if (_hideLevelUpRoutine != null) StopCoroutine(_hideLevelUpRoutine);
            _hideLevelUpRoutine = StartCoroutine(HideScoreNotifier(_levelUpNotifier));
        }

        void NotifyScore(int amount, int score)
        {
            var color = _scoreNotifier.color;
            color.a = 1;
            _scoreNotifier.color = color;
            _scoreNotifier.transform.localScale = Vector3.zero;
            // Singular only for exactly one pigeon.
            var form = amount == 1 ? " Pigeon" : " Pigeons";
            _scoreNotifier.text = $"{amount}{form}\r\n{score.ToString("N0")}";
            LeanTween.cancel(_scoreNotifier.gameObject);
            LeanTween.value(_scoreNotifier.gameObject, 1, 0, .5f)
                .setOnUpdate((val) => 
                {
                    _scoreNotifier.transform.localScale = new Vector2(1 - val * .2f, 1 + val * .2f);
                })
                .setEase(LeanTweenType.easeOutElastic);

            // Same restart rule as the level-up notice, but with its own coroutine handle so the
            // two notices hide independently.
            if (_hideScoreRoutine != null) StopCoroutine(_hideScoreRoutine);
            _hideScoreRoutine = StartCoroutine(HideScoreNotifier(_scoreNotifier));
        }

        IEnumerator HideScoreNotifier(TextAdapter notifier)
        {
            yield return new WaitForSeconds(1);
            var color = notifier.color;
            // After a 1 second wait, any tween still running on the notifier is cancelled, then
            // alpha fades from 1 to 0 over 0.3 seconds.
            LeanTween.cancel(notifier.gameObject);
            LeanTween.value(notifier.gameObject, 1, 0, .3f).setOnUpdate((val) =>
            {
                color.a = val;
                notifier.color = color;
            }).setEase(LeanTweenType.easeInOutSine);
        }

        void EndGame()
        {
            // Lobby buttons are updated at once; the continue or game over decision waits 0.8
            // seconds.
            Lobby.instance.UpdateLobbyButtons(false);
            StartCoroutine(DelayedEndGame());
        }

        IEnumerator DelayedEndGame()
        {
            yield return new WaitForSeconds(.8f);
            // The continue offer needs an available rewarded video and is given only once per
            // round.
            if (IronSourceManager.IsRVAvailable && !_didContinue)
            {
                _continueScreen.Show(FinalScore);
            }
            else
            {
                GameOver();
            }
        }

        public void PlayerContinued()
        {
            _didContinue = true;
        }

        public void OnContinue(bool success)
        {
            print("On continue: " + success);

            if (success)
            {
                _continueScreen.gameObject.SetActive(false);
                // A successful continue hides both screens and re-initializes the player, so the
                // round resumes with the current score.
                _gameOverScreen.gameObject.SetActive(false);
                Player.instance.Init();
                _didContinue = true;
            }
            else
            {
                GameOver();
            }
        }

        void GameOver()
        {
            _continueScreen.gameObject.SetActive(false);
            // The game over screen gets the final score and the stored high score.
            _gameOverScreen.Show(FinalScore, Progression.HighScore);

            if (IronSourceManager.instance != null)
            {
                // The interstitial is skipped for a player who already took the continue offer.
                if (!_didContinue)
                {
                    IronSourceManager.instance.ShowInterstitial();
                }
            }
        }

        protected override void OnHyperHighScoreRecord(int newHighScore)
        {

        }

        protected override void OnHyperDestroy()
        {
            base.OnHyperDestroy();
            Player.instance.Died -= EndGame;
            Player.instance.CaughtPigeons -= OnCaughtPigeons;
            Lobby.ShowTutorial -= ShowTutorial;
            ContinueScreen.Continue -= OnContinue;
            ContinueScreen.PressedRV -= PlayerContinued;

            // The spawner's event is removed only if its instance still exists at this point.
            if (PigeonSpawner.instance != null)
            {
                PigeonSpawner.instance.LevelCompleted -= OnLevelCompleted;
            }
        }
    }
}
