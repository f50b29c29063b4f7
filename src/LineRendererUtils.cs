using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds drawn lines: a smooth curve through waypoints, and a flat strip mesh along a curve.
/// </summary>
public static class LineRendererUtils {
    private const int kSamplesPerSegment = 8;

    /// <summary>
    /// A Catmull-Rom spline through every waypoint, sampled kSamplesPerSegment times between two.
    /// </summary>
    public static Vector3[] CreateSplineFromWayPoints(List<Vector3> wayPoints) {
        int last = wayPoints.Count - 1;
        var points = new List<Vector3>();
        for (int i = 0; i < last; i++) {
            Vector3 p0 = wayPoints[Math.Max(i - 1, 0)], p1 = wayPoints[i], p2 = wayPoints[i + 1], p3 = wayPoints[Math.Min(i + 2, last)];
            for (int s = 0; s < kSamplesPerSegment; s++) {
                float t = s / (float)kSamplesPerSegment;
                points.Add(0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t)));
            }
        }
        if (last >= 0) {
            points.Add(wayPoints[last]);
        }
        return points.ToArray();
    }

    /// <summary>
    /// A strip of the given width centred on the positions, in the XY plane. U runs 0 to 1 along the
    /// length (the line shader cuts it off by U), V across.
    /// </summary>
    public static Mesh GenerateLineMeshFromPositions(Vector3[] positions, float width) {
        int count = positions.Length;
        var vertices = new Vector3[count * 2];
        var uv = new Vector2[count * 2];
        var triangles = new int[Math.Max(count - 1, 0) * 6];

        var along = new float[count];
        for (int i = 1; i < count; i++) {
            along[i] = along[i - 1] + Vector3.Distance(positions[i - 1], positions[i]);
        }
        float length = count > 0 ? along[count - 1] : 0f;

        for (int i = 0; i < count; i++) {
            Vector3 direction = positions[Math.Min(i + 1, count - 1)] - positions[Math.Max(i - 1, 0)];
            Vector3 side = Vector3.Cross(Vector3.forward, direction).normalized * (width * 0.5f);
            float u = length > 0f ? along[i] / length : 0f;
            vertices[i * 2] = positions[i] + side;
            vertices[i * 2 + 1] = positions[i] - side;
            uv[i * 2] = new Vector2(u, 0f);
            uv[i * 2 + 1] = new Vector2(u, 1f);
        }

        for (int i = 0; i < count - 1; i++) {
            int v = i * 2;
            int[] quad = { v, v + 2, v + 1, v + 1, v + 2, v + 3 };
            quad.CopyTo(triangles, i * 6);
        }

        var mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        return mesh;
    }
}
