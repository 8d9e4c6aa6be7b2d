/*
 * Shows a floating score label that drifts from its spawn point along a set direction with a small
 * random spread, fades out, and then destroys itself.
 */
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Game.Scripts.Gameplay
{
	public class InstantScoreDisplay : MonoBehaviour
	{
		[SerializeField] private Vector3 generalMoveDirection;
		[SerializeField] private TextAdapter scoreText;
		[SerializeField] private float _showTime = 0.7f;
		[SerializeField] private float randomPosFactor = 0.3f;

		public void Show(string text)
		{
			if (scoreText == null)
				return;

			scoreText.text = text;

			var baseColor = scoreText.color;
			var basePos = transform.position;
			// The spread radius scales with the drift length: drift 2 and factor 0.3 give up to
			// 0.6.
			var randomPos = Random.insideUnitSphere * generalMoveDirection.magnitude * randomPosFactor;

			if(gameObject == null)
				return;

			// val runs from 1 to 0, so the label moves from its base toward the drifted point
			// while its alpha falls to zero.
			LeanTween.value(1, 0, _showTime).setEase(LeanTweenType.easeOutSine).setOnUpdate((float val) =>
			{
				transform.position = Vector3.Lerp(basePos + generalMoveDirection + randomPos, basePos, val);
				scoreText.color = new Color(baseColor.r, baseColor.g, baseColor.b, val);
			});

			Destroy(this.gameObject, _showTime * 2);
		}
	}
}
