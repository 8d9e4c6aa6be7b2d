/*
 * Offers a rewarded video to keep playing, with a countdown bar that ends in game over when it
 * runs out. Both outcomes leave through the static Continue event: true when the video completes,
 * false on skip, an incomplete video or timeout. While enabled, the video button pulses in a
 * ping-pong tween, and the timer restarts each time the screen is enabled.
 */
using System;
using Assets.Scripts.UI;
using Jell.Shared;
using UnityEngine;
using UnityEngine.UI;

public class ContinueScreen : MonoBehaviour
{
    public static event Action<bool> Continue;
    public static event Action PressedRV;
    
    [SerializeField] private Button RVButton;
    [SerializeField] private Button SkipButton;
    [SerializeField] private TextAdapter _scoreText;
    [SerializeField] private Image fillBack;
    [SerializeField] private Image fillFront;
    
    public bool Squeeze = true;

    /// <summary>
    /// Seconds the player has to decide before Update treats the offer as skipped.
    /// </summary>
    public float Cooldown = 4f;
    private float _startTime;
   
    private void Start()
    {
        RVButton.onClick.AddListener(OnRvClicked);
        SkipButton.onClick.AddListener(OnSkip);
        SharedUi.instance.HideLobbyButtons();
    }

    private void OnSkip()
    {
        GameOver();
    }

    public void Show(int score)
    {
        _scoreText.text = score.ToString("N0");
        gameObject.SetActive(true);
    }

    private void AnimateRVButton()
    {
        RVButton.transform.localScale = Vector3.one;
        if (Squeeze)
        {
            LeanTween.scale(RVButton.gameObject, new Vector3(0.85f, 1.2f, 1f), 0.5f)
                .setEase(LeanTweenType.easeInOutSine)
                .setLoopPingPong();
        }
        else
        {
            LeanTween.scale(RVButton.gameObject, new Vector3(1.2f, 1.2f, 1f), 0.5f)
                .setEase(LeanTweenType.easeInOutSine)
                .setLoopPingPong();
        }
    }

    private void OnEnable()
    {
        // Timing is measured from enable, so each showing of the screen gets a full Cooldown.
        _startTime = Time.time;
        AnimateRVButton();
    }

    private void OnDisable()
    {
        // Stops the looping button tween so it does not keep running on a hidden object.
        LeanTween.cancel(RVButton.gameObject);
    }

    public void OnRvClicked()
    {
        IronSourceManager.instance.ShowRV(RVCompleted);
        // Raised as soon as the video is requested, before its result arrives through RVCompleted.
        PressedRV.SafeInvoke(true);
    }

    public void RVCompleted(bool completed)
    {
        if (completed)
            Continue(true);
        else
            GameOver();
    }

    private void GameOver()
    {
        Continue.SafeInvoke(false, true);
    }

    private void Update()
    {
        // Fraction of the cooldown used. With Cooldown 4 and 1 second elapsed, t is 0.25, so the
        // front bar shows 0.75 and the back bar 0.757.
        float t = (Time.time - _startTime) / Cooldown;
        if (t >= 1f)
        {
            GameOver();
            return;
        }

        fillFront.fillAmount = 1f - t;
        if (fillBack != null)
            fillBack.fillAmount = fillFront.fillAmount + 0.007f;
    }
}
