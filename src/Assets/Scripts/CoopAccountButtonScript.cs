/*
 * Links an existing account from an ID and password. OnClick requires both to be at least five
 * characters, locks the form and starts CoopAccount. CoopAccount posts the ID and a SHA-256 hex
 * digest of the password to the server. A reply with rows is saved through SaveManagerScript along
 * with a PrepareData whose firstPlayKbn is 0, and then LoadScene is opened. An empty reply unlocks
 * the form and shows an error, while a failed request is passed to
 * CommonManagerScript.connectErrFunc.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CoopAccountButtonScript : MonoBehaviour {
	/// <summary>
	/// Filled by OnClick and read later by the coroutine, so the request uses the values checked at
	/// click time.
	/// </summary>
	string id = string.Empty;
	string pass = string.Empty;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void OnClick()
	{
		id = GameObject.Find("InputID").GetComponent<InputField>().text;
		pass = GameObject.Find("InputPass").GetComponent<InputField>().text;

		// The ID is checked first, so an ID like "abcd" stops here and no password message is
		// shown.
		if (id.Length < 5)
		{
			GameObject.Find("ErrText").GetComponent<Text>().text = "IDは5文字以上入力してください。";
			return;
		}

		if (pass.Length < 5)
		{
			GameObject.Find("ErrText").GetComponent<Text>().text = "PASSは5文字以上入力してください。";
			return;
		}

		// These controls stay disabled until the request finishes; only the empty-result branch
		// turns them back on.
		GameObject.Find("BackButton").GetComponent<Button>().interactable = false;
		GameObject.Find("CoopButton").GetComponent<Button>().interactable = false;
		GameObject.Find("InputID").GetComponent<InputField>().interactable = false;
		GameObject.Find("InputPass").GetComponent<InputField>().interactable = false;
		StartCoroutine(CoopAccount());
	}

	IEnumerator CoopAccount ()
	{
		WWWForm form = new WWWForm();
		form.AddField("id", id);
		form.AddField("pass", GetSha256(pass));

		// The request path includes the version string taken from CommonManagerScript.
		WWW result = new WWW(string.Format("https://game-api.example/php/inhale/{0}/coop_account.php", CommonManagerScript.Instance.GetSqlVersion),form.data);

		yield return result;

		// A reply counts as success when there is no transport error and the body does not start
		// with "ERR"; bodies shorter than three characters skip the prefix test.
		if (result.error == null && (result.text.Length < 3 || result.text.Substring(0, 3) != "ERR"))
		{
			var data = LitJson.JsonMapper.ToObject ( result.text );

			if ( data.Count == 0 ) {
				GameObject.Find("BackButton").GetComponent<Button>().interactable = true;
				GameObject.Find("CoopButton").GetComponent<Button>().interactable = true;
				GameObject.Find("InputID").GetComponent<InputField>().interactable = true;
				GameObject.Find("InputPass").GetComponent<InputField>().interactable = true;
				GameObject.Find ("ErrText").GetComponent<Text> ().text = "存在しないアカウントです。";
			} else {

				var ad = new AccountData ();

				for ( int i = 0; i < data.Count; i++ )
				{
					// Every row writes the same AccountData fields, so after the loop it holds the
					// last row's values.
					ad.accountCd = ((LitJson.IJsonWrapper)data[i]["ACCOUNT_CD"]).GetString();
					ad.password = ((LitJson.IJsonWrapper)data[i]["PASSWORD"]).GetString();
					ad.version = ((LitJson.IJsonWrapper)data[i]["VERSION"]).GetInt();

					var recData = new RecordData ();
					recData.playTime = ((LitJson.IJsonWrapper)data[i]["PLAY_TIME"]).GetString();
					recData.maxFloor = ((LitJson.IJsonWrapper)data[i]["MAX_FLOOR"]).GetInt();
					recData.dieNum = ((LitJson.IJsonWrapper)data[i]["DIE_NUM"]).GetInt();
					recData.maxGold = ((LitJson.IJsonWrapper)data[i]["MAX_GOLD"]).GetInt();
					recData.killEnemyNum = ((LitJson.IJsonWrapper)data[i]["KILL_ENEMY_NUM"]).GetInt();
					recData.getLegend = ((LitJson.IJsonWrapper)data[i]["GET_LEGEND"]).GetInt();

					// Each row is saved under the same "RecordData" key, so only the last row's
					// record remains stored.
					SaveManagerScript.Save ("RecordData", recData);
					PlayerPrefs.Save();
				}

				SaveManagerScript.Save ("AccountData", ad);
				PlayerPrefs.Save();

				string accountKey = "PrepareData";
				var prepare = new PrepareScript.PrepareData ();

				prepare.firstPlayKbn = 0;
				SaveManagerScript.Save ( accountKey, prepare );
				PlayerPrefs.Save();
				SceneManager.LoadScene("LoadScene");
			}
		}
		else
		{
			CommonManagerScript.Instance.connectErrFunc (result.text);
			yield break;
		}
	}

	/// <summary>
	/// Hashes the UTF-8 bytes of the text and formats each byte with "{0:x2}" as two lowercase hex
	/// digits, so the 32-byte digest becomes 64 characters; for example, byte 10 becomes "0a".
	/// </summary>
	static string GetSha256( string target )
	{
		SHA256 SA = SHA256.Create();
		byte[] data = Encoding.UTF8.GetBytes( target );  //変換文字列

		byte[] hash = SA.ComputeHash( data );

		//バイト値を文字列へ変換
		StringBuilder sb = new StringBuilder();

		for( int i=0; i<hash.Length; i++ ){
			sb.AppendFormat( "{0:x2}", hash[i] );
		}

		return sb.ToString();
	}
}
