/*
 * Sets the named layer on a GameObject and on every descendant, going depth first through the
 * transform hierarchy.
 */
using UnityEngine;

//GameObjectの拡張メソッド
public static class GameObjectExtension
{
    //自分と子オブジェクトすべてのレイヤーを名前で設定する
    public static void SetLayer(this GameObject gameObject, string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);
        gameObject.layer = layer;
        foreach (Transform child in gameObject.transform)
        {
            // Each recursive call looks the layer name up again.
            child.gameObject.SetLayer(layerName);
        }
    }
}
