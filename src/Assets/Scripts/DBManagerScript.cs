/*
 * On Start, requests rows from a fixed URL and writes each row's CD, NAME and VALUE to the
 * console. Nothing is stored.
 */
using UnityEngine;
using System.Collections;

public class DBManagerScript : MonoBehaviour {

	private string m_url="http://game-api.example/php/inhale/v100/select_account.php";

	// Use this for initialization
	void Start () {
		StartCoroutine (GetUser());
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// データ取得
	/// </summary>
	/// <returns>The user.</returns>
	private IEnumerator GetUser()
	{
		WWW result = new WWW (m_url);
		yield return result;

		// On a request error nothing is parsed or logged.
		if (result.error == null){
			var data = LitJson.JsonMapper.ToObject (result.text);
			for (int i = 0; i < data.Count; i++){
				string cd = ((LitJson.IJsonWrapper)data[i]["CD"]).GetString();
				string name = ((LitJson.IJsonWrapper)data[i]["NAME"]).GetString();
				// VALUE arrives as a string and is converted to int, so non-numeric text throws
				// here and ends the coroutine.
				int value = System.Convert.ToInt32(((LitJson.IJsonWrapper)data[i]["VALUE"]).GetString());

				Debug.Log("コード:" + cd + " 名前:" + name + " 値:" + value);
			}
		}

		yield break;
	}
}
