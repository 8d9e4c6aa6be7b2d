/*
 * Assigns a randomly chosen sprite from the list once at start.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class RandomSprite : MonoBehaviour
{
    public Sprite[] sprites;

    void Start()
    {
			var rand = Random.Range(0, sprites.Length);

			var rend = GetComponent<SpriteRenderer>();
			rend.sprite = sprites[rand];

		}
}
