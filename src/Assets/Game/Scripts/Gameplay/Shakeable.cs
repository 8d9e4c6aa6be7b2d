using UnityEngine;

namespace Assets.Game.Scripts.Gameplay
{
    /// <summary>
    /// Adds Shaking to objects, independent of specific implementation, allows for easy tekking of position and rotation.
    /// </summary>
    public class Shakeable : MonoBehaviour
    {
        [Header("Configuration")]
        [Range(0.001f, 5)] public float masterSpeed = 1.0f;                 // Adjust the speed at which the shake occurs
        [Range(0.001f, 5)] public float masterSize = 1.0f;                  // Adjust the overall size of the shakeable
        [Range(0.001f, 5)] public float shakeDuration = 1.0f;               // Adjust the overall duration of the shaks
        [Range(0.001f, 5)] public float rotationAmount = 2.0f;              // Adjust the amount of rotation of the shakes

        [HideInInspector] public Vector3 outputMovement;                    // Output XYZ movement of shakeable
        [HideInInspector] public Quaternion outputRotation;                 // Output rotation of the shakeable
        [HideInInspector] public bool shouldShake = false;                  // Allows for permanent shaking or one shots
        
        private float timeOfShake   = 0.0f;                                 // Time which the shake occured
        private float shakeForce    = 0.0f;                                 // Amount of force that the shakeable has recieved
        private float decay         = 1.0f;                                 // Amount of decay overtime
        private float rotor1 = 0, rotor2 = 0, rotor3 = 0, rotor4 = 0;       // Holds rotation values

        private void Start()
        {
        }

        void Update()
        {
            if (!shouldShake) return;
            WorkIt();
        }

        /// <summary>
        /// Triggers a shake
        /// </summary>
        /// <param name="force">Amount of force to apply to shake</param>
        public void Shake(float force)
        {
            // A new shake replaces the running decay tween; force adds up, so quick hits shake
            // harder.
            LeanTween.cancel(this.gameObject);

            shakeForce += force;
            decay       = 1.0f;
            timeOfShake = Time.time;
            shouldShake = true;

            LeanTween.value(this.gameObject, 1, 0, shakeDuration)
                .setEase(LeanTweenType.easeOutSine)
                .setOnUpdate((val) =>
                {
                    // Decay drops from 1 to 0 over shakeDuration and lowers both amplitude and
                    // frequency.
                    decay = val;
                })
                .setOnComplete(() =>
                {
                    // On completion force and movement are reset, but outputRotation keeps its
                    // last value.
                    shouldShake = false;
                    shakeForce = 0;
                    outputMovement = Vector3.zero;
                });
        }

        /// <summary>
        /// Proccesses the outputRotation & outputMovement variables
        /// </summary>
        void WorkIt()
        {
            // Create our 4 sine rotors
            rotor1 = Mathf.Sin((Time.time - timeOfShake) * (200 * decay) * masterSpeed) * decay;
            // Each rotor has its own frequency (200, 300, 220, 150) so the axes don't move in
            // step.
            rotor2 = Mathf.Sin((Time.time - timeOfShake) * (300 * decay) * masterSpeed) * decay;

            rotor3 = Mathf.Sin((Time.time - timeOfShake) * (220 * decay) * masterSpeed) * decay;
            rotor4 = Mathf.Sin((Time.time - timeOfShake) * (150 * decay) * masterSpeed) * decay;

            // Form the vectors from the rotors
            outputMovement.x = rotor1 * masterSize * shakeForce;                    
            outputMovement.y = rotor2 * masterSize * shakeForce;
            // The axis leans on rotor4 so the rotation axis sways as well as the angle.
            outputRotation = Quaternion.AngleAxis((rotor3 * shakeForce) * rotationAmount, Vector3.back + (Vector3.up * rotor4) * rotationAmount);
        }
    }
}
