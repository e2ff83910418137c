/*
 * Merges the meshes of this object's grandchildren into one quad mesh on its own MeshFilter, then
 * deactivates those grandchildren.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 必要なクアッドのメッシュかつ、同系統なら同一グループだとみなして、
/// メッシュを統合する
/// </summary>
/// <remarks>
/// 親が必要なため、直属の親(子になるもの)は空オブジェクトにして、
/// 子の定義するメッシュをマージする
/// </remarks>
public class QuadCombineScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
        var allChildren = new List<GameObject>();

        // Only grandchildren are collected; the direct children serve as grouping parents and
        // their own meshes are ignored.
        foreach( Transform childA in this.transform) {
            foreach (Transform childB in childA.transform) {
                allChildren.Add(childB.gameObject);
            }
        }

        // データが複数あるときだけマージ
        if (allChildren.Count > 1) {
            var vertices = new List<Vector3>();
            var uvs = new List<Vector2>();
            var triangles = new List<int>();

            foreach (var child in allChildren) {
                var mesh = child.GetComponent<MeshFilter>().sharedMesh;
                // Indices are offset before this child's vertices are appended, so a second
                // child's index 0 becomes 4 when the first contributed 4 vertices.
                triangles.AddRange(mesh.GetIndices(0).Select(index => index + vertices.Count));
                // Vertices are baked into world space using each child's own transform.
                vertices.AddRange(mesh.vertices.Select(vertex => child.transform.localToWorldMatrix.MultiplyPoint3x4(vertex)));
                uvs.AddRange(mesh.uv);
            }

            var mergedMesh = new Mesh();
            mergedMesh.SetVertices(vertices);
            // Submesh 0 indices are read as quads, four per face.
            mergedMesh.SetIndices(triangles.ToArray(), MeshTopology.Quads, 0);
            mergedMesh.SetUVs(0, uvs);
            mergedMesh.RecalculateNormals();
            GetComponent<MeshFilter>().mesh = mergedMesh;
            foreach (var child in allChildren) {
                // Hiding the originals leaves only the merged mesh rendering.
                child.SetActive(false);
            }
            
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    
}
