/*
 * Collectible that Init places just above the top of the camera view at a random horizontal spot.
 * It then falls at a random speed and destroys itself once it is well below the spawner's world
 * bounds, or when collected, which credits currency through the HyperGame base.
 */
using Assets.Core.HyperEngine.Scripts.UnityObjects;

namespace Assets.Game.Scripts.Entities
{
    using Data;
    using Logic;
    using UnityEngine;
    using Random = UnityEngine.Random;

    public class CurrencyObject : HyperGame<FishGameData, FishGameConfig>
    {
        private float _speed;
        [SerializeField] private float _minSpeed = 2f;
        [SerializeField] private float _maxSpeed = 5f;


        public void Init()
        {
            // Viewport y of 1 is the top edge and x is random across the width, so the extra 10
            // units up start it off screen.
            Vector3 pos = Camera.main.ViewportToWorldPoint(new Vector3(Random.value, 1f)) + Vector3.up * 10f;
            pos.z = 0;

            transform.position = pos;

            _speed = Random.Range(_minSpeed, _maxSpeed);
        }

        private void Update()
        {
            transform.position += Vector3.down * _speed * Time.deltaTime;
            // It keeps falling while y + 3 is above yMin; with yMin -10 it is destroyed once y
            // reaches -13.
            if (transform.position.y + 3f > FishSpawner.instance.WorldBounds.yMin)
                return;
            Destroy(gameObject);
        }

        public void Collected()
        {
            AddToCurrency(1000);
            Destroy(gameObject);
        }

        /// <summary>
        /// High-score records are ignored by this object.
        /// </summary>
        protected override void OnHyperHighScoreRecord(int newHighScore)
        {

        }
    }
}
