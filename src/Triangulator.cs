/*
 * Splits a simple polygon into triangles by ear clipping and returns indices into the given
 * points. Vertices are first ordered counter-clockwise using the sign of the area. The loop then
 * clips convex ears that hold no other vertex. The collected list is reversed at the end, so the
 * output triangles wind clockwise.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Triangulator
{
	private readonly Vector2[] _points;

	public Triangulator(Vector2[] points)
	{
		// Takes a copy, so later changes to the caller's array don't affect the triangulation.
		_points = points.ToArray();
	}

	public Triangulator(Vector3[] points)
	{
		_points = new Vector2[points.Length];
		for (var i = 0; i < points.Length; i++)
		{
			// The implicit Vector3-to-Vector2 conversion drops z, so only the xy projection is
			// triangulated.
			_points[i] = points[i];
		}
	}

	public int[] Triangulate()
	{
		var indices = new List<int>();
		var n = _points.Length;

		if (n < 3)
			return indices.ToArray();

		var V = new int[n];
		// A positive area means counter-clockwise input. Otherwise V reverses the order, so the
		// ear test can always assume counter-clockwise.
		if (Area() > 0)
		{
			for (var v = 0; v < n; v++)
				V[v] = v;
		}
		else
		{
			for (var v = 0; v < n; v++)
				V[v] = n - 1 - v;
		}

		var nv = n;

		// Counts the attempts allowed without clipping an ear. If it runs out, the polygon is
		// treated as unclippable and the triangles found so far are returned.
		var count = 2*nv;
		var m = 0;
		for (var v = nv - 1; nv > 2;)
		{
			if ((count--) <= 0)
				return indices.ToArray();

			var u = v;
			if (nv <= u)
				u = 0;

			v = u + 1;
			if (nv <= v)
				v = 0;

			var w = v + 1;
			if (nv <= w)
				w = 0;

			if (Snip(u, v, w, nv, V))
			{
				var a = V[u];
				var b = V[v];
				var c = V[w];
				indices.Add(a);
				indices.Add(b);
				indices.Add(c);
				++m;
				var s = v;
				// Removes the ear tip v from V by shifting the later entries down, so the
				// remaining outline stays in order.
				for (var t = v + 1; t < nv; t++)
				{
					V[s] = V[t];
					s++;
				}

				--nv;
				count = 2*nv;
			}
		}

		indices.Reverse();
		return indices.ToArray();
	}

	private float Area()
	{
		var n = _points.Length;
		float A = 0;
		// Shoelace sum over consecutive vertex pairs, with p trailing q. The square
		// (0,0),(1,0),(1,1),(0,1) sums to 2, giving an area of 1.
		for (int p = n - 1, q = 0; q < n; p = q++)
		{
			var pval = _points[p];
			var qval = _points[q];
			A += pval.x*qval.y - qval.x*pval.y;
		}

		return (A*0.5f);
	}

	private bool Snip(int u, int v, int w, int n, int[] V)
	{
		int p;
		var a = _points[V[u]];
		var b = _points[V[v]];
		var c = _points[V[w]];
		// Rejects reflex or near-degenerate corners, whose cross product falls below epsilon for
		// counter-clockwise order.
		if (Mathf.Epsilon > (((b.x - a.x) * (c.y - a.y)) - ((b.y - a.y) * (c.x - a.x))))
			return false;
		for (p = 0; p < n; p++)
		{
			if ((p == u) || (p == v) || (p == w)) continue;
			var pval = _points[V[p]];
			if (InsideTriangle(a, b, c, pval))
				return false;
		}

		return true;
	}

	private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
	{
		float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
		float cCROSSap, bCROSScp, aCROSSbp;

		ax = C.x - B.x; ay = C.y - B.y;
		bx = A.x - C.x; by = A.y - C.y;
		cx = B.x - A.x; cy = B.y - A.y;
		apx = P.x - A.x; apy = P.y - A.y;
		bpx = P.x - B.x; bpy = P.y - B.y;
		cpx = P.x - C.x; cpy = P.y - C.y;

		aCROSSbp = ax * bpy - ay * bpx;
		cCROSSap = cx * apy - cy * apx;
		bCROSScp = bx * cpy - by * cpx;

		// A point exactly on an edge counts as inside, so the ear is rejected.
		return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
	}
}
