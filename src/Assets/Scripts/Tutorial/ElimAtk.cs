/*
 * Animator state behaviour that acts only when state is 1. It spins the ModelObject child two
 * turns and restarts three named particle systems 0.7 seconds after the state is entered.
 */
using UnityEngine;
using System.Collections;

public class ElimAtk : StateMachineBehaviour {

	public GameObject modelObj;
	public int state = 0;
	MonoBehaviour monoBehaviour;
	ParticleSystem psObj1;
	ParticleSystem psObj2;
	ParticleSystem psObj3;

	public void Awake(){
		psObj1 = GameObject.Find ("ElimShoot_01").gameObject.GetComponent<ParticleSystem> ();
		psObj2 = GameObject.Find ("ElimShoot_02").gameObject.GetComponent<ParticleSystem> ();
		psObj3 = GameObject.Find ("ElimShoot_03").gameObject.GetComponent<ParticleSystem> ();
	}

	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (state == 1) {
			if (monoBehaviour == null) {
				// A StateMachineBehaviour cannot run coroutines itself, so a MonoBehaviour found
				// on the animator's object hosts DelayHit.
				monoBehaviour = animator.GetComponent<MonoBehaviour> ();
			}
			if (modelObj == null) {
				modelObj = animator.gameObject.transform.FindChild ("ModelObject").gameObject;
			}
			iTween.RotateTo (modelObj, iTween.Hash (
				"delay", 0.5f,
				"time", 2.0f,
				"y", -720,
				"islocal", true));
			monoBehaviour.StartCoroutine (DelayHit (animator, 0.7f));
		}
	}

	public IEnumerator DelayHit(Animator animator, float time){
		yield return new WaitForSeconds (time);
		// State is checked again after the wait; calling Stop before Play restarts the effects
		// from the beginning.
		if (state == 1) {
			psObj1.Stop ();
			psObj2.Stop ();
			psObj3.Stop ();

			psObj1.Play ();
			psObj2.Play ();
			psObj3.Play ();
		}
	}
}
