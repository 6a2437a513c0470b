/*
 * Runs an idle gear game as a singleton MonoBehaviour. It loads a price and value table for each
 * upgrade type from Resources, restores progress from PlayerPrefs, spawns pooled squares, and
 * credits money as GetMoney reports them. Every money change goes through UpdateMoney, which marks
 * the money text for redraw and rechecks all six upgrade buttons. The three-slot earned ring,
 * filled in Update, feeds GetEarnedWhileYouWereAway, which sizes the away, bonus, rare, level-up
 * and share rewards. Boosters and the speed-up timer scale income, reward sizes and the force
 * value FixedUpdate publishes, and progress is saved every 30 seconds, on focus loss and on quit.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Umeng;

public class GM : MonoBehaviour
{
    #region ConfigParameters

    /// <summary>
    /// Holds one Config array per ItemType value, in enum order: index 0 Speed, 1 Power, 2
    /// Marketing, 3 Size, 4 Tooths, 5 Gravity. Within each array the row index is the upgrade
    /// level, which is how the formula getters read it.
    /// </summary>
    public List<Config[]> config;

    /// <summary>
    /// Holds one entry per skin. Start builds one toggle per entry, and LevelUp unlocks the toggle
    /// whose index equals the new level.
    /// </summary>
    public GearConfig[] gearCongif;

    public float power;

    public float spawnTime;

    public float gearSpeed;

    /// <summary>
    /// Multiplier from the Marketing table, applied to every value passed to GetMoney.
    /// </summary>
    public int marketing;

    /// <summary>
    /// Seconds covered by each earned slot, and part of the divisor when estimating income per
    /// second.
    /// </summary>
    public float interval;
    /// <summary>
    /// Money credited through GetMoney since the current slot began. When the interval ends, Update
    /// moves it into earned and resets it.
    /// </summary>
    private ulong m_earnedCount;
    /// <summary>
    /// Ring of three per-interval income totals, saved as Earned0 to Earned2 and reloaded in Start.
    /// </summary>
    public ulong[] earned;
    /// <summary>
    /// Slot that Update fills next. It wraps to 0 after the last slot.
    /// </summary>
    private int m_earnedUpdateIndex;
    private float m_earnedStartTime;

    /// <summary>
    /// Seconds left on the active x2 or x3 booster, counted down only while booster is not 1.
    /// </summary>
    private float m_boosterTimeCount;

    /// <summary>
    /// SpawnSquare2 adds 9 to m_squareCount and each GetMoney subtracts 1, so this cap is counted
    /// in those units.
    /// </summary>
    public int squareMaxCount;
    /// <summary>
    /// Compared against squareMaxCount before each timed spawn, and against half of it after every
    /// fourth GetMoney.
    /// </summary>
    [SerializeField]
    private int m_squareCount;

    /// <summary>
    /// Gravity magnitude from the table, applied as the negative y of Physics2D.gravity.
    /// </summary>
    private float m_gravity;

    #endregion

    /// <summary>
    /// Counts GetMoney calls. Every fourth one may trigger an extra spawn.
    /// </summary>
    private int m_recycleForSpawnCount;

    /// <summary>
    /// Each upgrade level below is a row index into its config table. All are written to
    /// PlayerPrefs by the autosave and SaveData.
    /// </summary>
    [SerializeField]
    private int m_gearSpeedLevel;
    [SerializeField]
    private int m_gravityLevel;
    [SerializeField]
    private int m_powerLevel;
    [SerializeField]
    private int m_toothLevel;
    [SerializeField]
    private int m_toothSizeLevel;

    [SerializeField]
    private int m_marketingLevel;

    public Transform lRange;
    public Transform rRange;

    /// <summary>
    /// Player level, starting at 0. It is shown as m_level + 1 and multiplies every reward amount
    /// by m_level + 1.
    /// </summary>
    private int m_level;

    /// <summary>
    /// Selected skin index. It picks the tooth color used when teeth are added and is persisted as
    /// GearIndex.
    /// </summary>
    private int m_gearIndex;

    /// <summary>
    /// Seconds needed to fill the level slider. levelUpWaitTimeCount grows in Update and is reset
    /// by LevelUp.
    /// </summary>
    public float levelUpWaitTime;
    public float levelUpWaitTimeCount;

    [Header("Ref")]
    [SerializeField]
    private Text m_refMoneyText;
    [SerializeField]
    private Text m_refMoneyShortText;
    [SerializeField]
    private Gear[] m_refGears;

    [SerializeField]
    private Text m_refGearSpeedMoneyText;
    [SerializeField]
    private Text m_refGravityMoneyText;
    [SerializeField]
    private Text m_refPowerMoneyText;
    [SerializeField]
    private Text m_refToothMoneyText;
    [SerializeField]
    private Text m_refToothSizeMoneyText;
    [SerializeField]
    private Text m_refMarketingMoneyText;
    /// <summary>
    /// Booster arrays are indexed by booster - 2, matching the button comment below: x2 uses
    /// element 0 and x3 uses element 1.
    /// </summary>
    [SerializeField]
    private Text[] m_refBoosterRemainingTimeText;
    [SerializeField]
    private GameObject[] m_refBoosterImage;


    [SerializeField]
    private Text m_refGearSpeedText;
    [SerializeField]
    private Text m_refGravityText;
    [SerializeField]
    private Text m_refPowerText;
    [SerializeField]
    private Text m_refToothText;
    [SerializeField]
    private Text m_refToothSizeText;
    [SerializeField]
    private Text m_refMarketingText;
    [SerializeField]
    private Slider m_refLevelSilder;
    [SerializeField]
    private Text m_levelText;
    [SerializeField]
    private Transform m_refGearlevelParent;
    [SerializeField]
    private GameObject m_refGearSkinPlane;

    [SerializeField]
    private Button m_refLevelUpButton;

    [SerializeField]
    private GameObject m_refEarendPlane;
    [SerializeField]
    private Text m_refEarendText;

    [SerializeField]
    private Button m_refSpeedUpButton;
    [SerializeField]
    private Button m_refGravityUpButton;
    [SerializeField]
    private Button m_refPowerUpButton;
    [SerializeField]
    private Button m_refToothUpButton;
    [SerializeField]
    private Button m_refToothSizeUpButton;
    [SerializeField]
    private Button m_refMarketingUpButton;

    /// <summary>
    /// button 0:x2,1:x3
    /// </summary>
    [SerializeField]
    private Button[] m_refBoosterButton;

    [SerializeField]
    private Text m_refBoosterHintText;

    [SerializeField]
    private GameObject m_refBonus;
    [SerializeField]
    private Text m_refBonusMoneyText;

    [SerializeField]
    private SpeedDown m_speedDown;

    /// <summary>
    /// One image per skin toggle, created in Start. SetGear copies its sprite onto the gears.
    /// </summary>
    private Image[] m_refGearImages;
    /// <summary>
    /// Time of the last timed spawn in Update.
    /// </summary>
    private float m_beginTime;

    /// <summary>
    /// Pools are assigned in Start. SpawnSquare2 draws from squarePool2 and SpawnRareSquare from
    /// squareRarePool.
    /// </summary>
    public GameObjectPool squarePool;
    public GameObjectPool squarePool1;
    public GameObjectPool squarePool2;

    public GameObjectPool squareRarePool;
    public GameObjectPool sparkPool1;
    public GameObjectPool sparkPool2;
    public GameObjectPool sparkPoolRare;
    public GameObjectPool boomPool;
    /// <summary>
    /// Cap on the speed-up timer, and the full scale for the mask cutoff.
    /// </summary>
    public float speedUPMaxTime;
    /// <summary>
    /// Seconds of speed-up left. AddSpeedUPTime refills it. It drains each frame while no booster
    /// runs and is held at the cap while one does.
    /// </summary>
    private float m_speedUPTimeCount;
    public SpriteMask speedUPMask;

    [Header(" Bonus")]
    public float bonusMinTime;
    public float bonusMaxTime;
    /// <summary>
    /// Seconds of estimated income that the bonus reward is worth. rareTime and shareBonusTime play
    /// the same role for their rewards.
    /// </summary>
    public long bonusTime;
    private ulong bonusMoney;

    [Header(" Rare")]
    public float rareMinTime;
    public float rareMaxTime;
    private ulong rareMoney;
    public Text m_refRareMoneyText;
    public GameObject m_refRarePanel;
    public long rareTime;

    [Header(" Share")]
    public long shareBonusTime;
    [HideInInspector]
    public ulong shareMoney;
    [SerializeField]
    public Text m_refShareSkinMoneyText;
    [SerializeField]
    public Image m_refShareWheelImage;
    [SerializeField]
    public GameObject m_refShareSkinPanel;

    [Header(" 方块击飞力度")]
    public AnimationCurve forceCurve4Square;
    public float maxForce;
    public float minForce;
    /// <summary>
    /// Last curve sample position, between 0 and 1 while the level is inside the Speed table.
    /// </summary>
    [SerializeField]
    private float m_curvePoint;
    /// <summary>
    /// Curve part of the force. FixedUpdate adds minForce and the speed multipliers to it.
    /// </summary>
    [SerializeField]
    private float m_currentForce;

    [Header(" LevelUp")]
    public Text m_refLevelUpMoneyBonusText;
    private ulong levelUpBonusMoney;
    /// <summary>
    /// Seconds of estimated income that the level-up reward is worth.
    /// </summary>
    public long levelUpBonusTime;
    public GameObject m_reflevelUpPanel;

    [Header(" Away")]
    public long maxAwayTime;
    public long minAwayTime;
    /// <summary>
    /// Integer divisor applied to the away estimate before the level and booster factors.
    /// </summary>
    public ulong moneyRateOnAway;
    private ulong m_awayMoney;

    [Header(" Remove Ads")]
    [SerializeField]
    private Button m_refRemoveAdsButton;
    [SerializeField]
    private GameObject m_removeAdsGO;

    /// <summary>
    /// 1 means no booster, 2 or 3 is the active multiplier. It scales GetMoney, the reward amounts
    /// and the away money.
    /// </summary>
    public int booster = 1;

    /// <summary>
    /// Set only by InitializeFirebase. Every FBLog method checks it before sending to Firebase.
    /// </summary>
    public bool firebaseInitialized = false;

    /// <summary>
    /// Recomputed every FixedUpdate from minForce, the curve force and the speed multipliers.
    /// </summary>
    public float forceMul;

    /// <summary>
    /// Minute and second last drawn on the booster countdown. -1 forces the next UpdateBooster to
    /// redraw.
    /// </summary>
    private int preMinute = -1;
    private int preSecond = -1;

    #region custom

    public static GM Instance
    {
        get { return MonoSingletonProperty<GM>.Instance; }
    }

    public int CurrentLevel
    {
        get { return m_level; }
    }

    public ulong CurrentMoney
    {
        get { return m_money; }
    }

    public char k_strComma = ',';

    /// <summary>
    /// Shared by GetTimeStr, GetMoneyStringShort and GetMoneyString. Each clears it before writing,
    /// so each result must be turned into a string before the next call.
    /// </summary>
    StringBuilder t_sb = new StringBuilder(10);

    [SerializeField]
    private ulong m_money = 100;
    /// <summary>
    /// Dirty flag, so Update redraws both money texts at most once per frame however often money
    /// changes.
    /// </summary>
    private bool updateMoney = true;



    #endregion

    /// <summary>
    /// Order matters here. Config must load before anything indexes config, the pools must exist
    /// before the first SpawnSquare2, and the levels must be restored before CheckUpButton reads
    /// prices.
    /// </summary>
    void Start()
    {
        // Starts the autosave clock, so the first autosave in Update happens 30 seconds after
        // Start.
        m_saveStartTime = Time.time;

        LoadConfig();

        m_earnedStartTime = Time.time;
        m_refGearImages = new Image[gearCongif.Length];
        GameObject go = Resources.Load<GameObject>("GearToggle");
        ToggleGroup toggleGroup = m_refGearlevelParent.GetComponent<ToggleGroup>();

        // In the GearToggle prefab, child 2 holds the skin image and its parent is the toggle root
        // that gets attached to the list.
        for (int i = 0; i != m_refGearImages.Length; i++)
        {
            m_refGearImages[i] = Instantiate(go).transform.GetChild(2).GetComponent<Image>();
            m_refGearImages[i].sprite = gearCongif[i].sprite;
            m_refGearImages[i].transform.parent.SetParent(m_refGearlevelParent, false);

            // Each listener captures its own copy of the index instead of sharing the loop
            // variable.
            int iCopy = i;

            Toggle toggle = m_refGearImages[i].transform.parent.GetComponent<Toggle>();
            toggle.group = toggleGroup;
            // Skins after the first start locked. Their label gets localized text with " N!"
            // appended, where N is i + 1; for i = 3 that is " 4!".
            if (i != 0)
            {
                toggle.interactable = false;
                LocalizationText  t = toggle.GetComponentInChildren<Text>().gameObject.AddComponent<LocalizationText>();
                t.key = "reach_level";
                t.func = str => str + " " + (iCopy + 1).ToString() + "!";
            }
            else
            {
                // The first skin starts selected and its lock child is removed.
                toggle.isOn = true;
                Destroy(toggle.transform.GetChild(1).gameObject);
            }
            // Only a toggle turning on applies the skin, logs the choice and closes the skin
            // panel. The event for the toggle turning off is ignored.
            toggle.onValueChanged.AddListener(b => { if (b) { SetGear(iCopy); FBLog_Click_Skin(iCopy); m_refGearSkinPlane.SetActive(false); }});
        }
        // The label reads CurrentLevel when it is refreshed, so it shows the level as it is at
        // that moment.
        m_levelText.GetComponent<LocalizationText>().func = str => str + " " + (Instance.CurrentLevel + 1);
        // A saved level is rebuilt by calling LevelUp once per level, which also unlocks the
        // matching skin toggles and refreshes the label. Level 0 only refreshes the label.
        int level = PlayerPrefs.GetInt("Level");

        if (level != 0)
            for (int i = 0; i != level; i++)
            {
                LevelUp();
            }
        else
        {
            m_levelText.GetComponent<LocalizationText>().UpdateText();
        }

        // SetGear must run before UpdateToothLevel below, which colors new teeth from
        // gearCongif[m_gearIndex].
        SetGear(PlayerPrefs.GetInt("GearIndex"));

        // The first timed spawn happens once Time.time passes spawnTime plus this value.
        m_beginTime = Time.deltaTime;
        squarePool = GameObjectPoolManagerHelper.CreatePool(Resources.Load<GameObject>("Square0"), 30);

        squarePool1 = GameObjectPoolManagerHelper.CreatePool(Resources.Load<GameObject>(AppConst.k_pfbSquare1), 20);
        squarePool2 = GameObjectPoolManagerHelper.CreatePool(Resources.Load<GameObject>(AppConst.k_pfbSquare2), 20);
        squareRarePool = GameObjectPoolManagerHelper.CreatePool(Resources.Load<GameObject>("RareSquare"), 5);
        GameObjectPoolManagerHelper.CreatePool(Resources.Load<GameObject>(AppConst.k_pfbTooths), 20);
        sparkPool2 = GameObjectPoolManagerHelper.CreatePool(Resources.Load<GameObject>(AppConst.k_pfbSpark2), 10);
        sparkPool1 = GameObjectPoolManagerHelper.CreatePool(Resources.Load<GameObject>(AppConst.k_pfbSpark1), 10);
        sparkPoolRare = GameObjectPoolManagerHelper.CreatePool(Resources.Load<GameObject>("RareSpark"), 5);
        boomPool = GameObjectPoolManagerHelper.CreatePool(Resources.Load<GameObject>("Boom"), 5);

        // Applying each saved level sets the live values (physics gravity, gear speed, tooth count
        // and size, marketing) and the price labels. All of this needs config loaded.
        UpdateGravityLevel(PlayerPrefs.GetInt("GravityLevel"));
        UpdateGearSpeedLevel(PlayerPrefs.GetInt("SpeedLevel"));
        UpdatePowerLevel(PlayerPrefs.GetInt("PowerLevel"));
        UpdateToothLevel(PlayerPrefs.GetInt("ToothLevel"));
        UpdateToothSizeLevel(PlayerPrefs.GetInt("ToothSizeLevel"));
        UpdateMarketingLevel(PlayerPrefs.GetInt("MarketingLevel"));

        earned = new ulong[3];
        // If any of the three slots fails to parse, all three are reset to zero, not only the bad
        // one.
        try
        {
            for (int i = 0; i != earned.Length; i++)
            {
                earned[i] = ulong.Parse(PlayerPrefs.GetString("Earned" + i));
            }
        }
        catch (Exception)
        {
            for (int i = 0; i != earned.Length; i++)
            {
                earned[i] = 0;
            }
        }

        try
        {
            m_money = ulong.Parse(PlayerPrefs.GetString("Money"));
        }
        catch (Exception)
        {
            m_money = 0;
        }

        // A saved remove_ad flag destroys the ad object. NoAds then reports true because the field
        // is null.
        if (PlayerPrefs.GetInt("remove_ad") == 1)
        {
            Destroy(m_removeAdsGO);
            m_removeAdsGO = null;
        }

        // Marks the money text dirty and runs CheckUpButton against the restored balance.
        UpdateMoney(m_money);

        // Overrides the value the LevelUp replay left. For saved level 2 it gives 30, then 45,
        // then 67.5 seconds.
        levelUpWaitTime = GetLevelUpWaitTime(level);
        // Three spawns add 27 to m_squareCount before the Update cap check first runs.
        SpawnSquare2();
        SpawnSquare2();
        SpawnSquare2();

        // Both coroutines reschedule themselves with a new random delay each time they fire.
        StartCoroutine(BonusCoroutine(UnityEngine.Random.Range(bonusMinTime, bonusMaxTime)));
        StartCoroutine(RareCoroutine(UnityEngine.Random.Range(rareMinTime, rareMaxTime)));
        // One WaitForSeconds instance is reused for every one-second check.
        StartCoroutine(CheckLevelUpAndUpdate(new WaitForSeconds(1)));
        CheckUpButton();

        Debug.Log("Firebase Initialize start");
        // InitializeFirebase runs only when the dependency status is Available. Until then
        // firebaseInitialized stays false and the FBLog methods send only to Umeng.
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            if (task.Result == Firebase.DependencyStatus.Available)
            {
                InitializeFirebase();
            }
            else
            {
                Debug.LogError(
                  "Could not resolve all Firebase dependencies: " + task.Result);
            }
        });

    }

    /// <summary>
    /// Enables collection, sets the user property, user id and session timings (10-second minimum,
    /// 30-minute timeout), and logs the open event. The flag is set last, so no FBLog call reaches
    /// Firebase before this setup.
    /// </summary>
    void InitializeFirebase()
    {
        Debug.Log("Firebase Init start");
        Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        Firebase.Analytics.FirebaseAnalytics.SetUserProperty(
        Firebase.Analytics.FirebaseAnalytics.UserPropertySignUpMethod,
        "Google");
        Firebase.Analytics.FirebaseAnalytics.SetUserId("uber_user_510");
        Firebase.Analytics.FirebaseAnalytics.SetMinimumSessionDuration(new TimeSpan(0, 0, 10));
        Firebase.Analytics.FirebaseAnalytics.SetSessionTimeoutDuration(new TimeSpan(0, 30, 0));
        Debug.Log("Firebase Init finish");
        Firebase.Analytics.FirebaseAnalytics.LogEvent("Open_Game");
        firebaseInitialized = true;
    }

    /// <summary>
    /// Drops a crushed square's collider from the speed-down tracker's list.
    /// </summary>
    public void OnCrushSucceed(Collider2D c)
    {
        m_speedDown.squareList.Remove(c);
    }

    /// <summary>
    /// True once the ad object has been destroyed, whether at startup or by RemoveAds.
    /// </summary>
    public bool NoAds()
    {
        return m_removeAdsGO == null;
    }



    private float m_saveStartTime;

    void Update()
    {
        UpdateBooster();
        // Autosave every 30 seconds. It writes the levels, money and skin index but not the earned
        // slots, which SaveData also writes.
        if (Time.time - m_saveStartTime > 30)
        {
            m_saveStartTime = Time.time;
            PlayerPrefs.SetInt("Level", m_level);
            PlayerPrefs.SetString("Money", m_money.ToString());
            PlayerPrefs.SetInt("GravityLevel", m_gravityLevel);
            PlayerPrefs.SetInt("SpeedLevel", m_gearSpeedLevel);
            PlayerPrefs.SetInt("PowerLevel", m_powerLevel);
            PlayerPrefs.SetInt("ToothLevel", m_toothLevel);
            PlayerPrefs.SetInt("GearIndex", m_gearIndex);
            PlayerPrefs.SetInt("ToothSizeLevel", m_toothSizeLevel);
            PlayerPrefs.SetInt("MarketingLevel", m_marketingLevel);
        }
        // The speed-up timer drains only without a booster. During a booster it is pinned to the
        // cap.
        if (booster == 1) m_speedUPTimeCount -= Time.deltaTime;
        else m_speedUPTimeCount = speedUPMaxTime;
        if (m_speedUPTimeCount < 0) m_speedUPTimeCount = 0;
        // The cutoff grows as speed-up time runs out. With a cap of 10 and 5 left it is 0.5, and
        // with 0 left it is 1.
        speedUPMask.alphaCutoff = (1f - m_speedUPTimeCount / speedUPMaxTime);

        // Timed spawning pauses while the square count is at or above the cap.
        if (m_squareCount < squareMaxCount)
        {
            if (Time.time - m_beginTime > spawnTime)
            {
                m_beginTime = Time.time;
                SpawnSquare2();
            }
        }

        // Rotates the income window. For example, with interval 10 each 10 seconds of GetMoney
        // income goes into the next slot, so after three rotations the oldest total is
        // overwritten.
        if (Time.time - m_earnedStartTime > interval)
        {
            m_earnedStartTime = Time.time;

            earned[m_earnedUpdateIndex] = m_earnedCount;
            m_earnedCount = 0;

            m_earnedUpdateIndex++;
            if (m_earnedUpdateIndex == earned.Length) m_earnedUpdateIndex = 0;
        }

        levelUpWaitTimeCount += Time.deltaTime;


        if (updateMoney)
        {
            m_refMoneyText.text = GetMoneyString(m_money);
            m_refMoneyShortText.text = GetMoneyStringShort(m_money);
            updateMoney = false;
        }

    }

    /// <summary>
    /// 检查升级
    /// </summary>
    private IEnumerator CheckLevelUpAndUpdate(WaitForSeconds wait)
    {
        // The loop ends at the first check after the object is inactive.
        while (gameObject.activeSelf)
        {
            yield return wait;
            // The slider is updated only while the button is disabled. For example, a wait of 45
            // with 44.8 elapsed gives 0.9956, which passes 0.99 and enables the button until
            // LevelUp disables it again.
            if (!m_refLevelUpButton.interactable)
            {
                m_refLevelSilder.value = levelUpWaitTimeCount / levelUpWaitTime;
                if (m_refLevelSilder.value > 0.99f)
                    m_refLevelUpButton.interactable = true;
            }
        }
    }

    private void OnApplicationQuit()
    {
        SaveData();
    }


    private long m_pauseStartTime;
    private bool m_pause;


    void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            // Saving on focus loss keeps progress if the app is then killed. The pause start is
            // stored in wall-clock seconds because game time does not advance while the app is
            // away.
            SaveData();

            m_pause = true;
            m_pauseStartTime = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
        }
        else if (m_pause)
        {
            // Pause length in whole seconds, compared against the away bounds.
            long pauseTime = DateTime.Now.Ticks / TimeSpan.TicksPerSecond - m_pauseStartTime;

            if (pauseTime > minAwayTime)
            {
                if (pauseTime > maxAwayTime) pauseTime = maxAwayTime;

                // Integer steps apply left to right, so division truncates before the
                // multiplications. For example, an estimate of 1000, a rate of 10, level 2 and
                // booster 1 give 1000 / 10 = 100, times 3 = 300, divided by 1 = 300.
                m_awayMoney = GetEarnedWhileYouWereAway(pauseTime) / moneyRateOnAway * (ulong)(m_level + 1) / (ulong)booster;

                m_refEarendText.text = k_moneyStr + GetMoneyStringShort(m_awayMoney);

                m_refEarendPlane.SetActive(true);
            }
            // Cleared so a later focus gain without a preceding loss shows nothing.
            m_pause = false;
        }
    }

    /// <summary>
    /// 加载数据
    /// </summary>
    public void LoadConfig()
    {
        // For each ItemType name, loads the text asset Config/<name> and splits it into lines.
        // Each line is one level: a tab-separated value, then a price. The row count equals the
        // line count, and a line that fails to parse throws.
        config = new List<Config[]>();
        Array array = Enum.GetValues(typeof(ItemType));
        for (int i = 0; i != array.Length; i++)
        {
            string[] lines =
                Resources.Load<TextAsset>(string.Format("Config/{0}", array.GetValue(i))).text.Split('\n');
            config.Add(new Config[lines.Length]);
            for (int j = 0; j != config[i].Length; j++)
            {
                string[] v = lines[j].Split('\t');
                config[i][j].value = float.Parse(v[0]);
                config[i][j].money = ulong.Parse(v[1]);
            }
        }
        Debug.Log("载入配置文件完毕");
    }

    /// <summary>
    /// 生成方块
    /// </summary>
    public void SpawnSquare2()
    {
        // Places the square at a random x between the two range markers, at the height of lRange.
        GameObject go = squarePool2.Allocate();
        go.transform.position = new Vector3(UnityEngine.Random.Range(lRange.transform.position.x, rRange.transform.position.x), lRange.transform.position.y);
        // Adds 9 per spawn, the unit described on squareMaxCount.
        m_squareCount += 9;
    }

    /// <summary>
    /// Rare squares use the same placement but do not change m_squareCount, so they do not count
    /// toward the cap.
    /// </summary>
    public void SpawnRareSquare()
    {
        GameObject go = squareRarePool.Allocate();
        go.transform.position = new Vector3(UnityEngine.Random.Range(lRange.transform.position.x, rRange.transform.position.x), lRange.transform.position.y);
    }

    /// <summary>
    /// 获得钱数
    /// </summary>
    public void GetMoney(int value)
    {
        // Scales in int arithmetic before the cast. For example, value 5 with marketing 3 and
        // booster 2 credits 30.
        value *= marketing * booster;
        UpdateMoney(m_money + (ulong)value);
        m_squareCount -= 1;

        m_earnedCount += (ulong)value;

        m_recycleForSpawnCount++;
        // Every fourth call spawns another square, but only if the count is under half the cap;
        // with a cap of 60 that means under 30.
        if (m_recycleForSpawnCount == 4)
        {
            m_recycleForSpawnCount = 0;
            if (m_squareCount < squareMaxCount / 2) SpawnSquare2();
        }
    }

    /// <summary>
    /// Each check enables its button when the price label is not MAX and the price is affordable,
    /// and disables it otherwise. The interactable flag is written only when it would change.
    /// </summary>
    public void CheckUpButton()
    {
        CheckGearSpeedUp();
        CheckGravityUp();
        CheckPowerUp();
        CheckToothUp();
        CheckToothSizeUp();
        CheckMarketingUp();
    }

    public void CheckGearSpeedUp()
    {
        if (!m_refGearSpeedMoneyText.text.Equals(AppConst.k_strMAX) && GetSpeedMoney(m_gearSpeedLevel) <= m_money)
        {
            if (!m_refSpeedUpButton.interactable)
                m_refSpeedUpButton.interactable = true;
        }
        else
        {
            if (m_refSpeedUpButton.interactable)
                m_refSpeedUpButton.interactable = false;
        }
    }

    public void CheckGravityUp()
    {
        if (!m_refGravityMoneyText.text.Equals(AppConst.k_strMAX) && GetGravityMoney(m_gravityLevel) <= m_money)
        {
            if (!m_refGravityUpButton.interactable)
                m_refGravityUpButton.interactable = true;
        }
        else
        {
            if (m_refGravityUpButton.interactable)
                m_refGravityUpButton.interactable = false;
        }
    }

    public void CheckPowerUp()
    {
        if (!m_refPowerMoneyText.text.Equals(AppConst.k_strMAX) && GetPowerMoney(m_powerLevel) <= m_money)
        {
            if (!m_refPowerUpButton.interactable)
                m_refPowerUpButton.interactable = true;
        }
        else
        {
            if (m_refPowerUpButton.interactable)
                m_refPowerUpButton.interactable = false;
        }
    }

    public void CheckToothUp()
    {
        // Tooth upgrades also need m_level >= m_toothLevel * 5 - 1. For tooth level 2 that means
        // m_level 9, shown to the player as level 10, which matches the "Lv10" label that
        // UpdateToothLevel writes.
        if (!m_refToothMoneyText.text.Equals(AppConst.k_strMAX) && GetToothsMoney(m_toothLevel) <= m_money && m_level >= m_toothLevel * 5 - 1)
        {
            if (!m_refToothUpButton.interactable)
            {
                m_refToothUpButton.interactable = true;
                // When the button unlocks, the "LvN" label is replaced with the price.
                ulong money = GetToothsMoney(m_toothLevel);
                m_refToothMoneyText.text = GetMoneyStringShort(money);
            }
        }
        else
        {
            if (m_refToothUpButton.interactable)
                m_refToothUpButton.interactable = false;
        }
    }

    public void CheckToothSizeUp()
    {
        if (!m_refToothSizeMoneyText.text.Equals(AppConst.k_strMAX) && GetSizeMoney(m_toothSizeLevel) <= m_money)
        {
            if (!m_refToothSizeUpButton.interactable)
                m_refToothSizeUpButton.interactable = true;
        }
        else
        {
            if (m_refToothSizeUpButton.interactable)
                m_refToothSizeUpButton.interactable = false;
        }
    }

    public void CheckMarketingUp()
    {
        if (!m_refMarketingMoneyText.text.Equals(AppConst.k_strMAX) && GetMarketingMoney(m_marketingLevel) <= m_money)
        {
            if (!m_refMarketingUpButton.interactable)
                m_refMarketingUpButton.interactable = true;
        }
        else
        {
            if (m_refMarketingUpButton.interactable)
                m_refMarketingUpButton.interactable = false;
        }
    }

    [ContextMenu("OpenLevelUpPanel")]
    public void OpenLevelUpPanel()
    {
        // The reward is stored so GetLevelUpMoney can later credit it times the chosen multiplier.
        // The factors are level + 1, the estimate for levelUpBonusTime, and the booster active
        // when the panel opens.
        levelUpBonusMoney = (ulong)(m_level + 1) * GetEarnedWhileYouWereAway(levelUpBonusTime) * (ulong)booster;
        m_refLevelUpMoneyBonusText.text = k_moneyStr + GetMoneyStringShort(levelUpBonusMoney);

        m_reflevelUpPanel.SetActive(true);
    }

    [ContextMenu("OpenBonusPanel")]
    public void OpenBonusPanel()
    {
        // Stores the bonus reward for GetBonusMoney and hides the bonus object that BonusCoroutine
        // showed.
        bonusMoney = (ulong)(m_level + 1) * GetEarnedWhileYouWereAway(bonusTime) * (ulong)booster;
        m_refBonusMoneyText.text = k_moneyStr + GetMoneyStringShort(bonusMoney);

        m_refBonus.SetActive(false);
    }

    [ContextMenu("OpenRarePanel")]
    public void OpenRarePanel()
    {
        // Stores the rare reward for GetRareMoney, using the same formula over rareTime.
        rareMoney = (ulong)(m_level + 1) * GetEarnedWhileYouWereAway(rareTime) * (ulong)booster;
        m_refRareMoneyText.text = k_moneyStr + GetMoneyStringShort(rareMoney);

        m_refRarePanel.SetActive(true);
    }

    public void OpenShareSkinPanel()
    {
        // Stores the share reward for GetShareMoney. The wheel image takes the skin sprite at the
        // current level index.
        shareMoney = (ulong)(m_level + 1) * GetEarnedWhileYouWereAway(shareBonusTime) * (ulong)booster;
        m_refShareSkinMoneyText.text = "$"+GetMoneyStringShort(shareMoney);
        m_refShareWheelImage.sprite = gearCongif[CurrentLevel].sprite;
        m_refShareSkinPanel.SetActive(true);
    }

    /// <summary>
    /// Recomputes the share reward with the current level and booster without opening the panel.
    /// </summary>
    public void UpdateShareMoney()
    {
        shareMoney = (ulong)(m_level + 1) * GetEarnedWhileYouWereAway(shareBonusTime) * (ulong)booster;
    }

    public void GetRareMoney(int mul)
    {
        // Credits the stored reward times mul. The booster factor was already applied when the
        // panel opened.
        UpdateMoney(m_money + rareMoney * (ulong)mul);
    }

    public void GetLevelUpMoney(int mul)
    {
        UpdateMoney(m_money + levelUpBonusMoney * (ulong)mul);
    }

    public void GetAwayMoney(int mul)
    {
        // The away amount is multiplied by the booster active at collection time as well as by
        // mul.
        UpdateMoney(m_money + m_awayMoney * (ulong)booster * (ulong)mul);
    }

    public void GetBonusMoney(int mul)
    {
        UpdateMoney(m_money + bonusMoney * (ulong)mul);
    }

    public void GetShareMoney(int mul)
    {
        UpdateMoney(m_money + shareMoney * (ulong)mul);
    }

    /// <summary>
    /// Changing boosters first restores the UI of the running one and resets the cached countdown.
    /// Passing 1 only cancels. Passing 2 starts 60 seconds and 3 starts 180 seconds, with the UI at
    /// index mul - 2.
    /// </summary>
    public void Booster(int mul)
    {
        if (booster != 1)
        {
            m_refBoosterButton[booster - 2].interactable = true;
            m_refBoosterImage[booster - 2].gameObject.SetActive(true);
            m_refBoosterRemainingTimeText[booster - 2].gameObject.SetActive(false);
            m_refBoosterHintText.transform.parent.gameObject.SetActive(false);
            preMinute = -1;
            preSecond = -1;
        }
        booster = mul;
        if (mul != 1)
        {
            m_refBoosterImage[mul - 2].gameObject.SetActive(false);
            m_refBoosterButton[mul - 2].interactable = false;
            m_refBoosterRemainingTimeText[mul - 2].gameObject.SetActive(true);
            m_boosterTimeCount = mul == 2 ? 60 : 180;
            m_refBoosterHintText.text = "x" + mul;
            m_refBoosterHintText.transform.parent.gameObject.SetActive(true);
        }
    }

    const float k_secondsPerMinute = 60;

    /// <summary>
    /// Builds "m : s" without zero padding; 2 minutes 5 seconds gives "2 : 5".
    /// </summary>
    string GetTimeStr(int m, int s)
    {
        t_sb.Length = 0;
        t_sb.Append(m);
        t_sb.Append(k_colon);
        t_sb.Append(s);
        return t_sb.ToString();
    }

    private void UpdateBooster()
    {
        if (booster == 1) return;
        m_boosterTimeCount -= Time.deltaTime;

        // On expiry the booster's button, image and hint are restored and the multiplier drops
        // back to 1.
        if (m_boosterTimeCount < 0)
        {
            m_refBoosterButton[booster - 2].interactable = true;
            m_refBoosterImage[booster - 2].gameObject.SetActive(true);
            m_refBoosterRemainingTimeText[booster - 2].gameObject.SetActive(false);
            m_refBoosterHintText.transform.parent.gameObject.SetActive(false);
            booster = 1;
            return;
        }

        // For example, 125.4 seconds left splits into 2 minutes and 5 seconds.
        int min = (int)(m_boosterTimeCount / k_secondsPerMinute);
        int sec = (int)(m_boosterTimeCount % k_secondsPerMinute);
        // The text is rebuilt only when the whole minute or second changes, not every frame.
        if (min != preMinute || sec != preSecond)
        {
            m_refBoosterRemainingTimeText[booster - 2].text = GetTimeStr(min, sec);

            preMinute = min;
            preSecond = sec;
        }
    }

    public void LevelUp()
    {
        m_refLevelSilder.value = 0;
        // The wait time is computed from the level before the increment, so going from level 0 to
        // 1 sets the next wait to 30.
        levelUpWaitTime = GetLevelUpWaitTime(m_level);
        levelUpWaitTimeCount = 0;

        m_level++;
        m_levelText.GetComponent<LocalizationText>().UpdateText();
        // While skins remain, the toggle at the new level index is unlocked and its lock text
        // destroyed.
        if (gearCongif.Length > m_level)
        {
            Transform child = m_refGearlevelParent.GetChild(m_level);
            child.GetComponent<Toggle>().interactable = true;
            Destroy(child.GetComponentInChildren<Text>().gameObject);
        }
        // The button stays disabled until CheckLevelUpAndUpdate sees the slider fill again.
        m_refLevelUpButton.interactable = false;
    }

    #region UpdateGearData

    public void GearSpeedUp()
    {
        // Each upgrade method checks the price, deducts it through UpdateMoney (which rechecks the
        // buttons at the old level), raises the level, then rechecks against the new price.
        ulong price = GetSpeedMoney(m_gearSpeedLevel);

        if (price <= m_money)
        {
            UpdateMoney(m_money - price);

            UpdateGearSpeedLevel(m_gearSpeedLevel + 1);

            CheckUpButton();
        }
    }

    public void PowerUp()
    {
        ulong price = GetPowerMoney(m_powerLevel);

        if (price <= m_money)
        {
            UpdateMoney(m_money - price);

            UpdatePowerLevel(m_powerLevel + 1);

            CheckUpButton();
        }
    }

    public void GravityUp()
    {
        ulong price = GetGravityMoney(m_gravityLevel);

        if (price <= m_money)
        {
            UpdateMoney(m_money - price);

            UpdateGravityLevel(m_gravityLevel + 1);

            CheckUpButton();
        }
    }

    public void ToothUp()
    {
        ulong price = GetToothsMoney(m_toothLevel);


        if (price <= m_money)
        {
            UpdateMoney(m_money - price);

            UpdateToothLevel(m_toothLevel + 1);
            CheckUpButton();
        }
    }

    public void ToothSizeUp()
    {
        ulong price = GetSizeMoney(m_toothSizeLevel);

        if (price <= m_money)
        {
            UpdateMoney(m_money - price);

            UpdateToothSizeLevel(m_toothSizeLevel + 1);
            CheckUpButton();
        }

    }

    public void MarketingUp()
    {
        ulong price = GetMarketingMoney(m_marketingLevel);

        if (price <= m_money)
        {
            UpdateMoney(m_money - price);

            UpdateMarketingLevel(m_marketingLevel + 1);
            CheckUpButton();
        }

    }

    /// <summary>
    /// Adds speed-up time, clamped to speedUPMaxTime.
    /// </summary>
    public void AddSpeedUPTime(float time)
    {
        m_speedUPTimeCount += time;
        if (m_speedUPTimeCount > speedUPMaxTime) m_speedUPTimeCount = speedUPMaxTime;
    }

    public float GetCurrentSpeedUP()
    {
        // The base is 2 while more than 0.1 seconds of speed-up remain and 1 otherwise, minus 0.3
        // times (1 - speed-down). For example, speed-up active with speed-down 0.5 gives 2 - 0.15
        // = 1.85.
        return (m_speedUPTimeCount > 0.1 ? 2f : 1f) - (1 - m_speedDown.GetCurrentSpeedDown()) * 0.3f;
    }

    private void UpdateMoney(ulong value)
    {
        m_money = value;
        updateMoney = true;
        CheckUpButton();
    }

    private void UpdateGearSpeedLevel(int level)
    {
        m_gearSpeedLevel = level;
        gearSpeed = GetSpeed(level);
        // The label shows the raw table value, which is then multiplied by 360/60 = 6 before it
        // reaches the gears; a table value of 10 gives a speed of 60.
        m_refGearSpeedText.text = gearSpeed.ToString();
        gearSpeed = gearSpeed * 360 / k_secondsPerMinute;
        foreach (var g in m_refGears)
        {
            g.speed = gearSpeed;
        }

        // The curve position is the level as a fraction of the Speed table. For example, level 5
        // in a table of 20 rows gives 0.25.
        m_curvePoint = (float)level / config[0].Length;

        m_currentForce = forceCurve4Square.Evaluate(m_curvePoint) * (maxForce - minForce);

        ulong m = GetSpeedMoney(level);
        // A price of 0 in the table marks the last level and shows MAX. The Check methods read
        // that label to keep the button disabled.
        m_refGearSpeedMoneyText.text = m != 0? GetMoneyStringShort(m):AppConst.k_strMAX;
    }

    private void UpdatePowerLevel(int level)
    {
        m_powerLevel = level;
        power = GetPower(m_powerLevel);
        m_refPowerText.text = power.ToString();

        ulong m = GetPowerMoney(level);
        m_refPowerMoneyText.text = m != 0? GetMoneyStringShort(m):AppConst.k_strMAX;
    }

    private void UpdateGravityLevel(int level)
    {
        m_gravityLevel = level;
        m_gravity = GetGravity(m_gravityLevel);

        // Sets global 2D physics gravity, pointing down.
        Physics2D.gravity = new Vector2(0, -m_gravity);
        m_refGravityText.text = m_gravity.ToString();

        ulong m = GetGravityMoney(level);
        m_refGravityMoneyText.text = m!= 0 ? GetMoneyStringShort(m):AppConst.k_strMAX;
    }

    private void UpdateToothLevel(int level)
    {
        m_toothLevel = level;
        foreach (var g in m_refGears)
        {
            // Passes each gear the difference between the target tooth count and its current
            // count, colored for the selected skin.
            g.AddTooths(GetTooths(m_toothLevel) - g.tooths.Count, gearCongif[m_gearIndex].toothColor);
        }

        m_refToothText.text = GetTooths(m_toothLevel).ToString();

        ulong m = GetToothsMoney(m_toothLevel);
        // A price of 0 shows MAX. Below the required level the label shows "Lv" plus level * 5
        // instead of the price.
        if (m == 0)
            m_refToothMoneyText.text = AppConst.k_strMAX;
        else if (m_level < level * 5)
        {
            m_refToothMoneyText.text = "Lv" + (level * 5);
        }
        else
            m_refToothMoneyText.text = GetMoneyStringShort(m);

    }

    private void UpdateToothSizeLevel(int level)
    {
        m_toothSizeLevel = level;

        foreach (var g in m_refGears)
        {
            // The table holds whole numbers scaled by ten. For example, 12 becomes a size of 1.2.
            g.UpdateToothSize((float)GetToothSize(m_toothSizeLevel) / 10);
        }
        ulong m = GetSizeMoney(m_toothSizeLevel);
        m_refToothSizeText.text = GetToothSize(m_toothSizeLevel).ToString();
        m_refToothSizeMoneyText.text = m != 0? GetMoneyStringShort(m):AppConst.k_strMAX;
    }

    private void UpdateMarketingLevel(int level)
    {
        m_marketingLevel = level;
        marketing = GetMarketing(level);
        ulong money = GetMarketingMoney(m_marketingLevel);
        m_refMarketingMoneyText.text = money != 0 ? GetMoneyStringShort(money) : AppConst.k_strMAX;
        m_refMarketingText.text = GetMarketing(m_marketingLevel).ToString();
    }

    #endregion

    /// <summary>
    /// Applies the skin's tooth color and body sprite to every gear. The index must be valid for
    /// both gearCongif and m_refGearImages.
    /// </summary>
    public void SetGear(int index)
    {
        foreach (var g in m_refGears)
        {
            g.UpdateToothColor( gearCongif[index].toothColor);
            g.GetComponent<SpriteRenderer>().sprite = m_refGearImages[index].sprite;
        }
        m_gearIndex = index;
    }

    #region FormulaMethods

    /// <summary>
    /// Grows by half each level, so the wait is 30 times 1.5 to the power of level. For example,
    /// level 3 goes 30, 45, 67.5, 101.25.
    /// </summary>
    private float GetLevelUpWaitTime(int level)
    {
        float time = 30;

        for (int i = 0; i != level; i++)
        {
            time += time * 0.5f;
        }

        return time;
    }

    /// <summary>
    /// The getters read the level's row in their table. The int versions truncate the stored float.
    /// </summary>
    private float GetGravity(int level)
    {
        return config[5][level].value;
    }

    private int GetTooths(int level)
    {
        return (int)config[4][level].value;
    }

    private int GetToothSize(int level)
    {
        return (int)config[3][level].value;
    }

    private int GetSpeed(int level)
    {
        return (int)config[0][level].value;
    }

    private float GetPower(int level)
    {
        return config[1][level].value;
    }

    public int GetMarketing(int level)
    {
        return (int)config[2][level].value;
    }

    const string k_moneyStr = "$ ";

    const char k_strK = 'k';
    const char k_strM = 'm';
    const char k_strB = 'b';
    const char k_strT = 't';

    /// <summary>
    /// Keeps one decimal by truncation, and the "0.#" format drops a trailing zero. For example,
    /// 12345 becomes 123.45, then 123, then 12.3, giving "12.3k", while 1000 gives "1k".
    /// </summary>
    private string GetMoneyStringShort(ulong m)
    {
        if (m < 1000)
        {
            return m.ToString();
        }
        if (m < 1000000)
        {
            t_sb.Length = 0;
            t_sb.Append(((int)(m * 0.01) * 0.1f).ToString("0.#"));
            t_sb.Append(k_strK);
            return t_sb.ToString();
        }
        if (m < 1000000000)
        {
            t_sb.Length = 0;
            t_sb.Append(((int)(m * 0.00001) * 0.1f).ToString("0.#"));
            t_sb.Append(k_strM);
            return t_sb.ToString();
        }
        if (m < 1000000000000)
        {
            t_sb.Length = 0;
            t_sb.Append(((int)(m * 0.00000001) * 0.1f).ToString("0.#"));
            t_sb.Append(k_strB);
            return t_sb.ToString();
        }

        t_sb.Length = 0;
        t_sb.Append(((int)(m * 0.00000000001) * 0.1f).ToString("0.#"));
        t_sb.Append(k_strT);
        return t_sb.ToString();
    }

    private ulong GetGravityMoney(int level)
    {
        return config[5][level].money;
    }

    private ulong GetToothsMoney(int level)
    {
        return config[4][level].money;
    }

    private ulong GetSizeMoney(int level)
    {
        return config[3][level].money;
    }

    private ulong GetSpeedMoney(int level)
    {
        return config[0][level].money;
    }

    private ulong GetPowerMoney(int level)
    {
        // Past the end of the Power table the price becomes level * 100 instead of a table value.
        if (level < config[1].Length)
        {
            return config[1][level].money;
        }
        return (ulong)(level * 100);
    }

    public ulong GetMarketingMoney(int level)
    {
        // Past the end of the Marketing table the price is 0, which the label shows as MAX.
        if (level < config[2].Length)
        {
            return config[2][level].money;
        }
        return 0;
    }

    public ulong GetEarnedWhileYouWereAway(long time)
    {
        // Each slot counts as at least 6. The sum is divided by slots times interval to get income
        // per second, then multiplied by time, with a floor of 100. For example, slots 30, 0, 60
        // with interval 10 give 96 / 30 = 3.2 per second, so 60 seconds gives 192.
        double v = 0;

        foreach (var i in earned)
        {
            v += i > 6 ? i : 6;
        }
        v /= earned.Length * interval;
        Debug.Log("GetEarnedWhileYouWereAway"+earned);
        ulong m = (ulong)(v * time);
        return m > 100 ? m : 100;
    }

    private void FixedUpdate()
    {
        // The force multiplier is 1.5 with speed-up and 1 without, minus 0.3 times (1 -
        // speed-down). For example, minForce 2, curve force 4, no speed-up and speed-down 1 give 2
        // + 4 = 6.
        forceMul = minForce + m_currentForce * ((m_speedUPTimeCount > 0.1 ? 1.5f : 1) - (1 - m_speedDown.GetCurrentSpeedDown()) * 0.3f);
    }

    #endregion

    public string GetMoneyString(ulong value)
    {
        // Inserts commas from the left. For 1234567 (length 7) the first comma goes at index 1,
        // then 4 places later, giving "1,234,567". When the length divides by 3, as with 123456,
        // the start is -1 so the first comma lands at 3.
        t_sb.Length = 0;
        t_sb.Append(value);
        int len = t_sb.Length;
        if (len > 3)
        {
            int index = len % 3;
            int count = len / 3;
            if (index != 0)
            {
                t_sb = t_sb.Insert(index, k_strComma);
            }
            else
                index = -1;

            for (int i = 0; i < count - 1; i++)
            {
                index += 4;
                t_sb = t_sb.Insert(index, k_strComma);
            }
        }
        // The "$ " prefix is added after grouping so it does not shift the comma positions.
        t_sb.Insert(0, k_moneyStr);

        return t_sb.ToString();
    }

    private const string k_colon = " : ";

    /// <summary>
    /// Writes the same keys as the Update autosave, plus the three earned slots that Start reloads.
    /// </summary>
    private void SaveData()
    {
        PlayerPrefs.SetInt("Level", m_level);
        PlayerPrefs.SetString("Money", m_money.ToString());
        PlayerPrefs.SetInt("GravityLevel", m_gravityLevel);
        PlayerPrefs.SetInt("SpeedLevel", m_gearSpeedLevel);
        PlayerPrefs.SetInt("PowerLevel", m_powerLevel);
        PlayerPrefs.SetInt("ToothLevel", m_toothLevel);
        PlayerPrefs.SetInt("GearIndex", m_gearIndex);
        PlayerPrefs.SetInt("ToothSizeLevel", m_toothSizeLevel);
        PlayerPrefs.SetInt("MarketingLevel", m_marketingLevel);

        for (int i = 0; i != earned.Length; i++)
        {
            PlayerPrefs.SetString("Earned" + i, earned[i].ToString());
        }
    }

    private const string k_strClick_LevelUp = "Click_LevelUp";
    private const string k_strLevel = "Level";
    private const string k_strBoost2 = "Click_Boost_2";
    private const string k_strBoost3 = "Click_Boost_3";
    private const string k_strSpeed = "Click_Speed";
    private const string k_strClickPower = "Click_Power";
    private const string k_strClickTooths = "Click_Tooths";
    private const string k_strToothSize = "Click_ToothSize";
    private const string k_strClickGravity = "Click_Gravity";
    private const string k_strClickShare = "Click_Share";
    private const string k_strMarketing = "Click_Marketing";
    private const string k_strClickSpecial = "Click_Special";
    private const string k_strClickBonus = "Click_Bonus";
    private const string k_strClickDoubleSpeed = "Click_DoubleSpeed";
    private const string k_strChoseSkin = "Chose_Skin";
    private const string k_strID = "ID";
    private const string k_strClickCollect = "Click_Collect";
    private const string k_strType = "Type";
    private const string k_strClickCollect2 = "Click_Collect2";

    /// <summary>
    /// Each FBLog method always sends the event to Umeng and also sends it to Firebase once
    /// initialization has finished. The level events attach the level's value at call time.
    /// </summary>
    public void FBLog_Click_LevelUp()
    {
        Umeng.Analytics.Event(k_strClick_LevelUp,  m_level.ToString());
        if(firebaseInitialized)
        Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strClick_LevelUp, k_strLevel, m_level);
    }

    public void FBLog_Click_Boost_2()
    {
        Umeng.Analytics.Event(k_strBoost2);
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strBoost2);
    }

    public void FBLog_Click_Boost_3()
    {
        Umeng.Analytics.Event(k_strBoost3);
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strBoost3);
    }

    public void FBLog_Click_Speed()
    {
        Umeng.Analytics.Event(k_strSpeed, m_gearSpeedLevel.ToString());
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strSpeed, k_strLevel, m_gearSpeedLevel);
    }

    public void FBLog_Click_Power()
    {
        Umeng.Analytics.Event(k_strClickPower, m_powerLevel.ToString());
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strClickPower, k_strLevel, m_powerLevel);
    }

    public void FBLog_Click_Tooths()
    {
        Umeng.Analytics.Event(k_strClickTooths, m_toothLevel.ToString());
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strClickTooths, k_strLevel, m_toothLevel);
    }

    public void FBLog_Click_ToothSize()
    {
        Umeng.Analytics.Event(k_strToothSize, m_toothSizeLevel.ToString());
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strToothSize, k_strLevel, m_toothSizeLevel);
    }

    public void FBLog_Click_Gravity()
    {
        Umeng.Analytics.Event(k_strClickGravity, m_gravityLevel.ToString());
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strClickGravity, k_strLevel, m_gravityLevel);
    }

    public void FBLog_Click_ShareButton()
    {
        Umeng.Analytics.Event(k_strClickShare);
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strClickShare);
    }

    public void FBLog_Click_Marketing()
    {
        Umeng.Analytics.Event(k_strMarketing, m_marketingLevel.ToString());
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strMarketing, k_strLevel, m_marketingLevel);
    }

    public void FBLog_Click_Special()
    {
        Umeng.Analytics.Event(k_strClickSpecial);
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strClickSpecial);
    }

    public void FBLog_Click_Bonus()
    {
        Umeng.Analytics.Event(k_strClickBonus);
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strClickBonus);
    }

    public void FBLog_Click_DoubleSpeed()
    {
        Umeng.Analytics.Event(k_strClickDoubleSpeed);
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strClickDoubleSpeed);
    }

    public void FBLog_Click_Skin(int id)
    {
        Umeng.Analytics.Event(k_strChoseSkin, id.ToString());
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strChoseSkin, k_strID, id);
    }

    public void FBLog_Click_Collect(string type)
    {
        Umeng.Analytics.Event(k_strClickCollect, type);
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strClickCollect, k_strType, type);
    }

    public void FBLog_Click_Collect2(string type)
    {
        Umeng.Analytics.Event(k_strClickCollect2, type);
        if (firebaseInitialized)
            Firebase.Analytics.FirebaseAnalytics.LogEvent(k_strClickCollect2, k_strType, type);
    }

    #region custom

    /// <summary>
    /// The flag is persisted first, so the ad object is destroyed again on the next Start even if
    /// it is already gone now.
    /// </summary>
    public void RemoveAds()
    {
        PlayerPrefs.SetInt("remove_ad", 1);

        if (m_removeAdsGO)
        {
            Destroy(m_removeAdsGO);
            m_removeAdsGO = null;
        }
    }

    /// <summary>
    /// Value order sets each config index, and each name is also the file name loaded from Config/.
    /// </summary>
    public enum ItemType
    {
        Speed,
        Power,
        Marketing,
        Size,
        Tooths,
        Gravity
    }

    /// <summary>
    /// One level of an upgrade: its effect value and its price. A price of 0 marks the level with
    /// no further upgrade.
    /// </summary>
    [Serializable]
    public struct Config
    {
        public float value;
        public ulong money;
    }

    /// <summary>
    /// Skin data: the gear sprite and the color given to its teeth.
    /// </summary>
    [Serializable]
    public class GearConfig
    {
        public Sprite sprite;
        public Color toothColor;
    }
    #endregion

    private IEnumerator BonusCoroutine(float time)
    {
        // Shows the bonus object, then starts a fresh coroutine with a new random delay, so the
        // chain continues for as long as the component runs coroutines.
        yield return new WaitForSeconds(time);
        m_refBonus.SetActive(true);
        StartCoroutine(BonusCoroutine(UnityEngine.Random.Range(bonusMinTime, bonusMaxTime)));
    }

    private IEnumerator RareCoroutine(float time)
    {
        // Spawns one rare square per cycle, rescheduling the same way as the bonus.
        yield return new WaitForSeconds(time);
        SpawnRareSquare();
        StartCoroutine(RareCoroutine(UnityEngine.Random.Range(rareMinTime, rareMaxTime)));
    }

    public void TryShareSkin()
    {
        // From level 9 onward the share panel is not opened.
        if (CurrentLevel >= 9)
            return;
        OpenShareSkinPanel();

    }
}
