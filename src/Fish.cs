/*
 * Moves one 2D sprite fish forward along its right axis. On a timer it turns by a random angle,
 * and it spins away while an occasional circle cast ahead finds a Rock or Corner collider. Rocks
 * use the same component but skip all movement and belong to RockGroup. Each frame Update checks
 * the bounds first and raises OutOfBounds for the spawner to wrap the fish, then moves it and may
 * schedule a turn. Combining slides one fish onto another, adds its Size to the other and destroys
 * it. FadeOut either fades the fish or blinks and then fades it.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Assets.Game.Scripts.Logic;
using Assets.Scripts.Utils;
using Assets.Core.HyperEngine.Scripts.Engine.Config;

public class Fish : MonoBehaviour
{
    /// <summary>
    /// Groups that have no colour; coloured groups are indices from 0 upward.
    /// </summary>
    public const int BadFishGroup = -1;
    public const int RockGroup = -2;
    /// <summary>
    /// How many scaled forward lengths behind the fish the bounds test looks.
    /// </summary>
    const float Buffer = 1.4f;

    [SerializeField] private float _baseSpeed = 5f;

    [SerializeField] private float _changeDirectionMinTime = .5f;

    [SerializeField] private float _changeDirectionMaxTime = 2f;

    [SerializeField] private float _rotationSpeed = 90;

    [SerializeField] private float _maxRotationDegrees = 45;

    [SerializeField] private float _combineDuration = .5f;

    [SerializeField] private float _sizeIncreasePerMatch = .05f;

    
    /// <summary>
    /// Stays at MaxValue until Start schedules the first turn, so rocks never turn.
    /// </summary>
    private float _nextDirectionChangeTime = float.MaxValue;

    private Vector3 _forward, _aspiredForward;

    private SpriteRenderer _spriteRenderer;

    private Vector3 _originalScale;

    public bool isRock = false;

    public int Group { get; private set; }
    public event Action<Fish> OutOfBounds;

    public int Size { get; private set; } = 1;

    private Vector3 _forcedRotation = Vector3.zero;
    
    /// <summary>
    /// The target slides onto this fish, and this fish survives and grows.
    /// </summary>
    public void CombineFish(Fish target)
    {
        StartCoroutine(target.MoveTo(this));
    }

    /// <summary>
    /// Runs on the surviving fish's coroutine host, so destroying this fish at the end does not cut
    /// the routine short. It lerps toward the other fish's current position, following it while the
    /// other fish keeps swimming.
    /// </summary>
    private IEnumerator MoveTo(Fish fish)
    {
        var startingPosition = transform.position;

        yield return FastTween.Tween(0, 1, _combineDuration,
            (p) => { transform.position = Vector3.Lerp(startingPosition, fish.transform.position, p); },
            TweenEases.EaseType.EaseInOutExpo);

        fish.FishCombined(this);
        Destroy(gameObject);
    }

    /// <summary>
    /// Size 3 with 0.05 per match gives 1.1 × the original scale.
    /// </summary>
    private void FishCombined(Fish fish)
    {
        Size += fish.Size;
        transform.localScale = _originalScale * (1 + (Size - 1) * _sizeIncreasePerMatch);
    }

    /// <summary>
    /// Multiplies speed, turn angle and turn rate by the config multiplier and divides the turn
    /// waits by it; a multiplier of 2 doubles the speed and halves the time between turns. The
    /// sprite is replaced only when one is given.
    /// </summary>
    public void Bind(int group, Sprite sprite = null)
    {
        Group = group;
        if (sprite != null)
        {
            _spriteRenderer.sprite = sprite;
        }
        var cf = ConfigManager.GetLoadedConfig<FishGameConfig>();
        var mult = (group == BadFishGroup) ? cf.BadFishSpeedMultiplier : cf.GoodFishSpeedMultiplier;
        _baseSpeed *= mult;
        _maxRotationDegrees *= mult;
        _changeDirectionMaxTime *= 1/mult;
        _changeDirectionMinTime *= 1/mult;
        _rotationSpeed *= mult;
    }

    private void Awake()
    {
        if (!isRock)
        {
            _originalScale = transform.localScale;
        }
        else
        {
            Group = RockGroup;
        }
        _spriteRenderer = GetComponent<SpriteRenderer>();
        // Every fish and rock fades in from transparent over one second.
        StartCoroutine(FadeCor(0, 1));
    }

    private void Start()
    {
        if (isRock)
        {
            return;
        }
        // Start runs after the spawner has set the rotation, so the first heading is the spawned
        // one.
        _forward = transform.right;
        SetNextDirectionChangeTime();
    }
    
    private void CheckBounds()
    {
        // OutOfBounds is raised only when both the point 1.4 scaled forwards behind and the point
        // 1.2 ahead lie outside the camera rect.
        if (MonoSingleton<FishSpawner>.instance.WorldBounds.Contains(transform.position - GetScaledForward()*Buffer)
            || MonoSingleton<FishSpawner>.instance.WorldBounds.Contains(transform.position + GetScaledForward()*1.2f) )
        {
            
            return;
        }
        OutOfBounds.SafeInvoke(this);
    }

    public Vector3 GetScaledForward()
    {
        // Scaling by size gives larger fish proportionally larger margins.
        return _forward * transform.localScale.x;
    }

    private void OnDestroy()
    {
        OutOfBounds = null;
    }

    private void SetNextDirectionChangeTime()
    {
        _nextDirectionChangeTime = Time.time + UnityEngine.Random.Range(_changeDirectionMinTime, _changeDirectionMaxTime);
    }

    private void Update()
    {
        if (isRock)
        {
            return;
        }

        CheckBounds();
        
        MoveForward();

        TryChooseRotationTarget();
    }

    void TryChooseRotationTarget()
    {
        if (Time.time < _nextDirectionChangeTime)
        {
            return;
        }

        // With a maximum of 45 the turn falls between −45° and 45°.
        var rotation = UnityEngine.Random.Range(-_maxRotationDegrees, _maxRotationDegrees);
        StartCoroutine(RotateTo(rotation));
        SetNextDirectionChangeTime();

    }

    private IEnumerator RotateTo(float rotationAmount, float speedMultiplier = 1)
    {
        var startingRotation = transform.eulerAngles.z;
        // The duration is |angle| / rate, so 45° at 90°/s takes 0.5 s; _forward follows every
        // tween step.
        yield return FastTween.Tween(startingRotation, startingRotation + rotationAmount,
            Mathf.Abs(rotationAmount / (_rotationSpeed * speedMultiplier)),
            (r) =>
            {
                var v = transform.eulerAngles;
                v.z = r;
                transform.eulerAngles = v;
                _forward = transform.right;
            }, TweenEases.EaseType.EaseInOutExpo);
    }

    private void MoveForward()
    {
        var scorrimento = _forward * Time.deltaTime * _baseSpeed;
        var raycastOffset = _forward * 1.5f;
        var size = transform.localScale.x;
        var raro = UnityEngine.Random.Range(0.00f, 1.00f);
        // Roughly one frame in ten runs a radius-2 cast from 1.5 scaled units ahead. A hit sets a
        // spin of 300 × deltaTime degrees per frame, which stays until a later cast finds nothing.
        if (raro < 0.1f)
        {
            var ray = Physics2D.CircleCastAll(transform.position + raycastOffset * size, 2,
                raycastOffset);
            if (ray != null && ray.Any(r => r.collider.tag == "Rock" || r.collider.tag == "Corner"))
            {
                _forcedRotation = transform.eulerAngles;
                _forcedRotation.z = 300*Time.deltaTime;
            }
            else
            {
                _forcedRotation.z = 0;
            }
        }

        _forward = transform.right;
        transform.eulerAngles += _forcedRotation;
        // Uses the heading from before the refresh above.
        transform.position += scorrimento;
    }

    public void FadeOut()
    {
        // Unity's destroyed-object check: a destroyed fish returns early.
        if (this == null)
        {
            return;
        }
        if (Group == BadFishGroup || isRock)
        {
            StartCoroutine(FadeCor(1, 0, 0.3f));
        }
        else
        {
            StartCoroutine(FishBlink());
            // Good fish are reported to GameLogic at once, while their blink still runs.
            GameLogic.FishClearing(this);
        }
    }

    IEnumerator FishBlink()
    {
        // Ten 0.1 s steps alternate the base colour and white, giving five blinks over one second
        // before a 0.3 s fade.
        const int _blinkAmount = 10;
        const float _blinkDuration = 0.1f;
        var baseColor = _spriteRenderer.material.color;
        var _blinkColors = new[] { baseColor, Color.white };
        for (int blinkIndex = 0; blinkIndex < _blinkAmount; blinkIndex++)
        {
            _spriteRenderer.material.color = (_blinkColors[blinkIndex % _blinkColors.Length]);
            yield return new WaitForSeconds(_blinkDuration);
        }
        StartCoroutine(FadeCor(1, 0, 0.3f));
    }

    IEnumerator FadeCor(float from, float to, float duration = 1)
    {
        // The RGB channels are captured once, and only alpha is tweened.
        var color = _spriteRenderer.color;
        yield return FastTween.Tween(from, to, duration, (a) =>
        {
            color.a = a;
            _spriteRenderer.color = color;
        }, TweenEases.EaseType.EaseInOutExpo);
    }
}
