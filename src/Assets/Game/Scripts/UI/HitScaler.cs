/*
 * Gives an object a quick punch when Hit is called: it jumps to an enlarged scale, then tweens
 * back to the scale it had at Awake, using either an inspector curve or an ease-out sine.
 */
using UnityEngine;

namespace Assets.Game.Scripts.UI
{
    public class HitScaler : MonoBehaviour
    {
        private Vector3 baseScale;

        [SerializeField] private float animationTime = 0.1f;
        [SerializeField] private float hitSize = 1.1f;
        [SerializeField] private AnimationCurve customCurve;
        [SerializeField] private bool useCustomCurve = false;
        private AnimationCurve curve;

        private void Awake()
        {
            // Captured once, so repeated hits always return to this size and never compound the
            // enlargement.
            baseScale = transform.localScale;
        }

        public void Hit(float force = 1f)
        {
            // Cancelling first stops a still-running shrink tween from competing with the new one.
            LeanTween.cancel(gameObject);
            // With the default hitSize of 1.1, a scale of (1,1,1) jumps to (1.1,1.1,1.1) before
            // tweening back.
            transform.localScale = baseScale * hitSize;
            if (useCustomCurve)
            {
                LeanTween.scale(gameObject, baseScale, animationTime).setEase(customCurve);
            }
            else
            {
                LeanTween.scale(gameObject, baseScale, animationTime).setEase(LeanTweenType.easeOutSine);
            }
            
        }
    }
}
