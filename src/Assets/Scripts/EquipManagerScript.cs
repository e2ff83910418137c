/*
 * Keeps one instance across scene loads: Awake destroys any later copy, and otherwise stores
 * itself in Instance and marks its object DontDestroyOnLoad.
 */
using UnityEngine;

/// <summary>
/// 装備品マネージャ（シーンをまたいで残る）
/// 装備の変更はメニューとCommonManagerScriptが行い、ここはインスタンスだけを持つ
/// </summary>
public class EquipManagerScript : MonoBehaviour {

	public static EquipManagerScript Instance { get; private set; }

	void Awake () {
		if (Instance != null) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad (gameObject);
	}
}
