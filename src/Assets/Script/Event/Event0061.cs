/*
 * Shows a second ending-credit text on MainPanel, built the same way as in Event0059, then fades
 * to EventScene with eventNo 62 on map 3. There is no skip button, touch handling or event end
 * check.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TextFx;

public class Event0061 : MonoBehaviour
{
    void Start ()
    {
        GameObject.Find ("SkipButton").SetActive (false);

        StartCoroutine (_EventStart());

    }

    void Update()
    {
    }

    IEnumerator _EventStart(){

        yield return new WaitForSeconds (1);

        GameObject canvasObj = GameObject.Find ("Canvas").transform.FindChild("MainPanel").gameObject;

        GameObject textObj1 = Instantiate (Resources.Load ("Prefabs/Event/EndingText")) as GameObject;
        textObj1.gameObject.GetComponent<TextFxUGUI> ().text = "グラフィック\n山田 花子";
        // worldPositionStays is false so the prefab keeps its local layout under the panel, and
        // the scale is then set to 1.
        textObj1.transform.SetParent (canvasObj.transform, false);
        textObj1.transform.localScale = new Vector3 (1, 1, 1);

        yield return new WaitForSeconds (3);

        Fade.Instance.FadeIn (1f, () => {

            CommonManagerScript.Instance.eventNo = 62;
            CommonManagerScript.Instance.eventMapNo = 3;
            SceneManager.LoadScene ("EventScene");

        });     
    }

}
