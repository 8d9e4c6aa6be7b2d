/*
 * Runs the in-game tutorial. Enabling it hides the game UI and lobby buttons, shows a darkening
 * overlay and fires the animator's Step1 trigger. The public methods then stage a tutorial pigeon,
 * scripted control-pad movement, bubble growth and a jump and landing. Finish restores the UI and
 * reports completion to the game manager. The methods impose no order themselves; whatever calls
 * them sequences the steps, except that CreateTutorialPieg must come before FlyTutorialPieg.
 */
using System.Collections;
using Assets.Game.Scripts.Entities;
using Assets.Game.Scripts.Logic;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    [SerializeField] private GameObject _tutorialPigeonPref;
    [SerializeField] private ControlPad controlPad;
    [SerializeField] private PlayerAnimator playerJumpAnimator;
    [SerializeField] private Animator _animator;
    [SerializeField] private GameManager _gameManager;
    [SerializeField] private Transform _gameUI;
    [SerializeField] private Transform _tutorialSceneDarken;

    private Pigeon tutorialPieg;
    
    private int step;

    public void OnEnable()
    {
        _animator.SetTrigger("Step1");
        _gameUI.gameObject.SetActive(false);
        _tutorialSceneDarken.gameObject.SetActive(true);
        Lobby.instance.UpdateLobbyButtons(false);
    }

    public void CreateTutorialPieg()
    {
        // A null parent places the tutorial pigeon at the scene root.
        tutorialPieg = Instantiate(_tutorialPigeonPref, null).GetComponent<Pigeon>();
        tutorialPieg.FlyInToPos(new Vector3(5.81f, 0f, -4f));
    }

    /// <summary>
    /// Relies on CreateTutorialPieg having already set tutorialPieg.
    /// </summary>
    public void FlyTutorialPieg()
    {
        tutorialPieg.FlyOut();
    }


    public void Finish()
    {
        _gameManager.TutorialFinished();
        _gameUI.gameObject.SetActive(true);
        _tutorialSceneDarken.gameObject.SetActive(false);
    }


    public void TutorialResetToJumpPlayerPos()
    {
        Player.instance.transform.position = new Vector3(0f, 0f, 0f);
        controlPad.TutorialMovement(Vector3.zero);
        // Resets the player to the origin with no pad input, then clears the bubble, so the jump
        // demonstration starts from a known state.
        playerJumpAnimator.ResetYPos(10f);

        TutorialResetBubble();
    }

    public void TutorialMovementRight()
    {
        Player.instance.SetMovementStop();
        // The rightward input is five times larger than the leftward one in TutorialMovementLeft,
        // 0.1 against 0.02.
        controlPad.TutorialMovement((Vector3.right) * 0.1f);
        Bubble.instance.StartGrowBubble();
    }
    
    public void TutorialMovementRightNoBubble()
    {
        controlPad.TutorialMovement((Vector3.right) * 0.1f);
    }

    public void TutorialMovementLeft()
    {
       controlPad.TutorialMovement((Vector3.left) * 0.02f);
    }

    public void TutorialResetBubble()
    {
        Bubble.instance.StopGrow();
    }
    
    public void TutorialResetPlayerPos()
    {
        Player.instance.transform.position = new Vector3(0f, 0f, 0f);
        
    }


    public void TutorialSetLargeBubble()
    {
        Bubble.instance.SetTutorialSize();
        playerJumpAnimator.ResetYPos(1.5f);
    }


    public void TutorialJump()
    {
        TutorialResetBubble();
        playerJumpAnimator.TutorialJump(0.5f);
    }

    public void TutorialLand()
    {
        TutorialResetBubble();
        playerJumpAnimator.TutorialLand(0.5f);
        
        
        // The delay matches the 0.5 landing duration, so StopJump runs once the landing animation
        // has had its time.
        StartCoroutine(StopJump(0.5f));
    }

    private void OnDisable()
    {
        // Passes 1.5, the same value TutorialSetLargeBubble uses.
        playerJumpAnimator.ResetYPos(1.5f);
    }
    
    IEnumerator StopJump(float time)
    {
        // A real-time wait, so it still elapses if the time scale has been changed.
        yield return new WaitForSecondsRealtime(time);
        Bubble.instance.SetTutorialSize();
        Player.instance.StopJump();
        TutorialResetBubble();
    }
    
}
