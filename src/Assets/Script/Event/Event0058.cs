/*
 * Plays the scene after the final fight. maou, arec and diana trade lines, maou's death step runs,
 * and a shadow actor speaks and fades out. Next the boy runs forward, and inside a blast both he
 * and the old maou are removed; a new maou actor, facing the other way, finishes the dialogue.
 * _EventStart drives every step in order, while Update sets nextFlg on all actors on any new touch
 * away from the event button. Unless the event end flag is set, the fade callback starts the
 * ending music and reloads EventScene with eventNo 59 on map 2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;

public class Event0058 : MonoBehaviour
{

    private GameObject cameraObj;

    private Dictionary<string,ActorScript> actorDic = new Dictionary<string,ActorScript>();

    private string boy;
    private string maou;
    private string arec;
    private string diana;


    void Start ()
    {
        // The SkipButton object is found by name and hidden for the whole scene.
        GameObject.Find ("SkipButton").SetActive (false);

        cameraObj = EventManagerScript.addCamera (new Vector3 (9,0,-15));

        boy = EventManagerScript.addActor ( actorDic ,"Prefabs/Chr/boy1", new Vector3 (9,0,-15.5f),0);
        maou = EventManagerScript.addActor ( actorDic ,"Prefabs/Event/maou_no_wing", new Vector3 (9,0,-14),180);
        // arec and diana stand half a unit behind the boy, one on each side (x 8.25 and 9.75, z
        // -16 against -15.5). All three use rotation 0, while maou uses 180.
        arec = EventManagerScript.addActor ( actorDic ,"Prefabs/Chr/yuusya", new Vector3 (8.25f, 0, -16),0);
        diana = EventManagerScript.addActor ( actorDic ,"Prefabs/Chr/yuusya2", new Vector3 (9.75f, 0, -16),0);

        StartCoroutine (_EventStart());
    }


    void Update()
    {

        if (Input.touches.Count(t => t.phase == TouchPhase.Began) > 0)
        {
            if ( !CommonManagerScript.Instance.IsEventButton( Input.touches[0].position ) )
            {
                foreach (KeyValuePair<string,ActorScript> pair in actorDic)
                {
                    pair.Value.nextFlg = true;
                }
            }
        }
    }

    IEnumerator _EventStart(){

        yield return new WaitForSeconds (1.5f);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "ぐっ",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "なぜだ・・・",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "なぜ我が負ける",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "どうしてだ！！",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "魔王はな",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "とっても強いんだぜ？",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "そうです！",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "単純に力ではなく",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "心が強いんです！",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "平和を信じる心",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "人間や魔族を守ると決めた心",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "あなたはそんな力に\n"+"敗れたんですよ！",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "ぬうう・・・",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "さぁ、闇よ",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "サヨナラの時間だぜ",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "・・・",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "フフフ",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "この世に光がある限り",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "闇は不滅",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "ここで我がいなくなっても",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "再び闇は産まれる",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "でもその度に私達は乗り越えます！",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "フンッ",false) );

        yield return new WaitForSeconds (1);

        yield return actorDic [maou].death ( 0 );

        yield return new WaitForSeconds (0.5f);


        // The shadow actor appears on maou's spot with the same facing. The old maou stays in
        // actorDic until the swap further down.
        string dg = EventManagerScript.addActor ( actorDic ,"Prefabs/Event/shadow", new Vector3 (9,0,-14),180);

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [dg].comv ( 2 , "さらばだ",false) );

        yield return new WaitForSeconds (1);

        // Turning off looping on every object tagged shadow lets each particle system finish its
        // current cycle and stop. The shadow actor's three-second Destroy delay, matched by the
        // three-second wait, leaves time for the particles to die out.
        foreach (GameObject obj in GameObject.FindGameObjectsWithTag ("shadow")) {

            obj.GetComponent<ParticleSystem> ().loop = false;

        }

        Destroy (actorDic [dg].gameObject,3);

        yield return new WaitForSeconds (3);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "終わったのか？",false) );

        yield return new WaitForSeconds (1);

        // The boy's run is awaited, and a two-second pause follows before the swap.
        yield return StartCoroutine ( actorDic [boy].run ( 2 , new Vector3 (0,0,1.5f) , 0 ) );

        yield return new WaitForSeconds (2);

        // The swap happens within one frame, with no yields between its steps. The blast spawns,
        // the old maou is destroyed and its key removed, and the boy is destroyed. A new
        // maou_no_wing is then added on the same spot with rotation 0 instead of 180. The maou
        // field now holds the new key, so later lines address the new actor. The boy's entry stays
        // in actorDic.
        string shadowBlast = EventManagerScript.addActor (actorDic,"Prefabs/Event/StormSphereBlast",new Vector3 (9,0,-14),0);

        Destroy (actorDic [maou].gameObject);

        actorDic.Remove (maou);

        Destroy (actorDic [boy].gameObject);

        maou = EventManagerScript.addActor ( actorDic ,"Prefabs/Event/maou_no_wing", new Vector3 (9,0,-14),0);

        // The blast lasts two seconds, which fits inside the three-second wait that follows.
        Destroy (actorDic [shadowBlast].gameObject,2);

        yield return new WaitForSeconds (3);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "戻ったんでしょうか？",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "魔王",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "俺たち",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "人間と魔族は",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "手を取り合って",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "平和な世の中を",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "築くことが出来るかな？",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "ボロボロになってしまったが",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 3 , "この人形を返さねば\n"+"ならぬ相手がいる",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "返しやすい世界を作りたい",false) );

        yield return new WaitForSeconds (1);

        // maou turns to 180 without waiting, so the turn and the line start at the same moment.
        StartCoroutine (actorDic[maou].rotation(0.5f,180,0));

        yield return StartCoroutine ( actorDic [maou].comv ( 3 , "あの戦いの時も\n"+"そう言ったではないか",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "そうだったな",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "作ろう",false) );

        yield return new WaitForSeconds (1);

        // The lines from diana and arec start without waiting, and only maou's is awaited. All
        // three appear together, and the script resumes when maou's finishes.
        StartCoroutine ( actorDic [diana].comv ( 2 , "私たちの手で！",false) );

        StartCoroutine ( actorDic [arec].comv ( 2 , "俺たちの手で！",false) );

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "俺たちの手で！",false) );

        yield return new WaitForSeconds (1);

        // If eventEndFlg is already true, the scene ends here without fading or loading.
        if (!CommonManagerScript.Instance.eventEndFlg) {

            // eventNo and eventMapNo are set before LoadScene, so they are in place when
            // EventScene starts again. The value 59 matches the class name Event0059.
            Fade.Instance.FadeIn (1f, () => {

                BGMManagerScript.Instance.PlayEDBGM (2f, true);

                CommonManagerScript.Instance.eventNo = 59;
                CommonManagerScript.Instance.eventMapNo = 2;
                SceneManager.LoadScene ("EventScene");

            });
        }
    }

}
