/*
 * Plays a staged scene where two actors talk, a third walks in and speaks, and the first two run
 * off in opposite directions. Start spawns james, zombie and mera around the point handed to
 * addCamera and starts _EventStart. Unlike the dialogue-only scenes, the coroutine mixes awaited
 * lines with walk, rotation and run coroutines that are started without waiting, so several
 * actions overlap. Update raises nextFlg on every actor for a new tap outside the event button.
 * The scene closes with the usual eventEndFlg check, fade and floor update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0020 : MonoBehaviour {

    /// <summary>
    /// Holds each spawned actor's ActorScript under the key addActor2 returned. The string fields
    /// james, zombie and mera hold these keys.
    /// </summary>
    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();
    GameObject cameraObj;
    string james;
    string zombie;
    string mera;

    void Start () {
        // カメラ設定
        cameraObj = EventManagerScript.addCamera(new Vector3(9.5f,0,-13));
        // アクター設定
        james = EventManagerScript.addActor2(actorDic,"Prefabs/Event/james",new Vector3(9f,0,-13),135);
        zombie = EventManagerScript.addActor2(actorDic,"Prefabs/Event/zombie",new Vector3(10f,0,-13),225);
        // mera starts at z -7.5, 5.5 units from the pair at z -13, so the two walks later in the
        // coroutine move it toward them.
        mera = EventManagerScript.addActor2(actorDic,"Prefabs/Event/mera",new Vector3(9.5f,0,-7.5f),180);

        // イベント開始
        StartCoroutine(_EventStart());
    }

    void Update() {
        if (Input.touches.Count(t => t.phase == TouchPhase.Began) > 0) {
            if (!CommonManagerScript.Instance.IsEventButton(Input.touches[0].position)) {
                foreach(KeyValuePair<string,ActorScript> actorInfo in actorDic) {
                    actorInfo.Value.nextFlg = true;
                }
            }
        }
    }

    //　イベント開始
    IEnumerator _EventStart() {
        yield return new WaitForSeconds(2f);
        // The 2f, 3f and similar first arguments are passed to comv as floats here. The first
        // three scenes pass integers instead.
        yield return StartCoroutine(actorDic[zombie].comv(2f, "ラディルゴン様がやられたらしいぞ",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[james].comv(2f, "なんだって！？",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[zombie].comv(2f, "あの方を倒せるほどの\n者がいるとすれば",false));
        // Started without yield, so mera's 3-second walk of -4 in z (from -7.5 to -11.5) overlaps
        // the next line.
        StartCoroutine(actorDic[mera].walk(3f,new Vector3(0f,0,-4f),0f));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[james].comv(3f, "まさか・・・勇者？",false));
        yield return new WaitForSeconds(1f);
        // Not awaited. mera's line is still playing while james and zombie turn 0.5 seconds later
        // and james answers.
        StartCoroutine(actorDic[mera].comv(3f, "こんなに早くに勇者が現れるものか！",false));
        yield return new WaitForSeconds(0.5f);
        // Both turns run in parallel over 0.25 seconds. The following 0.25-second wait lets them
        // finish before james's awaited line.
        StartCoroutine(actorDic[james].rotation(0.25f,0,0));
        StartCoroutine(actorDic[zombie].rotation(0.25f,0,0));
        yield return new WaitForSeconds(0.25f);
        yield return StartCoroutine(actorDic[james].comv(3f, "メラシュリナ様！",false));
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(actorDic[mera].comv(3f, "きっと人間達にひどい罠に\nかけられたに決まっている！",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mera].comv(2f, "私が奴らを止める",false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mera].comv(2f, "誰にも邪魔はさせない！",false));
        yield return new WaitForSeconds(1f);
        // A second walk of -3 in z brings mera to z -14.5, past the pair's starting z of -13.
        StartCoroutine(actorDic[mera].walk(3f,new Vector3(0f,0f,-3f),0f));
        StartCoroutine(actorDic[james].comv(1.5f, "ヒィ！",false));
        StartCoroutine(actorDic[zombie].comv(1.5f, "ヒィ！",false));
        // james runs -10 in x and zombie +10 in x, so they flee in opposite directions. Both runs,
        // the shouts and mera's walk are started together and none is awaited.
        StartCoroutine(actorDic[james].run(3f,new Vector3(-10f,0f,0f),0f));
        StartCoroutine(actorDic[zombie].run(3f,new Vector3(10f,0f,0f),0f));
        // Only 0.5 seconds pass before the fade, so the 3-second runs and walk are still in
        // progress when the fade begins.
        yield return new WaitForSeconds(0.5f);


        // Runs the fade and floor update only if eventEndFlg is still false.
        if (!CommonManagerScript.Instance.eventEndFlg) {
            var fade = Fade.Instance;
            fade.FadeIn(1f,() => StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor()));
        }
    }

}
