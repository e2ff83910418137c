using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

// セーブデータ クラス
public class DataManagerScript : MonoBehaviour
{
    // シングルトンなインスタンス変数
    public static DataManagerScript Instance { get; private set; }
    /// <summary>
    /// Seconds left until the next play-time tick. It starts at 0, so the first Update after
    /// loadFlg is set counts a second at once.
    /// </summary>
    private float timeleft; 
    /// <summary>
    /// Whole seconds into the current minute. It is never saved, so a partly played minute is lost
    /// when the app restarts.
    /// </summary>
    private int sec = 0;

    /// <summary>
    /// Not serialized by Unity, so it is not kept in the scene or shown in the Inspector.
    /// </summary>
    [NonSerialized]
    public int today; 

    // システム変数
    public SystemM systemMaster = new SystemM();
    // ユーザーデータ
    public UserData userData = new UserData();
    // ダンジョンデータ
    public DungeonData dungeonData = new DungeonData();
    // キャラデータ
    public ChrData chrData = new ChrData();
    // ソウルデータ
    public List<SoulData> soulData = new List<SoulData>();
    // 武器データ
    public List<WeaponData> weaponData = new List<WeaponData>();
    // 装飾品データ
    public List<AccData> accData = new List<AccData>();
    // 仲間データ
    public List<CompanionData> comData = new List<CompanionData>();
    // アイテムデータ
    public List<ItemData> itemData = new List<ItemData>();
    // 取得物データ
    public GetData getData = new GetData();
    // フレンドデータ
    public List<FriendData> friendData = new List<FriendData>();
    // マスタ
    public MasterData masterData = new MasterData();
    // レコードデータ
    public RecordData recData = new RecordData();

    /// <summary>
    /// Play time only starts counting once this is set to true. Being NonSerialized, it starts
    /// false on every launch.
    /// </summary>
    [NonSerialized]
    public bool loadFlg;

	// Use this for initialization
	void Awake () {
        // Only the first instance survives. Later copies, for example from reloading a scene that
        // contains this object, destroy themselves.
        if (Instance != null)
        {
            Destroy(gameObject);
            // Return so the duplicate never replaces Instance.
            return;
        }
        Instance = this;
        // Keeps the one data holder alive across scene loads, so every scene reads the same data.
        DontDestroyOnLoad(gameObject);
	}

    // Update is called once per frame
    public void Update()
    {
        // While paused (timeScale 0), play time does not advance.
        if (Time.timeScale == 0)
        {
            return;
        }
        if (loadFlg)
        {
            // Time.deltaTime is scaled, so play time follows game speed. At timeScale 2 it counts
            // about two seconds per real second.
            timeleft -= Time.deltaTime;
            if (timeleft <= 0.0)
            {
                int hour=0;
                int min=0;
                // Resetting to 1 rather than adding 1 drops any overshoot and counts at most one
                // second per frame. A frame that passes 0 by 0.03 s loses those 0.03 s.
                timeleft = 1;
                sec++;
                if (sec >= 60)
                {
                    sec = 0;
                    // playTime must be "hours:minutes". A value without a colon, or with
                    // non-numeric parts, makes the parsing below throw.
                    string[] strArray = recData.playTime.Split(':');
                    hour = int.Parse(strArray[0]);
                    min = int.Parse(strArray[1]);
                    min++;
                    if (min >= 60)
                    {
                        min = 0;
                        hour++;
                        // Hours stop at 9999. After that, minutes keep wrapping, so the value
                        // stays "9999:xx".
                        if(hour>9999){
                            hour = 9999;
                        }
                    }
                    // Each part is padded to at least two digits. "09:59" becomes "10:00", and
                    // hour 123 prints as "123:05".
                    recData.playTime = string.Format("{0:00}",hour) + ":" + string.Format("{0:00}",min);

                    // データ保存処理
                    SaveManagerScript.Save<RecordData>("RecordData", DataManagerScript.Instance.recData);
                    // PlayerPrefs.Save writes pending PlayerPrefs changes to disk. Since this runs
                    // once per counted minute, not every second, at most about a minute of play
                    // time can be lost.
                    PlayerPrefs.Save();

                }
                
            }
        }
    }

}

