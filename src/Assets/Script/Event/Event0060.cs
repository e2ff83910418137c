/*
 * Plays a scene with no dialogue. Three actors are placed with addActor2. lady3 walks in while
 * shonin and then radi run their cast steps, lady3 casts, and the other two turn toward each
 * other. The scene then fades into EventScene with eventNo 61 on map 2. The skip button is hidden
 * and touches are not handled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TextFx;

public class Event0060 : MonoBehaviour
{
    private GameObject cameraObj;

    private Dictionary<string,ActorScript> actorDic = new Dictionary<string,ActorScript>();

    private string lady3;
    private string shonin;
    private string radi;

    void Start ()
    {

        GameObject.Find ("SkipButton").SetActive (false);
        cameraObj = EventManagerScript.addCamera (new Vector3 (28,0,-29.5f));


        lady3 = EventManagerScript.addActor2 ( actorDic ,"Prefabs/Event/lady3", new Vector3 (28.5f,0,-24),90);
         
        radi = EventManagerScript.addActor2 ( actorDic ,"Prefabs/Event/radi_no_wing", new Vector3 (27.75f,0,-28.5f),90);
        shonin = EventManagerScript.addActor2 ( actorDic ,"Prefabs/Event/syouninn2", new Vector3 (29.25f,0,-28.5f),270);

        StartCoroutine (_EventStart());
    }

    void Update()
    {

    }

    IEnumerator _EventStart(){

        // lady3's walk is not awaited, so it overlaps the 1.5-second pause and the two awaited
        // casts that follow.
        StartCoroutine ( actorDic [lady3].walk ( 3.5f , new Vector3 (0,0,-3.5f), 0 ) );

        yield return new WaitForSeconds (1.5f);

        yield return StartCoroutine ( actorDic [shonin].cast ( 0 ) );

        yield return new WaitForSeconds (1);

        yield return StartCoroutine ( actorDic [radi].cast ( 0 ) );

        yield return new WaitForSeconds (2);

        StartCoroutine ( actorDic [lady3].cast ( 0 ) );

        yield return new WaitForSeconds (0.25f);

        // radi turns from 90 to 45 and shonin from 270 to 315. Both turns start together and are
        // covered by the two-second wait.
        StartCoroutine (actorDic[radi].rotation(0.5f,45,0));
        StartCoroutine (actorDic[shonin].rotation(0.5f,315,0));

        yield return new WaitForSeconds (2);

        Fade.Instance.FadeIn (1f, () => {

            CommonManagerScript.Instance.eventNo = 61;
            CommonManagerScript.Instance.eventMapNo = 2;
            SceneManager.LoadScene ("EventScene");

        });     
    }
}
