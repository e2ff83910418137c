/*
 * Plays a three-actor scene. Start places a camera and the actors through
 * EventManagerScript.addActor, then launches _EventStart, which moves the actors and voices their
 * lines in a fixed order using the keys kept in the string fields. Update turns a new touch
 * outside the event button into nextFlg on every actor. Apart from an opening stretch where a run,
 * a turn and a line overlap, each step is awaited before the next. The script ends with a fade and
 * the floor update unless eventEndFlg is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Event0051:MonoBehaviour
{
	GameObject cameraObj;
    /// <summary>
    /// Filled in Start with the key addActor returns for each actor, stored in the fields below;
    /// _EventStart indexes by those keys.
    /// </summary>
    Dictionary<string,ActorScript> actorDic=new Dictionary<string,ActorScript>();
	string boy;
	string ivan;
	string nekuroko;

    void Start()
    {
    	// The camera sits at z -15 on the x 9 line shared by all three actors, between ivan at z
    	// -14 and the other two at -16 and -18.
    	cameraObj=EventManagerScript.addCamera(new Vector3(9,0,-15));
    	// boy and nekuroko get angle 0 and ivan gets 180, the opposite angle. ivan stands two
    	// units on one side of the boy and nekuroko two units on the other.
    	boy=EventManagerScript.addActor(actorDic,"Prefabs/Chr/boy1",new Vector3(9,0,-16),0);
    	ivan=EventManagerScript.addActor(actorDic,"Prefabs/Event/ivan",new Vector3(9,0,-14),180);
    	nekuroko=EventManagerScript.addActor(actorDic,"Prefabs/Event/nekuroko",new Vector3(9,0,-18),0);
    	// Started after all three keys exist.
    	StartCoroutine(_EventStart());
    }
    
    void Update()
    {
        // Only touches that began this frame count toward advancing.
        int count=  Input.touches.Count(t=>t.phase==TouchPhase.Began);
        // The position tested is that of touches[0]; taps on the event button are excluded.
        if(count > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position)){
            foreach(KeyValuePair<string, ActorScript> obj in actorDic)
            {
                // Raised on all actors, whoever is currently speaking.
                obj.Value.nextFlg=true;
            }
        }
    }

    IEnumerator _EventStart()
    {
    	// A 1.5-second lead-in; this scene uses 1.0-second gaps between lines rather than 1.5.
    	yield return new WaitForSeconds(1.5f);
    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"ぐっ、ここまでか・・・",false));
    	yield return new WaitForSeconds(1.0f);
    	// Not awaited, so the run continues while the script waits 0.5 seconds and the boy starts
    	// turning and stepping. Its vector points along +z, from nekuroko's side toward the boy
    	// and ivan.
    	StartCoroutine(actorDic[nekuroko].run(1.0f,new Vector3(0,0,2.5f),0));
    	yield return new WaitForSeconds(0.5f);
    	// The turn to 90 is not awaited and overlaps the awaited move, whose -0.5 on x takes the
    	// boy off the shared x 9 line toward lower x.
    	StartCoroutine(actorDic[boy].rotation(0.25f,90,0));
    	yield return StartCoroutine(actorDic[boy].move(0.5f,new Vector3(-0.5f,0,0),0));
    	// Started without waiting; only the 1.0-second wait below separates it from the boy's turn
    	// back to 0 and ivan's reaction, so these overlap.
    	StartCoroutine(actorDic[nekuroko].comv(2.0f,"お兄様！！",false));
    	yield return new WaitForSeconds(1.0f);
    	StartCoroutine(actorDic[boy].rotation(0.5f,0,0));
    	// From here each line is awaited and followed by a 1.0-second gap.
    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"！？",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"ヴィオラ・・・なのか？",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"人間を恨むのはもうやめてください！",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"あの日の真実は違うのです・・・",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"全て・・・",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"私がいけないのです！",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"どういうことだ？",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"お兄様も知っての通り",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"私たち一家は召喚師の名門",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"お兄様の誕生日が近かった私は",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"お兄様を驚かせようと",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"秘密で召喚術の特訓をしていました",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"そのときに呼び寄せてしまったのです",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"あの白髪の悪魔を",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"白髪の悪魔？",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"まさか・・・",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"そしてその悪魔は\n何かの呪文を唱えると",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"人々が暴動を起こし始めたのです",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"その暴動で俺たちは\n家族を失ったってわけか",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"私は自分の罪と向き合えず",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"逃げることしか・・・",false));
        yield return new WaitForSeconds(1.0f);
    	// A larger first argument is used for the two-line text.
    	yield return StartCoroutine(actorDic[nekuroko].comv(3.0f,"逃げることしか\n出来なかったんです・・・",false));
        yield return new WaitForSeconds(1.0f);

    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"一人辛い思いをさせたな・・・",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"確かにお前は許されないことをした",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(3.0f,"召喚術は未熟な状態で\n使って良いものではない",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"・・・",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(3.0f,"だが罪があるのは人間に\n刃を向けた私も同じか・・・",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(3.0f,"お兄様、罪があるなら償いましょう",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"私は自分の罪と向き合い",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"そう決めました",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"ヴィオラ・・・",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"強くなったな・・・",false));
        // A 3.0-second pause, three times the usual gap, before ivan's next exchange.
        yield return new WaitForSeconds(3.0f);

    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"人形よ",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(3.0f,"俺には人間を滅する\n理由が無くなった",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(3.0f,"これからは最大限罪を\n償うこととする",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"それで見逃してもらえるか？",false));
        yield return new WaitForSeconds(1.0f);
    	// The boy's only line, which is silent.
    	yield return StartCoroutine(actorDic[boy].comv(2.0f,"・・・",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(3.0f,"始めから殺すつもりは\n無かったようだな",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[ivan].comv(2.0f,"不思議なやつだ",false));
        yield return new WaitForSeconds(1.0f);
    	yield return StartCoroutine(actorDic[nekuroko].comv(2.0f,"さぁ戻りましょう、町へ！",false));
        yield return new WaitForSeconds(1.0f);

    	// Adds 2.0 seconds to the preceding 1.0, giving three seconds after the last line before
    	// the end check.
    	yield return new WaitForSeconds(2.0f);
        // Same end rule as the other events: nothing when eventEndFlg is true, otherwise the floor
        // update coroutine starts from the FadeIn callback.
        if(!CommonManagerScript.Instance.eventEndFlg){
        	Fade.Instance.FadeIn(1f,()=>{
				StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
        	});
        }
    }
}