// レコードデータ クラス
[Serializable]
public class RecordData
{
    //一番下の階
    public int maxFloor;
    //死んだ回数
    public int dieNum;
    //一番多く持ったゴールド
    public int maxGold;
    //モンスター倒した数
    public int killEnemyNum;
    //伝説の武器拾った数
    public int getLegend;
    // プレイ時間
    public string playTime = "00:00";
    // 事前確率無料ガチャイベント発生した状態で死亡したか
    public int preBossEventKbn;
}

// システム
public class SystemM{
    //メンテ中フラグ
    public int maintenanceFlg;
    //Android版の現在バージョン
    public int androidVersion;
    //Ios版の現在バージョン
    public int iosVersion;
    //テスト版の現在バージョン
    public int testVersion;
}

/// <summary>
/// Not marked [Serializable], so Unity does not serialize or show this as a field of
/// DataManagerScript.
/// </summary>
public class UserData{
    //管理用
    public int seq;
    //IDコード
    public string accountCd;
    //パスワード
    public string password;
    //バージョン
    public int version;
    //名前
    public string name;
    //レベル
    public int lv;
    //目標経験値
    public int targetExp;
    //経験値
    public int exp;
    //現在メインで持ってるソウルのSEQ
    public int soulSeq;
    //現在の所持金
    public int gold;
    //現在の所持ソウル
    public int soul;
    //一度脱出したフロア
    public int escapeLayer;
    //前回福引に行ったフロア
    public int eventLayer;
    //累計納付金
    public int donateGold;
    //収容可能数
    public int storageNum;
    //時間加速
    public int timeLv;
    //ドロップ倍率
    public int dropLv;
    //レア出現倍率
    public int rareLv;
    //ゴールド倍率
    public int goldLv;
    //広告を見ない用
    public int adRemove;
    //アイテム袋拡張
    public int expandChest;
    //前回ログイン日
    public int lastLoginDate;
    //累計ログイン日数
    public int totalLoginNum;
    //現在のBAN回数
    public int banNum;
    //BAN解除日
    public string banDate;
    //削除用
    public int deleteFlg;
    // お知らせ
    public int mailCount;
}

/// <summary>
/// Starts as an empty list, not null, so it can be added to straight away.
/// </summary>
public class DungeonData{
    // フロア階層
    public List<int> layer = new List<int>();
}

/// <summary>
/// Every part is created up front, so a new companion reads zero or null values instead of throwing
/// NullReferenceException.
/// </summary>
public class CompanionData{
    //ソウル（完成済み）
    public SoulData soulData = new SoulData();
    //武器（完成済み）
    public WeaponData wepData = new WeaponData();
    //装飾品1（完成済み）
    public AccData acc1Data = new AccData();
    //装飾品2（完成済み）
    public AccData acc2Data = new AccData();
    //キャラクター
    public ChrData chrData = new ChrData();
}
    
// キャラクターデータ
public class ChrData{
    //名前
    public string name;
    //HP
    public int hp;
    //SP
    public int sp;
    //攻撃力
    public int atk;
    //防御力
    public int def;
    //命中力
    public int acc;
    //回避力
    public int eva;
    //スペシャルアビリティ1種
    public int spAbility1;
    //スペシャルアビリティ1効果1
    public int spValue1_1;
    //スペシャルアビリティ1効果2
    public int spValue1_2;
    //スペシャルアビリティ1効果3
    public int spValue1_3;
    //スペシャルアビリティ2種
    public int spAbility2;
    //スペシャルアビリティ2効果1
    public int spValue2_1;
    //スペシャルアビリティ2効果2
    public int spValue2_2;
    //スペシャルアビリティ2効果3
    public int spValue2_3;
    //スペシャルアビリティ3種
    public int spAbility3;
    //スペシャルアビリティ3効果1
    public int spValue3_1;
    //スペシャルアビリティ3効果2
    public int spValue3_2;
    //スペシャルアビリティ3効果3
    public int spValue3_3;
    //最大装備コスト
    public int maxCost;
    //装備中コスト
    public int cost;
    //強化状態1
    public int enchant1;
    //強化状態2
    public int enchant2;
    //強化状態3
    public int enchant3;
    //強化状態4
    public int enchant4;
    //強化状態5
    public int enchant5;
    //強化状態6
    public int enchant6;
    //強化状態7
    public int enchant7;
    //強化状態8
    public int enchant8;
    //並び順
    public int sortNo;
    //クリティカル率
    public int critRate;
    //防衛失敗率
    public int guardRate;
    //先制率
    public int silentFootRate;
    //SP消費減少
    public int spCostRate;
    //ふっかつのしずく回復量比率
    public int recoverRate;
    //雷ダメージ比率
    public int thunderRate;
    //火ダメージ比率
    public int fireRate;
    //氷ダメージ比率
    public int iceRate;
    //毒ダメージ比率
    public int poisonRate;
    //HP自然回復
    public int hpRate;
    //SP自然回復
    public int spRate;
}
            
