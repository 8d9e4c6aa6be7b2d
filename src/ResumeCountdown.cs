/*
 * Freezes the game with a 3-2-1 countdown when the app comes back from a pause, unless the game
 * over screen is showing. Afterwards it eases the time scale back from 0 to 1 over a second.
 */
using System.Collections;
using UnityEngine;
using Assets.Scripts.UI;

public class ResumeCountdown : MonoBehaviour
{
    [SerializeField] private TextAdapter _countdownText;
    [SerializeField] private Assets.Game.Scripts.Logic.GameOverScreen _gameOverScreen;
    
    private bool isPaused;
    private bool isCounting;

    private bool _hasFocus = true;
    
    void OnApplicationPause(bool pauseStatus) 
    {
    	// isPaused still holds the previous state here, so this matches only a true
    	// pause-to-resume transition; it is updated afterwards.
    	if(isPaused && !pauseStatus && !_gameOverScreen.isActiveAndEnabled)
		{
			StartCountdown();
		}
    	isPaused = pauseStatus;
    }

    public void StartCountdown()
    {
        // The guard keeps a second resume from restarting a countdown already in progress.
        if (isCounting)
            return;

        isCounting = true;
        // A time scale of zero freezes gameplay, so every wait and tween below has to run
        // independently of time scale.
        Time.timeScale = 0f;
        StopAllCoroutines();
        StartCoroutine(CountdownCor());
    }

    IEnumerator CountdownCor()
    {
        _countdownText.text = "3";
        _countdownText.gameObject.SetActive(true);
        Animate();
        yield return new WaitForSecondsRealTime(1f);
        _countdownText.text = "2";
        Animate();
        yield return new WaitForSecondsRealTime(1f);
        _countdownText.text = "1";
        Animate();
        yield return new WaitForSecondsRealTime(1f);
        _countdownText.gameObject.SetActive(false);
        
        LeanTween.cancel(gameObject);
        // setIgnoreTimeScale is required here, since otherwise the tween would never advance at a
        // time scale of 0.
        LeanTween.value(gameObject, 0f, 1f, 1f).setEase(LeanTweenType.easeInOutSine)
            .setOnUpdate(val => Time.timeScale = val).setIgnoreTimeScale(true); ;
        // Cleared right away, while the time scale is still ramping, so a new pause during the
        // ramp can start another countdown.
        isCounting = false;
    }

    private void Animate()
    {
        _countdownText.transform.localScale = Vector3.one * 1.3f;
        LeanTween.scale(_countdownText.gameObject, Vector3.one, 0.3f)
            .setEase(LeanTweenType.easeOutElastic).setIgnoreTimeScale(true);
    }
}
