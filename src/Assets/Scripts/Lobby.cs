/*
 * Shows or hides the lobby's button group and raises ShowTutorial for listeners; Awake records the
 * instance that other scripts call.
 */
using System;
using UnityEngine;

public class Lobby : MonoBehaviour
{
    public static Lobby instance;

    public static event Action ShowTutorial;

    [SerializeField] private GameObject _lobbyButtons;

    private void Awake()
    {
        instance = this;
    }

    public void UpdateLobbyButtons(bool show)
    {
        _lobbyButtons.SetActive(show);
    }

    // Wired to the lobby's tutorial button.
    public void OnClickedTutorial()
    {
        // SafeInvoke skips the call when nothing has subscribed.
        ShowTutorial.SafeInvoke();
    }
}
