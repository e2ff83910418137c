using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Cutscene component that places the camera and seven actors, plays one scripted conversation,
/// then hands control back through a fade.
/// </summary>
public class Event0049:MonoBehaviour
{
	GameObject cameraObj;
    Dictionary<string,ActorScript> actorDic=new Dictionary<string,ActorScript>();
	string mob1;
	string mob2;
	string mob3;
	string arisu;
	string sinpu;
	string ivan;
	string nekuroko;

    /// <summary>
    /// Each addActor2 call returns the key under which that actor was stored in actorDic. The
    /// string fields keep those keys so _EventStart can index the dictionary. The three mobs and
    /// the pair at x 16.5 get heading 90, and the pair at x 18.5 gets the opposite heading, 270.
    /// </summary>
    void Start()
    {
    	cameraObj=EventManagerScript.addCamera(new Vector3(17.5f,0,-28.5f));
    	mob1=EventManagerScript.addActor2(actorDic,"Prefabs/Event/mob",new Vector3(16,0,-28),90);
    	mob2=EventManagerScript.addActor2(actorDic,"Prefabs/Event/mob2",new Vector3(16,0,-28.5f),90);
    	mob3=EventManagerScript.addActor2(actorDic,"Prefabs/Event/mob3",new Vector3(16,0,-29),90);
    	arisu=EventManagerScript.addActor2(actorDic,"Prefabs/Event/arisu",new Vector3(16.5f,0,-28.25f),90);
    	sinpu=EventManagerScript.addActor2(actorDic,"Prefabs/Event/sinpu",new Vector3(16.5f,0,-28.75f),90);
    	ivan=EventManagerScript.addActor2(actorDic,"Prefabs/Event/ivan",new Vector3(18.5f,0,-28.25f),270);
    	nekuroko=EventManagerScript.addActor2(actorDic,"Prefabs/Event/nekuroko",new Vector3(18.5f,0,-28.75f),270);

    	StartCoroutine(_EventStart());
    }
    
    /// <summary>
    /// A new touch anywhere except an event button sets nextFlg on every actor at once, not only
    /// the one currently speaking. The button test uses the position of touches[0].
    /// </summary>
    void Update()
    {
        int count=  Input.touches.Count(t=>t.phase==TouchPhase.Began);
        if(count > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position)){
            foreach(KeyValuePair<string, ActorScript> obj in actorDic)
            {
                obj.Value.nextFlg=true;
            }
        }
    }

    /// <summary>
    /// Each line is awaited with yield return, so lines play strictly one after another, with a 1.5
    /// second pause between them. The first line starts after 2 seconds.
    /// </summary>
    IEnumerator _EventStart()
    {
        yield return new WaitForSeconds(2.0f);
        yield return StartCoroutine(actorDic[ivan].comv(1.5f,"魔王は死に急いでいた俺に",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[ivan].comv(1.5f,"手を差し伸べてくれた",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[ivan].comv(1.5f,"最初はただの気まぐれかと思ったが",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[ivan].comv(1.5f,"魔族たちを守るためとはいえ",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[ivan].comv(1.5f,"人間を傷つけることをひどく嫌い",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[ivan].comv(1.5f,"暴虐の魔王と言われても",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[ivan].comv(1.5f,"尚、平和を願っていた",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[ivan].comv(1.5f,"人間も魔族も本質は変わらない",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[ivan].comv(1.5f,"争いたくなんてないんだ",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"魔王・・・",false));
        yield return new WaitForSeconds(1.5f);
        // The player's name is read when this line runs. A null name concatenates as an empty
        // string, so only the literal text around it is shown.
        yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"いえ、"+DataManagerScript.Instance.userData.name+"さんは",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"私たちを助けてくれました",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[nekuroko].comv(3.0f,DataManagerScript.Instance.userData.name+"さんに\n助けてもらった人たちが",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[nekuroko].comv(3.0f,"あなた方の中にも\nいるんじゃないですか？",false));
        yield return new WaitForSeconds(1.5f);
        // The three mobs speak together. mob1 and mob2 are started without waiting, and only
        // mob3's line is awaited before the pause.
        StartCoroutine(actorDic[mob1].comv(2.0f,"・・・",false));
        StartCoroutine(actorDic[mob2].comv(2.0f,"・・・",false));
        yield return StartCoroutine(actorDic[mob3].comv(2.0f,"・・・",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[arisu].comv(3.0f,"確かに、私は様々な人を\n助けているのを見たわ",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[arisu].comv(2.0f,"信じたい気持ちもある・・・",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[arisu].comv(2.0f,"けれど、あの魔王なんですよね・・・",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[sinpu].comv(3.0f,"確かに彼が直接手を下した\n訳ではないのかもしれない",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[sinpu].comv(2.0f,"ですがこれまでの長い対立を",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[sinpu].comv(2.5f,"我々はすぐに忘れることは出来ないのです",false));
        yield return new WaitForSeconds(1.5f);
        StartCoroutine(actorDic[ivan].comv(2.0f,"・・・",false));
        yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"・・・",false));
        yield return new WaitForSeconds(1.5f);

        // The fade and floor update happen only if eventEndFlg is still false at this point.
        // Otherwise the coroutine just ends. UpdateEventFloor is started on this component, so it
        // runs only while this component stays active.
        if(!CommonManagerScript.Instance.eventEndFlg){
        	Fade.Instance.FadeIn(1f,()=>{
				StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
        	});
        }
    }
}
