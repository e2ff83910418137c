/*
 * Plays a one-speaker scene: Start places the camera, lady3 and boy1, then starts _EventStart.
 * After a 2-second opening wait, that coroutine awaits each of lady3's lines followed by a
 * 1.5-second pause. Update sets nextFlg on both actors whenever a touch begins away from the event
 * button. Unless eventEndFlg is set at the end, a FadeIn is started whose callback starts
 * UpdateEventFloor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Serialization;

public class Event0048 : MonoBehaviour
{
    //イベント用カメラ
    GameObject cameraObj;

    //キャラ
    string boy1;
    string lady3;

    /// <summary>
    /// Both actors are reached only through the keys kept in boy1 and lady3.
    /// </summary>
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();


    void Start()
    {
        cameraObj = EventManagerScript.addCamera(new Vector3(32f, 0f, -24f));
        lady3 = EventManagerScript.addActor2(actorDic, "Prefabs/Event/lady3", new Vector3(32.5f, 0f, -23.5f), 270);
        // boy1 stands 1.9 units from lady3 on x (30.6 against 32.5), with the opposite angle, 90
        // against 270.
        boy1 = EventManagerScript.addActor2(actorDic, "Prefabs/Chr/boy1", new Vector3(30.6f, 0f, -23.5f), 90);
        
        StartCoroutine(_EventStart());
    }


    void Update()
    {
        // Only touches in their Began phase count, so each tap signals once.
        int count = Input.touches.Count(t => t.phase == TouchPhase.Began);
        if (count > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position))
        {
            foreach (KeyValuePair<string, ActorScript> act in actorDic)
            {
                // boy1 gets the flag as well, even though only lady3 speaks in this scene.
                act.Value.nextFlg = true;
            }
        }
    }



    /// <summary>
    /// 会話
    /// </summary>
    IEnumerator _EventStart()
    {
        //開始前ウエイト
        yield return new WaitForSeconds(2f);

        // Every line is awaited before its pause, so the lines play strictly in the order written.
        yield return StartCoroutine(actorDic[lady3].comv(2f, "六魔将も残るは2人ね", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lady3].comv(2f, "漆黒の魔槍 レオヴォルト", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lady3].comv(2f, "常闇の悪鬼 ルシルフル", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lady3].comv(3f, "報告ではこの二人は\n六魔将の中でも別格よ", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lady3].comv(2f, "魔王を守護しているため", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lady3].comv(3f, "滅多に表に出てくることは\n無い二人だけれど", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lady3].comv(2f, "この二人が現れた地域は", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lady3].comv(2f, "どこも壊滅状態だったそうよ", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lady3].comv(2f, "今あなたは間違いなく", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lady3].comv(2f, "人類存続の要よ", false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[lady3].comv(2f, "決して無理はしないでね", false));
        yield return new WaitForSeconds(1.5f);

        // Nothing past this check runs when eventEndFlg is set.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1f, () =>
            {
                // Runs on this MonoBehaviour, so Unity stops it if this object is destroyed or
                // deactivated.
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });
            
        }
    }

}
