/*
 * When the player enters this trigger, passes this gate and its clearKbn to the normal or tutorial
 * end manager on the object named EndManager.
 */
using UnityEngine;

//階層のゲート：主人公が入ったらEndManagerに階層の終わり方を伝える(clearKbn 0:次の階 1:脱出 2:ボスの階)
public class GateScript : MonoBehaviour {

	public int clearKbn;

	protected virtual void OnTriggerEnter(Collider c){
		if (c.gameObject.tag == "PlayerParent") {
			GameObject endObj = GameObject.Find ("EndManager");
			EndManager endMgr = endObj.GetComponent<EndManager> ();
			// endKbn 0 means no ending has started; setting it to 1 latches, so gates entered
			// later are ignored.
			if (endMgr != null && endMgr.endKbn == 0) {
				endMgr.gateObject = gameObject;
				endMgr.clearKbn = clearKbn;
				endMgr.endKbn = 1;
			}
			EndManagerTutorial endMgrTutorial = endObj.GetComponent<EndManagerTutorial> ();
			if (endMgrTutorial != null && endMgrTutorial.endKbn == 0) {
				endMgrTutorial.gateObject = gameObject;
				endMgrTutorial.clearKbn = clearKbn;
				endMgrTutorial.endKbn = 1;
			}
		}
	}
}
