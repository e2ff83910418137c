/*
 * Plays the game's background music through a single AudioSource on an object that survives scene
 * loads, reached through the static Instance. Each Play method loads its clip from Resources on
 * first use and caches it in the matching field. It then decides whether to keep the current
 * track, and otherwise stops the source, swaps the clip and starts it after a delay. Awake must
 * have run before any Play, Pause or Resume call, because it is what fetches the AudioSource.
 */
using UnityEngine;
using UnityEngine.UI;

public class BGMManagerScript : MonoBehaviour
{

	//シングルトン
	public static BGMManagerScript Instance { get; private set; }

	//オーディオソース
	private AudioSource audioSource;

	//各音楽ファイル(遅延読み込み)
	[System.NonSerialized]
	public AudioClip townBGM = null;
	[System.NonSerialized]
	public AudioClip dungeon1BGM = null;
	[System.NonSerialized]
	public AudioClip dungeon2BGM = null;
	[System.NonSerialized]
	public AudioClip dungeon3BGM = null;
	[System.NonSerialized]
	public AudioClip dungeon4BGM = null;

	[System.NonSerialized]
	public AudioClip bossBGM = null;	//ボス戦
	[System.NonSerialized]
	public AudioClip rokumaBGM = null;	//魔族6凶魔戦
	[System.NonSerialized]
	public AudioClip maouBGM = null;	//魔王戦
	[System.NonSerialized]
	public AudioClip eventBGM1 = null;	//イベント1
	[System.NonSerialized]
	public AudioClip eventBGM2 = null;	//イベント2
	[System.NonSerialized]
	public AudioClip elimBGM = null;	//特干戦
	[System.NonSerialized]
	public AudioClip edBGM = null;		//エンディング


