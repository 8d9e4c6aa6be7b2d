/*
 * Drives the level HUD from the pigeon spawner's events. A level change updates the boss track,
 * the current and next level labels and the stored requirement, clears the progress bar and
 * flashes a notifier. Progress events then fill the bar as a share of that requirement. Every
 * tenth level is treated as a boss level throughout.
 */
using System.Collections;
using Assets.Game.Scripts.Entities;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

public class LevelIndicator : MonoSingleton<LevelIndicator>
{
    [SerializeField] private TextAdapter _levelText;
    [SerializeField] private TextAdapter _nextLevelText;
    [SerializeField] private Image _progressBar;
    [SerializeField] private Image _bossProgressBar;
    [SerializeField] private Image _bossAvatar;
    [SerializeField] private Sprite[] _bossAvatars;

    [SerializeField] private TextAdapter _levelNotifierText;
    [SerializeField] private Animator _bossAnimator;

    private int requirement;
    private int currentStatus;

    
    /// <summary>
    /// Subscriptions here are mirrored by the removals in InternalOnDestroy.
    /// </summary>
    protected override void InternalInit()
    {
        PigeonSpawner.instance.LevelChanged += LevelChanged;
        PigeonSpawner.instance.LevelProgression += LevelProgressed;
    }

    private void LevelChanged(int i, int req)
    {
        SetBossLevelIndicator(i);
        
        _levelText.text = LevelName(i);
        _nextLevelText.text = LevelName(i + 1);
        requirement = req;
        
        ResetProgressBar();

        ShowLevelText(i);
    }

    private void SetBossLevelIndicator(int level)
    {
        // Shows the position within the current block of ten: level 7 fills 0.7, while level 10
        // shows 0 and triggers the shake instead.
        _bossProgressBar.fillAmount = (level % 10) / 10f;

        // Levels 1–10 use avatar 0, 11–20 use avatar 1, and so on. After five blocks it wraps, so
        // level 51 uses avatar 0 again, which needs at least five sprites.
        int avatarIndex = (level - 1) / 10 % 5;
        _bossAvatar.sprite = _bossAvatars[avatarIndex];

        if (level % 10 == 0)
        {
            _bossAnimator.SetTrigger("Shake");
        }
    }

    /// <summary>
    /// Multiples of ten display as "Boss", so at level 9 the next-level label reads Boss.
    /// </summary>
    private string LevelName(int level)
    {
        string name = level.ToString();
        if (level % 10 == 0)
        {
            name = "Boss";
        }

        return name;
    }

    private void ShowLevelText(int level)
    {
        Color color = _levelNotifierText.color;
        // Alpha is forced to zero first so the fade-in always starts from invisible.
        color.a = 0;
        _levelNotifierText.color = color;
        if (level % 10 != 0)
            _levelNotifierText.text = "Level " + level.ToString("N0");
        else
            _levelNotifierText.text = "Boss Fight!";
        
        GenericAnimations.FadeText(_levelNotifierText, 1f, 0.5f);
        // The notifier stays up for 1.6 seconds before the fade-out begins.
        StartCoroutine(DelayedLevelNotifierHide());
    }

    private IEnumerator DelayedLevelNotifierHide()
    {
        yield return new WaitForSeconds(1.6f);
        GenericAnimations.FadeText(_levelNotifierText, 0f, 0.5f);
    }
    
    private void LevelProgressed(int i)
    {
        currentStatus = i;
        UpdateProgressBar();
    }

    private void UpdateProgressBar()
    {
        // Float division gives a fraction. For example, 3 of a requirement of 12 fills 0.25.
        _progressBar.fillAmount = (float)currentStatus / requirement;
    }

    private void ResetProgressBar()
    {
        _progressBar.fillAmount = 0;
    }

    protected override void InternalOnDestroy()
    {
        if (PigeonSpawner.instance != null)
        {
            PigeonSpawner.instance.LevelChanged -= LevelChanged;
            PigeonSpawner.instance.LevelProgression -= LevelProgressed;
        }
    }
    

}
