/*
 * One handler toggles the option box. When no OptionBox clone exists and the town player's menu is
 * closed, it hides the banner, builds the box under Canvas/MainPanel and blocks player control.
 * Otherwise it shows the banner, destroys the box, saves the options and restores control.
 */
using UnityEngine;

// オプションボタン(街)とオプション画面の閉じるボタン
// 押すたびにオプション画面(Prefabs/Menu/OptionBox)を開閉し、閉じる時に設定を保存する
public class OptionButtonScript : MonoBehaviour {

    private TownPlayer player;

	// Use this for initialization
	void Start () {
        player = GameObject.Find("Player").GetComponent<TownPlayer>();
	}

    public void OnClick()
    {
        // Whether the box is open is decided only by finding this clone name, so the town button
        // and the box's close button share the same toggle.
        GameObject optionBoxObj = GameObject.Find("OptionBox(Clone)");
        if (optionBoxObj == null)
        {
            // Opening is refused while menuFlg is set; closing is always allowed.
            if (player.menuFlg)
            {
                return;
            }
            AdMobManagerScript.Instance.HideBanner();

            GameObject optionBox = Instantiate(Resources.Load("Prefabs/Menu/OptionBox") as GameObject);
            GameObject canvas = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            optionBox.transform.SetParent(canvas.transform);
            optionBox.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            RectTransform rect_transform = optionBox.GetComponent<RectTransform>();
            rect_transform.anchoredPosition = new Vector2(0.0f, 0.0f);

            player.controlFlg = false;
        }
        else
        {
            AdMobManagerScript.Instance.ShowBanner();

            Destroy(optionBoxObj);

            CommonManagerScript.Instance.SaveOption();
            player.controlFlg = true;
        }
    }
}