	//ゲーム開始時に呼ばれるイベント関数
	void Awake ()
	{
		//シングルトンを設定する
		if (Instance != null) {
			//破棄する
			Destroy (gameObject);
			// Destroy takes effect only at the end of the frame, so this return keeps the
			// duplicate from reaching GetComponent below; its audioSource field stays null.
			return;
		} else {
			Instance = this;
			// Keeps the object, and so the music, alive when a new scene is loaded.
			DontDestroyOnLoad (gameObject);
		}

		// The AudioSource has to sit on this same GameObject.
		audioSource = GetComponent<AudioSource> ();
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	//--------------------再生関連------------------
	public void StopBGM ()
	{
		// This null check lets StopBGM be called even when no AudioSource was found.
		if (audioSource != null) {
			audioSource.Stop ();
		}
	}

	public void PauseBGM ()
	{
		// Pause keeps the clip and its playback position, so the UnPause in ResumeBGM continues
		// from the same point.
		audioSource.Pause ();
	}

	public void ResumeBGM ()
	{
		audioSource.UnPause ();
	}

	public void PlayTownBGM (float delay, bool forceFlg = false, bool stopFlg = true)
	{
		if (townBGM == null) {
			// The path is relative to a Resources folder. If the asset is missing or is not an
			// AudioClip, the field stays null and the load is tried again on the next call.
			townBGM = Resources.Load ("Music/town") as AudioClip;
		}
			
		// When stopFlg is false, a different track that is already assigned is left alone. For
		// example, with dungeon1 playing, PlayTownBGM(0f, false, false) returns here.
		if (audioSource.clip != townBGM && !stopFlg) {
			return;
		}
            
		//既に同じ物を再生してた場合は何もしない
		if (audioSource.clip == townBGM && !forceFlg) {
			return;
		}

		audioSource.Stop ();
		audioSource.clip = townBGM;
		// The delay is in seconds; PlayDelayed(2f) starts the track two seconds after this call.
		audioSource.PlayDelayed (delay);
	}

	public void PlayDungeon1BGM (float delay, bool stopFlg = true) {
		if (dungeon1BGM == null) {
			dungeon1BGM = Resources.Load ("Music/dungeon1") as AudioClip;
		}
			
		if (audioSource.clip != dungeon1BGM && !stopFlg) {
			return;
		}
            
		//既に同じ物を再生してた場合は何もしない
		if (audioSource.clip == dungeon1BGM && audioSource.isPlaying) {
			return;
		}

		audioSource.Stop ();
		audioSource.clip = dungeon1BGM;
		audioSource.PlayDelayed (delay);
	}

	public void PlayDungeon2BGM (float delay, bool stopFlg = true) {
		if (dungeon2BGM == null) {
			dungeon2BGM = Resources.Load ("Music/dungeon2") as AudioClip;
		}

		if (audioSource.clip != dungeon2BGM && !stopFlg) {
			return;
		}

		//既に同じ物を再生してた場合は何もしない
		if (audioSource.clip == dungeon2BGM && audioSource.isPlaying) {
			return;
		}

		audioSource.Stop ();
		audioSource.clip = dungeon2BGM;
		audioSource.PlayDelayed (delay);
	}

	public void PlayDungeon3BGM (float delay, bool stopFlg = true) {
		if (dungeon3BGM == null) {
			dungeon3BGM = Resources.Load ("Music/dungeon3") as AudioClip;
		}

		if (audioSource.clip != dungeon3BGM && !stopFlg) {
			return;
		}

		//既に同じ物を再生してた場合は何もしない
		if (audioSource.clip == dungeon3BGM && audioSource.isPlaying) {
			return;
		}

		audioSource.Stop ();
		audioSource.clip = dungeon3BGM;
		audioSource.PlayDelayed (delay);
	}

	public void PlayDungeon4BGM (float delay, bool stopFlg = true) {
		if (dungeon4BGM == null) {
			dungeon4BGM = Resources.Load ("Music/dungeon4") as AudioClip;
		}

		if (audioSource.clip != dungeon4BGM && !stopFlg) {
			return;
		}

		//既に同じ物を再生してた場合は何もしない
		if (audioSource.clip == dungeon4BGM && audioSource.isPlaying) {
			return;
		}

		audioSource.Stop ();
		audioSource.clip = dungeon4BGM;
		audioSource.PlayDelayed (delay);
	}

	public void PlayBossBGM (float delay, bool stopFlg = true) {
		if (bossBGM == null) {
			bossBGM = Resources.Load ("Music/boss") as AudioClip;
		}

		if (audioSource.clip != bossBGM && !stopFlg) {
			return;
		}

		// There is no same-clip check here, so calling this while the boss track is already
		// playing restarts it from the start.
		audioSource.Stop ();
		audioSource.clip = bossBGM;
		audioSource.PlayDelayed (delay);
	}

	public void PlayRokumaBGM (float delay, bool stopFlg = true) {
		if (rokumaBGM == null) {
			rokumaBGM = Resources.Load ("Music/six_devils") as AudioClip;
		}

		if (audioSource.clip != rokumaBGM && !stopFlg) {
			return;
		}

		audioSource.Stop ();
		audioSource.clip = rokumaBGM;
		audioSource.PlayDelayed (delay);
	}

	public void PlayMaouBGM (float delay, bool stopFlg = true) {
		if (maouBGM == null) {
			maouBGM = Resources.Load ("Music/maou") as AudioClip;
		}

		if (audioSource.clip != maouBGM && !stopFlg) {
			return;
		}

		audioSource.Stop ();
		audioSource.clip = maouBGM;
		audioSource.PlayDelayed (delay);
	}

	public void PlayEventBGM1 (float delay, bool stopFlg = true) {
		if (eventBGM1 == null) {
			eventBGM1 = Resources.Load ("Music/event1") as AudioClip;
		}

		if (audioSource.clip != eventBGM1 && !stopFlg) {
			return;
		}

		audioSource.Stop ();
		audioSource.clip = eventBGM1;
		audioSource.PlayDelayed (delay);
	}

	public void PlayEventBGM2 (float delay, bool stopFlg = true) {
		if (eventBGM2 == null) {
			eventBGM2 = Resources.Load ("Music/event2") as AudioClip;
		}

		if (audioSource.clip != eventBGM2 && !stopFlg) {
			return;
		}

		audioSource.Stop ();
		audioSource.clip = eventBGM2;
		audioSource.PlayDelayed (delay);
	}

	public void PlayElimBGM (float delay, bool stopFlg = true) {
		if (elimBGM == null) {
			elimBGM = Resources.Load ("Music/eliminator") as AudioClip;
		}

		if (audioSource.clip != elimBGM && !stopFlg) {
			return;
		}

		audioSource.Stop ();
		audioSource.clip = elimBGM;
		audioSource.PlayDelayed (delay);
	}

	/// <summary>
	/// Loads the clip into the cache without playing it, so a later PlayElimBGM call skips the
	/// load.
	/// </summary>
	public void loadElimBGM() {
		if (elimBGM == null) {
			elimBGM = Resources.Load ("Music/eliminator") as AudioClip;
		}
	}

	public void PlayEDBGM (float delay, bool stopFlg = true) {
		if (edBGM == null) {
			edBGM = Resources.Load ("Music/ed") as AudioClip;
		}

		if (audioSource.clip != edBGM && !stopFlg) {
			return;
		}

		audioSource.Stop ();
		audioSource.clip = edBGM;
		audioSource.PlayDelayed (delay);
	}
}
