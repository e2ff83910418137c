//------------------------------------------------------------
// SaveManager.cs
//
// Unityのセーブ、ロードマネージャです。
//------------------------------------------------------------
using UnityEngine;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

/// <summary>
/// Stores any object in PlayerPrefs as Base64-encoded UTF-8 JSON under a key, and reads it back
/// through the same steps in reverse.
/// </summary>
public class SaveManagerScript : MonoBehaviour
{
    /// <summary>
    /// Shared by Save and Load so both use one contract; with IgnoreSerializableAttribute false,
    /// types marked [Serializable] are written by their fields.
    /// </summary>
    private static readonly JsonSerializerSettings serializerSettings = new JsonSerializerSettings {
        ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false }
    };

    //------------------------------------------------------------
    // メソッド以下
    //------------------------------------------------------------
    /// <summary>
    /// 指定した型のオブジェクトを保存します。
    /// </summary>
    /// <param name="prefKey">指定するキー名です。</param>
    /// <param name="serializableObject">SaveManagerまたは派生クラスの型を指定します。</param>
    /// <returns>書き出しに成功したらtrue。失敗したらfalseを返却します。</returns>
    public static bool Save<T>(string prefKey, T serializableObject)
    {
        string json = JsonConvert.SerializeObject(serializableObject, serializerSettings);
        // Base64 keeps the stored string to plain ASCII characters.
        string obj2Str = Convert.ToBase64String( Encoding.UTF8.GetBytes(json) );

        // Only PlayerPrefsException is caught; a serialization error above reaches the caller.
        try {
            PlayerPrefs.SetString(prefKey, obj2Str);
        } catch (PlayerPrefsException) {
            return false;
        }

        return true;
    }
	
    /// <summary>
    /// 指定した型のオブジェクトを読み込みます。
    /// </summary>
    /// <typeparam name="T">読み込むオブジェクトの型</typeparam>
    /// <param name="prefKey">指定するキー名です。</param>
    public static T Load<T>(string prefKey)
    {
        // A missing key yields default(T), which is null for reference types, so callers must
        // handle an absent save.
        if (!PlayerPrefs.HasKey(prefKey)) {
            return default (T);
        }

        string obj2Str = PlayerPrefs.GetString(prefKey);
        // Must mirror Save: Base64, then UTF-8, then JSON; a string not written in Base64 makes
        // FromBase64String throw a FormatException.
        string json = Encoding.UTF8.GetString( Convert.FromBase64String(obj2Str) );
        T obj = JsonConvert.DeserializeObject<T>( json, serializerSettings );
        return obj;
    }
}
