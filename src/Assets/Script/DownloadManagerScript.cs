/*
 * Downloads a text file over HTTP when the component starts and logs the percentage each frame
 * until it finishes. On success it saves the bytes under the persistent data path with the URL's
 * file name, then reads that file back and logs it.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class DownloadManagerScript : MonoBehaviour
{
	void Start()
	{
		StartCoroutine(DownloadFile());
	}


	private IEnumerator DownloadFile()
	{
			WWW www = new WWW("http://game.example/app/inhale/test.txt");

			while (!www.isDone)
			{
				Debug.Log(Mathf.CeilToInt(www.progress * 100f));
				yield return null;
			}

			if (string.IsNullOrEmpty(www.error))
			{
				Debug.Log("ダウンロード完了");

				File.WriteAllBytes(Application.persistentDataPath + "/" + Path.GetFileName(www.url), www.bytes);

				ReadFile();
			}
			else
			{
				Debug.Log(www.error);
		}
	}

	void ReadFile(){

		string test = File.ReadAllText (Application.persistentDataPath + "/test.txt");

		Debug.Log(test);
	}
}
