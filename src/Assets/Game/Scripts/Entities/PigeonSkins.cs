/*
 * Keeps one skin variant of a pigeon model and destroys the rest. The seven part arrays are
 * parallel, so index i across them forms one complete skin, and each array must be at least as
 * long as the head array.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Entities
{
	public class PigeonSkins : MonoBehaviour
	{
		[SerializeField] private GameObject[] Heads;
		[SerializeField] private GameObject[] EyesL;
		[SerializeField] private GameObject[] EyesR;
		[SerializeField] private GameObject[] WingsL;
		[SerializeField] private GameObject[] WingsR;
		[SerializeField] private GameObject[] Bodies;
		[SerializeField] private GameObject[] Legs;


		public void SetSkin(int skinNumber)
		{
			// Demolish all skins besides the one to keep
			for (int i = 0; i < Heads.Length; i++)
			{
				// The matching index is switched on; if skinNumber matches no index, every part is
				// destroyed.
				if (i == skinNumber)
				{
					Heads[i].SetActive(true);
					Bodies[i].SetActive(true);
					Legs[i].SetActive(true);
					EyesL[i].SetActive(true);
					EyesR[i].SetActive(true);
					WingsL[i].SetActive(true);
					WingsR[i].SetActive(true);
					continue;
				}

				Destroy(Heads[i].gameObject);
				Destroy(Bodies[i].gameObject);
				Destroy(Legs[i].gameObject);
				Destroy(EyesL[i].gameObject);
				Destroy(EyesR[i].gameObject);
				Destroy(WingsL[i].gameObject);
				Destroy(WingsR[i].gameObject);

			}
		}
	}
}
