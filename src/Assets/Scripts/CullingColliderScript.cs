/*
 * Each Update enables any Collider or Collider2D only if OnWillRenderObject saw the main camera
 * render the object since the previous Update, then clears the flag. Colliders therefore follow
 * the last rendered frame's visibility.
 */
using UnityEngine;

/// <summary>
/// Collider の有効・無効をカメラの描画に合わせる
/// </summary>
public class CullingColliderScript : MonoBehaviour {

	private const string MAIN_CAMERA_TAG_NAME = "MainCamera";

	/// <summary>
	/// 該当オブジェクトがメインカメラで描画される直前に算出する描画フラグ
	/// </summary>
	private bool _isRendered = false;

	void Update () {
		if (null != GetComponent<Collider>()) {
			GetComponent<Collider> ().enabled = _isRendered;
		}
		if (null != GetComponent<Collider2D>()) {
			GetComponent<Collider2D> ().enabled = _isRendered;
		}

		// 描画フラグを初期化する
		_isRendered = false;
	}

	void OnWillRenderObject() {
		// Scene 画面を除外する
		if (Camera.current.tag == MAIN_CAMERA_TAG_NAME) {
			_isRendered = true;
		}
	}
}
