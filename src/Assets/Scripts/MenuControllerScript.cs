/*
 * Base class for menu controllers. Every step method, decide and back are empty virtual hooks that
 * do nothing here. state holds which of the eight MenuState steps is current, and nothing in this
 * class changes it.
 */
using UnityEngine;

public class MenuControllerScript : MonoBehaviour {
	public MenuState state;

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}

	public virtual void step1 (){}
	public virtual void step2 (int idx){}
	public virtual void step3 (int idx){}
	public virtual void step4 (int idx){}
	public virtual void step5 (int idx){}
	public virtual void step6 (int idx){}
	public virtual void step7 (int idx){}
	public virtual void step8 (int idx){}

	public virtual void decide (int type){}
	public virtual void back (){}
	public enum MenuState{
		step1,step2,step3,step4,step5,step6,step7,step8
	}

}
