/*
 * Drops an egg under the pigeon every LayEvery seconds, counting only time the pigeon spends idle
 * on the ground.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Entities
{
    [RequireComponent(typeof(Pigeon))]
    public class EggsLayer : MonoBehaviour
    {
        [SerializeField] private GameObject eggPrefab;
        public float LayEvery = 0.6f;

        private Pigeon pigeon;

        private float _restTime;

        private void Awake()
        {
            pigeon = GetComponent<Pigeon>();
        }

        private void Update()
        {
            // While jumping, escaping or flying the timer pauses but keeps its value.
            if (pigeon.IsJumping || pigeon.IsEscaping || pigeon.IsFlying)
                return;
            
            _restTime += Time.deltaTime;
            if (_restTime < LayEvery)
                return;

            GameObject egg = Instantiate(eggPrefab);
            var pos = transform.position;
            // y = 0 puts the egg on the ground whatever the pigeon's height.
            pos.y = 0;
            egg.transform.position = pos;
            // Resetting to zero drops any overshoot past LayEvery.
            _restTime = 0f;
        }
    }
}
