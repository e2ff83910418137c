/*
 * Toggles the mail box from the town screen. Update enables the button only while the player has
 * control and no menu is open. OnClick first closes any open menu. If there is no mail box, it
 * creates one under Canvas/MainPanel and takes control from the player; otherwise it destroys the
 * existing box, saves options and gives control back.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailButtonScript : MonoBehaviour {

    private TownPlayer player;

	// Use this for initialization
	void Start () {
        player = GameObject.Find("Player").GetComponent<TownPlayer>();
	}
	
	// Update is called once per frame
	void Update () {
        if (!player.controlFlg || player.menuFlg)
        {
            GetComponent<Button>().interactable = false;
        }
        else
        {
            GetComponent<Button>().interactable = true;
        }
	}

    public void OnClick()
    {
        GameObject nowMenu = GameObject.FindGameObjectWithTag("Menu");
        if (nowMenu != null)
        {
            Destroy(nowMenu);
        }

        // Looks the box up by Unity's default "(Clone)" instance name, so it finds only a box
        // created by instantiating the MailBox prefab.
        GameObject mailBoxObj = GameObject.Find("MailBox(Clone)");
        if (mailBoxObj == null)
        {
            if (AdMobManagerScript.Instance != null)
            {
                AdMobManagerScript.Instance.HideBanner();
            }

            GameObject mailBox = Instantiate(Resources.Load("Prefabs/Menu/MailBox") as GameObject);
            GameObject canvas = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            mailBox.transform.SetParent(canvas.transform);
            // SetParent is called without passing false, so scale and anchored position are reset
            // here to fit the panel at its center.
            mailBox.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            RectTransform rect_transform = mailBox.GetComponent<RectTransform>();
            rect_transform.anchoredPosition = new Vector2(0.0f, 0.0f);

            player.controlFlg = false;
        }
        else
        {
            if (AdMobManagerScript.Instance != null)
            {
                AdMobManagerScript.Instance.ShowBanner();
            }

            Destroy(mailBoxObj);

            CommonManagerScript.Instance.SaveOption();
            player.controlFlg = true;
        }
    }
}
