/*
 * Keeps one fader across scenes, starting from FadeImage's current amount. FadeIn and FadeOut stop
 * any running fade, so a pending action is dropped. They then move the amount toward 1 or 0, write
 * it to FadeImage each frame, and call action when it is reached.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 画面のフェード（シーンをまたいで残る）
/// FadeIn: time秒で画面を覆ってから action を呼ぶ / FadeOut: time秒で画面を戻す
/// 覆い方は同じオブジェクトの FadeImage（色、マスク）
/// </summary>
public class Fade : MonoBehaviour {

	public static Fade Instance { get; private set; }

	private FadeImage fade;

	[Range(0f, 1f)]
	private float cutoutRange;

	void Awake () {
		if (Instance != null) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad (gameObject);

		fade = GetComponent<FadeImage> ();
		cutoutRange = fade.Range;
	}

	public Coroutine FadeIn (float time, Action action) {
		StopAllCoroutines ();
		return StartCoroutine (FadeCoroutine (1f, time, action));
	}

	public Coroutine FadeOut (float time, Action action = null) {
		StopAllCoroutines ();
		return StartCoroutine (FadeCoroutine (0f, time, action));
	}

	//残りの量に合わせて time 秒の速さで target まで
	private IEnumerator FadeCoroutine (float target, float time, Action action) {
		while (cutoutRange != target) {
			// The rate is one full range per time, so FadeIn(1) starting from 0.5 takes 0.5
			// seconds; a time of 0 or less jumps straight to target.
			cutoutRange = time > 0 ? Mathf.MoveTowards (cutoutRange, target, Time.deltaTime / time) : target;
			fade.Range = cutoutRange;
			yield return null;
		}
		if (action != null) {
			action ();
		}
	}
}