// ソウルデータ クラス
public class SoulData
{
    //管理用
    public int seq;
    //ソウルマスタの値
    public int soulSeq;
    //ソウルマスタの名前
    public string name;
    //目標経験値
    public int targetExp;
    //現在の経験値
    public int exp;
    //現在のLV
    public int lv = 1;
    //現在のランク
    public int rank;
    //持ってる武器SEQ
    public int weaponSeq;
    //装飾品1SEQ
    public int acc1Seq;
    //装飾品2SEQ
    public int acc2Seq;
    //HP
    public float hp;
    //SP
    public float sp;
    //攻撃力
    public float atk;
    //防御力
    public float def;
    //命中力
    public float acc;
    //回避力
    public float eva;
    //復活までの時間
    public string waitTime;
    //死亡中フラグ
    public int dieFlg;
    //更新日
    public string updDate;
    //並び順
    public int sortNo;
}
    
// 武器データ クラス
public class WeaponData
{
    // 管理用
    public int seq;
    //武器マスタの値
    public int weaponSeq;
    //武器タイプ
    public int weaponType;
    //レア度
    public int rare;
    //武器名
    public string name;
    //HP
    public int hp;
    //SP
    public int sp;
    //攻撃力
    public int atk;
    //防御力
    public int def;
    //命中力
    public int acc;
    //回避力
    public int eva;
    //SPアビリティ1種
    public int spAbility1;
    //SPアビリティ1効果1
    public int spValue1_1;
    //SPアビリティ1効果2
    public int spValue1_2;
    //SPアビリティ1効果3
    public int spValue1_3;
    //SPアビリティ2種
    public int spAbility2;
    //SPアビリティ2効果1
    public int spValue2_1;
    //SPアビリティ2効果2
    public int spValue2_2;
    //SPアビリティ2効果3
    public int spValue2_3;
    //SPアビリティ3種
    public int spAbility3;
    //SPアビリティ3効果1
    public int spValue3_1;
    //SPアビリティ3効果2
    public int spValue3_2;
    //SPアビリティ3効果3
    public int spValue3_3;
    //装技特殊1
    public int equipSkill1;
    //装技特殊2
    public int equipSkill2;
    //売却金額
    public int gold;
    //並び順
    public int sortNo;
    //現在のLV
    public int lv;
    //目標経験値
    public int targetExp;
    //現在の経験値
    public int exp;
    //最大装備コスト
    public int maxCost;
    //装備中コスト
    public int cost;
    //強化状態1
    public int enchant1;
    //強化状態2
    public int enchant2;
    //強化状態3
    public int enchant3;
    //強化状態4
    public int enchant4;
    //強化状態5
    public int enchant5;
    //強化状態6
    public int enchant6;
    //強化状態7
    public int enchant7;
    //強化状態8
    public int enchant8;
}

    
// 武器データ用小
[Serializable]
public class Weapon
{
    /// <summary>
    /// Short form of a weapon, holding only seq, rarity and name. Being [Serializable], it is kept
    /// inside GetData.weaponList, unlike WeaponData.
    /// </summary>
    public int seq;
    public int rare;
    public string name;
}

    
// 装飾データ クラス
public class AccData{
    //管理用
    public int seq;
    //装飾品マスタの値
    public int accSeq;
    //レア度
    public int rare;
    //装飾品名
    public string name;
    //HP
    public int hp;
    //SP
    public int sp;
    //攻撃力
    public int atk;
    //防御力
    public int def;
    //命中力
    public int acc;
    //回避力
    public int eva;
    //SPアビリティ1種
    public int spAbility1;
    //SPアビリティ1効果1
    public int spValue1_1;
    //SPアビリティ1効果2
    public int spValue1_2;
    //SPアビリティ1効果3
    public int spValue1_3;
    //SPアビリティ2種
    public int spAbility2;
    //SPアビリティ2効果1
    public int spValue2_1;
    //SPアビリティ2効果2
    public int spValue2_2;
    //SPアビリティ2効果3
    public int spValue2_3;
    //SPアビリティ3種
    public int spAbility3;
    //SPアビリティ3効果1
    public int spValue3_1;
    //SPアビリティ3効果2
    public int spValue3_2;
    //SPアビリティ3効果3
    public int spValue3_3;
    //売却金額
    public int gold;
    //並び順
    public int sortNo;
}

    
// 装飾データ用小
[Serializable]
public class Acc
{
    /// <summary>
    /// Short form of an accessory, holding only seq, rarity and name. Being [Serializable], it is
    /// kept inside GetData.accList.
    /// </summary>
    public int seq;
    public int rare;
    public string name;
}

