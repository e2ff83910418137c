/*
 * Plays a four-actor dialogue, then a camera cut, during which three actors are removed before
 * ivan speaks alone. Start places the camera and the actors. _EventStart runs the lines in order,
 * moves the camera away, destroys lisa, rusi and kurokisi, returns the camera, and finishes with
 * ivan's lines and the fade into UpdateEventFloor. Update keeps flagging nextFlg on every entry
 * still in actorDic on each new touch outside the event button.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Event0016 : MonoBehaviour {

	GameObject cameraObj;

	string ivan;
	string lisa;
	string kurokisi;
	string rusi;

	Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

	void Start () {

		cameraObj = EventManagerScript.addCamera (new Vector3 (-18.0f, 15.0f, -6.0f));

		cameraObj.transform.position = new Vector3(-18.0f, 15.0f, -6.0f);
		cameraObj.transform.rotation = Quaternion.Euler(new Vector3(46.0f, -37.0f, 0.0f));

		ivan = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/ivan", new Vector3 (10.5f, 0.0f, -14.0f), 270);
		lisa = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/lisa", new Vector3 (7.5f, 0.0f, -13.0f), 90);
		kurokisi = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/kurokisi", new Vector3 (10.5f, 0.0f, -13.0f), 270);
		rusi = EventManagerScript.addActor2 (actorDic, "Prefabs/Event/rusi", new Vector3 (9.0f, 0.0f, -11.5f), 180);

		StartCoroutine (_EventStart ());
	}

	void Update () {
		int tc = (from t in Input.touches where t.phase == TouchPhase.Began select t).Count ();
		if (tc > 0 && CommonManagerScript.Instance.IsEventButton (Input.touches [0].position) == false) {
			foreach (KeyValuePair<string, ActorScript> kvp in actorDic) {
				kvp.Value.nextFlg = true;
			}
		}
	}

	IEnumerator _EventStart() {
		yield return new WaitForSeconds(2f);

		yield return StartCoroutine (actorDic [lisa].comv (2f, "メラシュリナは欠席か"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [kurokisi].comv (3f, "メラシュリナはラディルゴンと\n仲が良かったからな"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [kurokisi].comv (2f, "仇討ちにでも行ったのだろう"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (2f, "恐らくな"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (4f, "我らにその気持ちを\n止めることは不可能だろう"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (3f, "次はこのままメラシュリナに\n任せることとする"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [rusi].comv (3f, "我らは不測の事態に備え\n魔王様の体をお守りするのだ"));

		yield return new WaitForSeconds(3f);

		// The camera is moved away 1.5 s before the Destroy calls, so the removals happen while
		// this second view is shown.
		cameraObj.transform.position = new Vector3(-22.3f, 2.84f, 4.16f);
		cameraObj.transform.rotation = Quaternion.Euler(new Vector3(4.7f, 122.9f, 0.0f));

		yield return new WaitForSeconds(1.5f);

		// The destroyed actors' entries stay in actorDic. Later steps must not call comv on lisa,
		// rusi or kurokisi, and only ivan is used after this point.
		Destroy(actorDic [lisa].gameObject);
		Destroy(actorDic [rusi].gameObject);
		Destroy(actorDic [kurokisi].gameObject);

		yield return new WaitForSeconds(3f);

		// Returns close to the starting pose; the rotation here is (45.9, -37.2) versus (46, -37)
		// at the start.
		cameraObj.transform.position = new Vector3(-18.0f, 15.0f, -6.0f);
		cameraObj.transform.rotation = Quaternion.Euler(new Vector3(45.9f, -37.2f, 0.0f));

		yield return new WaitForSeconds(2f);

		// Ivan's five lines each wait for their comv to finish and then 1.5 s.
		yield return StartCoroutine (actorDic [ivan].comv (3f, "・・・"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [ivan].comv (3f, "魔王様の「体」だと・・・"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [ivan].comv (3f, "奴め、何を企んでいる？"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [ivan].comv (3f, "・・・"));

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine (actorDic [ivan].comv (4f, "まぁ人間である俺には\n関係のないことだがな"));

		yield return new WaitForSeconds(1.5f);

		// The floor update only follows the fade when eventEndFlg is false.
		if (CommonManagerScript.Instance.eventEndFlg == false) {				
			Fade.Instance.FadeIn (1f, () => {
				StartCoroutine (CommonManagerScript.Instance.UpdateEventFloor ());
			});
		}
	}

}
