/*
 * Turns mouse or touch drags into a selection loop. Each frame Update checks, in order, for a
 * press, a new point, a release and a self-closing loop. A press starts a line unless the previous
 * shape is still fading. Movement adds a point once it is far enough from the last one, and a new
 * point closes the shape when it nears the start or crosses an earlier segment. Releasing closes
 * the loop only if the ends are close. A closed loop becomes a PhysicsShapeCreator shape whose
 * covered fish go to GameLogic.FishSelected.
 */
using Assets.Game.Scripts.Logic;
using Assets.Game.Scripts.Shape;
using UnityEngine;

public class ShapeDrawingController : MonoSingleton<ShapeDrawingController>
{

    [SerializeField] private LineRenderer _lineRenderer;
    [SerializeField] private PhysicsShapeCreator _shapeCreator;
    [SerializeField] private float _minPositionDelta = 1;
    [SerializeField] private int _minimumPoints = 5;
    [SerializeField] private int _closePointBuffer = 3;
    [SerializeField] private float _maxOverlapDelta = 1f;
    [SerializeField] private float _unfinishedPolygonDelta = 5f;

    private bool _isDrawing;
    private Vector3 _lastPosition;
    private int _pointCount;

    void Update()
    {
        TryHandleClickStart();
        // Movement is handled before release, so the last point of a drag is included; after a
        // release _isDrawing is false and the closure check returns.
        var didDraw = TryHandleClickedMovement();
        TryHandleClickUp();
        TryHandleShapeClosure(didDraw);
    }

    void TryHandleShapeClosure(bool didDraw)
    {
        if (!_isDrawing || !didDraw) return;

        // Shapes with fewer than _minimumPoints points are never closed here.
        if (_lineRenderer.positionCount < _minimumPoints)
        {
            return;
        }

        if (!DoesOverlapOverLine()) return;
        CreateSelectionPolygon();
        StopDrawing();
    }

    void CreateSelectionPolygon()
    {
        var positions = new Vector3[_lineRenderer.positionCount];
        _lineRenderer.GetPositions(positions);
        _shapeCreator.Draw(positions);

        // Test's result goes straight through, including null when nothing was covered.
        GameLogic.FishSelected(_shapeCreator.Test());
    }

    bool DoesOverlapOverLine()
    {
        // The newest segment runs from the second-to-last point, p3, to the last point, p4.
        var p3 = _lineRenderer.GetPosition(_lineRenderer.positionCount - 2);

        //small buffer to allow closure
        var p = _lineRenderer.GetPosition(0);
        // With the default _maxOverlapDelta of 1, a p3 0.8 units from the first point closes the
        // loop.
        if (Vector3.Distance(p3, p) <= _maxOverlapDelta)
        {
            return true;
        }

        //fat finger fuzzy match if the line is kinda close, just connect it for you
        var p4 = _lineRenderer.GetPosition(_lineRenderer.positionCount - 1);
        // The newest segment is extended by _maxOverlapDelta along its direction: p3 (0,0) and p4
        // (0.5,0) make p4 (1.5,0).
        p4 += (p4 - p3).normalized * _maxOverlapDelta;

        var doesOverlaps = false;
        // The last segment and the _closePointBuffer segments before it are skipped, since they
        // touch the newest one: with 10 points and a buffer of 3, segments 0–1 up to 4–5 are
        // tested.
        for (var i = 0; i < _lineRenderer.positionCount - 2 - _closePointBuffer; i++)

        {
            var p1 = _lineRenderer.GetPosition(i);
            var p2 = _lineRenderer.GetPosition(i + 1);

            // The Vector3 positions convert to Vector2 here, so z is ignored.
            if (LineUtil.LineIntersection(p3, p4, p1, p2))
            {
                doesOverlaps = true;
                break;
            }
        }
        return doesOverlaps;
    }

    Vector3 GetMousePositionAsVectorPosition()
    {
        var mouseScreenPosition = Input.mousePosition;
        var mouseWorldPosition = Camera.main.ScreenToWorldPoint(mouseScreenPosition);
        // Input.mousePosition has z 0, so the converted point is at zero depth from the camera;
        // the offset moves it 10 units forward.
        mouseWorldPosition += Camera.main.transform.forward * 10;
        return mouseWorldPosition;
    }

    void TryHandleClickStart()
    {
        // No new drawing starts while the previous shape is still fading.
        if (_shapeCreator.IsActive || !Input.GetMouseButtonDown(0)) return;
        _lineRenderer.enabled = true;
        _pointCount = 1;
        _lineRenderer.positionCount = _pointCount;
        _isDrawing = true;
        // _lastPosition is kept in screen pixels, so _minPositionDelta is measured in pixels,
        // while the overlap and closure distances are in world units.
        _lastPosition = Input.mousePosition;
        _lineRenderer.SetPositions(new[]
        {
            GetMousePositionAsVectorPosition()
        });
    }

    bool TryHandleClickedMovement()
    {
        if (!_isDrawing) return false;

        var delta = Vector2.Distance(Input.mousePosition, _lastPosition);
        if (delta < _minPositionDelta)
        {
            return false;
        }

        _pointCount++;
        _lineRenderer.positionCount = _pointCount;
        _lineRenderer.SetPosition(_pointCount - 1, GetMousePositionAsVectorPosition());
        _lastPosition = Input.mousePosition;

        return true;
    }

    void TryHandleClickUp()
    {
        if (!_isDrawing || !Input.GetMouseButtonUp(0)) return;

        // On release, lines shorter than _minimumPoints are discarded without creating a shape.
        if (_lineRenderer.positionCount >= _minimumPoints)
        {
            //auto close if pretty close
            var first = _lineRenderer.GetPosition(0);
            var last = _lineRenderer.GetPosition(_lineRenderer.positionCount - 1);
            var delta = Vector3.Distance(first, last);
            // With the default _unfinishedPolygonDelta of 5, ends 4 units apart still close, while
            // 6 units discard the line.
            if (delta <= _unfinishedPolygonDelta)
            {
                CreateSelectionPolygon();
            }
        }

        StopDrawing();
    }

    /// <summary>
    /// Resetting _isDrawing means even a closed shape needs a fresh press before drawing continues.
    /// </summary>
    void StopDrawing()
    {
        _lineRenderer.enabled = false;
        _lineRenderer.positionCount = 0;
        _isDrawing = false;
        _pointCount = 0;
    }

    protected override void InternalInit()
    {

    }

    protected override void InternalOnDestroy()
    {

    }
}
