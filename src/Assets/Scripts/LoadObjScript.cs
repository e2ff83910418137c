/*
 * Runs the boot-time loading sequence. It pre-instantiates prefab folders behind two progress
 * gauges, then downloads the encrypted master data file, saves it and reads it back. A chain of
 * coroutines follows: system settings, server date, user account, dungeon progress, weapons,
 * souls, accessories, items. Each stage starts the next only when its request succeeds; otherwise
 * it writes a message to the status label and stops. The results go into
 * DataManagerScript.Instance and CommonManagerScript.Instance. The last stage picks the scene to
 * open from saved first-play and resume data.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using LitJson;
using Newtonsoft.Json;

/// <summary>
/// Lives once per process: Awake keeps the first instance and destroys later copies, and
/// DontDestroyOnLoad lets the coroutine chain outlive the scene change it triggers at the end.
/// </summary>
public class LoadObjScript : MonoBehaviour {

    //----------------------------------------------------------------------------
    // メンバ変数
    //----------------------------------------------------------------------------

    // 共有する変数
    public static LoadObjScript Instance { get; private set; }
    /// <summary>
    /// Parent under which every pre-instantiated prefab copy is placed while inactive.
    /// </summary>
    public Transform loadTransform;
    /// <summary>
    /// Status label that shows the current step, request errors and stop messages such as
    /// maintenance or update notices.
    /// </summary>
    public Text text;
    /// <summary>
    /// Percent label for the folder currently being instantiated; it restarts from the first file
    /// of each folder.
    /// </summary>
    public Text loadText1;
    /// <summary>
    /// Percent label for overall progress across the folder list.
    /// </summary>
    public Text loadText2;
    /// <summary>
    /// Receives the BGM and SE volumes read from the saved options before the account request is
    /// sent.
    /// </summary>
    public AudioMixer audiomixer;

    /// <summary>
    /// Folder names under Resources/Prefabs, instantiated in this order; the second gauge advances
    /// one step per entry, so each of the 14 entries is worth about 7 percent.
    /// </summary>
    private string[] loadDirectory = { "Charge",
                                      "Chr",
                                      "Colider",
                                      "Effect",
                                      "Etc",
                                      "Event",
                                      "floor",
                                      "Monster",
                                      "SPMV",
                                      "Trap",
                                      "UI",
                                      "Wall",
                                      "Weapon",
                                      "WeaponEffect" };

    //----------------------------------------------------------------------------
    // 定数
    //----------------------------------------------------------------------------

    // AES
    private const string AesIV = @"PLACEHOLDER_IV16";
    /// <summary>
    /// AES initialisation vector and key, taken as UTF-8 bytes; each must encode to exactly 16
    /// bytes to match the 128-bit block and key sizes set in Encrypt and Decrypt.
    /// </summary>
    private const string AesKey = @"PLACEHOLDER_KEY1";

    //----------------------------------------------------------------------------
    // Functionルーチン
    //----------------------------------------------------------------------------
    private void Awake()
    {
        // Singleton
        if (Instance != null)
        {
            // Destroys a second copy, for example one created when the loading scene is entered
            // again, so Instance keeps pointing at the first object.
            Destroy(gameObject);
            // Returning here keeps the duplicate from overwriting Instance or being marked
            // persistent.
            return;
        }
        Instance = this;
        // Persisting the object keeps the running coroutines alive across SceneManager.LoadScene
        // calls.
        DontDestroyOnLoad(gameObject);
    }

    void Start () {

        // Resourcesのフォルダから画像ファイルを取得
        Sprite[] loadSprites = Resources.LoadAll<Sprite>("Sprite");

        // Cleared while loading runs; GetItemData sets it back to true only after every request
        // has succeeded.
        DataManagerScript.Instance.loadFlg = false;
        // Starts the whole chain on the singleton; InstanceObjects hands off to DownloadFile, and
        // that starts the network stages.
        Instance.StartCoroutine(Instance.InstanceObjects(loadTransform));
    }

	// Update is called once per frame
	void Update () { 

	}

    /// <summary>
    /// Coroutine that instantiates every prefab in each listed folder, one per frame, and updates
    /// two gauges. Per-folder progress goes to loadText1 and gauge 1, folder count progress to
    /// loadText2 and gauge 2. Both bars run from 0 to 400 units wide at a fixed height of 16.
    /// </summary>
    public IEnumerator InstanceObjects(Transform self)
    {
        // The gauges are found by object name in the active scene, so both GameObjects must exist
        // when this coroutine starts.
        RectTransform loadRect1 = GameObject.Find("LoadingGauge1").GetComponent<RectTransform>();
        RectTransform loadRect2 = GameObject.Find("LoadingGauge2").GetComponent<RectTransform>();

        // Counts folders done for the overall gauge.
        int dirCount = 0;

        foreach (string dirName in loadDirectory)
        {
            // Reset per folder so gauge 1 restarts at zero for each folder.
            int fileCount = 0;
            dirCount++;

            // Resourcesのフォルダからプレハブファイルを取得
            GameObject[] loadObj = Resources.LoadAll<GameObject>("Prefabs/" + dirName);
            // Yields a frame after the synchronous LoadAll so the UI can redraw before
            // instantiation starts.
            yield return null;

            // An empty folder skips this loop entirely, so the per-folder division by
            // loadObj.Length is never reached with zero.
            foreach (var obj in loadObj)
            {
                fileCount++;

                // Assigning transform.parent keeps the copy's world position, and the copy is
                // switched off at once so it does not run or render during loading.
                GameObject item = Instantiate(obj);
                item.transform.parent = self;
                item.SetActive(false);

                // Integer division truncates: with 3 of 12 files done, 3 * 100 / 12 gives "25%",
                // and the float width below gives 100 of 400.
                loadText1.text = (fileCount * 100 / loadObj.Length).ToString() + "%";
                loadRect1.sizeDelta = new Vector2((fileCount * 400f / loadObj.Length), 16);

                // One instantiation per frame lets the gauges animate instead of freezing the
                // frame until the folder is done.
                yield return null;
            }

            // Example: after the 7th of 14 folders the label reads 50% and gauge 2 is 200 units
            // wide.
            loadText2.text = (dirCount * 100 / loadDirectory.Length).ToString() + "%";
            loadRect2.sizeDelta = new Vector2((dirCount * 400f / loadDirectory.Length), 16);
        }

        // ダウンロードの処理開始
        StartCoroutine(DownloadFile());
    }

    /// <summary>
    /// Downloads the master data file, polling once per frame until the request is done. On failure
    /// it shows the error and ends the chain. On success it writes the bytes to persistentDataPath,
    /// decrypts them into DataManagerScript's master data, then starts GetSystemMaster.
    /// </summary>
    private IEnumerator DownloadFile()
    {

        // 指定したアドレスからファイルを取得する
        WWW www = new WWW("http://game-server.example/app/inhale/MasterData.dat");

        // ダウンロードが終了するまで待つ
        while (!www.isDone)
        {
            // progress runs from 0 to 1; the ceiling turns 0.421 into 43 for the log.
            Debug.Log(Mathf.CeilToInt(www.progress * 100));

            yield return null;  // 1フレーム待つ
        }

        // ダウンロードに失敗した場合、エラーメッセージを表示して終了する
        if (!string.IsNullOrEmpty(www.error))
        {
            // Shown on the status label as well as logged, and nothing after this point runs, so
            // loading stops here.
            Debug.Log(www.error);
            text.text = www.error;
            yield break;
        }

        // 成功した場合、取得したファイルをローカルに保存して読み込む
        else
        {
            Debug.Log("ダウンロード完了");

            // Saved under the last path segment of the request address; ReadFile looks for the
            // master data object's type name plus ".dat", so the two names must match for the read
            // to find this file.
            File.WriteAllBytes(Application.persistentDataPath + "/" + Path.GetFileName(www.url), www.bytes);

            // Passed by ref so ReadFile can replace the master data object with the decrypted
            // copy.
            ReadFile(ref DataManagerScript.Instance.masterData);
            StartCoroutine(GetSystemMaster());
        }
    }

    /// <summary>
    /// Reads persistentDataPath/&lt;runtime type name&gt;.dat, decrypts it from Base64 AES and
    /// parses the JSON with Unity's JsonUtility into T, replacing the caller's value. cls must
    /// already hold an instance, because its GetType() picks the file name.
    /// </summary>
    private void ReadFile<T>(ref T cls)
    {
        string url = "/" + cls.GetType().Name + ".dat";
        // Shows the file being read on the status label.
        text.text = "" + url;

        string temp = File.ReadAllText(Application.persistentDataPath + url);

        // The file is expected to hold what Encrypt produces: Base64 text of AES-CBC ciphertext
        // over UTF-8 JSON.
        cls = JsonUtility.FromJson<T>(Decrypt(temp));
        Debug.Log(temp);
    }

    /// <summary>
    /// Mirror of ReadFile: serialises with Json.NET, encrypts, and writes to the same &lt;type
    /// name&gt;.dat path, so a file written here can be read back by ReadFile for the same type.
    /// </summary>
    private void WriteFile<T>(T cls)
    {
        string url = "/" + cls.GetType().Name + ".dat";

        string json = JsonConvert.SerializeObject(cls); ;

        File.WriteAllText(Application.persistentDataPath + url, Encrypt(json));
    }
    
    // SystemMaster取得
    private IEnumerator GetSystemMaster()
    {
        // Coroutine that POSTs the user sequence number and copies the returned system row into
        // systemMaster. It then applies three gates in order: test-version stop, app update,
        // maintenance. The first gate that fires shows its dialog and ends the chain; if none
        // fires, GetToday runs next.
        text.text = "Connect...";

        // A local reference: the fields set below go through it, and the later checks read it.
        SystemM systemMaster = DataManagerScript.Instance.systemMaster;

        WWWForm form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);

        // 本番用
        WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/get_m_system.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
        // Yielding a WWW resumes this coroutine only after the request has finished, successfully
        // or not.
        yield return result;

        // A response is accepted when it is exactly "[]" (no rows), or when there was no transport
        // error and the body does not begin with "ERR". An empty array leaves systemMaster
        // unchanged, and with several rows the last row's values win.
        if (result.text == "[]" || (result.error == null && result.text.Substring(0, 3) != "ERR"))
        {
            JsonData jd = JsonMapper.ToObject(result.text);
            for (int i = 0; i < jd.Count; i++)
            {
                systemMaster.maintenanceFlg = (int)jd[i]["MAINTENANCE_FLG"];
                systemMaster.androidVersion = (int)jd[i]["ANDROID_VERSION"];
                systemMaster.iosVersion = (int)jd[i]["IOS_VERSION"];
                systemMaster.testVersion = (int)jd[i]["TEST_VERSION"];
            }
            Debug.Log("SystemMasterを取得(" + jd.Count + "件)");
        }
        else
        {
            // Hands the response body and status label to the shared error handler, then ends the
            // chain.
            CommonManagerScript.Instance.connectErrFunc(result.text, text);
            yield break;
        }

        //テストバージョン止め
        int testVersion = 2;
        // Builds whose test version is 2 stop here once the server reports a test version above 2,
        // for example 3.
        if (systemMaster.testVersion > testVersion)
        {
            // The three dialogs follow the same pattern: instantiate from Resources/Prefabs/Menu,
            // attach under Canvas/MainPanel, scale it and centre it with anchoredPosition (0,0).
            GameObject menuObj = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/TestStopBox"));
            GameObject canvs = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            menuObj.transform.SetParent(canvs.transform);
            menuObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            RectTransform rect_transform = menuObj.GetComponent<RectTransform>();
            rect_transform.anchoredPosition = new Vector2(0, 0);

            text.text = "Test Version Stop!!";
            yield break;
        }

        //アップデートバージョン
        if (systemMaster.androidVersion > CommonManagerScript.Instance.androidCurrentVersiton)
        {
            // Compared as plain integers: a server value of 5 against a current value of 4 shows
            // the update dialog, and equal values pass.
            GameObject menuObj = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/VersionBox"));
            GameObject canvs = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            menuObj.transform.SetParent(canvs.transform);
            menuObj.transform.localScale = new Vector3(1f, 1f, 1f);
            RectTransform rect_transform = menuObj.GetComponent<RectTransform>();
            rect_transform.anchoredPosition = new Vector2(0, 0);

            // The update dialog uses scale 1 where the other dialogs use 1.5.
            text.text = "Updatable!!";
            yield break;
        }

        //メンテ
        if (systemMaster.maintenanceFlg == 1)
        {
            // Only the value 1 means maintenance; any other value passes through.
            GameObject menuObj = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/MainteBox"));
            GameObject canvs = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
            menuObj.transform.SetParent(canvs.transform);
            menuObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            RectTransform rect_transform = menuObj.GetComponent<RectTransform>();
            rect_transform.anchoredPosition = new Vector2(0, 0);

            text.text = "Under Maintenance!!";
            yield break;
        }

        // Reached only when none of the three gates fired.
        StartCoroutine(GetToday());
    }

    // Today取得（渡さないと最終ログイン日時とか計算できないので）
    private IEnumerator GetToday()
    {
        // Coroutine that fetches the server's date, GETs with no form, and stores it as an integer
        // before the user data is requested.
        WWW result = new WWW(string.Format("http://game-server.example/php/inhale/{0}/get_today.php", CommonManagerScript.Instance.GetSqlVersion));
        yield return result;

        // Logged before the error check, so failed responses appear in the log too.
        Debug.Log(result.text);

        if (result.error == null)
        {
            // Stripping hyphens turns a "YYYY-MM-DD" style reply into the integer YYYYMMDD. With
            // that fixed-width form, later days compare as larger numbers, matching the way
            // LAST_LOGIN_DATE is stored below. A reply that is not all digits after the strip
            // throws a FormatException from Convert.ToInt32.
            DataManagerScript.Instance.today = System.Convert.ToInt32(result.text.Replace("-", ""));
        }
        else
        {
            CommonManagerScript.Instance.connectErrFunc(result.text, text);
            yield break;
        }

        // The date is set before GetUserData starts, so later stages can compare it with the
        // user's last login.
        StartCoroutine(GetUserData());
    }

    // ユーザーデータ取得
    private IEnumerator GetUserData()
    {
        // Empty credentials and version 1 are what get sent when no AccountData has been saved
        // yet.
        string accountCd = "";
        string password = "";
        int version = 1;
        // Set from the INSERT_FLG column; 1 makes this method save the returned credentials
        // locally.
        int insertFlg = 0;
        UserData userData = DataManagerScript.Instance.userData;


        // 設定データ取り込み
        CommonManagerScript.Instance.LoadOption();

        // 設定データを外へ
        audiomixer.SetFloat("BGMVolume", CommonManagerScript.Instance.GetDecibelConversion(CommonManagerScript.Instance.optData.bgm));
        // Volumes go to the mixer first, so audio levels follow the saved options before any scene
        // or BGM change below.
        audiomixer.SetFloat("SEVolume", CommonManagerScript.Instance.GetDecibelConversion(CommonManagerScript.Instance.optData.se));

        // データがあったら一応カウント開始して戻しておく
        AccountData data_temp = SaveManagerScript.Load<AccountData>("AccountData");
        // A saved account supplies the credentials, and its RecordData is loaded; a missing
        // RecordData is created empty and saved at once, so later code can read recData for
        // existing accounts.
        if (data_temp != null)
        {
            accountCd = data_temp.accountCd;
            password = data_temp.password;
            version = data_temp.version;

            Debug.Log("アカウントデータが存在(CD:" + accountCd + " VER:" + version + ")");

            DataManagerScript.Instance.recData = SaveManagerScript.Load<RecordData>("RecordData");
            if (DataManagerScript.Instance.recData == null)
            {
                DataManagerScript.Instance.recData = new RecordData();
                SaveManagerScript.Save<RecordData>("RecordData", DataManagerScript.Instance.recData);
            }

        }
        else
        {
            Debug.Log("アカウントデータが未存在");

            // 登録停止

            if (DataManagerScript.Instance.masterData.systemMaster.registerFlg)
            {
                // With no saved account and the master data's register flag set, a register-stop
                // dialog is shown and the chain ends before any account request is sent.
                GameObject menuObj = (GameObject)Instantiate(Resources.Load("Prefabs/Menu/RegisterStopBox"));
                GameObject canvs = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
                menuObj.transform.SetParent(canvs.transform);
                menuObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                RectTransform rect_transform = menuObj.GetComponent<RectTransform>();
                rect_transform.anchoredPosition = new Vector2(0, 0);

                text.text = "Register Stop!!";
                yield break;
            }
        }

        // ユーザーデータ取得
        WWWForm form = new WWWForm();
        // The password goes out twice, as plain text in password1 and as a lowercase SHA-256 hex
        // string from GetSha256 in password2.
        form.AddField("accountCd", accountCd);
        form.AddField("password1", password);
        form.AddField("password2", GetSha256(password));
        form.AddField("version", version);

        // 本番
        WWW result_user = new WWW(string.Format("https://game-server.example/php/inhale/{0}/get_t_user2.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
        // Sent over HTTPS, unlike the other requests in this chain.
        yield return result_user;

        // Same acceptance rule as the system request; an "[]" reply leaves userData untouched and
        // insertFlg at 0.
        if (result_user.text == "[]" || (result_user.error == null && result_user.text.Substring(0, 3) != "ERR"))
        {
            JsonData jd1 = JsonMapper.ToObject(result_user.text);
            for (int i = 0; i < jd1.Count; i++)
            {
                userData.seq = (int)jd1[i]["SEQ"];
                userData.accountCd = (string)jd1[i]["ACCOUNT_CD"];
                userData.password = (string)jd1[i]["PASSWORD"];
                userData.version = (int)jd1[i]["VERSION"];
                userData.name = (string)jd1[i]["NAME"];
                userData.lv = (int)jd1[i]["LV"];
                userData.targetExp = (int)jd1[i]["TARGET_EXP"];
                userData.exp = (int)jd1[i]["EXP"];
                userData.soulSeq = (int)jd1[i]["SOUL_SEQ"];
                userData.gold = (int)jd1[i]["GOLD"];
                userData.soul = (int)jd1[i]["SOUL"];
                userData.donateGold = (int)jd1[i]["DONATE_GOLD"];
                userData.storageNum = (int)jd1[i]["STORAGE_NUM"];
                userData.escapeLayer = (int)jd1[i]["ESCAPE_LAYER"];
                userData.eventLayer = (int)jd1[i]["EVENT_LAYER"];
                userData.timeLv = (int)jd1[i]["TIME_LV"];
                userData.dropLv = (int)jd1[i]["DROP_LV"];
                userData.rareLv = (int)jd1[i]["RARE_LV"];
                userData.goldLv = (int)jd1[i]["GOLD_LV"];
                userData.adRemove = (int)jd1[i]["AD_REMOVE"];
                userData.expandChest = (int)jd1[i]["EXPAND_CHEST"];
                // Same hyphen-stripping conversion as GetToday, so the two values are comparable
                // integers.
                userData.lastLoginDate = System.Convert.ToInt32(((string)jd1[i]["LAST_LOGIN_DATE"]).Replace("-", ""));
                userData.totalLoginNum = (int)jd1[i]["TOTAL_LOGIN_NUM"];
                userData.banNum = (int)jd1[i]["BAN_NUM"];
                userData.deleteFlg = (int)jd1[i]["DELETE_FLG"];

                // Kept outside userData; it decides below whether this device stores the returned
                // account.
                insertFlg = (int)jd1[i]["INSERT_FLG"];

                Debug.Log("ユーザーデータ取得(SEQ:" + userData.seq + " NAME:" + userData.name + ")");

            }
        }
        else
        {
            CommonManagerScript.Instance.connectErrFunc(result_user.text, text);
            yield break;
        }

        // データ取得できて新規登録フラグが1だったら
        if (insertFlg == 1)
        {
            // アカウントデータのセーブ
            AccountData accountData = new AccountData
            {
                accountCd = userData.accountCd,
                password = userData.password,
                version = userData.version
            };
            // Stores the server-returned code, password and version, so the next launch takes the
            // saved-account branch above.
            SaveManagerScript.Save<AccountData>("AccountData", accountData);
            // PlayerPrefs.Save flushes pending preference changes to disk immediately, not at
            // application quit.
            PlayerPrefs.Save();

            // Logs the local accountCd and version set at the top of this method, not the userData
            // values just saved.
            Debug.Log("ユーザーデータを登録(CD:" + accountCd + " VER:" + version + ")");

            // Saves the current recData alongside the new account record, then flushes again.
            SaveManagerScript.Save<RecordData>("RecordData", DataManagerScript.Instance.recData);
            PlayerPrefs.Save();
        }

        // Dungeon progress is requested only after userData.seq has been filled from the reply
        // above.
        StartCoroutine(GetDungeonData());
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of target with SHA-256 and returns 64 lowercase hex characters; an
    /// empty string is still hashed and gives a fixed 64-character value.
    /// </summary>
    private static string GetSha256(string target)
    {
        // ハッシュ生成
        SHA256 sha256 = SHA256.Create();

        //バイト型配列に変換
        byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(target);

        //ハッシュ生成
        byte[] hash = sha256.ComputeHash(inputBytes);

        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < hash.Length; i++)
        {
            // "x2" writes each byte as two lowercase hex digits, padding with zero, so byte 10
            // becomes "0a".
            sb.AppendFormat("{0:x2}", hash[i]);
        }

        return sb.ToString();
    }   

    // ダンジョン進捗取得
    private IEnumerator GetDungeonData()
    {
        // Coroutine that POSTs the user sequence number and appends the 50 layer columns of each
        // returned row to dungeonData.layer.
        WWWForm form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);

        DungeonData dungeonData = DataManagerScript.Instance.dungeonData;

        // 本番
        WWW result_user = new WWW(string.Format("http://game-server.example/php/inhale/{0}/get_t_dungeon.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
        yield return result_user;

        // Same acceptance rule as the earlier requests; "[]" adds nothing to the layer list.
        if (result_user.text == "[]" || (result_user.error == null && result_user.text.Substring(0, 3) != "ERR"))
        {
            JsonData jd1 = JsonMapper.ToObject(result_user.text);
            for (int i = 0; i < jd1.Count; i++)
            {
                // Values are appended, not assigned. Starting from an empty list with one row,
                // index 0 holds LAYER1 and index 49 holds LAYER50. The restore code below relies
                // on that when it writes layer[getData.layer - 1], so layer 12 maps to index 11.
                dungeonData.layer.Add((int)jd1[i]["LAYER1"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER2"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER3"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER4"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER5"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER6"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER7"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER8"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER9"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER10"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER11"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER12"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER13"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER14"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER15"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER16"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER17"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER18"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER19"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER20"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER21"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER22"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER23"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER24"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER25"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER26"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER27"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER28"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER29"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER30"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER31"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER32"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER33"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER34"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER35"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER36"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER37"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER38"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER39"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER40"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER41"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER42"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER43"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER44"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER45"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER46"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER47"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER48"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER49"]);
                dungeonData.layer.Add((int)jd1[i]["LAYER50"]);

                Debug.Log("ダンジョンデータ取得");
            }
        }
        else
        {
            CommonManagerScript.Instance.connectErrFunc(result_user.text, text);
            yield break;
        }

        // Weapons load only after dungeon progress succeeds; each following stage waits on the one
        // before it in the same way.
        StartCoroutine(GetWeaponData());
    }
    // Weapon取得
    private IEnumerator GetWeaponData()
    {
        // Coroutine that POSTs the user sequence number, parses the reply with SetWeaponData, then
        // starts GetSoulData.
        WWWForm form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);

        // 本番
        WWW result_chr = new WWW(string.Format("http://game-server.example/php/inhale/{0}/get_t_weapon.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
        yield return result_chr;

        if (result_chr.text == "[]" || (result_chr.error == null && result_chr.text.Substring(0, 3) != "ERR"))
        {
            SetWeaponData(result_chr.text);
        }
        else
        {
            CommonManagerScript.Instance.connectErrFunc(result_chr.text, text);
            yield break;
        }

        StartCoroutine(GetSoulData());
    }
    /// <summary>
    /// Public parser that turns a JSON array of weapon rows into WeaponData objects and appends
    /// them to DataManagerScript's weaponData list. It appends rather than replacing, so calling it
    /// twice with the same text doubles the entries. A column missing from a row makes the indexer
    /// or cast throw.
    /// </summary>
    public void SetWeaponData(string text)
    {
        JsonData jd = JsonMapper.ToObject(text);
        for (int i = 0; i < jd.Count; i++)
        {
            WeaponData tempData = new WeaponData();
            tempData.seq = (int)jd[i]["SEQ"];
            tempData.rare = (int)jd[i]["RARE"];
            tempData.weaponSeq = (int)jd[i]["WEAPON_SEQ"];
            tempData.weaponType = (int)jd[i]["WEAPON_TYPE"];
            tempData.lv = (int)jd[i]["LV"];
            tempData.targetExp = (int)jd[i]["TARGET_EXP"];
            tempData.exp = (int)jd[i]["EXP"];
            tempData.name = (string)jd[i]["NAME"];
            tempData.hp = (int)jd[i]["HP"];
            tempData.sp = (int)jd[i]["SP"];
            tempData.atk = (int)jd[i]["ATK"];
            tempData.def = (int)jd[i]["DEF"];
            tempData.acc = (int)jd[i]["ACC"];
            tempData.eva = (int)jd[i]["EVA"];
            tempData.spAbility1 = (int)jd[i]["SP_ABILITY1"];
            tempData.spValue1_1 = (int)jd[i]["SP_VALUE1_1"];
            tempData.spValue1_2 = (int)jd[i]["SP_VALUE1_2"];
            tempData.spValue1_3 = (int)jd[i]["SP_VALUE1_3"];
            tempData.spAbility2 = (int)jd[i]["SP_ABILITY2"];
            tempData.spValue2_1 = (int)jd[i]["SP_VALUE2_1"];
            tempData.spValue2_2 = (int)jd[i]["SP_VALUE2_2"];
            tempData.spValue2_3 = (int)jd[i]["SP_VALUE2_3"];
            tempData.spAbility3 = (int)jd[i]["SP_ABILITY3"];
            tempData.spValue3_1 = (int)jd[i]["SP_VALUE3_1"];
            tempData.spValue3_2 = (int)jd[i]["SP_VALUE3_2"];
            tempData.spValue3_3 = (int)jd[i]["SP_VALUE3_3"];
            tempData.equipSkill1 = (int)jd[i]["EQUIP_SKILL1"];
            tempData.equipSkill2 = (int)jd[i]["EQUIP_SKILL2"];
            tempData.gold = (int)jd[i]["GOLD"];
            tempData.sortNo = (int)jd[i]["SORT_NO"];
            DataManagerScript.Instance.weaponData.Add(tempData);
        }
        Debug.Log("WeaponDataを取得(" + jd.Count + "件)");
    }

    // Soul取得
    private IEnumerator GetSoulData()
    {
        // Coroutine that POSTs the user sequence number, parses the reply with SetSoulData, then
        // starts GetAccData.
        WWWForm form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);

        // 本番
        WWW result_chr = new WWW(string.Format("http://game-server.example/php/inhale/{0}/get_t_soul.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
        yield return result_chr;

        // The raw reply is logged before the acceptance check.
        Debug.Log(result_chr.text);

        if (result_chr.text == "[]" || (result_chr.error == null && result_chr.text.Substring(0, 3) != "ERR"))
        {
            SetSoulData(result_chr.text);
        }
        else
        {
            CommonManagerScript.Instance.connectErrFunc(result_chr.text, text);
            yield break;
        }

        StartCoroutine(GetAccData());
    }
    /// <summary>
    /// Public parser that appends one SoulData per JSON row to DataManagerScript's soulData list.
    /// WAIT_TIME and UPD_DATE are kept as the server's strings, not converted.
    /// </summary>
    public void SetSoulData(string text)
    {
        JsonData jd = JsonMapper.ToObject(text);
        for (int i = 0; i < jd.Count; i++)
        {
            SoulData tempData = new SoulData();
            tempData.seq = (int)jd[i]["SEQ"];
            tempData.soulSeq = (int)jd[i]["SOUL_SEQ"];
            tempData.lv = (int)jd[i]["LV"];
            tempData.targetExp = (int)jd[i]["TARGET_EXP"];
            tempData.exp = (int)jd[i]["EXP"];
            tempData.name = (string)jd[i]["NAME"];
            tempData.rank = (int)jd[i]["RANK"];
            tempData.weaponSeq = (int)jd[i]["WEAPON_SEQ"];
            tempData.acc1Seq = (int)jd[i]["ACC1_SEQ"];
            tempData.acc2Seq = (int)jd[i]["ACC2_SEQ"];
            tempData.hp = (int)jd[i]["HP"];
            tempData.sp = (int)jd[i]["SP"];
            tempData.atk = (int)jd[i]["ATK"];
            tempData.def = (int)jd[i]["DEF"];
            tempData.acc = (int)jd[i]["ACC"];
            tempData.eva = (int)jd[i]["EVA"];
            
            tempData.waitTime = (string)jd[i]["WAIT_TIME"];
            tempData.dieFlg = (int)jd[i]["DIE_FLG"];
            tempData.sortNo = (int)jd[i]["SORT_NO"];
            tempData.updDate = (string)jd[i]["UPD_DATE"];
            tempData.name = (string)jd[i]["NAME"];

            DataManagerScript.Instance.soulData.Add(tempData);
        }
        Debug.Log("SoulDataを取得(" + jd.Count + "件)");
    }

    // Acc取得
    private IEnumerator GetAccData()
    {
        // Coroutine that POSTs the user sequence number, parses the reply with SetAccData, then
        // starts GetItemData.
        WWWForm form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);

        // 本番
        WWW result_chr = new WWW(string.Format("http://game-server.example/php/inhale/{0}/get_t_acc.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
        yield return result_chr;

        if (result_chr.text == "[]" || (result_chr.error == null && result_chr.text.Substring(0, 3) != "ERR"))
        {
            SetAccData(result_chr.text);
        }
        else
        {
            CommonManagerScript.Instance.connectErrFunc(result_chr.text, text);
            yield break;
        }

        StartCoroutine(GetItemData());
    }
    /// <summary>
    /// Public parser that appends one AccData per JSON row to DataManagerScript's accData list,
    /// with the same appending behaviour as SetWeaponData.
    /// </summary>
    public void SetAccData(string text)
    {
        JsonData jd = JsonMapper.ToObject(text);
        for (int i = 0; i < jd.Count; i++)
        {
            AccData tempData = new AccData();
            tempData.seq = (int)jd[i]["SEQ"];
            tempData.accSeq = (int)jd[i]["ACC_SEQ"];
            tempData.rare = (int)jd[i]["RARE"];
            tempData.name = (string)jd[i]["NAME"];
            tempData.hp = (int)jd[i]["HP"];
            tempData.sp = (int)jd[i]["SP"];
            tempData.atk = (int)jd[i]["ATK"];
            tempData.def = (int)jd[i]["DEF"];
            tempData.acc = (int)jd[i]["ACC"];
            tempData.eva = (int)jd[i]["EVA"];
            tempData.spAbility1 = (int)jd[i]["SP_ABILITY1"];
            tempData.spValue1_1 = (int)jd[i]["SP_VALUE1_1"];
            tempData.spValue1_2 = (int)jd[i]["SP_VALUE1_2"];
            tempData.spValue1_3 = (int)jd[i]["SP_VALUE1_3"];
            tempData.spAbility2 = (int)jd[i]["SP_ABILITY2"];
            tempData.spValue2_1 = (int)jd[i]["SP_VALUE2_1"];
            tempData.spValue2_2 = (int)jd[i]["SP_VALUE2_2"];
            tempData.spValue2_3 = (int)jd[i]["SP_VALUE2_3"];
            tempData.spAbility3 = (int)jd[i]["SP_ABILITY3"];
            tempData.spValue3_1 = (int)jd[i]["SP_VALUE3_1"];
            tempData.spValue3_2 = (int)jd[i]["SP_VALUE3_2"];
            tempData.spValue3_3 = (int)jd[i]["SP_VALUE3_3"];
            tempData.gold = (int)jd[i]["GOLD"];
            DataManagerScript.Instance.accData.Add(tempData);
        }
        Debug.Log("AccDataを取得(" + jd.Count + "件)");
    }

    // Item取得
    private IEnumerator GetItemData()
    {
        // Final stage: fetches items, prepares status and companions, marks loading done, then
        // routes by the saved PrepareData. firstPlayKbn 1, 3, 4, 5, 6 and 9 open EventScene with
        // fixed event and map numbers, and 2 opens TutorialScene at 500 HP and 500 SP. Any other
        // value resumes the saved GetData state.
        WWWForm form = new WWWForm();
        form.AddField("userSeq", DataManagerScript.Instance.userData.seq);

        // 本番
        WWW result_chr = new WWW(string.Format("http://game-server.example/php/inhale/{0}/get_t_item.php", CommonManagerScript.Instance.GetSqlVersion), form.data);
        yield return result_chr;

        if (result_chr.text == "[]" || (result_chr.error == null && result_chr.text.Substring(0, 3) != "ERR"))
        {
            SetItemData(result_chr.text);
        }
        else
        {
            CommonManagerScript.Instance.connectErrFunc(result_chr.text, text);
            yield break;
        }

        // 演出取得
        PrepareScript.PrepareData data_temp = SaveManagerScript.Load<PrepareScript.PrepareData>("PrepareData");

        // ステータス設定
        CommonManagerScript.Instance.SetStatus();

        // 仲間を初期化        
        CommonManagerScript.Instance.InitCompanion();

        // Set only here, after every network stage has succeeded, and before the scene change.
        DataManagerScript.Instance.loadFlg = true;

        CommonManagerScript.Instance.maouScdFlg = false;

        // Cases 3 and 5 below start no BGM before switching scenes, unlike the other event cases.
        if (data_temp.firstPlayKbn == 1)
        {
            BGMManagerScript.Instance.PlayEventBGM2(3f, true);
            CommonManagerScript.Instance.eventNo = 1;
            CommonManagerScript.Instance.eventMapNo = 1;
            SceneManager.LoadScene("EventScene");
        }
        else if (data_temp.firstPlayKbn == 2)
        {
            BGMManagerScript.Instance.PlayDungeon1BGM(3f, true);
            CommonManagerScript.Instance.hp = 500;
            CommonManagerScript.Instance.sp = 500;
            SceneManager.LoadScene("TutorialScene");
        }
        else if(data_temp.firstPlayKbn == 3)
        {
            CommonManagerScript.Instance.eventNo = 76;
            CommonManagerScript.Instance.eventMapNo = 2;
            SceneManager.LoadScene("EventScene");
        }
        else if (data_temp.firstPlayKbn == 4)
        {
            BGMManagerScript.Instance.PlayEventBGM2(3f, true);
            CommonManagerScript.Instance.eventNo = 2;
            CommonManagerScript.Instance.eventMapNo = 1;
            SceneManager.LoadScene("EventScene");
        }
        else if (data_temp.firstPlayKbn == 5)
        {
            CommonManagerScript.Instance.eventNo = 3;
            CommonManagerScript.Instance.eventMapNo = 2;
            SceneManager.LoadScene("EventScene");
        }
        else if(data_temp.firstPlayKbn == 6)
        {
            BGMManagerScript.Instance.PlayEventBGM1(3f, true);
            CommonManagerScript.Instance.eventNo = 4;
            CommonManagerScript.Instance.eventMapNo = 3;
            SceneManager.LoadScene("EventScene");
        }
        else if (data_temp.firstPlayKbn == 9)
        {
            BGMManagerScript.Instance.PlayEventBGM1(3f, true);
            CommonManagerScript.Instance.eventNo = 80;
            CommonManagerScript.Instance.eventMapNo = 3;
            SceneManager.LoadScene("EventScene");
        }
        else
        {
            // RESTORE
            DataManagerScript.Instance.getData = SaveManagerScript.Load<GetData>("GetData");

            // SingleOrDefault returns null when no soul matches the user's current soul sequence,
            // and throws if more than one does.
            SoulData soulData = DataManagerScript.Instance.soulData.Where(m => m.seq == DataManagerScript.Instance.userData.soulSeq).SingleOrDefault();
            // A fresh ChrData is handed to SetStatus together with the current soul in the
            // battle-resume cases.
            ChrData chrData = new ChrData();

            // With no saved GetData an empty one is created, so later code can read getData, and
            // the town scene opens.
            if (DataManagerScript.Instance.getData == null)
            {
                DataManagerScript.Instance.getData = new GetData();
                BGMManagerScript.Instance.PlayTownBGM(3f, true, true);
                SceneManager.LoadScene("MainScene");
            }
            else
            {
                // saveKbn picks the resume target: 0 town, 1 normal battle, 2 boss, 3 and 4 the
                // result scene for the escape variants; other values fall back to town.
                switch (DataManagerScript.Instance.getData.saveKbn)
                {
                    // 未挑戦
                    case 0:
                        BGMManagerScript.Instance.PlayTownBGM(3f, true, true);
                        SceneManager.LoadScene("MainScene");
                        break;

                    // 雑魚
                    case 1:
                        // Restores HP, SP, timer and the layer's clear rate from the save before
                        // BattleScene loads. getData.layer must be between 1 and the layer list's
                        // count, because it is used as a one-based index.
                        CommonManagerScript.Instance.battleFlg = true;
                        SceneManagerScript.Instance.sceneType = SceneManagerScript.SceneType.back;
                        CommonManagerScript.Instance.bossFlg = false;
                        CommonManagerScript.Instance.escapeFlg = false;
                        CommonManagerScript.Instance.SetStatus(chrData, soulData);
                        CommonManagerScript.Instance.hp = DataManagerScript.Instance.getData.hp;
                        CommonManagerScript.Instance.sp = DataManagerScript.Instance.getData.sp;
                        CommonManagerScript.Instance.timerCount = DataManagerScript.Instance.getData.elimCount;
                        // Example: saved layer 12 with clear rate 60 sets layer[11] to 60, and
                        // escapeLayer becomes 12.
                        DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.getData.layer - 1] = DataManagerScript.Instance.getData.clearRate;
                        DataManagerScript.Instance.userData.escapeLayer = DataManagerScript.Instance.getData.layer;

                        // 層によってクリアBGMのためにBGMを変更
                        if (DataManagerScript.Instance.userData.escapeLayer <= 10)
                        {
                            // Layers 1 to 10 use dungeon track 1, 11 to 20 track 2, 21 to 30 track
                            // 3, and 31 to 40 track 4. Layer 23 therefore plays track 3, and
                            // layers above 40 start no new track here.
                            BGMManagerScript.Instance.PlayDungeon1BGM(3f, true);
                        }
                        else if (DataManagerScript.Instance.userData.escapeLayer > 10 && DataManagerScript.Instance.userData.escapeLayer <= 20)
                        {
                            BGMManagerScript.Instance.PlayDungeon2BGM(3f, true);
                        }
                        else if (DataManagerScript.Instance.userData.escapeLayer > 20 && DataManagerScript.Instance.userData.escapeLayer <= 30)
                        {
                            BGMManagerScript.Instance.PlayDungeon3BGM(3f, true);
                        }
                        else if (DataManagerScript.Instance.userData.escapeLayer > 30 && DataManagerScript.Instance.userData.escapeLayer <= 40)
                        {
                            BGMManagerScript.Instance.PlayDungeon4BGM(3f, true);
                        }

                        SceneManager.LoadScene("BattleScene");
                        break;

                    // ボス
                    case 2:
                        // Boss resume. On layers 5, 10, 15 up to 40, recData.preBossEventKbn must
                        // equal the layer divided by 5 for the fight to open directly. Otherwise
                        // BGM stops and the pre-boss event for that layer plays: event 32, 33, 35,
                        // 37, 38, 41, 43 or 56. On any other layer the fight opens with the
                        // standard boss BGM.
                        SceneManagerScript.Instance.sceneType = SceneManagerScript.SceneType.back;
                        CommonManagerScript.Instance.bossFlg = true;
                        CommonManagerScript.Instance.escapeFlg = false;

                        CommonManagerScript.Instance.SetStatus(chrData, soulData);
                        CommonManagerScript.Instance.hp = DataManagerScript.Instance.getData.hp;
                        CommonManagerScript.Instance.sp = DataManagerScript.Instance.getData.sp;
                        CommonManagerScript.Instance.timerCount = DataManagerScript.Instance.getData.elimCount;
                        DataManagerScript.Instance.dungeonData.layer[DataManagerScript.Instance.getData.layer - 1] = DataManagerScript.Instance.getData.clearRate;
                        DataManagerScript.Instance.userData.escapeLayer = DataManagerScript.Instance.getData.layer;

                        // 初回ボス戦イベントを挟むかどうか判断
                        if (DataManagerScript.Instance.userData.escapeLayer == 5)
                        {
                            // Layer 5 is the only gated boss that uses PlayBossBGM; layers 10 to
                            // 40 use PlayRokumaBGM.
                            if (DataManagerScript.Instance.recData.preBossEventKbn == 1)
                            {
                                CommonManagerScript.Instance.battleFlg = true;
                                BGMManagerScript.Instance.PlayBossBGM(3f, true);
                                SceneManager.LoadScene("BossScene");
                            }
                            else
                            {
                                BGMManagerScript.Instance.StopBGM();
                                CommonManagerScript.Instance.eventNo = 32;
                                CommonManagerScript.Instance.eventMapNo = 1;
                                SceneManager.LoadScene("EventScene");
                            }
                        }
                        else if (DataManagerScript.Instance.userData.escapeLayer == 10)
                        {
                            if (DataManagerScript.Instance.recData.preBossEventKbn == 2)
                            {
                                CommonManagerScript.Instance.battleFlg = true;
                                BGMManagerScript.Instance.PlayRokumaBGM(3f, true);
                                SceneManager.LoadScene("BossScene");
                            }
                            else
                            {
                                BGMManagerScript.Instance.StopBGM();
                                CommonManagerScript.Instance.eventNo = 33;
                                CommonManagerScript.Instance.eventMapNo = 1;
                                SceneManager.LoadScene("EventScene");
                            }
                        }
                        else if (DataManagerScript.Instance.userData.escapeLayer == 15)
                        {
                            // Example: on layer 15 a preBossEventKbn of 3 goes straight to
                            // BossScene, while a value of 2 plays event 35 first.
                            if (DataManagerScript.Instance.recData.preBossEventKbn == 3)
                            {
                                CommonManagerScript.Instance.battleFlg = true;
                                BGMManagerScript.Instance.PlayRokumaBGM(3f, true);
                                SceneManager.LoadScene("BossScene");
                            }
                            else
                            {
                                BGMManagerScript.Instance.StopBGM();
                                CommonManagerScript.Instance.eventNo = 35;
                                CommonManagerScript.Instance.eventMapNo = 1;
                                SceneManager.LoadScene("EventScene");
                            }
                        }
                        else if (DataManagerScript.Instance.userData.escapeLayer == 20)
                        {
                            if (DataManagerScript.Instance.recData.preBossEventKbn == 4)
                            {
                                CommonManagerScript.Instance.battleFlg = true;
                                BGMManagerScript.Instance.PlayRokumaBGM(3f, true);
                                SceneManager.LoadScene("BossScene");
                            }
                            else
                            {
                                BGMManagerScript.Instance.StopBGM();
                                CommonManagerScript.Instance.eventNo = 37;
                                CommonManagerScript.Instance.eventMapNo = 1;
                                SceneManager.LoadScene("EventScene");
                            }
                        }
                        else if (DataManagerScript.Instance.userData.escapeLayer == 25)
                        {
                            if (DataManagerScript.Instance.recData.preBossEventKbn == 5)
                            {
                                CommonManagerScript.Instance.battleFlg = true;
                                BGMManagerScript.Instance.PlayRokumaBGM(3f, true);
                                SceneManager.LoadScene("BossScene");
                            }
                            else
                            {
                                BGMManagerScript.Instance.StopBGM();
                                CommonManagerScript.Instance.eventNo = 38;
                                CommonManagerScript.Instance.eventMapNo = 1;
                                SceneManager.LoadScene("EventScene");
                            }
                        }
                        else if (DataManagerScript.Instance.userData.escapeLayer == 30)
                        {
                            if (DataManagerScript.Instance.recData.preBossEventKbn == 6)
                            {
                                CommonManagerScript.Instance.battleFlg = true;
                                BGMManagerScript.Instance.PlayRokumaBGM(3f, true);
                                SceneManager.LoadScene("BossScene");
                            }
                            else
                            {
                                BGMManagerScript.Instance.StopBGM();
                                CommonManagerScript.Instance.eventNo = 41;
                                CommonManagerScript.Instance.eventMapNo = 1;
                                SceneManager.LoadScene("EventScene");
                            }
                        }
                        else if (DataManagerScript.Instance.userData.escapeLayer == 35)
                        {
                            if (DataManagerScript.Instance.recData.preBossEventKbn == 7)
                            {
                                CommonManagerScript.Instance.battleFlg = true;
                                BGMManagerScript.Instance.PlayRokumaBGM(3f, true);
                                SceneManager.LoadScene("BossScene");
                            }
                            else
                            {
                                BGMManagerScript.Instance.StopBGM();
                                CommonManagerScript.Instance.eventNo = 43;
                                CommonManagerScript.Instance.eventMapNo = 1;
                                SceneManager.LoadScene("EventScene");
                            }
                        }
                        else if (DataManagerScript.Instance.userData.escapeLayer == 40)
                        {
                            if (DataManagerScript.Instance.recData.preBossEventKbn == 8)
                            {
                                CommonManagerScript.Instance.battleFlg = true;
                                BGMManagerScript.Instance.PlayRokumaBGM(3f, true);
                                SceneManager.LoadScene("BossScene");
                            }
                            else
                            {
                                BGMManagerScript.Instance.StopBGM();
                                CommonManagerScript.Instance.eventNo = 56;
                                CommonManagerScript.Instance.eventMapNo = 1;
                                SceneManager.LoadScene("EventScene");
                            }
                        }
                        else
                        {
                            CommonManagerScript.Instance.battleFlg = true;
                            BGMManagerScript.Instance.PlayBossBGM(3f, true);
                            SceneManager.LoadScene("BossScene");
                        }
                        break;

                    // 抜け道ザコ
                    case 3:
                        // Escape resumes skip the battle and go straight to ResultScene; bossFlg
                        // tells the result which kind of fight it was, and HP, SP and layer are
                        // not restored here.
                        SceneManagerScript.Instance.sceneType = SceneManagerScript.SceneType.back;
                        CommonManagerScript.Instance.bossFlg = false;
                        CommonManagerScript.Instance.escapeFlg = true;
                        SceneManager.LoadScene("ResultScene");
                        break;

                    // 抜け道ボス
                    case 4:
                        SceneManagerScript.Instance.sceneType = SceneManagerScript.SceneType.back;
                        CommonManagerScript.Instance.bossFlg = true;
                        CommonManagerScript.Instance.escapeFlg = true;
                        SceneManager.LoadScene("ResultScene");
                        break;

                    default:
                        BGMManagerScript.Instance.PlayTownBGM(3f, true, true);
                        SceneManager.LoadScene("MainScene");
                        break;
                }
            }
        }

        
    }

    /// <summary>
    /// Public parser that appends one ItemData per JSON row to DataManagerScript's itemData list.
    /// The update user and date stay as strings.
    /// </summary>
    public void SetItemData(string text)
    {
        JsonData jd = JsonMapper.ToObject(text);
        for (int i = 0; i < jd.Count; i++)
        {
            ItemData tempData = new ItemData();
            tempData.seq = (int)jd[i]["SEQ"];
            tempData.itemType = (int)jd[i]["ITEM_TYPE"];
            tempData.itemSeq = (int)jd[i]["ITEM_SEQ"];
            tempData.itemNum = (int)jd[i]["ITEM_NUM"];
            tempData.name = (string)jd[i]["NAME"];
            tempData.updUser = (string)jd[i]["UPD_USER"];
            tempData.updDate = (string)jd[i]["UPD_DATE"];
            tempData.sortNo = (int)jd[i]["SORT_NO"];
            DataManagerScript.Instance.itemData.Add(tempData);
        }
        Debug.Log("ItemDataを取得(" + jd.Count + "件)");
    }

    // データの暗号化
    private string Encrypt(string text)
    {
        // Both Encrypt and Decrypt configure AES-128 in CBC mode with PKCS7 padding and the same
        // key and IV, so they reverse each other.
        AesCryptoServiceProvider rijndael = new AesCryptoServiceProvider();
        rijndael.BlockSize = 128;
        rijndael.KeySize = 128;
        rijndael.IV = Encoding.UTF8.GetBytes(AesIV);
        rijndael.Key = Encoding.UTF8.GetBytes(AesKey);
        rijndael.Mode = CipherMode.CBC;
        rijndael.Padding = PaddingMode.PKCS7;

        // The plaintext is UTF-8 encoded. PKCS7 pads it up to the next multiple of 16 bytes, and
        // always adds a whole block when the length is already a multiple of 16.
        byte[] encryptedData = Encoding.UTF8.GetBytes(text);

        using (ICryptoTransform encryptor = rijndael.CreateEncryptor())
        {
            byte[] encryptBytes = encryptor.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
            // Example: 5 bytes of JSON become 16 bytes of ciphertext, which is 24 Base64
            // characters; exactly 16 bytes become 32, which is 44 characters.
            return System.Convert.ToBase64String(encryptBytes);
        }
    }

    // データの復号化
    private string Decrypt(string text)
    {
        AesCryptoServiceProvider rijndael = new AesCryptoServiceProvider();
        rijndael.BlockSize = 128;
        rijndael.KeySize = 128;
        rijndael.IV = Encoding.UTF8.GetBytes(AesIV);
        rijndael.Key = Encoding.UTF8.GetBytes(AesKey);
        rijndael.Mode = CipherMode.CBC;
        rijndael.Padding = PaddingMode.PKCS7;

        // Input that is not valid Base64 throws a FormatException here, before any decryption.
        byte[] strBytes = System.Convert.FromBase64String(text);

        using (ICryptoTransform decryptor = rijndael.CreateDecryptor())
        {
            // Ciphertext made with another key or IV usually fails the padding check and throws a
            // CryptographicException instead of returning text.
            byte[] plainBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            return UTF8Encoding.UTF8.GetString(plainBytes);
        }
    }

}
