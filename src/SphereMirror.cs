/*
 * Mirrors the mesh horizontally at start by flipping every U texture coordinate to 1 minus U.
 */
using UnityEngine;

public class SphereMirror : MonoBehaviour {

	void Start () {
		Vector2[] uvs = transform.GetComponent<MeshFilter>().mesh.uv;
		for (int i = 0; i < uvs.Length; i++) {
			uvs[i] = new Vector2(1f - uvs[i].x, uvs[i].y);
		}
		transform.GetComponent<MeshFilter>().mesh.uv = uvs;
	}

	void Update () {
	}
}
