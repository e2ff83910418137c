/*
 * Shows the clear rate of the player's current escape layer as text on this object's Text
 * component, and recomputes it every frame so changes in the layer data appear at once.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ClearRateScript : MonoBehaviour
{
    private UnityEngine.UI.Text clearRateText;

    void Start()
    {
        // escapeLayer is 1-based, so layer 1 reads index 0; a stored value of 12345 gives 12345 *
        // 100 / 100000 = 12.345, shown as 12.34.
        double rate = ToRoundDown ((double)DataManagerScript.Instance.dungeonData.layer [DataManagerScript.Instance.userData.escapeLayer - 1] * 100 / 100000, 2);
        clearRateText = this.GetComponent<UnityEngine.UI.Text>();
        clearRateText.text = DataManagerScript.Instance.userData.escapeLayer + "層 攻略率 " + rate + "％";
    }

    void Update()
    {
        double rate = ToRoundDown ((double)DataManagerScript.Instance.dungeonData.layer [DataManagerScript.Instance.userData.escapeLayer - 1] * 100 / 100000, 2);
        clearRateText.text = DataManagerScript.Instance.userData.escapeLayer + "層 攻略率 " + rate + "％";    
    }

    /// <summary>
    /// 小数点を切捨て
    /// </summary>
    /// <param name="dValue">丸め対象の数値</param>
    /// <param name="iDigits">小数点以下の桁数</param>
    /// <returns>丸めた結果</returns>
    public static double ToRoundDown(double dValue, int iDigits)
    {
        // Truncates toward zero: -1.239 with 2 digits gives Ceiling(-123.9) / 100 = -1.23.
        double dCoef = System.Math.Pow(10, iDigits);

        return dValue > 0 ? System.Math.Floor(dValue * dCoef) / dCoef :
                            System.Math.Ceiling(dValue * dCoef) / dCoef;
    }
}
