// Stands in for the game's PHP server: one method per .php endpoint that src calls. Each reads the form fields its
// caller sends, changes the player's rows and answers in the shape the caller parses (LitJson arrays of rows, "ERR..." texts).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStub
{
    public static class Endpoints
    {
        static readonly Random rnd = new Random();
        static ServerState S;
        static bool changed;

        /// <summary>Answers endpoint <paramref name="name"/> (without ".php"); null for an unknown one.</summary>
        public static string Call(ServerState state, string name, Form f, out bool didChange)
        {
            S = state;
            changed = false;
            string reply = Dispatch(name, f);
            didChange = changed;
            return reply;
        }

        static string Dispatch(string name, Form f)
        {
            switch (name)
            {
                // start / loading
                case "get_m_system": return GetSystem();
                case "get_today": return Today();
                case "check_version2": return CheckVersion(f);
                case "get_t_user2": return GetUser(f);
                case "get_t_dungeon": return WithUser(f, GetDungeon);
                case "get_t_weapon": return WithUser(f, a => Rows(a.Weapons));
                case "get_t_soul": return WithUser(f, a => Rows(a.Souls));
                case "get_t_acc": return WithUser(f, a => Rows(a.Accs));
                case "get_t_item": return WithUser(f, a => Rows(a.Items));
                case "select_account": return SelectAccount();
                // accounts
                case "register_account": return RegisterAccount(f);
                case "coop_account": return CoopAccount(f);
                // blacksmith / accessory shop
                case "buy_weapon": return Change(f, a => BuyWeapon(a, f));
                case "sell_weapon": return Change(f, a => SellEquip(a, a.Weapons, f));
                case "create_weapon": return Change(f, a => CreateWeapon(a, f));
                case "reforge_weapon": return Change(f, a => ReforgeWeapon(a, f));
                case "buy_acc": return Change(f, a => BuyAcc(a, f));
                case "sell_acc": return Change(f, a => SellEquip(a, a.Accs, f));
                case "create_acc": return Change(f, a => CreateAcc(a, f));
                case "reforge_acc": return Change(f, a => ReforgeAcc(a, f));
                case "appraisal_acc": return Change(f, a => AppraisalAcc(a, f));
                // inn / church / soul store
                case "rest_soul2": return Change(f, a => RestSoul(a, f));
                case "expand_storage": return Change(f, a => ExpandStorage(a, f));
                case "donate_gold": return Change(f, a => DonateGold(a, f));
                case "get_remains": return WithUser(f, GetRemains);
                case "get_rcv_remains": return WithUser(f, a => GetRcvRemains(a, f));
                case "rcv_remains": return Change(f, a => RcvRemains(a, f));
                case "levelup_benefit": return Change(f, a => LevelUpBenefit(a, f));
                // mail / purchases / result
                case "check_mail": return WithUser(f, CheckMail);
                case "rcv_item": return Change(f, a => RcvItem(a, f));
                case "update_purchase2": return Change(f, a => UpdatePurchase(a, f));
                case "update_result2": return Change(f, a => UpdateResult(a, f));
                case "update_equip": return Change(f, a => UpdateEquip(a, f));
                case "update_event": return Change(f, a => { a.User.EVENT_LAYER = f.Int("eventLayer"); return "OK"; });
                // the old soul menu (SoulMenuControllerScript_bak)
                case "extractSoul": return Change(f, a => ExtractSoul(a, f));
                case "combine_soul": return Change(f, a => CombineSoul(a, f));
                case "develop_skill": return Change(f, a => DevelopSkill(a, f));
                case "levelup_skill": return Change(f, a => LevelUpSkill(a, f));
                case "equip_skill": return Change(f, a => EquipSkill(a, f));
                case "buy_soul": return Change(f, a => BuySoul(a, f));
                case "rankup_soul": return Change(f, a => RankUpSoul(a, f));
                case "recover_soul": return Change(f, a => RecoverSoul(a, f));
            }
            return null;
        }

        // ------------------------------------------------------------------ helpers

        static string Json(object o) { return JsonConvert.SerializeObject(o); }
        static string Rows<T>(IEnumerable<T> rows) { return Json(rows.ToList()); }
        static string One(object row) { return Json(new[] { row }); }
        static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
        static string TodayText() { return GameServerHost.System.Today ?? DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }

        static Account UserOf(Form f)
        {
            int seq = f.Int("userSeq", -1);
            return S.Accounts.Find(a => a.User.SEQ == seq && a.User.DELETE_FLG == 0);
        }
        static string WithUser(Form f, Func<Account, string> answer)
        {
            Account a = UserOf(f);
            return a == null ? "ERR_NO_USER" : answer(a);
        }
        static string Change(Form f, Func<Account, string> answer)
        {
            Account a = UserOf(f);
            if (a == null) return "ERR_NO_USER";
            string reply = answer(a);
            if (!reply.StartsWith("ERR")) changed = true;
            return reply;
        }

        // update_equip.php (CommonManagerScript.EquipItem): the main soul, and the soul's weapon and accessories.
        static string UpdateEquip(Account a, Form f)
        {
            var soul = a.Souls.Find(s => s.SEQ == f.Int("soulSeq"));
            if (soul == null) return "ERR_NO_SOUL";
            soul.WEAPON_SEQ = f.Int("weaponSeq"); soul.ACC1_SEQ = f.Int("acc1Seq"); soul.ACC2_SEQ = f.Int("acc2Seq");
            if (f.Has("mainSoulSeq")) a.User.SOUL_SEQ = f.Int("mainSoulSeq");
            return "OK";
        }

        // Pays money in gold (buyType 0) or soul stones (buyType 1); false when short.
        static bool Pay(Account a, int buyType, int money)
        {
            if (money < 0) return false;
            if (buyType == 1) { if (a.User.SOUL < money) return false; a.User.SOUL -= money; }
            else { if (a.User.GOLD < money) return false; a.User.GOLD -= money; }
            return true;
        }
        static string Short(int buyType) { return buyType == 1 ? "ERR_SOUL_SHORT" : "ERR_GOLD_SHORT"; }

        static string Sha256(string s)
        {
            byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes(s));
            var sb = new StringBuilder();
            foreach (byte b in h) sb.AppendFormat("{0:x2}", b);
            return sb.ToString();
        }

        static string RandomCode(int len)
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            var sb = new StringBuilder();
            for (int i = 0; i < len; i++) sb.Append(chars[rnd.Next(chars.Length)]);
            return sb.ToString();
        }

        static int NextSort<T>(List<T> rows, Func<T, int> sort) { return rows.Count == 0 ? 1 : rows.Max(sort) + 1; }

        // Sets the count of an item kind (0 or less removes the row).
        static void SetItemNum(Account a, int type, int seq, int num)
        {
            ItemRow row = a.Items.Find(i => i.ITEM_TYPE == type && i.ITEM_SEQ == seq);
            if (num <= 0) { if (row != null) a.Items.Remove(row); return; }
            if (row == null) row = NewItem(a, type, seq, null);
            row.ITEM_NUM = num;
            row.UPD_DATE = Now();
        }
        static void AddItem(Account a, int type, int seq, int num, string name = null)
        {
            if (type <= 0 || seq <= 0 || num <= 0) return;
            ItemRow row = a.Items.Find(i => i.ITEM_TYPE == type && i.ITEM_SEQ == seq) ?? NewItem(a, type, seq, name);
            row.ITEM_NUM += num;
            row.UPD_DATE = Now();
        }
        static ItemRow NewItem(Account a, int type, int seq, string name)
        {
            string n = Store.ItemName(type, seq);
            var row = new ItemRow
            {
                SEQ = S.NextSeq(), USER_SEQ = a.User.SEQ, ITEM_TYPE = type, ITEM_SEQ = seq,
                NAME = n != "" ? n : (name ?? ""), UPD_DATE = Now(), SORT_NO = NextSort(a.Items, i => i.SORT_NO)
            };
            a.Items.Add(row);
            return row;
        }

        // Fills an equipment row: the fields the client sent (plain names, or name_idx for row idx) win; what it did
        // not send comes from the master row (stats × rarity, with the ±10% spread the shops roll).
        static void FillEquip(EquipRow row, JObject master, Form f, int idx, int rare, bool reroll)
        {
            string pre = row is WeaponRow ? "weapon" : "acc";
            double rate = (1 + 0.1 * (rare - 1)) * (reroll ? 0.9 + rnd.NextDouble() * 0.2 : 1.0);
            int Stat(string form, string col) => f.Pick(pre, form, idx) is string v ? Form.ToInt(v) : (int)Math.Round((int)(master?[col] ?? 0) * rate);
            int Val(string form, string col) => f.Pick(pre, form, idx) is string v ? Form.ToInt(v) : (int)(master?[col] ?? 0);
            row.RARE = rare;
            row.NAME = f.Pick(pre, "name", idx) ?? (string)master?["name"] ?? row.NAME;
            row.HP = Stat("hp", "hp"); row.SP = Stat("sp", "sp"); row.ATK = Stat("atk", "atk");
            row.DEF = Stat("def", "def"); row.ACC = Stat("acc", "acc"); row.EVA = Stat("eva", "eva");
            row.SP_ABILITY1 = Val("spAbility1", "uqAbility1"); row.SP_ABILITY2 = Val("spAbility2", "uqAbility2"); row.SP_ABILITY3 = Val("spAbility3", "uqAbility3");
            row.SP_VALUE1_1 = Val("spValue1_1", "uqValue1_1"); row.SP_VALUE1_2 = Val("spValue1_2", "uqValue1_2"); row.SP_VALUE1_3 = Val("spValue1_3", "uqValue1_3");
            row.SP_VALUE2_1 = Val("spValue2_1", "uqValue2_1"); row.SP_VALUE2_2 = Val("spValue2_2", "uqValue2_2"); row.SP_VALUE2_3 = Val("spValue2_3", "uqValue2_3");
            row.SP_VALUE3_1 = Val("spValue3_1", "uqValue3_1"); row.SP_VALUE3_2 = Val("spValue3_2", "uqValue3_2"); row.SP_VALUE3_3 = Val("spValue3_3", "uqValue3_3");
            row.GOLD = Val("gold", "gold");
        }

        static WeaponRow NewWeapon(Account a, int weaponSeq, int rare, Form f, int idx, bool reroll)
        {
            JObject wm = Store.Find("weaponMaster", weaponSeq);
            var row = new WeaponRow { SEQ = S.NextSeq(), USER_SEQ = a.User.SEQ, WEAPON_SEQ = weaponSeq, SORT_NO = NextSort(a.Weapons, w => w.SORT_NO) };
            FillEquip(row, wm, f, idx, rare, reroll);
            row.WEAPON_TYPE = f.Pick("weapon", "weaponType", idx) is string t ? Form.ToInt(t) : (int)(wm?["weaponType"] ?? 0);
            row.EQUIP_SKILL1 = f.Pick("weapon", "equipSkill1", idx) is string s1 ? Form.ToInt(s1) : 1;
            row.EQUIP_SKILL2 = f.Pick("weapon", "equipSkill2", idx) is string s2 ? Form.ToInt(s2) : 2;
            a.Weapons.Add(row);
            return row;
        }

        static AccRow NewAcc(Account a, int accSeq, int rare, Form f, int idx, bool reroll)
        {
            var row = new AccRow { SEQ = S.NextSeq(), USER_SEQ = a.User.SEQ, ACC_SEQ = accSeq, SORT_NO = NextSort(a.Accs, w => w.SORT_NO) };
            FillEquip(row, Store.Find("accMaster", accSeq), f, idx, rare, reroll);
            a.Accs.Add(row);
            return row;
        }

        static SoulRow NewSoul(Account a, int soulSeq)
        {
            JObject sm = Store.Find("soulMaster", soulSeq);
            var row = new SoulRow
            {
                SEQ = S.NextSeq(), USER_SEQ = a.User.SEQ, SOUL_SEQ = soulSeq, NAME = (string)sm?["name"] ?? "",
                HP = (int)(sm?["hp"] ?? 0), SP = (int)(sm?["sp"] ?? 0), ATK = (int)(sm?["atk"] ?? 0),
                DEF = (int)(sm?["def"] ?? 0), ACC = (int)(sm?["acc"] ?? 0), EVA = (int)(sm?["eva"] ?? 0),
                SORT_NO = NextSort(a.Souls, s => s.SORT_NO), UPD_DATE = Now()
            };
            a.Souls.Add(row);
            return row;
        }

        internal static MailRow AddMail(ServerState s, Account a, string title, string message, int gold, int soul, int itemType, int itemSeq, int itemNum)
        {
            S = s;
            var m = new MailRow
            {
                SEQ = s.NextSeq(), USER_SEQ = a.User.SEQ, TITLE = title, MESSAGE = message, GOLD = gold, SOUL = soul,
                ITEM_TYPE1 = itemType, ITEM_SEQ1 = itemSeq, ITEM_NUM1 = itemNum,
                START_DATE = TodayText() + " 00:00:00", END_DATE = "2099-12-31 23:59:59"
            };
            a.Mails.Add(m);
            return m;
        }

        // ------------------------------------------------------------------ start / loading

        static string GetSystem()
        {
            var s = GameServerHost.System;
            return One(new { MAINTENANCE_FLG = s.MaintenanceFlg, ANDROID_VERSION = s.AndroidVersion, IOS_VERSION = s.IosVersion, TEST_VERSION = s.TestVersion });
        }

        static string Today() { return TodayText(); }

        static Account Login(Form f)
        {
            string cd = f.Str("accountCd"), p1 = f.Str("password1"), p2 = f.Str("password2");
            return S.Accounts.Find(a => a.User.DELETE_FLG == 0 && a.User.ACCOUNT_CD == cd && cd != ""
                && (a.User.PASSWORD == p1 || Sha256(a.User.PASSWORD) == p2));
        }

        // check_version2.php: the account's row when id/password match, else [] (PrepareScript: [] → first play).
        static string CheckVersion(Form f)
        {
            Account a = Login(f);
            return a == null ? "[]" : One(new { a.User.SEQ, a.User.ACCOUNT_CD, a.User.VERSION });
        }

        // get_t_user2.php: no accountCd → a new account (INSERT_FLG 1) with the starting rows of Data/NewAccount.json;
        // else the login. A new day counts a login and posts the login bonus mail.
        static string GetUser(Form f)
        {
            int insert = 0;
            Account a;
            if (f.Str("accountCd") == "")
            {
                if (GameServerHost.System.RegisterStop) return "ERR_REGISTER_STOP";
                a = CreateAccount(f.Int("version", 1));
                insert = 1;
            }
            else
            {
                a = Login(f);
                if (a == null) return "ERR_LOGIN";
            }
            string today = TodayText();
            if (a.User.LAST_LOGIN_DATE != today)
            {
                a.User.LAST_LOGIN_DATE = today;
                a.User.TOTAL_LOGIN_NUM++;
                JObject bonus = (JObject)Store.NewAccount["loginBonus"];
                if (bonus != null)
                    AddMail(S, a, (string)bonus["TITLE"], (string)bonus["MESSAGE"], (int)(bonus["GOLD"] ?? 0), (int)(bonus["SOUL"] ?? 0), 0, 0, 0);
            }
            changed = true;
            JObject row = JObject.FromObject(a.User);
            row["INSERT_FLG"] = insert;
            return Json(new[] { row });
        }

        static Account CreateAccount(int version)
        {
            JObject start = Store.NewAccount;
            var a = new Account();
            JsonConvert.PopulateObject(start["user"].ToString(), a.User);
            a.User.SEQ = S.NextSeq();
            string cd;
            do cd = RandomCode(8); while (S.Accounts.Any(x => x.User.ACCOUNT_CD == cd));
            a.User.ACCOUNT_CD = cd;
            a.User.PASSWORD = RandomCode(8);
            a.User.VERSION = version;
            var noForm = new Form(new Dictionary<string, string>());
            var weapons = start["weapons"].Select(w =>
            {
                WeaponRow row = NewWeapon(a, (int)w["WEAPON_SEQ"], (int)(w["RARE"] ?? 1), noForm, 0, false);
                row.EQUIP_SKILL1 = (int)(w["EQUIP_SKILL1"] ?? 1); row.EQUIP_SKILL2 = (int)(w["EQUIP_SKILL2"] ?? 2);
                return row;
            }).ToList();
            var accs = start["accs"].Select(x => NewAcc(a, (int)x["ACC_SEQ"], (int)(x["RARE"] ?? 1), noForm, 0, false)).ToList();
            foreach (JToken s in start["souls"])
            {
                SoulRow soul = NewSoul(a, (int)s["SOUL_SEQ"]);
                int w = (int)(s["WEAPON"] ?? 0), a1 = (int)(s["ACC1"] ?? 0), a2 = (int)(s["ACC2"] ?? 0);   // 1-based places in "weapons"/"accs"
                soul.WEAPON_SEQ = w > 0 ? weapons[w - 1].SEQ : 0;
                soul.ACC1_SEQ = a1 > 0 ? accs[a1 - 1].SEQ : 0;
                soul.ACC2_SEQ = a2 > 0 ? accs[a2 - 1].SEQ : 0;
                if ((int)(s["MAIN"] ?? 0) == 1) a.User.SOUL_SEQ = soul.SEQ;
            }
            foreach (JToken i in start["items"]) AddItem(a, (int)i["ITEM_TYPE"], (int)i["ITEM_SEQ"], (int)i["ITEM_NUM"]);
            S.Accounts.Add(a);
            return a;
        }

        static string GetDungeon(Account a)
        {
            var row = new JObject { ["USER_SEQ"] = a.User.SEQ };
            for (int i = 0; i < 50; i++) row["LAYER" + (i + 1)] = a.Layers[i];
            return Json(new[] { row });
        }

        // select_account.php (DBManagerScript): every account, VALUE = its level, as text.
        static string SelectAccount()
        {
            return Rows(S.Accounts.Select(a => new { CD = a.User.ACCOUNT_CD, NAME = a.User.NAME, VALUE = a.User.LV.ToString() }));
        }

        // ------------------------------------------------------------------ accounts

        static string RegisterAccount(Form f)
        {
            Account a = UserOf(f);
            if (a == null) return "ERR_NO_USER";
            string id = f.Str("id"), pass = f.Str("pass");
            if (id.Length == 0 || pass.Length == 0) return "ERR_PARAM";
            if (S.Accounts.Any(x => x != a && x.User.ACCOUNT_CD == id)) return "ERR_DUPLICATE";
            a.User.ACCOUNT_CD = id;
            a.User.PASSWORD = pass;
            a.User.VERSION = f.Int("version", a.User.VERSION);
            changed = true;
            return One(new { a.User.SEQ, a.User.ACCOUNT_CD, a.User.VERSION });
        }

        // coop_account.php: [] when no account has this id and password (the client prints "存在しないアカウントです。").
        static string CoopAccount(Form f)
        {
            string id = f.Str("id"), pass = f.Str("pass");
            Account a = S.Accounts.Find(x => x.User.DELETE_FLG == 0 && x.User.ACCOUNT_CD == id && x.User.PASSWORD == pass);
            if (a == null) return "[]";
            UserRow u = a.User;
            return One(new { u.ACCOUNT_CD, u.PASSWORD, u.VERSION, u.PLAY_TIME, u.MAX_FLOOR, u.DIE_NUM, u.MAX_GOLD, u.KILL_ENEMY_NUM, u.GET_LEGEND });
        }

        // ------------------------------------------------------------------ blacksmith / accessory shop

        static string BuyWeapon(Account a, Form f)
        {
            int seq = f.Int("weaponSeq");
            if (Store.Find("weaponMaster", seq) == null) return "ERR_NO_WEAPON";
            if (!Pay(a, f.Int("buyType"), f.Int("money"))) return Short(f.Int("buyType"));
            return One(NewWeapon(a, seq, 1, f, 0, false));
        }

        static string BuyAcc(Account a, Form f)
        {
            int seq = f.Int("accSeq");
            if (Store.Find("accMaster", seq) == null) return "ERR_NO_ACC";
            if (!Pay(a, f.Int("buyType"), f.Int("money"))) return Short(f.Int("buyType"));
            return One(NewAcc(a, seq, 1, f, 0, false));
        }

        // sell_weapon.php / sell_acc.php: seq = comma-joined row SEQs; equipped rows stay. Answers the gold left.
        static string SellEquip<T>(Account a, List<T> rows, Form f) where T : EquipRow
        {
            List<int> seqs = f.IntList("seq");
            var equipped = new HashSet<int>(a.Souls.SelectMany(s => new[] { s.WEAPON_SEQ, s.ACC1_SEQ, s.ACC2_SEQ }));
            List<T> sold = rows.Where(r => seqs.Contains(r.SEQ) && !equipped.Contains(r.SEQ)).ToList();
            if (sold.Count == 0 || sold.Count != seqs.Count) return "ERR_NO_ITEM";
            foreach (T r in sold) rows.Remove(r);
            a.User.GOLD += f.Int("money");
            return One(new { a.User.GOLD, COUNT = sold.Count });
        }

        // Uses up a blueprint and the materials: the client sends the counts left over.
        static string UseRecipe(Account a, Form f, int blueprintType)
        {
            int bp = f.Int("itemSeq");
            if (!a.Items.Any(i => i.ITEM_TYPE == blueprintType && i.ITEM_SEQ == bp && i.ITEM_NUM > 0)) return "ERR_NO_ITEM";
            if (!Pay(a, 0, f.Int("money"))) return Short(0);
            SetItemNum(a, blueprintType, bp, f.Int("itemNum"));
            for (int k = 1; k <= 3; k++)
                if (f.Int("materialType" + k) > 0)
                    SetItemNum(a, f.Int("materialType" + k), f.Int("materialSeq" + k), f.Int("materialNum" + k));
            return null;
        }

        static string CreateWeapon(Account a, Form f)
        {
            int comp = f.Int("compSeq", Form.ToInt(f.Pick("weaponSeq", 1) ?? "0"));
            if (Store.Find("weaponMaster", comp) == null) return "ERR_NO_WEAPON";
            string err = UseRecipe(a, f, 3);
            if (err != null) return err;
            return One(NewWeapon(a, comp, Form.ToInt(f.Pick("weapon", "rare", 1) ?? "4"), f, 1, true));
        }

        static string CreateAcc(Account a, Form f)
        {
            int comp = f.Int("compSeq", Form.ToInt(f.Pick("accSeq", 1) ?? "0"));
            if (Store.Find("accMaster", comp) == null) return "ERR_NO_ACC";
            string err = UseRecipe(a, f, 5);
            if (err != null) return err;
            return One(NewAcc(a, comp, Form.ToInt(f.Pick("acc", "rare", 1) ?? "4"), f, 1, true));
        }

        // reforge_*.php: new stats for the row, paid in soul stones; answers the whole list (the client clears its own).
        static string ReforgeWeapon(Account a, Form f)
        {
            WeaponRow w = a.Weapons.Find(x => x.SEQ == f.Int("seq"));
            if (w == null) return "ERR_NO_WEAPON";
            if (!Pay(a, 1, f.Int("money"))) return Short(1);
            FillEquip(w, Store.Find("weaponMaster", w.WEAPON_SEQ), f, 1, Form.ToInt(f.Pick("weapon", "rare", 1) ?? w.RARE.ToString()), true);
            if (f.Pick("weapon", "equipSkill1", 1) is string s1) w.EQUIP_SKILL1 = Form.ToInt(s1);
            if (f.Pick("weapon", "equipSkill2", 1) is string s2) w.EQUIP_SKILL2 = Form.ToInt(s2);
            return Rows(a.Weapons.OrderBy(x => x.SORT_NO));
        }

        static string ReforgeAcc(Account a, Form f)
        {
            AccRow r = a.Accs.Find(x => x.SEQ == f.Int("seq"));
            if (r == null) return "ERR_NO_ACC";
            if (!Pay(a, 1, f.Int("money"))) return Short(1);
            FillEquip(r, Store.Find("accMaster", r.ACC_SEQ), f, 1, Form.ToInt(f.Pick("acc", "rare", 1) ?? r.RARE.ToString()), true);
            return Rows(a.Accs.OrderBy(x => x.SORT_NO));
        }

        // appraisal_acc.php (inn): an accessory from an unappraised item; answers the new row.
        static string AppraisalAcc(Account a, Form f)
        {
            int type = f.Int("itemType"), seq = f.Int("itemSeq");
            JObject im = Store.Find("itemMaster", seq, type);
            ItemRow item = a.Items.Find(i => i.ITEM_TYPE == type && i.ITEM_SEQ == seq);
            if (im == null || item == null) return "ERR_NO_ITEM";
            if (!Pay(a, 0, f.Int("money"))) return Short(0);
            SetItemNum(a, type, seq, f.Int("itemNum"));
            return One(NewAcc(a, (int)im["compSeq"], f.Int("rare", 1), f, 0, false));
        }

        // ------------------------------------------------------------------ inn / church / soul store

        // rest_soul2.php: every companion soul is ready again (WAIT_TIME cleared), for `soul` soul stones.
        static string RestSoul(Account a, Form f)
        {
            if (!Pay(a, 1, f.Int("soul"))) return Short(1);
            foreach (SoulRow s in a.Souls.Where(s => s.SEQ != a.User.SOUL_SEQ)) s.WAIT_TIME = Store.NoTime;
            return Rows(a.Souls);
        }

        static string ExpandStorage(Account a, Form f)
        {
            if (a.User.STORAGE_NUM >= 100) return "ERR_STORAGE_MAX";
            if (!Pay(a, f.Int("buyType"), f.Int("money"))) return Short(f.Int("buyType"));
            a.User.STORAGE_NUM = Math.Min(100, a.User.STORAGE_NUM + 4);
            return One(new { a.User.STORAGE_NUM, a.User.GOLD, a.User.SOUL });
        }

        static string DonateGold(Account a, Form f)
        {
            int money = f.Int("money");
            if (money <= 0) return "ERR_PARAM";
            if (!Pay(a, 0, money)) return Short(0);
            a.User.DONATE_GOLD += money;
            return One(new { a.User.GOLD, a.User.DONATE_GOLD });
        }

        // get_remains.php: one row per lost bag; numbers as text (the client reads them with (string) casts).
        static string GetRemains(Account a)
        {
            return Rows(a.Remains.Where(r => r.ITEMS.Count > 0).Select(r => new
            {
                SEQ = r.SEQ.ToString(), ITEM_NAME = r.ITEMS[0].ITEM_NAME, COUNT = r.ITEMS.Count.ToString()
            }));
        }

        static string GetRcvRemains(Account a, Form f)
        {
            RemainsRow r = a.Remains.Find(x => x.SEQ == f.Int("seq"));
            if (r == null) return "ERR_NO_REMAINS";
            return Rows(r.ITEMS.Select(i => new
            {
                ITEM_TYPE = i.ITEM_TYPE.ToString(), ITEM_SEQ = i.ITEM_SEQ.ToString(), ITEM_NUM = i.ITEM_NUM.ToString(), i.ITEM_NAME
            }));
        }

        // rcv_remains.php: the stored bag goes back into the items; answers the whole item list.
        static string RcvRemains(Account a, Form f)
        {
            RemainsRow r = a.Remains.Find(x => x.SEQ == f.Int("seq"));
            if (r == null) return "ERR_NO_REMAINS";
            foreach (RemainsItem i in r.ITEMS) AddItem(a, i.ITEM_TYPE, i.ITEM_SEQ, i.ITEM_NUM, i.ITEM_NAME);
            a.Remains.Remove(r);
            return Rows(a.Items.OrderBy(i => i.SORT_NO));
        }

        // levelup_benefit.php: the client sends the levels already raised by one.
        static string LevelUpBenefit(Account a, Form f)
        {
            int[] lv = { f.Int("timeLv"), f.Int("dropLv"), f.Int("rareLv"), f.Int("goldLv") };
            int[] old = { a.User.TIME_LV, a.User.DROP_LV, a.User.RARE_LV, a.User.GOLD_LV };
            if (lv.Zip(old, (n, o) => n - o).Sum() != 1 || lv.Zip(old, (n, o) => n - o).Any(d => d < 0)) return "ERR_PARAM";
            if (!Pay(a, f.Int("buyType"), f.Int("money"))) return Short(f.Int("buyType"));
            a.User.TIME_LV = lv[0]; a.User.DROP_LV = lv[1]; a.User.RARE_LV = lv[2]; a.User.GOLD_LV = lv[3];
            return One(new { a.User.TIME_LV, a.User.DROP_LV, a.User.RARE_LV, a.User.GOLD_LV, a.User.GOLD, a.User.SOUL });
        }

        // ------------------------------------------------------------------ mail / purchases / result

        static string CheckMail(Account a)
        {
            string today = TodayText();
            return Rows(a.Mails.Where(m => m.RCV_FLG == 0 && string.CompareOrdinal(m.START_DATE.Substring(0, 10), today) <= 0
                                           && string.CompareOrdinal(today, m.END_DATE.Substring(0, 10)) <= 0)
                               .OrderBy(m => m.SEQ));
        }

        // rcv_item.php: the stored mail's gold, soul stones and items; answers the whole item list.
        static string RcvItem(Account a, Form f)
        {
            MailRow m = a.Mails.Find(x => x.SEQ == f.Int("mailSeq"));
            if (m == null) return "ERR_NO_MAIL";
            if (m.RCV_FLG == 1) return "ERR_RECEIVED";
            m.RCV_FLG = 1;
            a.User.GOLD += m.GOLD;
            a.User.SOUL += m.SOUL;
            AddItem(a, m.ITEM_TYPE1, m.ITEM_SEQ1, m.ITEM_NUM1);
            AddItem(a, m.ITEM_TYPE2, m.ITEM_SEQ2, m.ITEM_NUM2);
            AddItem(a, m.ITEM_TYPE3, m.ITEM_SEQ3, m.ITEM_NUM3);
            AddItem(a, m.ITEM_TYPE4, m.ITEM_SEQ4, m.ITEM_NUM4);
            return Rows(a.Items.OrderBy(i => i.SORT_NO));
        }

        // update_purchase2.php: called only after the store has charged the player.
        static string UpdatePurchase(Account a, Form f)
        {
            var p = new PurchaseRow
            {
                SEQ = S.NextSeq(), USER_SEQ = a.User.SEQ, SS1 = f.Int("ss1"), SS2 = f.Int("ss2"), SS3 = f.Int("ss3"), SS4 = f.Int("ss4"),
                SS5 = f.Int("ss5"), SS6 = f.Int("ss6"), AD_REMOVE = f.Int("ad_remove"), EXPAND_CHEST = f.Int("expand_chest"),
                SOUL = f.Int("soul"), PURCHASE_DATE = Now()
            };
            a.Purchases.Add(p);
            a.User.SOUL += p.SOUL;
            if (p.AD_REMOVE == 1) a.User.AD_REMOVE = 1;
            a.User.EXPAND_CHEST = Math.Max(a.User.EXPAND_CHEST, p.EXPAND_CHEST);
            return One(p);
        }

        // update_result2.php: the end of a dungeon run. Escaped: gold, items, weapons and accessories are kept.
        // Died: the items become remains (遺品), weapons and accessories are lost. Answers "DATE<wait time>" when a
        // companion went along (its 60-minute rest starts now), else "SUCCESS". The level and exp of the hero, the main
        // soul and its weapon are stored as sent.
        static string UpdateResult(Account a, Form f)
        {
            UserRow u = a.User;
            bool escaped = f.Int("escapeFlg") == 1;
            int layer = f.Int("escapeLayer");
            u.LV = f.Int("userLv", u.LV); u.TARGET_EXP = f.Int("userTargetExp", u.TARGET_EXP); u.EXP = f.Int("userExp", u.EXP);
            u.ESCAPE_LAYER = layer;
            if (escaped) u.GOLD = (int)Math.Min(999999999L, (long)u.GOLD + f.Int("userGold"));
            u.SOUL = (int)Math.Min(999999999L, (long)u.SOUL + f.Int("userSoul"));
            // EVENT_LAYER (the floor events seen) moves only with update_event.php, after the event is played
            u.PLAY_TIME = f.Str("playTime", u.PLAY_TIME);
            u.MAX_FLOOR = f.Int("maxFloor", u.MAX_FLOOR); u.DIE_NUM = f.Int("dieNum", u.DIE_NUM); u.MAX_GOLD = f.Int("maxGold", u.MAX_GOLD);
            u.KILL_ENEMY_NUM = f.Int("killEnemyNum", u.KILL_ENEMY_NUM); u.GET_LEGEND = f.Int("getLegend", u.GET_LEGEND);
            for (int i = 0; i < 50; i++) a.Layers[i] = f.Int("layer" + (i + 1), a.Layers[i]);
            SoulRow main = a.Souls.Find(s => s.SEQ == u.SOUL_SEQ);
            if (main != null)
            {
                main.DIE_FLG = f.Int("dieFlg"); main.UPD_DATE = Now();
                main.LV = f.Int("soulLv", main.LV); main.TARGET_EXP = f.Int("soulTargetExp", main.TARGET_EXP); main.EXP = f.Int("soulExp", main.EXP);
                WeaponRow w = a.Weapons.Find(x => x.SEQ == main.WEAPON_SEQ);   // the main soul's weapon
                if (w != null) { w.LV = f.Int("weaponLv", w.LV); w.TARGET_EXP = f.Int("weaponTargetExp", w.TARGET_EXP); w.EXP = f.Int("weaponExp", w.EXP); }
            }

            var items = new List<RemainsItem>();
            for (int i = 1; i <= f.Int("itemCount"); i++)
                items.Add(new RemainsItem { ITEM_TYPE = f.Int("itemType_" + i), ITEM_SEQ = f.Int("itemSeq_" + i), ITEM_NUM = f.Int("itemNum_" + i), ITEM_NAME = f.Str("itemName_" + i) });
            items = items.Where(i => i.ITEM_NUM > 0).GroupBy(i => new { i.ITEM_TYPE, i.ITEM_SEQ })
                         .Select(g => new RemainsItem { ITEM_TYPE = g.Key.ITEM_TYPE, ITEM_SEQ = g.Key.ITEM_SEQ, ITEM_NUM = g.Sum(i => i.ITEM_NUM), ITEM_NAME = g.First().ITEM_NAME }).ToList();
            if (escaped)
            {
                foreach (RemainsItem i in items) AddItem(a, i.ITEM_TYPE, i.ITEM_SEQ, i.ITEM_NUM, i.ITEM_NAME);
                for (int i = 1; i <= f.Int("weaponCount"); i++)
                {
                    int seq = Form.ToInt(f.Pick("weaponSeq", i) ?? "0");
                    if (Store.Find("weaponMaster", seq) != null) NewWeapon(a, seq, Form.ToInt(f.Pick("weapon", "rare", i) ?? "1"), f, i, true);
                }
                for (int i = 1; i <= f.Int("accCount"); i++)
                {
                    int seq = Form.ToInt(f.Pick("accSeq", i) ?? "0");
                    if (Store.Find("accMaster", seq) != null) NewAcc(a, seq, Form.ToInt(f.Pick("acc", "rare", i) ?? "1"), f, i, true);
                }
            }
            else if (items.Count > 0)
                a.Remains.Add(new RemainsRow { SEQ = S.NextSeq(), USER_SEQ = u.SEQ, LAYER = layer, INSERT_DATE = Now(), ITEMS = items });

            if (f.Has("cmpSeq"))
            {
                SoulRow cmp = a.Souls.Find(s => s.SEQ == f.Int("cmpSeq"));
                if (cmp != null) { cmp.WAIT_TIME = Now(); return "DATE" + cmp.WAIT_TIME; }
            }
            return "SUCCESS";
        }

        // ------------------------------------------------------------------ the old soul menu

        // extractSoul.php: weapons (type 0) or accessories (type 1) become soul items (itemMaster type 6).
        static string ExtractSoul(Account a, Form f)
        {
            List<int> rows = f.IntList("itemSeq");
            bool acc = f.Int("type") == 1;
            var equipped = new HashSet<int>(a.Souls.SelectMany(s => new[] { s.WEAPON_SEQ, s.ACC1_SEQ, s.ACC2_SEQ }));
            int found = acc ? a.Accs.Count(r => rows.Contains(r.SEQ) && !equipped.Contains(r.SEQ)) : a.Weapons.Count(r => rows.Contains(r.SEQ) && !equipped.Contains(r.SEQ));
            if (rows.Count == 0 || found != rows.Count) return "ERR_NO_ITEM";
            if (!Pay(a, 0, f.Int("money"))) return Short(0);
            if (acc) a.Accs.RemoveAll(r => rows.Contains(r.SEQ)); else a.Weapons.RemoveAll(r => rows.Contains(r.SEQ));
            List<int> got = f.IntList("extractSeq");
            string[] names = f.Str("extractName").Split(',');
            for (int i = 0; i < got.Count; i++) AddItem(a, 6, got[i], 1, i < names.Length ? names[i] : null);
            return Rows(a.Items.OrderBy(i => i.SORT_NO));
        }

        // combine_soul.php: soul items (row SEQs) feed a soul's stats.
        static string CombineSoul(Account a, Form f)
        {
            SoulRow s = a.Souls.Find(x => x.SEQ == f.Int("soulSeq"));
            if (s == null) return "ERR_NO_SOUL";
            List<int> rows = f.IntList("itemSeq");
            if (rows.Any(seq => !a.Items.Any(i => i.SEQ == seq && i.ITEM_NUM > 0))) return "ERR_NO_ITEM";
            if (!Pay(a, 0, f.Int("money"))) return Short(0);
            foreach (int seq in rows) { ItemRow i = a.Items.Find(x => x.SEQ == seq); SetItemNum(a, i.ITEM_TYPE, i.ITEM_SEQ, i.ITEM_NUM - 1); }
            s.HP += f.Int("hp"); s.SP += f.Int("sp"); s.ATK += f.Int("atk"); s.DEF += f.Int("def"); s.ACC += f.Int("acc"); s.EVA += f.Int("eva");
            s.UPD_DATE = Now();
            return Rows(a.Items.OrderBy(i => i.SORT_NO));
        }

        // develop_skill.php: a skill item (row SEQ) goes into development slot DEVELOP<slotIdx+1> from now.
        static string DevelopSkill(Account a, Form f)
        {
            ItemRow i = a.Items.Find(x => x.SEQ == f.Int("itemSeq"));
            if (i == null) return "ERR_NO_ITEM";
            string slot = "DEVELOP" + (f.Int("slotIdx") + 1);
            if (a.Items.Any(x => x.UPD_USER == slot)) return "ERR_SLOT_USED";
            if (!Pay(a, 0, f.Int("money"))) return Short(0);
            i.UPD_USER = slot;
            i.UPD_DATE = Now();
            return Rows(a.Items.OrderBy(x => x.SORT_NO));
        }

        // levelup_skill.php: finishes the development in slot slotNm at once (soul stones): its level (ITEM_NUM) goes up.
        static string LevelUpSkill(Account a, Form f)
        {
            ItemRow i = a.Items.Find(x => x.UPD_USER == f.Str("slotNm"));
            if (i == null) return "ERR_NO_ITEM";
            if (!Pay(a, 1, f.Int("money"))) return Short(1);
            i.ITEM_NUM++;
            i.UPD_USER = "";
            i.UPD_DATE = Now();
            return Rows(a.Items.OrderBy(x => x.SORT_NO));
        }

        static string EquipSkill(Account a, Form f)
        {
            WeaponRow w = a.Weapons.Find(x => x.SEQ == f.Int("weaponSeq"));
            if (w == null) return "ERR_NO_WEAPON";
            if (f.Int("equipType") == 0) w.EQUIP_SKILL1 = f.Int("skillIdx"); else w.EQUIP_SKILL2 = f.Int("skillIdx");
            return One(w);
        }

        static string BuySoul(Account a, Form f)
        {
            int seq = f.Int("soulSeq");
            if (Store.Find("soulMaster", seq) == null) return "ERR_NO_SOUL";
            if (!Pay(a, f.Int("buyType"), f.Int("money"))) return Short(f.Int("buyType"));
            SoulRow s = NewSoul(a, seq);
            if (f.Has("name")) s.NAME = f.Str("name");
            if (f.Has("hp")) s.HP = f.Int("hp");
            return One(s);
        }

        // rankup_soul.php / recover_soul.php: use a stone (itemMaster type 6, seq 1 / 2); stoneNum = stones left.
        static string RankUpSoul(Account a, Form f)
        {
            SoulRow s = a.Souls.Find(x => x.SEQ == f.Int("soulSeq"));
            if (s == null) return "ERR_NO_SOUL";
            if (!a.Items.Any(i => i.ITEM_TYPE == 6 && i.ITEM_SEQ == 1 && i.ITEM_NUM > 0)) return "ERR_NO_ITEM";
            SetItemNum(a, 6, 1, f.Int("stoneNum"));
            s.RANK++;
            return One(s);
        }

        static string RecoverSoul(Account a, Form f)
        {
            SoulRow s = a.Souls.Find(x => x.SEQ == f.Int("soulSeq"));
            if (s == null) return "ERR_NO_SOUL";
            if (!a.Items.Any(i => i.ITEM_TYPE == 6 && i.ITEM_SEQ == 2 && i.ITEM_NUM > 0)) return "ERR_NO_ITEM";
            SetItemNum(a, 6, 2, f.Int("stoneNum"));
            s.HP = f.Int("maxHp", s.HP);
            s.DIE_FLG = 0;
            return One(s);
        }
    }
}
