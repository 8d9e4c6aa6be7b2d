/*
 * Makes the pigeon escape after StayTime seconds of idle time, and also 0.45 s after each Player
 * jump. It subscribes to the player's Jumped event in Start and unsubscribes in OnDestroy.
 */
using System.Collections;
using Assets.Game.Scripts.Entities;
using UnityEngine;


namespace Assets.Game.Scripts.Entities
{
    [RequireComponent(typeof(Pigeon))]
    public class Escaper : MonoBehaviour
    {
        public float StayTime = 2f;

        private Pigeon pigeon;
        private float _timeInStage;

        private void Awake()
        {
            pigeon = GetComponent<Pigeon>();
        }

        private void Start()
        {
            // Paired with the removal in OnDestroy, so a destroyed pigeon is no longer called
            // back.
            Player.instance.Jumped += DelayedEscape;
        }

        private void Update()
        {
            if (pigeon.IsJumping || pigeon.IsFlying || pigeon.IsEscaping)
                return;

            _timeInStage += Time.deltaTime;
            if (_timeInStage < StayTime)
                return;

            pigeon.Escape();
            // The idle timer restarts after each timed escape.
            _timeInStage = 0f;
        }

        private void DelayedEscape()
        {
            StartCoroutine(DelayedEscapeCor());
        }
        private IEnumerator DelayedEscapeCor()
        {
            // Real-time delay, unaffected by Time.timeScale.
            yield return new WaitForSecondsRealtime(0.45f);
            pigeon.Escape();
        }

        private void OnDestroy()
        {
            Player.instance.Jumped -= DelayedEscape;
        }
    }
}
