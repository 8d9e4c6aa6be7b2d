/*
 * UI drag area that turns pointer drags into player movement. The offset from the drag start is
 * measured in screen widths, mapped from screen x/y onto world x/z and scaled by sensitivity.
 * Pointer down hides the lobby buttons, pointer up reports a lifted finger, and the tutorial
 * methods make the same player calls.
 */
using Assets.Game.Scripts.Entities;
using UnityEngine;
using UnityEngine.EventSystems;

public class ControlPad : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler

{
    private RectTransform _rect;

    [SerializeField]
    private Player _player;

    private Vector2 startPos;
    [SerializeField]
    private float doubleTapTime = .3f;
    
    private Vector3 movement;
    [SerializeField] private float _sensitivity = 1f;
    private float tapTime;

    private void Awake()
    {
        _rect = GetComponent<RectTransform>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Both axes are divided by Screen.width so they share one unit; on a 1080 px screen, a 540
        // px drag right gives 0.5.
        startPos = eventData.position / Screen.width;
    }

    public void OnDrag(PointerEventData eventData)
    {
        movement = (eventData.position / Screen.width) - startPos;
        // The screen's vertical drag becomes world z, and y is zeroed so movement stays flat.
        movement.z = movement.y;
        movement.y = 0;

        Player.instance.SetMovement(movement * _sensitivity);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Player.instance.SetMovementStop();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Lobby.instance.UpdateLobbyButtons(false);

    }
    public void OnPointerUp(PointerEventData eventData)
    {
        Player.instance.OnFingerUp();

    }

    public void TutorialMovement(Vector3 movement)
    {
        Player.instance.SetMovement(movement);
    }
    public void TutorialFingerUp()
    {
        Player.instance.OnFingerUp();

    }
}
