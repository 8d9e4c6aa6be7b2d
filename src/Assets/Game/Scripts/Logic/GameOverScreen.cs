/*
 * Shows the final and best scores, then activates this panel. Its two button handlers go through
 * the shared UI singleton, either reloading the game scene or loading sub-scene 0.
 */
using Assets.Scripts.UI;
using Jell.Shared;
using UnityEngine;

namespace Assets.Game.Scripts.Logic
{
    public class GameOverScreen : MonoBehaviour
    {
        [SerializeField] private TextAdapter _scoreText;
        [SerializeField] private TextAdapter _highScoreText;
        
        public void Show(int score, int highScore)
        {
            // N0 adds group separators and drops decimals, so 12345 shows as 12,345 under an
            // English culture.
            _scoreText.text = score.ToString("N0");
            _highScoreText.text = highScore.ToString("N0");
            gameObject.SetActive(true);
        }

        public void OnClickedPlayAgain()
        {
            SharedUi.instance.ReloadGameScene();
        }
        
        public void OnClickedBackToLobby()
        {
            SharedUi.instance.LoadSubScene(0);
        }
    }
}
