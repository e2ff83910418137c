/*
 * Builds a texture atlas from the materials of this object's grandchildren. It remaps each child
 * mesh's UVs into that texture's atlas cell and gives every child one shared material. It then
 * merges the static children into this object's own mesh and hides the originals. All of this runs
 * once in Start, and only when there are at least two grandchildren.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
public class MeshCombineTest : MonoBehaviour {

	public bool useMipMaps = true;
	public TextureFormat textureFormat = TextureFormat.RGB24;

	// Use this for initialization
	void Start () {
		int tileSize;
		int textureSize;
		int atlasSize;

		Texture2D newTex;
		Material replacementMaterial;
		Texture2D tileTex;
		Mesh tileMesh;


		Hashtable tileHash = new Hashtable();
		List<GameObject> list = new List<GameObject>();
		foreach (Transform t in transform) {
			foreach (Transform t2 in t.transform) {
				list.Add(t2.gameObject);
			}
		}

		if(list.Count > 1){
			// Tile size is read from the first texture's width, so every tile is treated as square
			// and of that size.
			tileSize = list[0].GetComponent<Renderer>().material.mainTexture.width;
			textureSize = GetTextureSize(list);
			// Example: three distinct 64 pixel textures give a 2 by 2 grid and a 128 pixel atlas.
			atlasSize = textureSize * tileSize;
			newTex = new Texture2D(atlasSize, atlasSize, textureFormat, useMipMaps);

			//一つ一つのテクスチャをアトラスに張り付けている
			//すでにテクスチャを登録している場合は登録しないようにしている。
			for (int i = 0; i < list.Count; i++) {
				tileTex = (Texture2D) list[i].GetComponent<Renderer>().material.mainTexture;
				if(!tileHash.ContainsKey(tileTex)){
					// New textures fill cells in order: index i goes to column i % grid and row i
					// / grid. With a grid of 2, the third texture (index 2) lands at column 0, row
					// 1, pixel offset (0, 64) for 64 pixel tiles. The hash stores the cell, not
					// the pixel offset.
					int tileIndex = tileHash.Count;
					newTex.SetPixels(
						(tileIndex % textureSize) * tileSize,
						(tileIndex / textureSize) * tileSize, tileSize, tileSize, tileTex.GetPixels());
					tileHash.Add(tileTex,new Vector2(tileIndex % textureSize,tileIndex /textureSize));
				}
			}
			// Apply uploads the pixels written by SetPixels; without it the atlas would not show
			// them.
			newTex.Apply();

			//リプレイスメント作成
			replacementMaterial = new Material (list[0].GetComponent<Renderer>().material);
			replacementMaterial.mainTexture = newTex;

			CombineInstance[] combine = new CombineInstance[list.Count];
			for (int i = 0; i < list.Count; i++) {
				tileMesh = list[i].GetComponent<MeshFilter>().mesh;
				Vector2[] uvs = new Vector2[tileMesh.uv.Length];

				if(tileHash.ContainsKey(list[i].GetComponent<Renderer>().material.mainTexture)){
					//配置用の座標
					Vector2 uv = (Vector2)tileHash[list[i].GetComponent<Renderer>().material.mainTexture];

					for (int uIndex = 0; uIndex < tileMesh.uv.Length; uIndex++) {
						//ここで順番を指定している。
						//1.uvの倍率を分割数で調整
						uvs[uIndex] = tileMesh.uv[uIndex] / (float)textureSize;
						//2.テクスチャのある位置を指定
						uvs[uIndex].x += uv.x / textureSize;
						uvs[uIndex].y += uv.y / textureSize;
					}
				}
				tileMesh.uv = uvs;
				list[i].GetComponent<Renderer>().material = replacementMaterial;
			}

			//Mesh結合
			int notStaticCnt = 0;
			for (int i = 0; i < list.Count; i++) {
				if(list[i].isStatic){
					notStaticCnt++;
					// Each static child's vertices are placed with its localToWorldMatrix when the
					// meshes are combined.
					combine[i].mesh = list[i].GetComponent<MeshFilter>().mesh;
					combine[i].transform = list[i].transform.localToWorldMatrix;
				}

			}

			print(combine.Length);

			//Mesh結合判定
			if(notStaticCnt>1){
				transform.GetComponent<MeshFilter>().mesh = new Mesh();
				transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
				transform.gameObject.GetComponent<Renderer>().material = replacementMaterial;
				transform.gameObject.SetActive(true);
				for (int i = 0; i < list.Count; i++) {
					if(list[i].isStatic){
						list[i].SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Maps the number of distinct main textures to the grid side: 1 gives 1, 2 to 4 give 2, 5 to
	/// 16 give 4, 17 to 64 give 8, and 65 or more give 0.
	/// </summary>
	private int GetTextureSize (List<GameObject> o) {
		ArrayList textureList = new ArrayList();
		for (int i = 0; i < o.Count; i++) {
			if(!textureList.Contains(o[i].GetComponent<Renderer>().material.mainTexture)){
				textureList.Add(o[i].GetComponent<Renderer>().material.mainTexture);
			}
		}

		//1x1
		if(textureList.Count==1){
			return 1;
		}

		//2x2
		if(textureList.Count<5){
			return 2;
		}
		//4x4
		if(textureList.Count<17){
			return 4;
		}
		//8x8
		if(textureList.Count<65){
			return 8;
		}
		return 0;
	}

}
