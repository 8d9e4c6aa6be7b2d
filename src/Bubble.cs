/*
 * Singleton bubble indicator. While growing it scales up from 1 toward maxSize and copies its x
 * scale into BubbleSize. Other calls can stop it (scale to zero), pause it, flash it red on a
 * collision, show an explosion flash at 1.2 times BubbleSize, or fix it at a tutorial size. Awake
 * sets instance, so the last bubble awakened wins.
 */
using Assets.Game.Scripts.Entities;
using UnityEngine;
using UnityEngine.UI;

public class Bubble : MonoBehaviour
{
    [SerializeField] private SpriteRenderer indicator;
    [SerializeField] private Image inflateTimer;
    [SerializeField] private SpriteRenderer explosionIndicator;
    [HideInInspector] public float BubbleSize;
    [SerializeField] private float maxSize = 14f;

    [SerializeField] private float growthSpeed = 3f;
    [SerializeField] private Color _bubbleColor = Color.green;
    [SerializeField] private Color _bubbleBadColor = Color.red;

    public static Bubble instance;

    private bool isGrowing;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        indicator.color = _bubbleColor;
    }

    public void StartGrowBubble()
    {
        // A bubble already past maxSize does not grow; like Update, the check reads the x scale.
        if (indicator.transform.localScale.x > maxSize)
        {
            isGrowing = false;
            return;
        }
        // A call while already growing leaves the current size alone; only a fresh start resets it
        // to scale 1.
        if (isGrowing)
            return;

        indicator.transform.localScale = Vector3.one;
        isGrowing = true;
    }

    public void StopGrow()
    {
        indicator.transform.localScale = Vector3.zero;
        indicator.color = _bubbleColor;
        isGrowing = false;
    }

    public void PauseGrow()
    {
        isGrowing = false;
    }
    
    public void BubbleCollided()
    {
        // A collision empties the inflate timer and stops growth without shrinking the bubble.
        UpdateInflateTimer(0f);

        isGrowing = false;
        var color = _bubbleBadColor;
        indicator.color = color;
        
        // Flickers the red colour's alpha between 1 and 0 in 0.04 s ping-pong steps.
        LeanTween.value(gameObject, 1f, 0f, 0.04f).setLoopCount(9).setOnUpdate((val) =>
        {
            color.a = val;
            indicator.color = color;
        }).setLoopPingPong();
    }

    public void UpdateInflateTimer(float v)
    {
        inflateTimer.fillAmount = v;
    }

    public void Explode()
    {
        // BubbleSize 10 gives an explosion flash of scale 12, which fades to clear and then
        // collapses to zero.
        explosionIndicator.transform.localScale = Vector3.one * BubbleSize * 1.2f;
        explosionIndicator.color = Color.white;
        LeanTween.color(explosionIndicator.gameObject, Color.clear, 1f)
            .setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
            {
                explosionIndicator.transform.localScale = Vector3.zero;
            });

        // Only BubbleSize is cleared; the indicator keeps its current scale.
        BubbleSize = 0f;
    }
    public void SetTutorialSize()
    {
        isGrowing = false;
        // 15 is above the default maxSize of 14, so StartGrowBubble will not restart growth from
        // this size.
        indicator.transform.localScale = Vector3.one * 15f;
        BubbleSize = indicator.transform.localScale.x;
    }
    private void Update()
    {
        if (!isGrowing)
            return;

        // Growth can overshoot maxSize by one frame's step. At growthSpeed 3, going from 1 to 14
        // takes about 4.3 s.
        if (indicator.transform.localScale.x < maxSize)
        {
            indicator.transform.localScale += Vector3.one * Time.deltaTime * growthSpeed;
            BubbleSize = indicator.transform.localScale.x;
        }

    }
}
