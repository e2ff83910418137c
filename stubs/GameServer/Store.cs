// Stands in for the game's PHP server: the rows of its database (one Account per player) and the data files it serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStub
{
    // Column names are the tables' upper-case names: the client reads them as they are (LoadObjScript.Set*Data, ...).
    public class UserRow
    {
        public int SEQ; public string ACCOUNT_CD = ""; public string PASSWORD = ""; public int VERSION = 1; public string NAME = "";
        public int LV = 1, TARGET_EXP = 10, EXP, SOUL_SEQ, GOLD, SOUL, DONATE_GOLD, STORAGE_NUM = 16, ESCAPE_LAYER, EVENT_LAYER = 1;
        public int TIME_LV, DROP_LV, RARE_LV, GOLD_LV, AD_REMOVE, EXPAND_CHEST;
        public string LAST_LOGIN_DATE = "0000-00-00"; public int TOTAL_LOGIN_NUM, BAN_NUM; public string BAN_DATE = ""; public int DELETE_FLG;
        // record columns (coop_account answers them)
        public string PLAY_TIME = "00:00"; public int MAX_FLOOR, DIE_NUM, MAX_GOLD, KILL_ENEMY_NUM, GET_LEGEND;
    }

    public class SoulRow
    {
        public int SEQ, USER_SEQ, SOUL_SEQ, LV = 1, TARGET_EXP = 10, EXP; public string NAME = ""; public int RANK = 1;
        public int WEAPON_SEQ, ACC1_SEQ, ACC2_SEQ, HP, SP, ATK, DEF, ACC, EVA;
        public string WAIT_TIME = Store.NoTime; public int DIE_FLG, SORT_NO; public string UPD_DATE = "";
    }

    public class EquipRow
    {
        public int SEQ, USER_SEQ, RARE = 1; public string NAME = "";
        public int HP, SP, ATK, DEF, ACC, EVA;
        public int SP_ABILITY1, SP_VALUE1_1, SP_VALUE1_2, SP_VALUE1_3, SP_ABILITY2, SP_VALUE2_1, SP_VALUE2_2, SP_VALUE2_3;
        public int SP_ABILITY3, SP_VALUE3_1, SP_VALUE3_2, SP_VALUE3_3, GOLD, SORT_NO;
    }
    public class WeaponRow : EquipRow { public int WEAPON_SEQ, WEAPON_TYPE, LV = 1, TARGET_EXP = 10, EXP, EQUIP_SKILL1, EQUIP_SKILL2; }
    public class AccRow : EquipRow { public int ACC_SEQ; }

    public class ItemRow
    {
        public int SEQ, USER_SEQ, ITEM_TYPE, ITEM_SEQ, ITEM_NUM; public string NAME = "", UPD_USER = "", UPD_DATE = ""; public int SORT_NO;
    }

    public class MailRow
    {
        public int SEQ, USER_SEQ; public string TITLE = "", MESSAGE = ""; public int GOLD, SOUL;
        public int ITEM_TYPE1, ITEM_SEQ1, ITEM_NUM1, ITEM_TYPE2, ITEM_SEQ2, ITEM_NUM2, ITEM_TYPE3, ITEM_SEQ3, ITEM_NUM3, ITEM_TYPE4, ITEM_SEQ4, ITEM_NUM4;
        public int RCV_FLG; public string START_DATE = "", END_DATE = "";
    }

    // 遺品: what a player carried out of the dungeon and lost by dying; got back at the church / inn.
    public class RemainsItem { public int ITEM_TYPE, ITEM_SEQ, ITEM_NUM; public string ITEM_NAME = ""; }
    public class RemainsRow { public int SEQ, USER_SEQ, LAYER; public string INSERT_DATE = ""; public List<RemainsItem> ITEMS = new List<RemainsItem>(); }

    public class PurchaseRow
    {
        public int SEQ, USER_SEQ, SS1, SS2, SS3, SS4, SS5, SS6, AD_REMOVE, EXPAND_CHEST, SOUL; public string PURCHASE_DATE = "";
    }

    public class Account
    {
        public UserRow User = new UserRow();
        public List<SoulRow> Souls = new List<SoulRow>();
        public List<WeaponRow> Weapons = new List<WeaponRow>();
        public List<AccRow> Accs = new List<AccRow>();
        public List<ItemRow> Items = new List<ItemRow>();
        public int[] Layers = new int[50];
        public List<MailRow> Mails = new List<MailRow>();
        public List<RemainsRow> Remains = new List<RemainsRow>();
        public List<PurchaseRow> Purchases = new List<PurchaseRow>();
    }

    public class ServerState
    {
        public int LastSeq;                                     // one sequence for every table, as good as AUTO_INCREMENT here
        public List<Account> Accounts = new List<Account>();
        public int NextSeq() { return ++LastSeq; }
    }

    public static class Store
    {
        public const string NoTime = "0000-00-00 00:00:00";
        // LoadObjScript.AesKey / AesIV (src/Assets/Scripts/LoadObjScript.cs): AES-128-CBC, PKCS7, UTF-8 bytes of the strings.
        public const string AesKey = "PLACEHOLDER_KEY1";
        public const string AesIV = "PLACEHOLDER_IV16";

        public static string MasterJson;      // Data/MasterData.json
        public static JObject Master;
        public static JObject NewAccount;     // Data/NewAccount.json
        public static byte[] TestText;        // Data/test.txt

        public static void LoadData()
        {
            if (MasterJson != null) return;
            MasterJson = ReadData("MasterData.json");
            Master = JObject.Parse(MasterJson);
            NewAccount = JObject.Parse(ReadData("NewAccount.json"));
            TestText = Encoding.UTF8.GetBytes(ReadData("test.txt"));
        }

        static string ReadData(string name)
        {
            using (Stream s = typeof(Store).Assembly.GetManifestResourceStream("Data/" + name))
            using (var r = new StreamReader(s, Encoding.UTF8))
                return r.ReadToEnd();
        }

        // MasterData.dat: Base64 text of the AES-encrypted UTF-8 JSON (LoadObjScript.ReadFile → Decrypt → JsonUtility.FromJson<MasterData>).
        public static string Encrypt(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.BlockSize = 128; aes.KeySize = 128; aes.Mode = CipherMode.CBC; aes.Padding = PaddingMode.PKCS7;
                aes.Key = Encoding.UTF8.GetBytes(AesKey); aes.IV = Encoding.UTF8.GetBytes(AesIV);
                byte[] plain = Encoding.UTF8.GetBytes(text);
                using (ICryptoTransform enc = aes.CreateEncryptor())
                    return Convert.ToBase64String(enc.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        // ---- master lookups ----
        public static JObject Find(string table, int seq, int type = -1)
        {
            return ((JArray)Master[table]).OfType<JObject>()
                .FirstOrDefault(o => (int)o["seq"] == seq && (type < 0 || (int)o["type"] == type));
        }
        public static string ItemName(int type, int seq)
        {
            JObject im = Find("itemMaster", seq, type);
            return im == null ? "" : (string)im["name"];
        }

        // ---- state file ----
        public static ServerState Load(string file)
        {
            if (file != null && File.Exists(file))
                return JsonConvert.DeserializeObject<ServerState>(File.ReadAllText(file)) ?? new ServerState();
            return new ServerState();
        }
        public static void Save(ServerState state, string file)
        {
            if (file == null) return;
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(dir);
            File.WriteAllText(file + ".tmp", JsonConvert.SerializeObject(state, Formatting.Indented));
            File.Move(file + ".tmp", file, true);
        }
    }
}
