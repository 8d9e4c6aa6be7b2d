/*
 * Moves the player body along local y with LeanTween: a tutorial jump up to 10 and a landing back
 * to 1.5, and a gameplay jump shaped by an animation curve toward jumpHeight. After a gameplay
 * jump's duration, Player is told the jump has stopped.
 */
using UnityEngine;
using Assets.Game.Scripts.Entities;
using System.Collections;

public class PlayerAnimator : MonoBehaviour
{
    [SerializeField] private AnimationCurve _jumpCurve = null;
    [SerializeField] private GameObject _playerBody = null; 
    [SerializeField] private float jumpHeight = 3f;

    /// <summary>
    /// Sets the world y position, while the tweens below move the local y.
    /// </summary>
    public void ResetYPos(float to = 1.5f)
    {
        if (_playerBody == null) return;

        var position = _playerBody.transform.position;
        position.y = to;
        _playerBody.transform.position = position;
    }

    public void TutorialJump(float jumpTime)
    {
        ResetYPos(1.5f);
        LeanTween.moveLocalY(_playerBody, 10f, jumpTime).setEase(LeanTweenType.easeOutExpo);
    }

    public void TutorialLand(float jumpTime)
    {
        LeanTween.moveLocalY(_playerBody, 1.5f, jumpTime).setEase(LeanTweenType.easeInExpo);
    }

    public void Jump(float jumpTime)
    {
        // The curve eases the tween toward jumpHeight over jumpTime.
        LeanTween.moveLocalY(_playerBody, jumpHeight, jumpTime).setEase(_jumpCurve);
        // Uses the same duration as the tween, so StopJump fires when the tween completes.
        StartCoroutine(StopJump(jumpTime));
    }

    IEnumerator StopJump(float time)
    {
        // Scaled wait, like the jump tweens, so the jump ends when they land even while time scale is
        // changed.
        yield return new WaitForSeconds(time);
        Player.instance.StopJump();
    }
}