// アイテムデータクラス
public class ItemData{
    //管理用
    public int seq;
    //アイテム区分
    public int itemType;
    // アイテムSEQ
    public int itemSeq;
    //所持数
    public int itemNum;
    //名前
    public string name;
    //更新者
    public string updUser;
    //更新日
    public string updDate;
    //並び順
    public int sortNo;
}

// アイテム損失クラス
public class ItemLostData
{
    //管理用
    public int seq;
    //ユーザーSEQ
    public int userSeq;
    //アイテム種類
    public int itemType;
    // アイテムSEQ
    public int itemSeq;
    //所持数
    public int itemNum;
    //名前
    public string itemName;
    //ユーザー名
    public string userName;
    //並び順
    public int sortNo;
}

// アイテムデータ用小
[Serializable]
public class Item{
    //管理用
    public int seq;
    //アイテム種類
    public int type;
    //アイテム個数
    public int num;
    //名前
    public string name;
}

/// <summary>
/// This class and every element type in its lists (Item, Weapon, Acc, int) are [Serializable], so
/// Unity can serialize the whole object. A field added here of a type without [Serializable] would
/// be dropped.
/// </summary>
[Serializable]
public class GetData{
    // 色々
    //得たアイテム
    public List<Item> getItem = new List<Item>();
    //得た素材
    public List<int> getMaterial = new List<int>();
    //到達階層(ダンジョン内の何階目か)
    public int floor;
    //得た経験値・ゴールド・ソウルストーン
    public int exp;
    /// <summary>
    /// Gold gained during the current run, kept apart from UserData.gold.
    /// </summary>
    public int gold;
    /// <summary>
    /// Soul stones gained during the current run, kept apart from UserData.soul.
    /// </summary>
    public int soul;
    //主人公のHP/SP
    public int hp;
    /// <summary>
    /// Hero SP, stored next to hp as the hero's state within GetData.
    /// </summary>
    public int sp;
    //仲間のインデックスとHP/SP(-1:なし)
    public int comIdx;
    /// <summary>
    /// A new GetData starts at 0, not -1. A run with no companion must set -1 itself.
    /// </summary>
    public int comHp;
    /// <summary>
    /// Companion SP, read together with comIdx and comHp.
    /// </summary>
    public int comSp;
    //消滅ゲージ・消滅カウント・階層・乱数シード
    public int clearRate;
    /// <summary>
    /// Count that goes with clearRate, the gauge above.
    /// </summary>
    public int elimCount;
    /// <summary>
    /// Layer value kept in GetData next to floor, the floor reached within the dungeon.
    /// </summary>
    public int layer;
    public int seed;
    //中断セーブ区分(0:なし)
    public int saveKbn;
    //得たアイテム・武器・アクセサリ
    public List<Item> itemList = new List<Item>();
    /// <summary>
    /// Weapons found, in short form. Starts empty, not null.
    /// </summary>
    public List<Weapon> weaponList = new List<Weapon>();
    /// <summary>
    /// Accessories found, in short form. Starts empty, not null.
    /// </summary>
    public List<Acc> accList = new List<Acc>();
}

