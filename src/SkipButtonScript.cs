/*
 * Ends the running event through EventManagerScript's shared instance when clicked.
 */
using UnityEngine;

/// <summary>
/// イベントのスキップボタン（EventSceneの"SkipButton"）
/// イベントの最後と同じ遷移でイベントを終える
/// </summary>
public class SkipButtonScript : MonoBehaviour {

	public void OnClick () {
		EventManagerScript.Instance.EndEvent ();
	}
}
