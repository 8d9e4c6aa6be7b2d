/*
 * Recolours the stage and background every ten levels, cycling through the configured colour sets.
 */
using Assets.Game.Scripts.Entities;
using System;
using UnityEngine;

public class StageThemes : MonoBehaviour
{
	[SerializeField] private SpriteRenderer _stage;
	[SerializeField] private SpriteRenderer _background;

	public ColorSet[] colorSets;

	[Serializable]
	public class ColorSet
	{
		public Color StageColor;
		public Color BackColor;
	}

	void Start()
	{
		PigeonSpawner.instance.LevelChanged += OnLevelChanged;
	}

	
	void Update()
	{

	}

	private void OnLevelChanged(int level, int requirement)
	{
		// Levels 1–10 give index 1 and 11–20 give index 2. With 3 sets, level 35 gives index 4 and
		// uses colorSets[0], while level 30 uses colorSets[2].
		var index = Mathf.CeilToInt((float)level / 10);
		var set = index % colorSets.Length;

		if (set == 0)
			set = colorSets.Length;

		_stage.color = colorSets[set-1].StageColor;
		_background.color = colorSets[set-1].BackColor;
	}

	private void OnDestroy()
	{
		if(PigeonSpawner.instance != null)
			PigeonSpawner.instance.LevelChanged -= OnLevelChanged;
	}
}