// フレンドデータ
public class FriendData{
    //管理用
    public int seq;
    //フレンドSEQ
    public int friendSeq;
    //名前
    public string name;
    //ファイル名
    public string fileName;
    //応援有無
    public int eachFlg;
    //応援日時
    public string helpDate;
    // 並び順
    public int sortNo;
}

// マスタデータ
[Serializable]
public class MasterData{
    // システムマスタ
    public SystemMaster systemMaster = new SystemMaster();
    // ソウル特殊能力マスタリスト
    public List<AbilityMaster> soulUqAbility = new List<AbilityMaster>();
    // ソウル一般能力マスタリスト
    public List<AbilityMaster> soulGenAbility = new List<AbilityMaster>();
    // 武器特殊能力マスタリスト
    public List<AbilityMaster> weaponUqAbility = new List<AbilityMaster>();
    // 武器一般能力マスタリスト
    public List<AbilityMaster> weaponGenAbility = new List<AbilityMaster>();
    // 装飾特殊能力マスタリスト
    public List<AbilityMaster> accUqAbility = new List<AbilityMaster>();
    // 装飾一般能力マスタリスト
    public List<AbilityMaster> accGenAbility = new List<AbilityMaster>();
    //ソウルマスタ
    public List<SoulMaster> soulMaster = new List<SoulMaster>();
    //武器マスタ
    public List<WeaponMaster> weaponMaster = new List<WeaponMaster>();
    //装飾品マスタ
    public List<AccMaster> accMaster = new List<AccMaster>();
    //アイテムマスター
    public List<ItemMaster> itemMaster = new List<ItemMaster>();
    // 実績マスタ
    public List<AchieveMaster> achieveMaster = new List<AchieveMaster>();
    // エネミーマスタ
    public List<EnemyMaster> enemyMaster = new List<EnemyMaster>();
}

// システムマスタ
[Serializable]
public class SystemMaster{
    // 登録フラグ
    public bool registerFlg;
    // 最新DB
    public string latestDb;
}

// 能力マスター用小
[Serializable]
public class AbilityMaster
{
    // 能力SEQ
    public int seq;
    // 能力名
    public string name;
    // 能力説明
    public string detail;
}

// 武器マスター用小
[Serializable]
public class WeaponMaster
{
    // 武器SEQ
    public int seq;
    // 名前
    public string name;
    // ファイル名
    public string fileName;
    // サブ名称
    public string subName;
    // 武器タイプ
    public int weaponType;
    // HP補正
    public int hp;
    // SP補正
    public int sp;
    // 攻撃力補正
    public int atk;
    // 防御力補正
    public int def;
    // 命中力補正
    public int acc;
    // 回避力補正
    public int eva;
    // 防衛失敗率
    public int guardRate;
    // 特殊能力1
    public int uqAbility1;
    // 特殊能力1効果1
    public int uqValue1_1;
    // 特殊能力1効果2
    public int uqValue1_2;
    // 特殊能力1効果3
    public int uqValue1_3;
    // 特殊能力2
    public int uqAbility2;
    // 特殊能力2効果1
    public int uqValue2_1;
    // 特殊能力2効果2
    public int uqValue2_2;
    // 特殊能力2効果3
    public int uqValue2_3;
    // 特殊能力3
    public int uqAbility3;
    // 特殊能力3効果1
    public int uqValue3_1;
    // 特殊能力3効果2
    public int uqValue3_2;
    // 特殊能力3効果3
    public int uqValue3_3;
    // 一般能力1
    public int genAbility1;
    // 一般能力1効果1
    public int genValue1_1;
    // 一般能力1効果2
    public int genValue1_2;
    // 一般能力1効果3
    public int genValue1_3;
    // 一般能力2
    public int genAbility2;
    // 一般能力2効果1
    public int genValue2_1;
    // 一般能力2効果2
    public int genValue2_2;
    // 一般能力2効果3
    public int genValue2_3;
    // 一般能力3
    public int genAbility3;
    // 一般能力3効果1
    public int genValue3_1;
    // 一般能力3効果2
    public int genValue3_2;
    // 一般能力3効果3
    public int genValue3_3;
    // 売却額
    public int gold;
    // 唯一品
    public int soul;
    // 出現開始フロア
    public int fromFloor;
    // 出現終了フロア
    public int toFloor;
    // お店出現有無
    public bool storeFlg;
    // 並び順
    public int sortNo;
    // 削除フラグ
    public bool deleteFlg;
}

