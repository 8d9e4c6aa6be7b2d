/*
 * Shakes the camera vertically when the player lands. The landing force goes to a shaker, and each
 * frame the camera sits at its start position plus only the shaker's Y output.
 */
using Assets.Game.Scripts.Gameplay;
using UnityEngine;
using Player = Assets.Game.Scripts.Entities.Player;

[RequireComponent(typeof(Camera))]
public class CameraYShake : MonoBehaviour
{
    public static CameraYShake instance;

    Vector3 _basePos;

    [SerializeField] private Shakeable _shaker;

    void Awake()
    {
        instance = this;   
    }

    void Start ()
    {
		_basePos = transform.position;
        
        // Subscribing in Start relies on Player.instance being set in Player's Awake.
        Player.instance.Landed += OnLanded;
    }

    public void OnLanded(float force)
    {
        _shaker.Shake(force);
    }

    void LateUpdate()
    {
    }

	void Update ()
    {
        transform.position = _basePos + Vector3.up * _shaker.outputMovement.y;
    }

    void OnDestroy()
    {
        Player.instance.Landed -= OnLanded;
    }
}
