/*
 * Runs one pigeon on a ground stage centred at the world origin: it arrives by a tweened flight
 * from high above or by hatching, then hops between random points until it escapes or flies away.
 * Landed starts DecisionMaking, which calls Stroll. StartStepping runs PerformStep, which hops
 * toward the destination and restarts itself until it is within one unit, and then
 * IdleTilNextDecision loops back to DecisionMaking. The IsFlying, IsJumping and IsEscaping flags
 * are shared by these coroutines, and each step checks them to cut the walk short. FlyOut, which
 * also runs 1–3 seconds after the player's Died event, hands control to Update, which steers the
 * bird upward until it is destroyed four seconds later.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Game.Scripts.Entities
{
    public class Pigeon : MonoBehaviour
    {
        /// <summary>
        /// Raised on landing half the time and on every idle pause; it is static, so one handler
        /// hears every pigeon.
        /// </summary>
        public static event Action RoamSound;

        [HideInInspector]
        public PigeonSkins Skinner;
        
        /// <summary>
        /// When set, Start picks one of skins 0 to 3 at random.
        /// </summary>
        [SerializeField] bool _randomSkin;
                
        [SerializeField] Transform _body;
        [SerializeField] AnimationCurve jumpCurve;
        [SerializeField] AnimationCurve squeezeCurve;
        [SerializeField] Animator _animator;
        [SerializeField] ParticleSystem _feathersParticles;
        
        [Range(1,20)]
        [SerializeField]
        float _flyOutSpeed = 1f;
        
        [Range(0f, 1f)]
        [SerializeField] float _temper = 1f;
        
        [Range(0f, 1f)]
        [SerializeField] float _speed = 1f;
        
        [Range(0.1f, 2)]
        [SerializeField] float _stepSize = 1.2f;

        /// <summary>
        /// Each hop squashes the body sideways and stretches it upward by this fraction; 0.15 gives
        /// a scale of (0.85, 1.15, 0.85).
        /// </summary>
        [SerializeField] float _squeezePercentage = .15f;

        /// <summary>
        /// Mean wait before a decision; DecisionMaking draws between half and one and a half times
        /// this value, 0.25 to 0.75 s for 0.5.
        /// </summary>
        float _decisionTime = .5f;
        float _strollTime = 3;
        float _strollChance = .2f;
        float _maxStrollDistance = 15;
        float _stepTime = .1f;
        /// <summary>
        /// Ground target of the current walk; every setter forces y to 0.
        /// </summary>
        Vector3 destination = Vector3.zero;
        /// <summary>
        /// Last step or flight vector; RotateToMovement turns the body toward its horizontal part
        /// only.
        /// </summary>
        Vector3 _movement = Vector3.zero;
        LTBezierPath _flyPath;
        float _flightStartTime;
        float _randomFlyFactor;
        /// <summary>
        /// Set by DelayedComeBackIn so that an escaping pigeon may stroll again; PerformStep clears
        /// it and IsEscaping once the pigeon is back within StageSize of the origin.
        /// </summary>
        bool _isReturning;
        bool GoalAchieved;
        [HideInInspector]
        public bool IsFlying = false;
        [HideInInspector]
        public bool IsJumping = false;
        [HideInInspector]
        public bool IsEscaping = false;
        public bool IsBoss;
        Decisions state;
        /// <summary>
        /// Handle of the running PerformStep, kept so StartStepping can stop it before starting
        /// another.
        /// </summary>
        Coroutine _stepRoutine;
        
        private enum Decisions
        {
            Stroll, 
            GoForFood
        }

        /// <summary>
        /// Maps the inputs into internal ranges: speed is multiplied by five and temper is shifted
        /// up by one, so a temper of 0.5 becomes 1.5 and widens every random range that PerformStep
        /// draws from.
        /// </summary>
        public void SetBehavior(float speed, float temper)
        {
            _speed = speed * 5;
            _temper = temper + 1;
        }

        void Awake()
        {
            Skinner = GetComponent<PigeonSkins>();
        }

        void Start()
        {
            if (_randomSkin)
            {
                Skinner.SetSkin(UnityEngine.Random.Range(0, 4));

            }
 
            // OnDestroy removes this handler again.
            Player.instance.Died += OnPlayerDied;
        }
        
        private void OnPlayerDied()
        {
            StartCoroutine(FlyOutDelayed());
        }

        /// <summary>
        /// A random 1–3 s delay keeps the pigeons from leaving all at once.
        /// </summary>
        private IEnumerator FlyOutDelayed()
        {
            yield return new WaitForSecondsRealTime(UnityEngine.Random.Range(1f, 3f));
            FlyOut();
        }
        
        /// <summary>
        /// Starts at five times the target horizontally and at height 50, so pos (2,0,1) starts at
        /// (10,50,5). The body faces back toward the origin, and the idle trigger fires when the
        /// tween ends; this path never calls Landed, so no wandering starts from here.
        /// </summary>
        public void FlyInToPos(Vector3 pos)
        {
            _animator.SetTrigger("Fly");

            Vector3 point = pos;
            Vector3 flyStart = point * 5;
            flyStart.y =50;
            transform.position = flyStart;
            LeanTween.move(gameObject, point, 2).setEase(LeanTweenType.easeOutSine).setOnComplete(() => { _animator.SetTrigger("Idle1"); });
            _movement = -point;
            RotateToMovement();
        }
        

        /// <summary>
        /// The landing point lies in a random ground direction at distancePercentage × StageSize ×
        /// a 1–1.3 factor, and the start lies 3/distancePercentage times further out on the same
        /// line. With 0.5, StageSize 10 and factor 1, the pigeon lands 5 units out after starting
        /// 30 units out at height 50.
        /// </summary>
        public void FlyIn(float distancePercentage = 1)
        {
            IsFlying = true;
            _animator.SetTrigger("Fly");

            float offSetMultiplier = UnityEngine.Random.Range(1, 1.3f);
            Vector3 point = UnityEngine.Random.insideUnitCircle.normalized * distancePercentage; // percorso con variamento
            // Moves the circle's y into z so that the point lies on the ground plane.
            point.z = point.y;
            point.y = 0;
            point *= Stage.instance.StageSize * offSetMultiplier;
            Vector3 flyStart = point / distancePercentage * 3;

            flyStart.y = 50;
            transform.position = flyStart;
            LeanTween.move(gameObject, point, 2).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
            {
                Landed();
            });


            _movement = -point;
            RotateToMovement();
        }

        /// <summary>
        /// Pops from zero to the original uniform scale, taken from x, with an elastic ease, and
        /// starts the decision loop at once.
        /// </summary>
        public void Hatched()
        {
            var originalScale = transform.localScale.x;
            transform.localScale = Vector3.zero;
            LeanTween.scale(gameObject, Vector3.one * originalScale, 0.6f).setEase(LeanTweenType.easeOutElastic);
            Landed();
        }

        /// <summary>
        /// FlyOut later switches the layer to 2.
        /// </summary>
        void Landed()
        {
            IsFlying = false;
            gameObject.layer = 8;
            StartCoroutine(DecisionMaking());

            var rnd = UnityEngine.Random.Range(0.00f, 1.00f);
            if (rnd > 0.5f)
            {
                RoamSound.Invoke();
            }
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Resets GoalAchieved, waits a random real-time interval, stops if the bird has taken off
        /// in the meantime, and otherwise starts a new stroll.
        /// </summary>
        IEnumerator DecisionMaking()
        {
            float timing = UnityEngine.Random.Range(_decisionTime * .5f, _decisionTime * 1.5f);
            GoalAchieved = false;
            yield return new WaitForSecondsRealtime(timing);
            if(IsFlying)
            {
                yield break;
            }

            float chance = UnityEngine.Random.Range(0f, 1f);
            Stroll();
        }

        /// <summary>
        /// Walks toward the player's ground position. Unlike Stroll it ignores the flags, although
        /// PerformStep still stops while flying or jumping.
        /// </summary>
        public void SetDestinationToPlayer()
        {
            destination = Player.instance.transform.position;
            destination.y = 0;
            state = Decisions.Stroll;
            StartStepping();
        }

        /// <summary>
        /// An escaping pigeon may stroll only after DelayedComeBackIn has marked it as returning.
        /// The new target lies within StageSize of the origin.
        /// </summary>
        void Stroll()
        {
            if (IsFlying || IsJumping || ((IsEscaping) && !_isReturning))
            {
                return;
            }

            destination = UnityEngine.Random.insideUnitSphere * Stage.instance.StageSize;
            destination.y = 0;
            state = Decisions.Stroll;
            StartStepping();
        }
        
        #pragma warning disable 0414
        void LookForFood()
        {
            if (IsFlying || IsJumping)
            {
                return;
            }
            
            Food[] food = FindObjectsOfType<Food>();
            if(food.Length==0)
            {
                Stroll();
                return;
            }
            int target = UnityEngine.Random.Range(0, food.Length);
            destination = food[target].transform.position;
            destination.y = 0;
            state = Decisions.GoForFood;
            StartStepping();
        }

        // One step loop at a time: a new one stops the one before, so escapes and returns don't pile up.
        void StartStepping()
        {
            if (_stepRoutine != null)
                StopCoroutine(_stepRoutine);
            _stepRoutine = StartCoroutine(PerformStep());
        }

        /// <summary>
        /// Makes one hop and then chains the next one. It does nothing while the pigeon is more
        /// than 0.5 above ground, for example during a fly-in tween.
        /// </summary>
        IEnumerator PerformStep()
        {
            if (transform.position.y > 0.5f)
            {
                yield break;
            }

            if (_isReturning)
            {
                if (transform.position.magnitude < Stage.instance.StageSize)
                {
                    IsEscaping = _isReturning = false;
                }
            }

            float speedBoost = IsEscaping ? 1.6f : 1;
            // At the default temper of 1 the range collapses, so with _stepTime 0.1 the hop takes
            // 0.1 s before the speed division.
            float timing = UnityEngine.Random.Range(_stepTime / _temper, _stepTime * _temper) / _temper;
            // At temper 1 this gives 0.5 × 0.2 = 0.1 s; at 1.5 it is drawn from about 0.33–0.75
            // and then scaled by 0.7.
            float pause = UnityEngine.Random.Range(0.5f / _temper, 0.5f * _temper) * (_temper - 0.8f);
            
            // With _speed 5 while escaping, 0.1 s becomes 0.1 / 5 / 1.6 = 0.0125 s.
            pause = pause / _speed / speedBoost;
            timing = timing / _speed / speedBoost;

            yield return new WaitForSecondsRealtime(timing + pause);
            
            
            if (IsFlying || IsJumping)
            {
                yield break;
            }
            
            PlayStepAnimation();
            
            //Moving
            Vector3 stepVariance = UnityEngine.Random.insideUnitSphere * (_temper - 1) * 3;
            stepVariance.y = 0;
            // The vector to the destination plus a jitter that is zero at temper 1, clamped to
            // _stepSize × a random factor between 1/temper and temper. A target 5 units away at
            // factor 1 gives a 1.2-unit hop.
            _movement = Vector3.ClampMagnitude(destination - transform.position + stepVariance, _stepSize * UnityEngine.Random.Range(1 / _temper, 1 * _temper));
            RotateToMovement();
            // The move and the 0.4-unit body hop shaped by jumpCurve share one duration, so they
            // finish together; the squash runs 30% longer.
            LeanTween.moveLocal(gameObject, transform.position + _movement, timing);
            LeanTween.moveLocal(_body.gameObject, Vector3.up * 0.4f, timing).setEase(jumpCurve);

            //Body animation
            LeanTween.scale(_body.gameObject, new Vector3(1- _squeezePercentage, 1 + _squeezePercentage, 1- _squeezePercentage), timing * 1.3f).setEase(squeezeCurve);

            // This is measured before the tween has moved the pigeon, so the goal counts as
            // reached when the hop starts within one unit of it.
            if (Vector3.Distance(destination, transform.position) < 1)
            {
                GoalAchieved = true;
                StartCoroutine(IdleTilNextDecision());
            }
            else
            {
                // StartStepping replaces the stored handle with the next hop.
                StartStepping();
            }
        }

        /// <summary>
        /// Idles for two real-time seconds, then restarts the decision cycle.
        /// </summary>
        IEnumerator IdleTilNextDecision()
        {
            PlayIdleAnimation();
            yield return new WaitForSecondsRealtime(2);
            StartCoroutine(DecisionMaking());
        }

        void PlayStepAnimation()
        {
            if (IsFlying || IsJumping)
            {
                return;
            }

            string animName = "Step";
            var rnd = UnityEngine.Random.Range(0.00f, 1.00f);
            // About one step in ten uses the alternate animation.
            if (rnd < 0.1f)
            {
                animName = "Step2";
            }
            _animator.SetTrigger(animName);
        }

        void PlayIdleAnimation()
        {
            _animator.SetTrigger("Idle1");
            RoamSound.Invoke();

        }

        void RotateToMovement()
        {
            var mov = _movement;
            mov.y = 0;
            _body.transform.localRotation = Quaternion.LookRotation(mov, Vector3.up);
        }

        /// <summary>
        /// Ignored while already flying. The pigeon faces away from the player on the ground plane,
        /// gets a weave factor of 8–15 for HandleFlying, and is destroyed four seconds later.
        /// </summary>
        public void FlyOut()
        {
            if (IsFlying)
            {
                return;
            }
            _feathersParticles.Play();
            _animator.SetTrigger("FlyOut");
            gameObject.layer = 2;
            _movement = (transform.position - Player.instance.transform.position).normalized;
            // RotateToMovement drops y, so only the horizontal direction sets the facing.
            _movement.y = 30;
            RotateToMovement();
            _randomFlyFactor = UnityEngine.Random.Range(8f,15);
            IsFlying = true;
            Destroy(gameObject, 4f);
        }
        
        /// <summary>
        /// Runs outward to 30 units from the origin along the pigeon's current direction; a pigeon
        /// exactly at the origin gets the origin as its target. Repeated calls are ignored until
        /// the escape ends.
        /// </summary>
        public void Escape()
        {
            if (IsEscaping)
            {
                return;
            }

            IsEscaping = true;
            Vector3 target = transform.position.normalized * 30;
            target.y = 0;
            destination = target;
            state = Decisions.Stroll;
            StartStepping();
            StartCoroutine(DelayedComeBackIn());
        }

        /// <summary>
        /// Uses scaled time, unlike the other waits. After 3 s the pigeon strolls to a point inside
        /// the stage, and PerformStep ends the escape once the pigeon is inside.
        /// </summary>
        private IEnumerator DelayedComeBackIn()
        {
            yield return new WaitForSeconds(3f);
            _isReturning = true;
            Stroll(); 
        }
        
        
        private void OnDestroy()
        {
            Player.instance.Died -= OnPlayerDied;
        }

        /// <summary>
        /// Also runs during FlyIn, which sets IsFlying until Landed clears it.
        /// </summary>
        void Update()
        {
            if (IsFlying && !IsJumping)
            {
                HandleFlying();
            }
        }

        private void HandleFlying()
        {
            // The yaw rate swings as a sine, up to 0.2 × factor degrees per frame (2° for a factor
            // of 10), while the bird moves forward at 12 × _flyOutSpeed and climbs 20 units per
            // second.
            _body.transform.Rotate(Vector3.up, Mathf.Sin(Time.time * _randomFlyFactor) * _randomFlyFactor * 0.2f);
            transform.Translate((_body.transform.forward * _flyOutSpeed  * 12  + Vector3.up *20) * Time.deltaTime);
        }
    }
}
