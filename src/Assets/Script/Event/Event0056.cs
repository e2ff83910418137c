/*
 * Plays a cutscene that ends in a boss fight. First the boy actor runs up to maou while the camera
 * follows. Then darkened copies of arec and diana appear inside blast effects, and maou, arec and
 * diana exchange a long run of lines. Start places the camera and the first two actors, then
 * launches _EventStart, which drives every later step in order. Update runs alongside it: on a new
 * touch away from the event button, it sets nextFlg on every actor in actorDic. When the event end
 * flag is clear, the scene fades, saves progress and loads BossScene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;

public class Event0056 : MonoBehaviour
{

    private GameObject cameraObj;

    /// <summary>
    /// Maps the string keys returned by the EventManagerScript add methods to their ActorScript
    /// components. Every actor step in the coroutine is looked up here, and Update visits every
    /// entry, so any key not removed is still flagged on touch.
    /// </summary>
    private Dictionary<string,ActorScript> actorDic = new Dictionary<string,ActorScript>();

    private string boy;
    private string maou;

    void Start ()
    {
        // The camera starts at the boy's position. Both are later moved with the same first
        // argument, 5, so their moves are started as a pair.
        cameraObj = EventManagerScript.addCamera (new Vector3 (9,0,-25));

        boy = EventManagerScript.addActor ( actorDic ,"Prefabs/Chr/boy1", new Vector3 (9,0,-25),0);
        maou = EventManagerScript.addActor ( actorDic ,"Prefabs/Event/maou_no_wing", new Vector3 (9,0,-14),180);

        StartCoroutine (_EventStart());
    }


    void Update()
    {

        // Only touches in the Began phase are counted, so a finger held down does not trigger
        // again on later frames. The button test below reads the position of Input.touches[0].
        if (Input.touches.Count(t => t.phase == TouchPhase.Began) > 0)
        {
            // A tap on the event button is ignored here. Any other new touch sets nextFlg on all
            // actors, including blast effects still listed. The flag is never cleared in this
            // class.
            if ( !CommonManagerScript.Instance.IsEventButton( Input.touches[0].position ) )
            {
                foreach (KeyValuePair<string,ActorScript> pair in actorDic)
                {
                    pair.Value.nextFlg = true;
                }
            }
        }
    }

    /// <summary>
    /// A step yielded through StartCoroutine holds the script until that step finishes. A call made
    /// without yield runs alongside whatever follows. The fixed WaitForSeconds pauses space out the
    /// lines.
    /// </summary>
    IEnumerator _EventStart(){

        yield return new WaitForSeconds (1);

        // The camera move is not awaited; only the boy's run is. Both get the first argument 5 and
        // a forward step along z: 10 for the camera, 9 for the boy.
        StartCoroutine ( EventManagerScript.cameraMove (cameraObj , 5 , new Vector3 (0,0,10)));
        yield return StartCoroutine ( actorDic [boy].run ( 5 , new Vector3 (0,0,9) , 0 ) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "まさか",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 3 , "ここまで自ら来るとは\n"+"思わなかったぞ",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "わざわざ殺されに来るとは",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 3 , "殺しに行く手間が\n"+"省けたというものだ",false) );

        yield return new WaitForSeconds (1);

        string arec_dk = EventManagerScript.addActor3 (actorDic , "Prefabs/Event/yuusya_dk", new Vector3(8.25f, 0, -14.5f), 180);
        // The blast is spawned on the same spot as the darkened copy. It is given to Destroy with
        // a one-second delay, and its key is removed after a matching one-second wait. This drops
        // the entry at about the time the object goes. The darkened copy keeps its key.
        string shadowBlast = EventManagerScript.addActor (actorDic,"Prefabs/Event/ShadowSphereBlast",new Vector3 (8.25f,0,-14.5f),0);
        Destroy (actorDic [shadowBlast].gameObject,1.0f);

        yield return new WaitForSeconds (1);

        actorDic.Remove (shadowBlast);

        // The second copy follows the same pattern, placed 1.5 units further along x (9.75 against
        // 8.25).
        string diana_dk = EventManagerScript.addActor3 (actorDic , "Prefabs/Event/yuusya2_dk", new Vector3(9.75f, 0, -14.5f), 180);
        string shadowBlast2 = EventManagerScript.addActor (actorDic,"Prefabs/Event/ShadowSphereBlast",new Vector3 (9.75f,0,-14.5f),0);
        Destroy (actorDic [shadowBlast2].gameObject,1.0f);

        yield return new WaitForSeconds (1);

        actorDic.Remove (shadowBlast2);

        // The regular arec and diana sit 3.5 units nearer the camera than their copies (z -18
        // against -14.5). They face the other way: rotation 0 against 180.
        string arec = EventManagerScript.addActor3 (actorDic , "Prefabs/Chr/yuusya", new Vector3(8.25f, 0, -18f), 0);

        string diana = EventManagerScript.addActor3 (actorDic , "Prefabs/Chr/yuusya2", new Vector3(9.75f, 0, -18f), 0);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "この二人",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "見覚えがあるだろう？",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "勇者アレク",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "賢者ディアナ",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "フフフ",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "こいつらの力は本物そのもの",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "かつて死闘の末倒した二人と",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "この私",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "不完全な存在のお前に",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "倒すことが出来るかな",false) );

        yield return new WaitForSeconds (1);

        // The copies step back 0.5 and the camera pulls back 2. All three moves start without
        // waiting, so the two-second wait below is what holds the script while they run.
        StartCoroutine ( actorDic [arec_dk].run ( 1 , new Vector3(0,0,-0.5f) , 0 ) );
        StartCoroutine ( actorDic [diana_dk].run ( 1 , new Vector3(0,0,-0.5f) , 0 ) );

        StartCoroutine ( EventManagerScript.cameraMove (cameraObj , 1 , new Vector3 (0,0,-2)));

        yield return new WaitForSeconds (2);

        // The boy turns to rotation 180, toward arec and diana, while arec's first line starts.
        // The turn is not awaited.
        StartCoroutine (actorDic[boy].rotation(0.5f,180,0));
        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "魔王",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "助けに来たぜ！",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "ディアナもいますよ！",false) );

        yield return new WaitForSeconds (1);

        // arec and diana advance 1 along z, and the camera moves by the same amount. All three
        // start together and are covered by the two-second wait.
        StartCoroutine ( actorDic [arec].run ( 1 , new Vector3(0,0,1) , 0 ) );
        StartCoroutine ( actorDic [diana].run ( 1 , new Vector3(0,0,1) , 0 ) );



        StartCoroutine ( EventManagerScript.cameraMove (cameraObj , 1 , new Vector3 (0,0,1)));

        yield return new WaitForSeconds (2);

        StartCoroutine (actorDic[boy].rotation(0.5f,0,0));
        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "勇者だと！？",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "一体どういうことだ！？",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "簡単な話だ",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "俺達はあのとき",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "魔王に助けられていたのさ",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "何だと！？",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "幻惑魔法です",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "あなたは私達が死ぬ所を",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "見せられていただけなのですよ",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "まさか、魔王貴様！？",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "そう",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "俺達は戦闘をしながら",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "互いに言葉を交わし",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "戦うべき相手ではないと",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "感じとっていた",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "魔王に助けられるまで",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "半信半疑ではあったけどな",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "傷を癒すまでに時間が\n"+"かかりましたけど",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "何とか間に合いました！",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "なるほど",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "だが、魔王は",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "あの通り",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "人形を媒体とした不完全な存在",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "状況は何も変わっておらぬ",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "お喋りが過ぎたな",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "さぁ、捻りつぶしてくれよう",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [diana].comv ( 2 , "来ますよ！",false) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [arec].comv ( 2 , "やるぞ、魔王！",false) );

        yield return new WaitForSeconds (2);

        // eventEndFlg is checked only once, after the last line. If it is already true, the
        // coroutine ends without fading, saving or loading.
        if (!CommonManagerScript.Instance.eventEndFlg) {

            // Saving, music and the scene load all run inside the fade callback, so none of them
            // happens until the fade calls back.
            Fade.Instance.FadeIn (1f, () => {

                // preBossEventKbn is set to 8 and the whole recData is saved under "RecordData",
                // followed by PlayerPrefs.Save. All of this happens before BossScene is loaded.
                DataManagerScript.Instance.recData.preBossEventKbn = 8;
                SaveManagerScript.Save<RecordData>("RecordData", DataManagerScript.Instance.recData);
                PlayerPrefs.Save();

                BGMManagerScript.Instance.PlayRokumaBGM (3f, true);
                SceneManager.LoadScene ("BossScene");

            });
        }
    }
}
