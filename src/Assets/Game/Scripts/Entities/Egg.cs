/*
 * Egg that, once Hatch is called, waits a short real-time delay and then replaces itself with a
 * pigeon parented under the PigeonSpawner, plus a brief poof effect. Jumper's landing explosion is
 * what calls Hatch.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Game.Scripts.Entities
{
    public class Egg : MonoBehaviour
    {
        [SerializeField] private GameObject _pigeonPrefab;
        [SerializeField] private GameObject _poofParticlesPrefab;

        public void Hatch()
        {
            StartCoroutine(DelayedHatching());
        }

        private IEnumerator DelayedHatching()
        {
            // Realtime, so the 0.2 s delay ignores Time.timeScale.
            yield return new WaitForSecondsRealtime(.2f);
            ExecuteHatching();
        }

        private void ExecuteHatching()
        {


            var pigeon = Instantiate(_pigeonPrefab, PigeonSpawner.instance.transform).GetComponent<Pigeon>();
            pigeon.transform.position = transform.position;
            // The spawner assigns the pigeon's behaviour after it has been placed and before
            // Hatched runs.
            PigeonSpawner.instance.SetHatchedPigeonBehavior(pigeon);
            pigeon.Hatched();
            
            var particles = Instantiate(_poofParticlesPrefab);
            particles.transform.position = transform.position;
            // The particles are removed after 1 s; the egg goes once both objects exist.
            Destroy(particles.gameObject, 1f);
            Destroy(gameObject);
        }
    }
}
