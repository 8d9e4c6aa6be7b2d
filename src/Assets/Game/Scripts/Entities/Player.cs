/*
 * Controls the player character. Dragging moves it and inflates a bubble, releasing the finger
 * turns a large enough bubble into a tweened jump, and landing explodes the bubble to catch nearby
 * pigeons, eggs and bosses. A three-value state decides which path input takes: Moving steers
 * toward a point offset from an anchor position, Jumping lets steering override the tween, and
 * Idle waits. Each frame while alive it moves and, while the bubble grows, checks for pigeons
 * touching it, which kills the player. Results go out through events; other scripts reach it
 * through the static instance set in Awake.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Assets.Game.Scripts.Entities
{
	public class Player : MonoBehaviour
	{
		public static Player instance;
		[SerializeField] [Range(0.1f, 10)] private float _sensitivity = 2.0f;
		[SerializeField] [Range(0.1f, 10)] private float _inflateTime = 1.5f;
		[SerializeField] [Range(0.01f, 10)] private float _maxSpeed = 1.0f;

		float _startInflateTime;
		bool _isInflating;

		[SerializeField] private PlayerAnimator _animator;
		[SerializeField] private Transform _body;
		[SerializeField] private float jumpTime = 1.5f;
		[SerializeField] private GameObject _jumpMoveTooltip;

		[SerializeField] private GameObject _foodPrefab;
		[SerializeField] private Collider _explosionCollider;
		[SerializeField] private Collider _bubbleCollider;
		[SerializeField] private LayerMask _collisionMask;

		[HideInInspector] public Vector3 startPos;
		[HideInInspector] public Vector3 desiredMovement = Vector3.zero;
		private Vector3 smoothedPos = Vector3.zero;
		Vector3 vel = Vector3.zero;

		[SerializeField] private Animator _grandmaAnimator;

    public event Action<float> Landed;
		public event Action<Collider[]> CaughtPigeons;
		public event Action CaughtBoss;
		public event Action Jumped;
		public event Action Died;

		[HideInInspector] public bool IsDead;

		PlayerState state;
		private bool _didFirstMove;

		enum PlayerState
		{
			Idle,
			Moving,
			Jumping,
		}

		private void Awake()
		{
			instance = this;
		}

    private void Start()
    {
			startPos = transform.position;
			state = PlayerState.Idle;
		}

		public void Init()
		{
			Bubble.instance.StopGrow();
			_isInflating = false;

			_didFirstMove = true;
			IsDead = false;
			state = PlayerState.Idle;
			_animator.ResetYPos();
			_grandmaAnimator.SetTrigger("Idle");
			transform.position = Vector3.zero;
			startPos = transform.position;
		}

		private IEnumerator TossFood()
		{
			yield return new WaitForSeconds(4f);

			Instantiate(_foodPrefab, transform.position + Vector3.up, Quaternion.identity);

			StartCoroutine(TossFood());
		}

		public void SetMovement(Vector3 movement)
		{
			// A walk animation is triggered only when entering movement, and about one time in
			// twenty it picks the second walk variant.
			if(state != PlayerState.Moving)
			{
				var num = 1;
				var random = UnityEngine.Random.Range(0f, 1f);
				if (random < 0.05f)
					num = 2;
				_grandmaAnimator.SetTrigger("walk" + num);
			}

			desiredMovement = movement;


			// Steering during a jump cancels the jump tween so Move takes over, and marks the move
			// so the tooltip stays hidden.
			if (state == PlayerState.Jumping)
			{
				_movedAfterJump = true;
				LeanTween.cancel(gameObject);
			}
			else
			{
				// If this is first roll this time
				if (!_isInflating)
				{
					Bubble.instance.StartGrowBubble();
					_isInflating = true;
				}

				state = PlayerState.Moving;
			}
		}

		public void SetMovementStop()
		{
			// The current position becomes the new anchor, so the next drag measures its offset
			// from here.
			smoothedPos = startPos = transform.position;
			desiredMovement = Vector2.zero;
			// A release mid-jump keeps the Jumping state, which StopJump ends.
			if (state == PlayerState.Jumping)
				return;
			state = PlayerState.Idle;
			_grandmaAnimator.SetTrigger("idle");
		}

		private void Update()
		{
			// Pressing A resets the player at any time, even when dead.
			if (Input.GetKeyDown(KeyCode.A))
				Init();

			if (IsDead)
				return;

			if (state == PlayerState.Moving || state == PlayerState.Jumping)
				Move();
			TestForPigeonsTouchingBubble();
		}

		void HandleInflateTimer()
		{
			if (state == PlayerState.Jumping || !_didFirstMove)
				return;

			if (Time.time - _startInflateTime > _inflateTime && !_isInflating)
			{
				Bubble.instance.UpdateInflateTimer(0);
				_isInflating = true;
				Bubble.instance.StartGrowBubble();
				return;
			}
		}

		public void OnFingerUp()
		{
			if (IsDead || !_isInflating)
				return;

			Bubble.instance.StopGrow();
			_isInflating = false;

			// Bubbles smaller than 2.8 are released without a jump.
			if (Bubble.instance.BubbleSize < 2.8f)
				return;

			// The jump target is 15 units along the drag direction, clamped to the stage radius
			// around the world origin.
			var pos = transform.position + desiredMovement * 15;
			pos = Vector3.ClampMagnitude(pos, Stage.instance.StageSize);
			LeanTween.move(gameObject, pos, jumpTime).setEase(LeanTweenType.easeOutSine);

			state = PlayerState.Jumping;
			_animator.Jump(jumpTime);

			if (Bubble.instance.BubbleSize > 4f)
				_grandmaAnimator.SetTrigger("jump2");
			else
			_grandmaAnimator.SetTrigger("jump1");
			Jumped?.SafeInvoke();

			// The move tooltip is offered only on the first three levels.
			if (PigeonSpawner.instance.CurrentLevel < 4)
				StartCoroutine(ShowMoveTooltip());
		}

		bool _movedAfterJump;

		IEnumerator ShowMoveTooltip()
		{
			_movedAfterJump = false;
			// Uses real time, so the 0.4-second wait ignores time scale.
			yield return new WaitForSecondsRealTime(0.4f);

			if(!_movedAfterJump)
				_jumpMoveTooltip.SetActive(true);
		}

		public void StopJump()
		{
			_jumpMoveTooltip.SetActive(false);
			smoothedPos = startPos = transform.position;
			desiredMovement = Vector2.zero;
			_grandmaAnimator.SetTrigger("land");
			// Shake force scales with bubble size: a size of 4.5 gives 0.3.
			Landed.Invoke(Bubble.instance.BubbleSize / 15);
			Bubble.instance.Explode();

			var results = TestResults(_explosionCollider);

			var pigeons = results.ToList().FindAll(p => p.CompareTag("Pigeon"));
			var eggs = results.ToList().FindAll(p => p.CompareTag("Egg"));
			var bosses = results.ToList().FindAll(p => p.CompareTag("Boss"));

			// CaughtPigeons receives every collider the blast hit, eggs and bosses included.
			if (results.Length > 0)
			{
				CaughtPigeons.Invoke(results.ToArray());
			}

			// Pigeons fly away and eggs hatch only after the catch event, so the spawner counts
			// them first.
			foreach (var p in pigeons)
			{
				var pigeon = p.GetComponent<Pigeon>();
				pigeon.FlyOut();
			}

			foreach (var e in eggs)
			{
				var egg = e.GetComponent<Egg>();
				egg.Hatch();
			}

			if (bosses.Count > 0)
			{
				CaughtBoss.SafeInvoke();
			}

			state = PlayerState.Idle;

			_startInflateTime = Time.time + 1;
		}

		Collider[] TestResults(Collider col)
		{
			col.enabled = true;
			// The query sphere is centred on the player, not on the collider, with a radius of
			// half its x scale: a scale of 6 gives radius 3.
			var results = Physics.OverlapSphere(transform.position, col.transform.localScale.x * 0.5f, _collisionMask);
			col.enabled = false;
			return results;
		}

		void TestForPigeonsTouchingBubble()
		{
			// Contact is checked only while the bubble grows.
			if (!_isInflating)
				return;

			var results = TestResults(_bubbleCollider);

			// Only Pigeon-tagged colliders kill; bosses and eggs do not.
			if (results.Any(c => c.CompareTag("Pigeon")))
			{
				IsDead = true;
				Bubble.instance.BubbleCollided();
				Died.Invoke();
			}
		}

		void Move()
		{
			if (desiredMovement == Vector3.zero)
				return;

			// While jumping, the anchor follows the body, so steering nudges from the current
			// position instead of pulling back to where the jump began.
			if (state == PlayerState.Jumping)
				startPos = transform.position;

			// The target is the anchor plus the scaled drag, kept within 15 units of the world
			// origin.
			var newPos = startPos + desiredMovement * _sensitivity * 30;
			newPos = Vector3.ClampMagnitude(newPos, 15);
			var tempPos = (transform.position + desiredMovement.normalized * 10);
			tempPos.y = 0;
			// SmoothDamp eases toward the target over about 0.1 seconds, and vel carries its
			// velocity between frames.
			smoothedPos = Vector3.SmoothDamp(smoothedPos, newPos, ref vel, 0.1f);
			

			if (newPos != smoothedPos)
			{
				// The body turns toward the target through a Slerp at rate 10 per second.
				var rot = Quaternion.LookRotation(newPos - transform.position, Vector3.up);

				var rot2 = Quaternion.Slerp(_body.transform.localRotation, rot, 10 * Time.deltaTime);
				_body.transform.localRotation = rot2;
			}

			var jumpMod = state == PlayerState.Jumping ? 2f : 1f;

			// Each frame closes a fraction of the gap: at 60 fps with _maxSpeed 1, that is 5%
			// while moving and 10% while jumping.
			transform.Translate((smoothedPos - transform.position) * Time.deltaTime * 3 * _maxSpeed * jumpMod);

			
		}

		public void Die()
		{
			// The guard keeps Died from firing twice.
			if (IsDead)
				return;
			IsDead = true;
			Died.Invoke();
		}
	}
}
