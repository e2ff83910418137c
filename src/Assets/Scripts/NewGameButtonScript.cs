/*
 * Starts a new game: saves PrepareData with firstPlayKbn 1, flushes PlayerPrefs, and loads
 * LoadScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 初回起動ボックス（FirstPlayBox）の「はじめから」ボタン
/// 初回プレイ（firstPlayKbn = 1：オープニングイベントから）を保存してロード画面へ
/// </summary>
public class NewGameButtonScript : MonoBehaviour {

	public void OnClick()
	{
		SaveManagerScript.Save("PrepareData", new PrepareScript.PrepareData { firstPlayKbn = 1 });
		PlayerPrefs.Save();
		SceneManager.LoadScene("LoadScene");
	}
}
