/*
 * Keeps this transform under its target at a fixed ground height and shrinks it as the target
 * moves away from that ground point. Start records the starting distance and scale; Update only
 * shrinks for distances beyond that start. Without a target the component disables itself.
 */
using UnityEngine;

namespace ELBELIA.Motion
{
    /// <summary>
    /// Drawn to target on ground
    /// </summary>
    public class ToonShadow : MonoBehaviour
    {
        [SerializeField] Transform _target = null;
        [SerializeField] float _scaleDownAmount = .3f;
        [SerializeField] Color _shadowColor;
        [SerializeField] float _groundHeight = 0f;

        Vector3 _baseScale = Vector3.zero;
        Vector3 _pos = Vector3.zero;
        float _baseTargetHeight = 0;
        float _baseDistance = 0;

        void Start()
        {
            if (_target == null)
            {
                print("Didn't attach target for shadow..");
                enabled = false;
                return;
            }

            // Baseline distance from this object's starting position; shrinking only starts once
            // the target is farther than this.
            _baseDistance = Vector3.Distance(transform.position, _target.transform.position);
            _baseScale = transform.localScale;
        }

        void Update()
        {
            if (_target == null) return;

            _pos = _target.transform.position;
            _pos.y = _groundHeight;
            // Once repositioned, the distance to the target is just the target's height above
            // _groundHeight.
            transform.position = _pos;

            var delta = Vector3.Distance(transform.position, _target.transform.position) - _baseDistance;
            // Example: base scale 1, _scaleDownAmount 0.3 and delta 5 give 1·5·0.3·0.12 = 0.18, so
            // the scale becomes 0.82.
            var scaleDown = _baseScale * delta * _scaleDownAmount * .12f;

            if (delta > 0)
            {
                // Vector3.Min caps the reduction at the base scale per axis, so the scale bottoms
                // out at zero rather than going negative.
                transform.localScale = _baseScale - Vector3.Min(scaleDown, _baseScale);
            }
            else
            {
                transform.localScale = _baseScale;
            }
        }
    }
}
