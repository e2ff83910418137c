/*
 * Serializable option values, each starting at the default assigned below.
 */
using UnityEngine;

[System.Serializable]
public class OptionData
{
	public int fps = 30;
	public float bgm = 0.5f;
	public float se = 0.5f;
}