// ソウルマスタ
[Serializable]
public class SoulMaster
{
    // ソウルSEQ
    public int seq;
    // 名前
    public string name;
    // ファイル名
    public string fileName;
    // HP補正
    public int hp;
    // SP補正
    public int sp;
    // 攻撃力補正
    public int atk;
    // 防御力補正
    public int def;
    // 命中力補正
    public int acc;
    // 回避力補正
    public int eva;
    // 特殊能力1
    public int uqAbility1;
    // 特殊能力1効果1
    public int uqValue1_1;
    // 特殊能力1効果2
    public int uqValue1_2;
    // 特殊能力1効果3
    public int uqValue1_3;
    // 特殊能力2
    public int uqAbility2;
    // 特殊能力2効果1
    public int uqValue2_1;
    // 特殊能力2効果2
    public int uqValue2_2;
    // 特殊能力2効果3
    public int uqValue2_3;
    // 特殊能力3
    public int uqAbility3;
    // 特殊能力3効果1
    public int uqValue3_1;
    // 特殊能力3効果2
    public int uqValue3_2;
    // 特殊能力3効果3
    public int uqValue3_3;
    // 一般能力1
    public int genAbility1;
    // 一般能力1効果1
    public int genValue1_1;
    // 一般能力1効果2
    public int genValue1_2;
    // 一般能力1効果3
    public int genValue1_3;
    // 一般能力2
    public int genAbility2;
    // 一般能力2効果1
    public int genValue2_1;
    // 一般能力2効果2
    public int genValue2_2;
    // 一般能力2効果3
    public int genValue2_3;
    // 一般能力3
    public int genAbility3;
    // 一般能力3効果1
    public int genValue3_1;
    // 一般能力3効果2
    public int genValue3_2;
    // 一般能力3効果3
    public int genValue3_3;
    //売却額
    public int gold;
    // 唯一品
    public int soul;
    // 出現開始フロア
    public int fromFloor;
    // 出現終了フロア
    public int toFloor;
    // お店出現有無
    public bool storeFlg;
    // 並び順
    public int sortNo;
    // 削除フラグ
    public bool deleteFlg;
}
            
