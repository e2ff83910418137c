/*
 * Plays a scene in which six dark copies appear one per second, each at the spot of a
 * ShadowSphereBlast. The camera and the boy first move together along +z. Six matching actors are
 * then placed at z -18, on the same x values as the copies. The copies and the camera move back,
 * and the matching actors speak and advance. Update sets nextFlg on every actor in actorDic on a
 * new touch outside the event button. The scene ends by starting UpdateEventFloor after a fade,
 * unless eventEndFlg is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vector3 = UnityEngine.Vector3;

public class Event0055 : MonoBehaviour
{
    GameObject cameraObj;
    string boy;

    Dictionary<string, ActorScript> actorDic = new Dictionary<string, ActorScript>();

    // Use this for initialization
    void Start()
    {
        // The camera starts at the same x and z as the boy.
        cameraObj = EventManagerScript.addCamera(new Vector3(9, 0.0f, -19));
        
        boy = EventManagerScript.addActor(actorDic, "Prefabs/Chr/boy1", new Vector3(9, 0.0f, -19), 0);

        StartCoroutine(_EventStart());
    }

    // Update is called once per frame
    void Update()
    {
        // Same tap handling as the other event scripts, reaching every actor registered at that
        // moment, including blasts not yet removed.
        int touchdown = Input.touches.Where(t => t.phase == TouchPhase.Began).Count();
        if (touchdown > 0 && !CommonManagerScript.Instance.IsEventButton(Input.touches[0].position))
        {
            foreach (var a in actorDic)
            {
                a.Value.nextFlg = true;
            }
        }
    }

    private IEnumerator _EventStart()
    {
        // The camera move (+4 on z) and the boy's run (+3 on z) start together, each lasting 2
        // seconds and neither awaited. After the 1 second wait, the first copy appears partway
        // through the move.
        StartCoroutine(EventManagerScript.cameraMove(cameraObj, 2f, new Vector3(0, 0, 4.0f)));
        StartCoroutine(actorDic[boy].run(2f, new Vector3(0, 0, 3.0f),0f));
        yield return new WaitForSeconds(1f);
        
        // Each copy follows the same four steps: addActor3 at an x position, a blast actor at the
        // same spot destroyed after 1 second, a 1 second wait, then removal of the blast key. The
        // x order is 8.75, 9.25, 8.25, 9.75, 7.75, 10.25, spreading outward from 9.
        string rusi_dk = EventManagerScript.addActor3(actorDic, "Prefabs/Event/rusi_dk", new Vector3(8.75f, 0.0f, -14), 180);
        string shadowBlast = EventManagerScript.addActor(actorDic, "Prefabs/Event/ShadowSphereBlast", new Vector3(8.75f, 0.0f, -14), 0);
        Destroy(actorDic[shadowBlast].gameObject, 1f);
        
        yield return new WaitForSeconds(1f);
        
        // Removal comes after the wait, so during that second the blast is still in actorDic and
        // still receives nextFlg on a tap.
        actorDic.Remove(shadowBlast);
        
        string kurokisi_dk = EventManagerScript.addActor3(actorDic, "Prefabs/Event/kurokisi_dk", new Vector3(9.25f, 0.0f, -14), 180);
        string shadowBlast2 = EventManagerScript.addActor(actorDic, "Prefabs/Event/ShadowSphereBlast", new Vector3(9.25f, 0.0f, -14), 0);
        Destroy(actorDic[shadowBlast2].gameObject, 1f);
        
        yield return new WaitForSeconds(1f);
        
        actorDic.Remove(shadowBlast2);
        
        string lisa_dk = EventManagerScript.addActor3(actorDic, "Prefabs/Event/lisa_dk", new Vector3(8.25f, 0.0f, -14), 180);
        string shadowBlast3 = EventManagerScript.addActor(actorDic, "Prefabs/Event/ShadowSphereBlast", new Vector3(8.25f, 0.0f, -14), 0);
        Destroy(actorDic[shadowBlast3].gameObject, 1f);
        
        yield return new WaitForSeconds(1f);
        
        actorDic.Remove(shadowBlast3);
        
        string ivan_dk = EventManagerScript.addActor3(actorDic, "Prefabs/Event/ivan_dk", new Vector3(9.75f, 0.0f, -14), 180);
        string shadowBlast4 = EventManagerScript.addActor(actorDic, "Prefabs/Event/ShadowSphereBlast", new Vector3(9.75f, 0.0f, -14), 0);
        Destroy(actorDic[shadowBlast4].gameObject, 1f);
        
        yield return new WaitForSeconds(1f);
        
        actorDic.Remove(shadowBlast4);
        
        string mera_dk = EventManagerScript.addActor3(actorDic, "Prefabs/Event/mera_dk", new Vector3(7.75f, 0.0f, -14), 180);
        string shadowBlast5 = EventManagerScript.addActor(actorDic, "Prefabs/Event/ShadowSphereBlast", new Vector3(7.75f, 0.0f, -14), 0);
        Destroy(actorDic[shadowBlast5].gameObject, 1f);
        
        yield return new WaitForSeconds(1f);
        
        actorDic.Remove(shadowBlast5);
        
        string radi_dk = EventManagerScript.addActor3(actorDic, "Prefabs/Event/radi_dk", new Vector3(10.25f, 0.0f, -14), 180);
        string shadowBlast6 = EventManagerScript.addActor(actorDic, "Prefabs/Event/ShadowSphereBlast", new Vector3(10.25f, 0.0f, -14), 0);
        Destroy(actorDic[shadowBlast6].gameObject, 1f);
        
        yield return new WaitForSeconds(1f);
        
        actorDic.Remove(shadowBlast6);
        
        // Each matching actor uses its copy's x but z -18 and yaw 0, where the copies were created
        // at z -14 with yaw 180.
        string rusi = EventManagerScript.addActor3(actorDic, "Prefabs/Event/rusi", new Vector3(8.75f, 0.0f, -18), 0);
        string kurokisi = EventManagerScript.addActor3(actorDic, "Prefabs/Event/kurokisi", new Vector3(9.25f, 0.0f, -18), 0);
        string lisa = EventManagerScript.addActor3(actorDic, "Prefabs/Event/lisa", new Vector3(8.25f, 0.0f, -18), 0);
        string ivan = EventManagerScript.addActor3(actorDic, "Prefabs/Event/ivan", new Vector3(9.75f, 0.0f, -18), 0);
        string mera = EventManagerScript.addActor3(actorDic, "Prefabs/Event/mera", new Vector3(7.75f, 0.0f, -18), 0);
        string radi = EventManagerScript.addActor3(actorDic, "Prefabs/Event/radi_no_wing", new Vector3(10.25f, 0.0f, -18), 0);
      
        // Six unawaited 1 second runs by (0, 0, -0.5) start in the same frame as the camera move
        // below. The 2 second wait outlasts all of them.
        StartCoroutine(actorDic[rusi_dk].run(1f, new Vector3(0,0,-0.5f),0f));
        StartCoroutine(actorDic[kurokisi_dk].run(1f, new Vector3(0,0,-0.5f),0f));
        StartCoroutine(actorDic[lisa_dk].run(1f, new Vector3(0,0,-0.5f),0f));
        StartCoroutine(actorDic[ivan_dk].run(1f, new Vector3(0,0,-0.5f),0f));
        StartCoroutine(actorDic[mera_dk].run(1f, new Vector3(0,0,-0.5f),0f));
        StartCoroutine(actorDic[radi_dk].run(1f, new Vector3(0,0,-0.5f),0f));
        
        // Moves the camera by -2 on z over 1 second, alongside the copies' runs.
        StartCoroutine(EventManagerScript.cameraMove(cameraObj, 1f, new Vector3(0, 0, -2)));

        yield return new WaitForSeconds(2f);
        // Not awaited, so the boy turns to 180 while mera's first line plays.
        StartCoroutine(actorDic[boy].rotation(0.5f,180,0));
        
        yield return StartCoroutine(actorDic[mera].comv(2.0f, "おい、ラディ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[mera].comv(3.0f, "あそこに私達みたいな\n気持ち悪いのがいるぞ", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[radi].comv(2.0f, "そのようだな", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[radi].comv(2.0f, "魔王様を守るぞ！", false));
        yield return new WaitForSeconds(1f);
        
        // All six matching actors and the camera move +1 on z over 1 second in parallel. The 2
        // second wait then gives them time to finish before kurokisi speaks.
        StartCoroutine(actorDic[rusi].run(1f, new Vector3(0,0,1),0f));
        StartCoroutine(actorDic[kurokisi].run(1f, new Vector3(0,0,1),0f));
        StartCoroutine(actorDic[lisa].run(1f, new Vector3(0,0,1),0f));
        StartCoroutine(actorDic[ivan].run(1f, new Vector3(0,0,1),0f));
        StartCoroutine(actorDic[mera].run(1f, new Vector3(0,0,1),0f));
        StartCoroutine(actorDic[radi].run(1f, new Vector3(0,0,1),0f));
        StartCoroutine(EventManagerScript.cameraMove(cameraObj, 1f, new Vector3(0, 0, 1)));
        
        yield return new WaitForSeconds(2f);

        // Lines with a "\n" break are given 3 seconds instead of 2.
        yield return StartCoroutine(actorDic[kurokisi].comv(3.0f, "魔王様、ここは\n私達にお任せください", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[lisa].comv(3.0f, "闇が私達をコピー\nしたのでしょうか？", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[ivan].comv(3.0f, "本物が偽物に\n負ける訳がないがな", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f, "魔王様・・・", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(2.0f, "先へ進み", false));
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(actorDic[rusi].comv(3.0f, "全てに決着を付けてください！", false));
        // Ends with a 2 second pause, where most lines are followed by 1 second.
        yield return new WaitForSeconds(2f);

        // When eventEndFlg is set, no fade or floor update starts.
        if (!CommonManagerScript.Instance.eventEndFlg)
        {
            Fade.Instance.FadeIn(1.0f, () =>
            {
                StartCoroutine(CommonManagerScript.Instance.UpdateEventFloor());
            });
        }
    }
}
