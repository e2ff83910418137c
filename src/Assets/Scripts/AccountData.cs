using System;

// アカウントデータ クラス（SaveManagerScriptで"AccountData"に保存）
[Serializable]
public class AccountData
{
    // アカウントコード
    public string accountCd;
    // パスワード
    public string password;
    // バージョン
    public int version;
}
