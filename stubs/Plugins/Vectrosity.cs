// Replacement for the Vectrosity plug-in (not Vectrosity itself; a line renderer, so a plain
// stand-in): lines keep their points so a run can read the drawn path; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public enum LineType { Continuous, Discrete }

public class VectorLine
{
    public string name;
    public Vector3[] points3;
    public Color color;
    public Material material;
    public bool active = true;

    public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType)
    {
        this.name = name;
        points3 = (Vector3[])points.Clone();
        this.color = color;
        this.material = material;
        Vector.lines.Add(this);
    }

    public void Resize(Vector3[] newPoints) { points3 = (Vector3[])newPoints.Clone(); }
}

public static class Vector
{
    /// <summary>Every line made and not destroyed, so a run can read what was drawn.</summary>
    public static readonly List<VectorLine> lines = new List<VectorLine>();

    /// <summary>A renderer's work: nothing is drawn.</summary>
    public static void DrawLine(VectorLine line) { }

    /// <summary>Sets the caller's reference to null.</summary>
    public static void DestroyLine(ref VectorLine line)
    {
        lines.Remove(line);
        line = null;
    }

    /// <summary>A renderer's work: the texture is not drawn.</summary>
    public static void SetTextureScale(VectorLine line, float textureScale, float offset = 0f) { }
}
