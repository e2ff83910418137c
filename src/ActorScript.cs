/*
 * Gives event actors actions that run as coroutines: a speech bubble that lasts a set time or
 * until a tap, walking, running or plain moving by an offset over time, turning to a yaw angle,
 * the Cast and Death triggers, and a timed destroy. Each action returns an IEnumerator, so the
 * caller can start it and wait for it to finish. The Animator found among the children at Awake
 * drives walking, running and the triggers. nextFlg is set from outside to cut a line short. After
 * any wait, the actions check this == null, so an actor destroyed partway through simply stops.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// イベントの登場人物（EventManagerScript.addActor～で付く）
/// セリフ（吹き出し）、歩く、走る、移動、回転、詠唱、死亡
/// </summary>
public class ActorScript : MonoBehaviour {

	//タップで立てる（セリフを早送り）
	[HideInInspector]
	public bool nextFlg;

	[HideInInspector]
	public Animator anim;

	void Awake () {
		anim = GetComponentInChildren<Animator> ();
	}

	/// <summary>
	/// セリフ：頭上に吹き出しを出し、time秒かタップまで待って消す
	/// fixFlg = true のセリフはタップで飛ばさない
	/// </summary>
	public IEnumerator comv (float time, string text, bool fixFlg = false) {
		// Cleared first so that a tap made before this line does not skip it.
		nextFlg = false;

		GameObject hukidasiObj = Instantiate (Resources.Load ("Prefabs/UI/Hukidasi") as GameObject);
		// The bubble goes under Canvas/MainPanel, so that object must exist when a line is spoken.
		GameObject canvasObj = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
		hukidasiObj.transform.SetParent (canvasObj.transform);
		hukidasiObj.transform.localScale = new Vector3 (1, 1, 1);
		hukidasiObj.transform.position = transform.position;
		hukidasiObj.GetComponent<HukidasiScript> ().target = transform;
		hukidasiObj.GetComponent<Text> ().text = text;

		float t = 0;
		// A fixFlg line ignores taps and always lasts the full time.
		while (t < time && (fixFlg || !nextFlg)) {
			t += Time.deltaTime;
			yield return null;
		}
		// Cleared again so the tap that ended this line does not also end the next one.
		nextFlg = false;
		Destroy (hukidasiObj);
	}

	public IEnumerator walk (float time, Vector3 delta, float delay = 0) {
		return go ("Walk", time, delta, delay);
	}

	public IEnumerator run (float time, Vector3 delta, float delay = 0) {
		return go ("Run", time, delta, delay);
	}

	//アニメーションなしで移動（運ばれる、浮く）
	public IEnumerator move (float time, Vector3 delta, float delay = 0) {
		return go (null, time, delta, delay);
	}

	//進行方向を向いて歩く・走る
	private IEnumerator go (string animName, float time, Vector3 delta, float delay) {
		if (delay > 0) {
			yield return new WaitForSeconds (delay);
		}
		if (this == null) {
			yield break;
		}
		if (animName != null) {
			if (delta.x != 0 || delta.z != 0) {
				// Faces the direction of travel: Atan2(x, z) gives the yaw, so delta (1, 0, 0)
				// gives 90 degrees. A move with no x or z part keeps the current facing.
				transform.rotation = Quaternion.Euler (0, Mathf.Atan2 (delta.x, delta.z) * Mathf.Rad2Deg, 0);
			}
			anim.SetBool (animName, true);
		}
		Vector3 start = transform.position;
		float t = 0;
		while (t < time && this != null) {
			t += Time.deltaTime;
			// The fraction is capped at 1, so the last frame lands exactly on start + delta even
			// when t overshoots time.
			transform.position = start + delta * Mathf.Min (t / time, 1f);
			yield return null;
		}
		if (this != null && animName != null) {
			anim.SetBool (animName, false);
		}
	}

	//y軸をangle度へ回す
	public IEnumerator rotation (float time, int angle, float delay = 0) {
		if (delay > 0) {
			yield return new WaitForSeconds (delay);
		}
		Quaternion from = transform.rotation;
		Quaternion to = Quaternion.Euler (0, angle, 0);
		float t = 0;
		while (t < time && this != null) {
			t += Time.deltaTime;
			transform.rotation = Quaternion.Slerp (from, to, Mathf.Min (t / time, 1f));
			yield return null;
		}
		if (this != null) {
			// Snaps to the exact angle, since the loop can end just short of it.
			transform.rotation = to;
		}
	}

	//詠唱
	public IEnumerator cast (int delay) {
		return playTrigger ("Cast", delay);
	}

	//倒れる
	public IEnumerator death (int delay) {
		return playTrigger ("Death", delay);
	}

	private IEnumerator playTrigger (string trigger, float delay) {
		if (delay > 0) {
			yield return new WaitForSeconds (delay);
		}
		if (this == null) {
			yield break;
		}
		anim.SetTrigger (trigger);
		// Waits one second after the trigger, so a caller waiting on this action gives the
		// animation time to play.
		yield return new WaitForSeconds (1.0f);
	}

	//time秒後に消える
	public void destroy (float time) {
		Destroy (gameObject, time);
	}
}
