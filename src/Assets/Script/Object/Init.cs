/*
 * Caps the render height at 480 while keeping the aspect ratio, then applies the frame-rate option
 * and starts the opening fade.
 */
using UnityEngine;

public class Init : MonoBehaviour {

	[HideInInspector]
	private Fade fade;
	public bool speed_ON;
	public bool fadeFlg = true;

	// Use this for initialization
	void Awake () {
        // A 1920×1080 screen gets scale 0.444 and becomes 853×480; shorter screens keep their
        // size.
        float scale = 480f / Screen.height;
        if (scale > 1.0f) scale = 1.0f;

        // 新しい解像度を計算
        int newW = (int)(Screen.width * scale);
        int newH = (int)(Screen.height * scale);

        Screen.SetResolution(newW, newH, true, 60);
	}

	private void Start () {
        // フレームレートを設定
        if (CommonManagerScript.Instance.optData.fps == 30)
        {
            QualitySettings.vSyncCount = 2;
            Application.targetFrameRate = 30;
        }
        else
        {
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = 60;
        }

		fade = Fade.Instance;
		if (fade != null)
		{
			if(fadeFlg)fade.FadeOut(1.0f);
		}
    }

	// Update is called once per frame
	void Update () {
	}
}
