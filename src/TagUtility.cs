/*
 * Splits tags written as "parent/child" at the first slash. It can also find every object whose
 * parent part equals a given name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class TagUtility {
	//前親タグ
	public static string getParentTagName(string name) {
		int iPos = name.IndexOf("/");
		// A slash at position 0, or no slash, returns the whole name. For example, "Enemy/Boss"
		// gives "Enemy" here and "Boss" in the child methods.
		if (iPos > 0) {
			return name.Substring(0,iPos);
		}
		return name;
	}

	public static string getParentTagName(GameObject gameObject) {
		var name = gameObject.tag;
		int iPos = name.IndexOf("/");
		if (iPos > 0) {
			return name.Substring(0, iPos);
		}
		return name;
	}

	//前子タグ
	public static string getChildTagName(string name) {
		int iPos = name.IndexOf("/");
		if (iPos > 0) {
			return name.Substring(iPos + 1);
		}
		return name;
	}

	public static string getChildTagName(GameObject gameObject) {
		var name = gameObject.tag;
		int iPos = name.IndexOf("/");
		if (iPos > 0) {
			return name.Substring(iPos + 1);
		}
		return name;
	}

	/// <summary>
	/// 親タグから全ゲームオブジェクト取得
	/// </summary>
	public static GameObject[] getParentTagObjects(string name) {
		//タグを持ったオブジェクトに順次アクセスするリスト
		List<GameObject> objs = new List<GameObject>();

		// Scans every active GameObject in the scene, so the cost grows with the scene size.
		foreach (GameObject obj in UnityEngine.Object.FindObjectsOfType(typeof(GameObject))) {
			if (getParentTagName(obj.tag) == name) {
				objs.Add(obj);
			}
		}
		return objs.ToArray();
	}
}
