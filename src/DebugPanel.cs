/*
 * Debug overlay with a toggleable panel and an ads on/off switch. It removes itself when a game
 * configuration exists with debug mode off. It also removes the ads button when no ad manager
 * instance exists; otherwise the button flips the manager's Deliver flag and keeps its label in
 * step.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Game.Scripts.Entities;
using Assets.Scripts.UI;

public class DebugPanel : MonoBehaviour
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Button _toggleButton;
    [SerializeField] private Button _adsButton;
    [SerializeField] private TextAdapter _adsBtnText;

    private bool isOpened;


    void Start()
    {
        _toggleButton.onClick.AddListener(OnTogglePanel);

        // The panel survives when no GameConfiguration instance exists at all; only an explicit
        // non-debug configuration removes it.
        if (GameConfiguration.instance != null && !GameConfiguration.DebugMode)
            Destroy(gameObject);
        if (IronSourceManager.instance == null)
            Destroy(_adsButton.gameObject);
        else
        {
            _adsButton.onClick.AddListener(OnToggleAds);
            _adsBtnText.text = IronSourceManager.instance.Deliver ? "Ads On" : "Ads Off";
        }
    }

    private void OnToggleAds()
    {
        // The label is derived from the new value, so the text and the manager's flag stay in
        // agreement.
        bool deliver = !IronSourceManager.instance.Deliver;
        IronSourceManager.instance.Deliver = deliver;
        _adsBtnText.text = deliver ? "Ads On" : "Ads Off";
    }

    private void OnTogglePanel()
    {
        isOpened = !isOpened;
        _panel.SetActive(isOpened);
    }

    void Update()
    {
    }
}
