/*
 * Drives a pigeon's periodic jump attack. Update counts time only while the pigeon is not flying
 * and is within the stage radius, then calls Jump. Jump shows an indicator bubble of BubbleSize,
 * tweens the body upward and schedules Explode after jumpTime. Explode fires Landed, shakes the
 * camera, shows an explosion bubble, kills the player and hatches any eggs inside a sphere test,
 * then fades the bubble out. BubbleSize and TimeBetweenJumps are public so Boss can tune them.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Game.Scripts.Entities;
using UnityEngine;
using Random = UnityEngine.Random;


namespace Assets.Game.Scripts.Entities
{
    [RequireComponent(typeof(Pigeon))]
    public class Jumper : MonoBehaviour
    {
        public float TimeBetweenJumps = 2f;
        public float BubbleSize;

        [SerializeField] private float jumpHeight = 10f;
        [SerializeField] private float jumpTime = 2f;
        [SerializeField] private GameObject _indicatorBubble;
        [SerializeField] private SpriteRenderer _explosionBubble;
        [SerializeField] private Collider _explosionCollider;
        [SerializeField] private AnimationCurve _jumpCurve;
        [SerializeField] private GameObject _body;
        [SerializeField] private LayerMask _collisionMask;

        /// <summary>
        /// Static, so listeners hear the jumps and landings of every Jumper.
        /// </summary>
        public static event Action Jumped;
        public static event Action Landed;

        private Pigeon pigeon;
        private float _timeInStage;

        private float _timeToNextJump;

        private void Awake()
        {
            pigeon = GetComponent<Pigeon>();
        }

        private void Start()
        {
            // The ±20% jitter turns a TimeBetweenJumps of 2 into a wait between 1.6 and 2.4 s.
            _timeToNextJump = TimeBetweenJumps * Random.Range(.8f, 1.2f);
            pigeon.SetDestinationToPlayer();
        }

        public void Jump()
        {
            // Blocks a second jump until Explode clears IsJumping.
            if (pigeon.IsJumping)
                return;

            _indicatorBubble.transform.localScale = Vector3.one * BubbleSize;
            _indicatorBubble.SetActive(true);
            
            // The ease curve shapes the body's local-Y path across jumpTime.
            LeanTween.moveLocalY(_body, jumpHeight, jumpTime).setEase(_jumpCurve);

            pigeon.IsJumping = true;
            pigeon.SetDestinationToPlayer();
            StartCoroutine(StopJump(jumpTime));
            Jumped();
        }
        
        private IEnumerator StopJump(float time)
        {
            // Landing comes after jumpTime scaled seconds, when the jump tween lands.
            yield return new WaitForSeconds(time);
            Explode();
        }

        private void Explode()
        {
            Landed();
            // This reads the explosion bubble's scale before it is resized below, so it reflects
            // the previous explosion. A uniform scale s has magnitude s√3; for 13 the strength is
            // about 1.5.
            CameraYShake.instance.OnLanded((_explosionBubble.transform.localScale.magnitude / 15f));
            _indicatorBubble.SetActive(false);
            _explosionBubble.transform.localScale = Vector3.one * BubbleSize;
            _explosionBubble.gameObject.SetActive(true);
            // Copy of the colour; the fade callback changes its alpha and writes it back.
            var col = _explosionBubble.color;

            // Every hit collider tagged Player or Egg is handled below.
            Collider[] hitColliders = TestResults(_explosionCollider);
            if (hitColliders.Any(c => c.CompareTag("Player")))
            {
                Player.instance.Die();
            }
            
            var eggs = hitColliders.ToList().FindAll(p => p.CompareTag("Egg"));
            eggs.ForEach(e =>
            {
                var egg = e.GetComponent<Egg>();
                egg.Hatch();
            });

            // Fades alpha from 0.8 to 0 over 0.5 s. The null check covers the bubble being
            // destroyed mid-fade.
            LeanTween.value(.8f, 0f, .5f).setOnUpdate(val =>
            {
                if (_explosionBubble != null)
                {
                    col.a = val;
                    _explosionBubble.color = col;
                }
            });
            
            // Cleared straight away, while the fade is still running.
            pigeon.IsJumping = false;
        }

        private Collider[] TestResults(Collider col)
        {
            col.enabled = true;
            // The radius is half the collider's x scale, so a scale of 10 gives radius 5, centred
            // on this pigeon rather than on the collider.
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, col.transform.localScale.x * .5f, _collisionMask);
            col.enabled = false;
            return hitColliders;
        }

        private void Update()
        {
            // Position magnitude is the distance from the world origin, compared with the stage
            // radius.
            if (pigeon.IsFlying || transform.position.magnitude > Stage.instance.StageSize)
                return;

            _timeInStage += Time.deltaTime;

            if (_timeInStage < _timeToNextJump)
                return;

            Jump();

            _timeInStage = 0f;
            // A new jittered wait is drawn for each jump.
            _timeToNextJump = TimeBetweenJumps * Random.Range(.8f, 1.2f);
        }
    }
}
