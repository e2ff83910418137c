/*
 * Plays a short cutscene. maou speaks, then a storm blast appears on its spot and a second maou
 * model takes its place and speaks. Unless the event end flag is set, the scene then fades, starts
 * the maou music and loads BossScene. On a new touch away from the event button, Update sets
 * nextFlg on every actor in actorDic.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;

public class Event0057 : MonoBehaviour
{

    private GameObject cameraObj;

    private Dictionary<string,ActorScript> actorDic = new Dictionary<string,ActorScript>();

    private string boy;
    private string maou;

    void Start ()
    {
        cameraObj = EventManagerScript.addCamera (new Vector3 (9,0,-15));

        boy = EventManagerScript.addActor ( actorDic ,"Prefabs/Chr/boy1", new Vector3 (9,0,-16),0);
        maou = EventManagerScript.addActor ( actorDic ,"Prefabs/Event/maou_no_wing", new Vector3 (9,0,-14),180);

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

        yield return StartCoroutine ( actorDic [maou].comv ( 2 , "それなりにはやるようだな",false) );

        yield return new WaitForSeconds (1);
       
        string shadowBlast = EventManagerScript.addActor (actorDic,"Prefabs/Event/StormSphereBlast",new Vector3 (9,0,-14),0);

        // The new actor takes the old one's spot and facing (180). The old object is destroyed two
        // seconds later, under the blast. The old key stays in actorDic, and all later lines go
        // through maou2.
        string maou2 = EventManagerScript.addActor3 ( actorDic ,"Prefabs/Event/maou", new Vector3 (9,0,-14),180);

        Destroy (actorDic [maou].gameObject,2);

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [maou2].comv ( 2 , "本気で行くぞ",false) );

        yield return new WaitForSeconds (2);

        if (!CommonManagerScript.Instance.eventEndFlg) {

            Fade.Instance.FadeIn (1f, () => {

                BGMManagerScript.Instance.PlayMaouBGM (3f, true);
                SceneManager.LoadScene ("BossScene");

            });
        }     
    }

}
