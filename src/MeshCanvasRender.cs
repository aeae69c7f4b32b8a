/*
 * Draws a 3D mesh inside a UI Canvas as a Graphic. OnPopulateMesh reads the mesh's triangle index
 * list and emits one UI vertex per index. UpdateScale is separate: it returns a scaled copy of the
 * mesh and leaves the assigned one untouched. Awake passes the Graphic's material to the
 * CanvasRenderer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(CanvasRenderer))]
public class MeshCanvasRender : Graphic
{

    public Mesh mesh;
    /// <summary>
    /// Count of triangle indices that OnPopulateMesh reads; a value above mesh.triangles.Length
    /// makes triangles[i] throw.
    /// </summary>
    public int hoi;
    public Vector3 Scale = Vector3.one;
    public float lol = 1f;

    /// <summary>
    /// Scales every vertex about the origin, so Scale (2,1,1) maps (1,1,0) to (2,1,0). The source
    /// mesh keeps its vertices, and the caller owns the returned instance.
    /// </summary>
    public Mesh UpdateScale() 
    {
        Mesh newMesh = Instantiate(mesh);

        Vector3[] newVertices = new Vector3[newMesh.vertices.Length];

        Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Scale);

        for (int i = 0; i < newVertices.Length; i++)
        {
            Vector3 vertex = mesh.vertices[i];
            vertex = m.MultiplyPoint3x4(vertex);
            newVertices[i] = vertex;
        }
        newMesh.vertices = newVertices;
        newMesh.RecalculateBounds();

        return newMesh;
    }

    /// <summary>
    /// Emits one UI vertex per triangle index for the first hoi indices, centred on the mesh bounds
    /// and multiplied by lol; each three in a row make a triangle.
    /// </summary>
    protected override void OnPopulateMesh(VertexHelper vh)
    {

        vh.Clear();

        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;
        Vector3[] normals = mesh.normals;
        Vector2[] uv = mesh.uv;

        List<UIVertex> quad = new List<UIVertex>(triangles.Length);

        for (int i = 0; i < hoi; ++i)
        {
            UIVertex vert = new UIVertex();
            var index = triangles[i];
            // Subtracting the bounds centre puts the mesh's middle at the graphic's local origin;
            // e.g. a vertex at (3,1,0) with centre (1,1,0) and lol 2 lands at (4,0,0).
            vert.position = (vertices[index] - mesh.bounds.center) * lol;

            vert.uv0 = uv[index];
            vert.normal = normals[index];

            quad.Add(vert);
        }
        vh.AddUIVertexTriangleStream(quad);
    }
    protected override void Awake()
    {
        base.Awake();

        // Hands over the Graphic's material with no texture.
        GetComponent<CanvasRenderer>().SetMaterial(material, null);
    }
}
