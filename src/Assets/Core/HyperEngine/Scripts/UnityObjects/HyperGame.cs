using Assets.Core.HyperEngine.Scripts.Engine.Config;
using Assets.Scripts.Managers;

namespace Assets.Core.HyperEngine.Scripts.UnityObjects
{
    // A game's score and saved progress. TData names the game's data type; nothing reads it.
    public abstract class HyperGame<TData, TConfig> : HyperBehaviour<TConfig> where TConfig : BaseGameConfiguration
    {
        private int _score;

        protected PlayerProgression Progression { get; private set; }

        public int FinalScore => _score;

        protected override void OnHyperAwake()
        {
            Progression = PlayerProgression.LoadPlayerProgress();
        }

        protected override void OnHyperDestroy()
        {
        }

        protected void SetScore(int score)
        {
            _score = score;
            OnHyperScoreChanged(_score);
        }

        protected void IncreaseScore(int amount)
        {
            SetScore(_score + amount);
        }

        // Adds to the saved currency as it is now, since other objects may have saved since
        // this one loaded.
        protected void AddToCurrency(int amount)
        {
            Progression = PlayerProgression.LoadPlayerProgress();
            Progression.Currency += amount;
            PlayerProgression.SavePlayerProgress(Progression);
        }

        protected virtual void OnHyperScoreChanged(int newScore)
        {
            if (newScore <= Progression.HighScore) return;
            Progression.HighScore = newScore;
            PlayerProgression.SavePlayerProgress(Progression);
            OnHyperHighScoreRecord(newScore);
        }

        protected abstract void OnHyperHighScoreRecord(int newHighScore);
    }
}
