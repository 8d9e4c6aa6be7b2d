using UnityEngine;
using UnityEngine.SceneManagement;

namespace Jell.Shared
{
    // The persistent shell: it outlives scene loads and loads the game's sub-scenes.
    public class SharedUi : MonoBehaviour
    {
        public static SharedUi instance;

        [SerializeField] private GameObject _backButton;

        private int _gameSceneIndex;

        public bool ShowBackButtonInGame
        {
            get { return _backButton.activeSelf; }
            set { _backButton.SetActive(value); }
        }

        private void Awake()
        {
            // Loading the shell's scene again makes a copy, which removes itself.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void LoadSubScene(int index)
        {
            _gameSceneIndex = index;
            SceneManager.LoadScene(index);
        }

        public void ReloadGameScene()
        {
            SceneManager.LoadScene(_gameSceneIndex);
        }

        public void HideLobbyButtons()
        {
            Lobby.instance.UpdateLobbyButtons(false);
        }
    }
}
