/*
 * Turns a drawn outline into a filled, fading mesh and a matching 2D polygon collider, and reports
 * what the polygon covers. Draw triangulates the points, swaps in the new mesh, sets the collider
 * path and starts FadeOut. The GameLogic catch events pick the tint that FadeOut uses, and FadeOut
 * resets it to neutral at the end. IsActive stays true from Draw until the fade ends. Test
 * switches the collider on only for one overlap query, collects currency objects and returns the
 * fish found.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Utils;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer), typeof(PolygonCollider2D))]
public class PhysicsShapeCreator : MonoBehaviour
{
    [SerializeField] private float _fadeDuration = .3f;

    [SerializeField] Color goodColor = Color.green;
    [SerializeField] Color neutralColor = Color.white;
    [SerializeField] Color badColor = Color.red;

    private MeshFilter _filter;
    private MeshRenderer _renderer;
    private PolygonCollider2D _collider;
    private Color _startingColor;
    private ContactFilter2D _contactFilter2d;

    public bool IsActive { get; private set; }
    /// <summary>
    /// OverlapCollider fills at most this many results, so overlaps past 100 are not reported.
    /// </summary>
    private readonly Collider2D[] _results = new Collider2D[100];

    private void Awake()
    {
        _filter = GetComponent<MeshFilter>();
        _renderer = GetComponent<MeshRenderer>();
        _collider = GetComponent<PolygonCollider2D>();
        _startingColor = _renderer.material.color;
        // Kept disabled outside Test, so the collider takes part only in that one query.
        _collider.enabled = false;

        // No layer, depth or normal filtering, and triggers included: every overlapping collider
        // is reported.
        _contactFilter2d = new ContactFilter2D
        {
            useTriggers = true, useDepth = false, useLayerMask = false, useNormalAngle = false, useOutsideDepth = false, useOutsideNormalAngle = false
        };

        // These handlers only change the tint; a running FadeOut reads it on each step, so a catch
        // event during the fade recolors the shape at once.
        Assets.Game.Scripts.Logic.GameLogic.CaughtBadFish += SetBadColor;
        Assets.Game.Scripts.Logic.GameLogic.CaughtFishMatch += SetGoodColor;
        Assets.Game.Scripts.Logic.GameLogic.CaughtIncompatibleFish += SetNeutralColor;
    }

    private void OnDestroy()
    {
        Assets.Game.Scripts.Logic.GameLogic.CaughtBadFish -= SetBadColor;
        Assets.Game.Scripts.Logic.GameLogic.CaughtFishMatch -= SetGoodColor;
        Assets.Game.Scripts.Logic.GameLogic.CaughtIncompatibleFish -= SetNeutralColor;
    }

    void SetBadColor()
    {
        _startingColor = badColor;
    }

    void SetNeutralColor()
    {
        _startingColor = neutralColor;
    }

    void SetGoodColor(Fish[] fish)
    {
        _startingColor = goodColor;

    }
    public void Draw(Vector3[] points)
    {
        IsActive = true;
        // Points are copied to Vector2, dropping z, for the triangulator and the collider; the
        // mesh keeps the original 3D points.
        var vertices2D = new Vector2[points.Length];
        for (var i = 0; i < points.Length; i++)
        {
            vertices2D[i] = points[i];
        }

        var triangulator = new Triangulator(vertices2D);
        var triangles = triangulator.Triangulate();

        // The triangulator's index list becomes the mesh triangles over the same points.
        var mesh = new Mesh
        {
            vertices = points,
            triangles = triangles
        };

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        // The previous shape's mesh is released before the new one takes its place.
        Destroy(_filter.mesh);
        _filter.mesh = mesh;

        // One path only: the collider always matches just the latest outline.
        _collider.pathCount = 1;
        _collider.SetPath(0, vertices2D);

        StartCoroutine(FadeOut());
    }

    private IEnumerator FadeOut()
    {
        var color = _startingColor;

        // Alpha tweens from the tint's alpha to 0, and each step re-reads _startingColor instead
        // of the copy taken above.
        yield return FastTween.Tween(_startingColor.a, 0, _fadeDuration, alpha =>
        {
            color = _startingColor;
            color.a = alpha;
            _renderer.material.color = color;
        }, TweenEases.EaseType.Ease_OutExpo);

        // Clearing IsActive lets a new drawing start; the tint returns to neutral for the next
        // shape.
        IsActive = false;
        _startingColor = neutralColor;
    }

    /// <summary>
    /// Returns null when nothing overlaps; otherwise an array that may be empty if every hit was
    /// currency or tagged Corner.
    /// </summary>
    public Fish[] Test()
    {
        _collider.enabled = true;
        var count = _collider.OverlapCollider(_contactFilter2d, _results);
        _collider.enabled = false;

        if (count == 0)
        {
            return null;
        }

        var fish = new List<Fish>();
        for (var i = 0; i < count; i++)
        {
            var currency = _results[i].GetComponent<Assets.Game.Scripts.Entities.CurrencyObject>();
            if (currency != null)
            {
                // Currency is collected here and left out of the returned fish.
                currency.Collected();
            }
            else
            {
                // GetComponent gives null for a collider without Fish, and such a null is still
                // added unless the collider is tagged Corner.
                var targetFish = _results[i].GetComponent<Fish>();
                if (_results[i].tag == "Corner") /*no one likes a cornered fish*/
                {
                    continue;
                }
                fish.Add(targetFish);
            }
        }

        return fish.ToArray();
    }
}
