/*
 * Stages a dialogue scene. Start spawns a camera and fifteen actors through EventManagerScript and
 * keeps each returned key in a field, then launches _EventStart. That coroutine plays the scripted
 * lines, looking each actor up in actorDic by its key. Update runs alongside the script and, on a
 * new touch outside the event button, raises nextFlg on every actor. Nearly every line is awaited
 * before a fixed pause, so the scene plays strictly in order, and it ends with a fade and the
 * floor update unless eventEndFlg is already set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0050:MonoBehaviour
{
	GameObject cameraObj;
    /// <summary>
    /// Keyed by the strings addActor2 returns, which the fields below hold. An actor must be added
    /// in Start before _EventStart indexes the dictionary with its field, otherwise the lookup
    /// fails on a null or missing key.
    /// </summary>
    Dictionary<string,ActorScript> actorDic=new Dictionary<string,ActorScript>();
	/// <summary>
	/// These hold actor keys. ivan, nekuroko, rusi's listeners on the right (mera, radi, lisa,
	/// kurokisi) and ivan are placed in the scene but speak no lines in this script.
	/// </summary>
	string mob1;
	string mob2;
	string mob3;
	string mob4;
	string mob5;
	string mob6;
	string arisu;
	string sinpu;
	string ivan;
	string nekuroko;
	string rusi;
	string mera;
	string radi;
	string lisa;
	string kurokisi;

    void Start()
    {
    	// The camera sits at x 17.5, between the left group (x 15.5 to 16.5) and the right group
    	// (x 18.5 to 19.5). Its z of -28.5 matches the middle row of both groups.
    	cameraObj=EventManagerScript.addCamera(new Vector3(17.5f,0,-28.5f));
    	// Left group: rows at z -28, -28.5 and -29 in columns x 15.5 and 16, all given angle 90 by
    	// the last argument.
    	mob1=EventManagerScript.addActor2(actorDic,"Prefabs/Event/syouninn4",new Vector3(16,0,-28),90);
    	mob2=EventManagerScript.addActor2(actorDic,"Prefabs/Event/lady3",new Vector3(16,0,-28.5f),90);
    	mob3=EventManagerScript.addActor2(actorDic,"Prefabs/Event/sannzoku",new Vector3(16,0,-29),90);
    	mob4=EventManagerScript.addActor2(actorDic,"Prefabs/Event/mob",new Vector3(15.5f,0,-28),90);
    	mob5=EventManagerScript.addActor2(actorDic,"Prefabs/Event/mob2",new Vector3(15.5f,0,-28.5f),90);
    	mob6=EventManagerScript.addActor2(actorDic,"Prefabs/Event/mob3",new Vector3(15.5f,0,-29),90);
    	// The two left-side actors who answer later stand in front of their group at x 16.5,
    	// between its rows at z -28.25 and -28.75.
    	arisu=EventManagerScript.addActor2(actorDic,"Prefabs/Event/arisu",new Vector3(16.5f,0,-28.25f),90);
    	sinpu=EventManagerScript.addActor2(actorDic,"Prefabs/Event/sinpu",new Vector3(16.5f,0,-28.75f),90);
    	// Right group at angle 270, opposite the left group's 90, in columns x 19 and 19.5.
    	kurokisi=EventManagerScript.addActor2(actorDic,"Prefabs/Event/kurokisi",new Vector3(19f,0,-28),270);
    	radi=EventManagerScript.addActor2(actorDic,"Prefabs/Event/radi_no_wing",new Vector3(19f,0,-28.5f),270);
    	ivan=EventManagerScript.addActor2(actorDic,"Prefabs/Event/ivan",new Vector3(19f,0,-29),270);
    	lisa=EventManagerScript.addActor2(actorDic,"Prefabs/Event/lisa",new Vector3(19.5f,0,-28),270);
    	mera=EventManagerScript.addActor2(actorDic,"Prefabs/Event/mera",new Vector3(19.5f,0,-28.5f),270);
    	nekuroko=EventManagerScript.addActor2(actorDic,"Prefabs/Event/nekuroko",new Vector3(19.5f,0,-29),270);
    	// The main speaker stands alone at x 18.5, half a unit ahead of the right group and
    	// centred on z -28.5.
    	rusi=EventManagerScript.addActor2(actorDic,"Prefabs/Event/rusi",new Vector3(18.5f,0,-28.5f),270);


    	// Started last, so every key field is set before the script reads actorDic.
    	StartCoroutine(_EventStart());
    }
    
    void Update()
    {
        // Counts only touches that began this frame; a held finger adds nothing on later frames.
        int count=  Input.touches.Count(t=>t.phase==TouchPhase.Began);
        // The button check uses the position of touches[0], which need not be the touch that
        // began. A tap on the event button does not advance the dialogue.
        if(count > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position)){
            foreach(KeyValuePair<string, ActorScript> obj in actorDic)
            {
                // Set on every actor rather than only the current speaker, so the signal does not
                // depend on who is talking.
                obj.Value.nextFlg=true;
            }
        }
    }

    IEnumerator _EventStart()
    {
        // A two-second lead-in before the first line.
        yield return new WaitForSeconds(2.0f);
        // Each awaited comv finishes before the next step, and a fixed 1.5-second gap follows. The
        // first argument rises from 1.5 to 2.0, 3.0 or 4.0 for longer or two-line text, where \n
        // splits the lines.
        yield return StartCoroutine(actorDic[rusi].comv(1.5f,"私は六魔将の長",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(1.5f,"ルシルフルと申します",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(1.5f,"今回の一連の出来事は",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(1.5f,"全て私の責任です",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(1.5f,"本当に申し訳ございませんでした",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"魔王様は本当は",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"心の優しい方で",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"人間と魔族との平和を",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"常に考えていました",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(3.0f,"私が闇などに\n操られなければ",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"こんなことには\nならなかったはずです",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"闇は恐ろしい存在です",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"人間と魔族を互いに憎ませ",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"世界を滅亡させようとしています",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"人間と魔族の協力無くして",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"闇を討つことは難しいでしょう",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"必ず今回のことは報います",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"ですが今だけは",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(4.0f,"闇を討つことに協力して\nもらえないでしょうか？",false));

        // The first seven silent reactions start without being awaited, so they run alongside the
        // eighth. Only sinpu's is awaited, so the wait covers that coroutine alone, even though
        // all eight share the 2.0 argument.
        StartCoroutine(actorDic[mob1].comv(2.0f,"・・・",false));
        StartCoroutine(actorDic[mob2].comv(2.0f,"・・・",false));
        StartCoroutine(actorDic[mob3].comv(2.0f,"・・・",false));
        StartCoroutine(actorDic[mob4].comv(2.0f,"・・・",false));
        StartCoroutine(actorDic[mob5].comv(2.0f,"・・・",false));
        StartCoroutine(actorDic[mob6].comv(2.0f,"・・・",false));
        StartCoroutine(actorDic[arisu].comv(2.0f,"・・・",false));
        yield return StartCoroutine(actorDic[sinpu].comv(2.0f,"・・・",false));
        yield return new WaitForSeconds(1.5f);
        // From here one speaker talks at a time in this order: mob3, mob1, arisu, sinpu and then
        // rusi. Each line is awaited, with 1.5 seconds between lines.
        yield return StartCoroutine(actorDic[mob3].comv(2.0f,"俺は協力するぜ",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[mob3].comv(2.0f,"俺に何が出来るか分からない",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[mob3].comv(2.0f,"だが、山賊である俺を",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[mob3].comv(2.0f,"魔王は平等に扱い",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[mob3].comv(2.0f,"助けてくれた",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[mob3].comv(2.0f,"本当は嬉しかったぜ",false));

        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[mob1].comv(2.0f,"私もそうね",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[mob1].comv(2.0f,"魔王には借りがあるし",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[mob1].comv(3.0f,"まだまだ稼がせて\nもらえそうだしね",false));

        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[arisu].comv(2.0f,"魔族たちも",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[arisu].comv(2.0f,"本当は被害者なのね",false));

        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[sinpu].comv(2.0f,"分かりました",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[sinpu].comv(2.0f,"魔族との交戦は一時停止し",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[sinpu].comv(2.0f,"闇の討伐に向けて",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[sinpu].comv(2.0f,"最大限協力しましょう",false));

        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"ありがとうございます",false));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f,"必ず闇を討ちとりましょう！",false));
        // A final pause after the last line before the end check.
        yield return new WaitForSeconds(1.5f);

        // When eventEndFlg is already true, nothing happens here. Otherwise the floor update is
        // started as a coroutine on this component from the callback passed to FadeIn.
        if(!CommonManagerScript.Instance.eventEndFlg){
        	Fade.Instance.FadeIn(1f,()=>{
				StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
        	});
        }
    }
}
