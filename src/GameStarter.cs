/*
 * Asks the shared UI to load sub-scene 2 on start.
 */
using Jell.Shared;
using UnityEngine;

public class GameStarter : MonoBehaviour
{
    void Start()
    {
        SharedUi.instance.LoadSubScene(2);
    }
	
	
	void Update ()
    {
		
	}
}
