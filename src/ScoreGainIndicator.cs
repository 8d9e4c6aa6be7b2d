/*
 * Pops up a score or level label in one of two modes chosen in the inspector. Fish mode listens to
 * static GameLogic events: it shows the score for a match or cleared fish and follows that fish in
 * screen space while the text blinks through a colour list. LevelUp mode listens to the spawner's
 * LevelCompleted event, shows the next level number and plays an optional animation. TurnOff hides
 * the text and disables the component, and each event handler re-enables it, so Update runs only
 * while something is on display.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Game.Scripts.Entities;
using Assets.Game.Scripts.Logic;
using Assets.Scripts.UI;
using UnityEngine;

public class ScoreGainIndicator : MonoBehaviour
{
    [SerializeField] private TextAdapter _text;
    [SerializeField] private float _blinkDuration = 0.2f;
    [SerializeField] private int _blinkAmount = 6;
    [SerializeField] private Color[] _blinkColors = new Color[] {Color.white, Color.yellow};
    [SerializeField] private Vector3 _followDelta = new Vector3(0, 20);
    [SerializeField] private BlinkType blinkType;
    [SerializeField] private Animation animation;


    private Transform _followTarget;
    
    private enum BlinkType
    {
        Fish,
        LevelUp
    }

    private void Awake()
    {
        if (animation != null)
        {
            // Held disabled until a level-up display enables and plays it.
            animation.enabled = false;
        }
    }

    void Start()
    {
        // Starts hidden and with Update off until the first event arrives.
        TurnOff();

        if (blinkType == BlinkType.Fish)
        {
            GameLogic.CaughtFishMatch += OnCaughtFishMatch;
            GameLogic.FishCleared += OnFishCleared;
        }
        else
        {
            PigeonSpawner.instance.LevelCompleted += OnLevelUp;
        }
    }

    private void OnDestroy()
    {
        if (blinkType == BlinkType.Fish)
        {
            GameLogic.CaughtFishMatch -= OnCaughtFishMatch;
            GameLogic.FishCleared -= OnFishCleared;
        }
        else if (PigeonSpawner.instance != null)
        {
            PigeonSpawner.instance.LevelCompleted -= OnLevelUp;
        }

        if (FishSpawner.instance == null)
            return;
    }

    private void OnCaughtFishMatch(Fish[] fish)
    {
        // Anchors the label to the largest fish in the match. The call expects at least one fish,
        // since First throws on an empty sequence.
        var biggest = fish.OrderByDescending(f => f.Size).First();
        int score = ScoreLogic.GetScoreFromMatch(fish.Length);
        _followTarget = biggest.transform;
        // A new match stops any blink still running before showing its own score.
        StopAllCoroutines();
        StartCoroutine(DisplayScore(score));
        enabled = true;
    }

    private void OnFishCleared(Fish fish)
    {
        int score = ScoreLogic.GetScoreFromClearedFish(fish.Size);
        _followTarget = fish.transform;
        StopAllCoroutines();
        StartCoroutine(DisplayScore(score));
        enabled = true;
    }

    private void OnLevelUp(int level)
    {
        enabled = true;
        // LevelCompleted passes the finished level, so completing 4 displays "Level 5".
        level++;
        StartCoroutine(DisplayScore(level));
        _followTarget = null;
    }

    void Update()
    {
        // Level-up labels stay where they were placed and never follow a target.
        if (blinkType == BlinkType.LevelUp)
            return;

        if (_followTarget == null)
        {
            // Stops following once the fish is gone, hiding the label even while its blink
            // coroutine is still running.
            TurnOff();
            return;
        }

        // Converts the fish's world position to screen pixels and offsets it by _followDelta, 20
        // pixels up by default.
        transform.position = Camera.main.WorldToScreenPoint(_followTarget.position) + _followDelta;
    }

    private void TurnOff()
    {
        _text.gameObject.SetActive(false);
        enabled = false;
        _followTarget = null;
    }

    IEnumerator DisplayScore(int score)
    {
        _text.gameObject.SetActive(true);

        if (blinkType == BlinkType.Fish)
        {
            _text.text = score.ToString("N0");
            int blinkIndex = 0;
            while (blinkIndex < _blinkAmount)
            {
                // Cycles the colours by index. With the defaults, six blinks of 0.2 s alternate
                // white and yellow for 1.2 s in total.
                _text.color = _blinkColors[blinkIndex % _blinkColors.Length];
                yield return new WaitForSeconds(_blinkDuration);
                blinkIndex++;
            }
        }
        else if (blinkType == BlinkType.LevelUp)
        {
            _text.text = "Level " + score.ToString("N0");
            if (animation != null)
            {
                animation.enabled = true;
                animation.Play();
                // Waits out the clip's full length before hiding; this needs a clip assigned on
                // the Animation component.
                yield return new WaitForSeconds(animation.clip.length);
                _text.gameObject.SetActive(false);
            }
        }

        _text.gameObject.SetActive(false);
        TurnOff();
    }
}
