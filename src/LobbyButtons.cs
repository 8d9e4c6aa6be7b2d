/*
 * Lobby sound toggle and rate button. The sound state is 0 or 1, loaded from PlayerPrefs (default
 * on) and written back on every change. That same value sets the global listener volume and
 * indexes the button sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbyButtons : MonoBehaviour
{
    [SerializeField] private Sprite[] _soundBtnStates;
    [SerializeField] private Image _buttonImage;
    [SerializeField] private string _facebookPageURL;
    [SerializeField] private Button _rateUsButton;
    [SerializeField] private Button _noAdsButton;

    private int _sound = 1;

    private void Start()
    {
        // Applying at startup restores both the volume and the icon from the saved setting.
        _sound = PlayerPrefs.GetInt("SoundSettings", 1);
        ApplySoundChange();
            
        _rateUsButton.onClick.AddListener(OnRateUs);
    }

    private void OnRateUs()
    {
        Application.OpenURL(_facebookPageURL);
    }

    public void ToggleSound()
    {
        if (_sound == 0)
            _sound = 1;
        else
            _sound = 0;
        ApplySoundChange();
    }

    private void ApplySoundChange()
    {
        AudioListener.volume = _sound;
        PlayerPrefs.SetInt("SoundSettings", _sound);
        // Index 0 is the muted sprite and 1 the sound-on sprite, so the array needs at least two
        // entries.
        _buttonImage.sprite = _soundBtnStates[_sound];
    }
}
