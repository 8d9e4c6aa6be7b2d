/*
 * Pins the object to ground height by zeroing its Y position every frame.
 */
using Assets.Game.Scripts.Entities;
using UnityEngine;

public class Explosion : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
			var pos = transform.position;
			pos.y = 0;
			transform.position = pos;
	}
}
