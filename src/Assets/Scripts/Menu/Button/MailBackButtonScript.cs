using UnityEngine;

public class MailBackButtonScript : MonoBehaviour {

    private TownPlayer player;

	// Use this for initialization
	void Start () {
        player = GameObject.Find("Player").GetComponent<TownPlayer>();
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void OnClick()
    {
        // The ad manager may be absent, so the banner call is guarded. The banner is hidden while
        // the mail box is open and shown again here.
        if (AdMobManagerScript.Instance != null)
        {
            AdMobManagerScript.Instance.ShowBanner();
        }

        // Gives control back to the player, which MailButtonScript turned off when it opened the
        // box.
        player.controlFlg = true;
        // Finds the box by its instantiated name, so it must come from the MailBox prefab and keep
        // that name.
        Destroy(GameObject.Find("MailBox(Clone)"));
    }
}
