/*
 * Leaves the result screen once ResultInit reports its update is complete. It fades in, clears the
 * collected exp, gold and lists, resets cmpNum, then loads the next scene. The saved PrepareData
 * and ResultInit's eventFlg pick a fixed event, the user's layer event or the main scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;

public class ResultBackScript : MonoBehaviour {

    static Action axt;

	public void OnClick(){
        // Disabled first to block repeat clicks; it is re-enabled below if the update is not yet
        // complete, so the player can press again.
        GetComponent<Button>().interactable = false;
        if(GameObject.Find("ResultInit").GetComponent<ResultInitScript>().updateCompFlg){
            FadeImage instance = Fade.Instance.gameObject.GetComponent<FadeImage>();
            instance.color = Color.black;
            instance.UpdateMaskTexture(Resources.Load<Texture2D>("Texture/fade1"));
            // The reset and scene load run in the callback, after the one-second fade.
            Fade.Instance.FadeIn(1.0f,delegate(){
                DataManagerScript.Instance.getData.exp = 0;
                DataManagerScript.Instance.getData.gold = 0;
                DataManagerScript.Instance.getData.itemList.Clear();
                DataManagerScript.Instance.getData.weaponList.Clear();
                DataManagerScript.Instance.getData.accList.Clear();
                CommonManagerScript.Instance.cmpNum = -1;
                PrepareScript.PrepareData data = SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData");
                // This check comes before eventFlg, so it takes priority over the layer event.
                if(data.firstPlayKbn == 8){
                    BGMManagerScript.Instance.PlayEventBGM1(3.0f, true);
                    CommonManagerScript.Instance.eventNo = 79;
                    CommonManagerScript.Instance.eventMapNo = 3;
                    SceneManager.LoadScene("EventScene");
                }else if(GameObject.Find("ResultInit").GetComponent<ResultInitScript>().eventFlg){
                    CommonManagerScript.Instance.SetEvent(DataManagerScript.Instance.userData.eventLayer);
                    SceneManager.LoadScene("EventScene");
                }else{
                    BGMManagerScript.Instance.PlayTownBGM(3.0f, false, true);
                    SceneManager.LoadScene("MainScene");
                }
            });
        }else{
            GetComponent<Button>().interactable = true;
        }
	}
}
