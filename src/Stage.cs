/*
 * Holds the stage's static instance and radius, and removes all Food objects when it wakes.
 */
using Assets.Game.Scripts.Entities;
using UnityEngine;

public class Stage : MonoBehaviour
{
	public static Stage instance;

	[HideInInspector] public float StageSize;
    
    void Start()
    {
			// Half the x scale is the radius: a scale of 30 gives 15.
			StageSize = transform.localScale.x * 0.5f;
		}

	private void Awake()
	{
			instance = this;

			var foods = FindObjectsOfType<Food>();
			foreach(var f in foods)
			{
				Destroy(f.gameObject);
			}
	}

	void Update()
    {
        
    }
}