// 装飾品マスタ
[Serializable]
public class AccMaster
{
    // 装飾品SEQ
    public int seq;
    // 名前
    public string name;
    // ファイル名
    public string fileName;
    // HP補正
    public int hp;
    // SP補正
    public int sp;
    // 攻撃力補正
    public int atk;
    // 防御力補正
    public int def;
    // 命中力補正
    public int acc;
    // 回避力補正
    public int eva;
    // 特殊能力1
    public int uqAbility1;
    // 特殊能力1効果1
    public int uqValue1_1;
    // 特殊能力1効果2
    public int uqValue1_2;
    // 特殊能力1効果3
    public int uqValue1_3;
    // 特殊能力2
    public int uqAbility2;
    // 特殊能力2効果1
    public int uqValue2_1;
    // 特殊能力2効果2
    public int uqValue2_2;
    // 特殊能力2効果3
    public int uqValue2_3;
    // 特殊能力3
    public int uqAbility3;
    // 特殊能力3効果1
    public int uqValue3_1;
    // 特殊能力3効果2
    public int uqValue3_2;
    // 特殊能力3効果3
    public int uqValue3_3;
    // 一般能力1
    public int genAbility1;
    // 一般能力1効果1
    public int genValue1_1;
    // 一般能力1効果2
    public int genValue1_2;
    // 一般能力1効果3
    public int genValue1_3;
    // 一般能力2
    public int genAbility2;
    // 一般能力2効果1
    public int genValue2_1;
    // 一般能力2効果2
    public int genValue2_2;
    // 一般能力2効果3
    public int genValue2_3;
    // 一般能力3
    public int genAbility3; 
    // 一般能力3効果1
    public int genValue3_1;
    // 一般能力3効果2
    public int genValue3_2;
    // 一般能力3効果3
    public int genValue3_3;
    //売却額
    public int gold;
    // 唯一品
    public int soul;
    // 出現開始フロア
    public int fromFloor;
    // 出現終了フロア
    public int toFloor;
    // お店出現有無
    public bool storeFlg;
    // 並び順
    public int sortNo;
    // 削除フラグ
    public bool deleteFlg;
}

// アイテムマスタ
[Serializable]
public class ItemMaster{
    // アイテムSEQ
    public int seq;
    // アイテムタイプ
    public int type;
    // 名前
    public string name;
    // 材料素材SEQ
    public int materialSeq1;
    // 材料素材数
    public int materialNum1;
    // 材料素材SEQ
    public int materialSeq2;
    // 材料素材数
    public int materialNum2;
    // 材料素材SEQ
    public int materialSeq3;
    // 材料素材数
    public int materialNum3;
    // 材料素材SEQ
    public int materialSeq4;
    // 材料素材数
    public int materialNum4;
    // 合成先アイテムSEQ
    public int compSeq;
    // 売却額
    public int gold;
    // 出現開始フロア
    public int fromFloor;
    // 出現終了フロア
    public int toFloor;
    // 並び順
    public int sortNo;
    // 削除フラグ
    public bool deleteFlg;
}

// 実績マスタ
[Serializable]
public class AchieveMaster
{
    // 実績SEQ
    public int seq;
    // 実績名
    public string name;
    // 実績説明
    public string detail;
    // 対象種類
    public int targetType;
    // 対象
    public int target;
    // 対象数
    public int targetNum;
    // 報酬種類
    public int rewardType;
    // 報酬
    public int reward;
    // 報酬数
    public int rewardNum;
    // 並び順
    public int sortNo;
    // 期間開始日
    public string startDate;
    // 期間終了日
    public string endDate;
    // 実績解除条件SEQ
    public int preSeq1;
    // 実績解除条件SEQ
    public int preSeq2;
    // 実績解除条件SEQ
    public int preSeq3;
    // 削除フラグ
    public bool deleteFlg;
}

// エネミーマスタ
[Serializable]
public class EnemyMaster{
    // エネミーSEQ
    public int seq;
    // 名前
    public string name;
    // ファイル名
    public string fileName;
    // HP
    public int hp;
    // SP
    public int sp;
    // 攻撃力
    public int atk;
    // 防御力
    public int def;
    // 命中力
    public int acc;
    // 回避力
    public int eva;
    //増減するゴールド
    public int gold;
    //増減するゴールドの割合
    public int goldRate;

    //ドロップ１の種類
    public int dropType1;
    //ドロップ１のSEQ
    public int dropSeq1;
    //ドロップ１の割合
    public int dropRate1;

    //ドロップ２の種類
    public int dropType2;
    //ドロップ２のSEQ
    public int dropSeq2;
    //ドロップ２の割合
    public int dropRate2;

    //ドロップ３の種類
    public int dropType3;
    //ドロップ３のSEQ
    public int dropSeq3;
    //ドロップ３の割合
    public int dropRate3;

    // 出現開始フロア
    public int fromFloor;
    // 出現終了フロア
    public int toFloor;
    // 表示順
    public int sortNo;
    // 削除フラグ
    public bool deleteFlg;
}
