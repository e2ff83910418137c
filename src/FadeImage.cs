/*
 * Holds the fade colour, the mask texture and the cover amount. Range clamps writes into 0 to 1,
 * so setting 1.3 stores 1.
 */
using UnityEngine;

/// <summary>
/// フェード用の画面を覆う画像（Fadeと同じオブジェクト）
/// color: 覆う色、maskTexture: 覆い方の形、Range: 覆っている量 0～1
/// </summary>
public class FadeImage : MonoBehaviour {

	public Color color = Color.black;

	public Texture maskTexture;

	[SerializeField, Range(0f, 1f)]
	private float cutoutRange;

	public float Range {
		get { return cutoutRange; }
		set { cutoutRange = Mathf.Clamp01 (value); }
	}

	public void UpdateMaskTexture (Texture2D texture) {
		maskTexture = texture;
	}
}
