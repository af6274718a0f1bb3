/*
 * Editor gizmo component that, while its object is selected, draws a line per vertex of the
 * MeshFilter's shared mesh for the normal, tangent and binormal in world space.
 * OnDrawGizmosSelected decides which kinds can be drawn and the visit order. DrawVertex draws one
 * vertex and records its world position so that later vertices at the same spot are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class VertexDisplay : MonoBehaviour
{
    public bool FirstToLast = false;
    public bool Enabled = true;
    public bool showNormals = true;
    public bool showTangents = true;
    public bool showBinormals = true;
    public float displayLengthScale = 1f;
    public Color normalColor = Color.blue;
    public Color tangentColor = Color.red;
    public Color binormalColor = Color.green;

    private void OnDrawGizmosSelected()
    {
        if (!Enabled) return;

        var filter = GetComponent<MeshFilter>();
        if (filter == null) return;

        var mesh = filter.sharedMesh;
        if (mesh == null) return;

        // A kind is drawn only when the mesh has one value per vertex, and binormals need both
        // normals and tangents.
        var shouldDrawNormals = showNormals && mesh.normals.Length == mesh.vertices.Length;
        var shouldDrawTangents = showTangents && mesh.tangents.Length == mesh.vertices.Length;
        var shouldDrawBinormals = showBinormals && shouldDrawNormals && shouldDrawTangents;

        var drawnList = new List<Vector3>(mesh.vertexCount);
        // Order matters because of the duplicate skip: where split vertices share a position, only
        // the first one visited is drawn, so FirstToLast picks which one shows.
        if (FirstToLast)
        {
            for (var i = 0; i < mesh.vertexCount; ++i)
                DrawVertex(i, mesh, drawnList, shouldDrawNormals, shouldDrawTangents, shouldDrawBinormals);
        }
        else
        {
            for (var i = mesh.vertexCount - 1; i >= 0; --i)
                DrawVertex(i, mesh, drawnList, shouldDrawNormals, shouldDrawTangents, shouldDrawBinormals);
        }
    }

    private void DrawVertex(int i, Mesh mesh, List<Vector3> drawn, bool doShowNormals, bool doShowTangents, bool doShowBinormals)
    {
        var vPos = transform.TransformPoint(mesh.vertices[i]);

        // Searches the drawn positions linearly, so the cost grows with the square of the vertex
        // count.
        if (drawn.Contains(vPos)) return;

        if (doShowNormals)
        {
            var vNormal = transform.TransformDirection(mesh.normals[i]);
            Gizmos.color = normalColor;
            Gizmos.DrawLine(vPos, vPos + vNormal * displayLengthScale);
        }

        if (doShowTangents)
        {
            var vTangent = transform.TransformDirection(mesh.tangents[i]);
            Gizmos.color = tangentColor;
            Gizmos.DrawLine(vPos, vPos + vTangent * displayLengthScale);
        }

        if (doShowBinormals)
        {
            // The binormal is normal × tangent scaled by the tangent's w, its handedness sign, and
            // TransformDirection drops w and ignores scale.
            var vBinormal = Vector3.Cross(transform.TransformDirection(mesh.normals[i]), transform.TransformDirection(mesh.tangents[i])) * mesh.tangents[i].w;
            Gizmos.color = binormalColor;
            Gizmos.DrawLine(vPos, vPos + vBinormal * displayLengthScale);
        }

        drawn.Add(vPos);
    }
}
