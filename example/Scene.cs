// The example host's scene, built in code: what Unity's scene file and prefabs would hold for
// the game, with the buttons' wiring. The tests build the same scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using cn.sharesdk.unity3d;

public static class Scene
{
    /// <summary>
    /// Builds the scene under an inactive root, sets every serialized value, then activates it,
    /// so that the scripts wake up with their references in place as they do in Unity.
    /// </summary>
    public static GM Build()
    {
        var prefabs = Make("Prefabs");
        // The holder is never activated, so the templates registered under it do not wake as scene
        // objects of their own.
        prefabs.SetActive(false);
        // Prefabs are registered before the scene is built and activated, so scripts that load
        // them by name when they wake can find them.
        RegisterPrefabs(prefabs.transform);

        var root = Make("Scene");
        root.SetActive(false);
        Transform ui = Make("Canvas", root.transform).transform;

        // The level label comes first so that its LocalizationText starts before GM does.
        var levelText = Label("Level", ui);
        Add<LocalizationText>(levelText.gameObject).key = "level";
        var gm = Add<GM>(Make("GM", root.transform));
        // Made before the local functions below, which capture ads for every ad button's play and
        // reload calls.
        var ads = Add<ADVUNGLE>(Make("ADVUNGLE", root.transform));

        // Panels start hidden; several of the listeners wired below show or hide them.
        GameObject Panel(string name)
        {
            var panel = Make(name, ui);
            panel.SetActive(false);
            return panel;
        }

        // Each ad button plays its placement; the reward comes with the placement's finishEvent.
        Button AdButton(string name, Transform parent, params UnityAction[] reward)
        {
            // Serialized fills the placement's null event fields before AddListener is called on
            // them; the id is the upper-cased name, so Booster2 gets BOOSTER2-PLACEMENT.
            var placement = Serialized(new ADVUNGLE.Placement { name = name, id = name.ToUpperInvariant() + "-PLACEMENT" });
            foreach (var call in reward) placement.finishEvent.AddListener(call);
            // The reward listeners are added before these, and the same placement is loaded again
            // whether the ad finished or failed.
            placement.finishEvent.AddListener(() => ads.LoadAdByName(name));
            placement.failEvent.AddListener(() => ads.LoadAdByName(name));
            ads.m_placementList.Add(placement);
            // A click only plays the ad; the reward runs when finishEvent fires, not on the click
            // itself.
            return Btn(name, parent, () => ads.PlayAdByName(name));
        }

        var money = Label("Money", ui);
        var moneyShort = Label("MoneyShort", ui);
        var slider = Add<Slider>(Make("LevelSlider", ui));

        var levelUpPanel = Panel("LevelUpPanel");
        var levelUp = Btn("LevelUp", ui, gm.OpenLevelUpPanel, gm.FBLog_Click_LevelUp);
        // Starts not usable, so Program's click LevelUp answers that it is not usable until
        // something sets interactable.
        levelUp.interactable = false;
        var levelUpMoney = Label("LevelUpMoney", levelUpPanel.transform);
        // Pays the level-up money once, levels up, closes the panel, then tries the skin share and
        // logs the collect.
        Btn("LevelUpCollect", levelUpPanel.transform, () => gm.GetLevelUpMoney(1), gm.LevelUp,
            () => levelUpPanel.SetActive(false), gm.TryShareSkin, () => gm.FBLog_Click_Collect("LevelUp"));
        // The same steps with a multiplier of 2, but only after the ad's finishEvent fires.
        AdButton("LevelUpCollect2", levelUpPanel.transform, () => gm.GetLevelUpMoney(2), gm.LevelUp,
            () => levelUpPanel.SetActive(false), gm.TryShareSkin, () => gm.FBLog_Click_Collect2("LevelUp"));

        var speedUp = Btn("SpeedUp", ui, gm.GearSpeedUp, gm.FBLog_Click_Speed);
        var gravityUp = Btn("GravityUp", ui, gm.GravityUp, gm.FBLog_Click_Gravity);
        var powerUp = Btn("PowerUp", ui, gm.PowerUp, gm.FBLog_Click_Power);
        var toothUp = Btn("ToothUp", ui, gm.ToothUp, gm.FBLog_Click_Tooths);
        var toothSizeUp = Btn("ToothSizeUp", ui, gm.ToothSizeUp, gm.FBLog_Click_ToothSize);
        var marketingUp = Btn("MarketingUp", ui, gm.MarketingUp, gm.FBLog_Click_Marketing);
        // All six upgrade buttons start not usable, like LevelUp.
        foreach (var upgrade in new[] { speedUp, gravityUp, powerUp, toothUp, toothSizeUp, marketingUp }) upgrade.interactable = false;

        var boosterButtons = new Button[2];
        var boosterImages = new GameObject[2];
        var boosterTimes = new Text[2];
        for (int i = 0; i != 2; i++)
        {
            // Copied into a variable declared inside the loop body, so each lambda captures its
            // own value: Booster2 calls gm.Booster(2) and Booster3 calls gm.Booster(3); a lambda
            // computing i + 2 would see the for loop's single i at its final value 2 and pass 4
            // for both.
            int mul = i + 2;
            // The cast gives the conditional a delegate type, which two bare method groups do not
            // have.
            UnityAction log = mul == 2 ? gm.FBLog_Click_Boost_2 : (UnityAction)gm.FBLog_Click_Boost_3;
            boosterButtons[i] = AdButton("Booster" + mul, ui, () => gm.Booster(mul), log);
            boosterImages[i] = Make("Booster" + mul + "Image", ui);
            boosterTimes[i] = Label("Booster" + mul + "Time", ui);
            boosterTimes[i].gameObject.SetActive(false);
        }
        var boosterHint = Panel("BoosterHint");
        var boosterHintText = Label("BoosterHintText", boosterHint.transform);

        var tap = Btn("Tap", ui, () => gm.AddSpeedUPTime(2), gm.FBLog_Click_DoubleSpeed);

        var bonusPanel = Panel("BonusPanel");
        var bonus = Btn("Bonus", ui, gm.OpenBonusPanel, () => bonusPanel.SetActive(true), gm.FBLog_Click_Bonus);
        var bonusButton = Add<BonusButton>(bonus.gameObject);
        bonusButton.image = Add<Image>(bonus.gameObject);
        bonusButton.maxTime = 10;
        bonusButton.scaleRate = new Vector3(0.05f, 0.05f);
        bonusButton.speed = 5;
        // The bonus button starts hidden; GM receives its object below as m_refBonus.
        bonus.gameObject.SetActive(false);
        var bonusMoney = Label("BonusMoney", bonusPanel.transform);
        Btn("BonusCollect", bonusPanel.transform, () => gm.GetBonusMoney(1), () => bonusPanel.SetActive(false), () => gm.FBLog_Click_Collect("Bonus"));
        AdButton("BonusCollect2", bonusPanel.transform, () => gm.GetBonusMoney(2), () => bonusPanel.SetActive(false), () => gm.FBLog_Click_Collect2("Bonus"));

        var rarePanel = Panel("RarePanel");
        var rareMoney = Label("RareMoney", rarePanel.transform);
        Btn("RareCollect", rarePanel.transform, () => gm.GetRareMoney(1), () => rarePanel.SetActive(false), () => gm.FBLog_Click_Collect("Rare"));
        // The rare ad pays a multiplier of 3, where the other ad collects pay 2.
        AdButton("RareCollect3", rarePanel.transform, () => gm.GetRareMoney(3), () => rarePanel.SetActive(false), () => gm.FBLog_Click_Collect2("Rare"));

        var awayPanel = Panel("AwayPanel");
        var awayMoney = Label("AwayMoney", awayPanel.transform);
        Btn("AwayCollect", awayPanel.transform, () => gm.GetAwayMoney(1), () => awayPanel.SetActive(false), () => gm.FBLog_Click_Collect("Away"));
        AdButton("AwayCollect2", awayPanel.transform, () => gm.GetAwayMoney(2), () => awayPanel.SetActive(false), () => gm.FBLog_Click_Collect2("Away"));

        var share = Make("ShareSDKManager", root.transform);
        var shareSdk = Add<ShareSDK>(share);
        var shareManager = Add<ShareSDKManager>(share);
        var shareSkinPanel = Panel("ShareSkinPanel");
        var shareSkinMoney = Label("ShareSkinMoney", shareSkinPanel.transform);
        var shareWheel = Add<Image>(Make("ShareWheel", shareSkinPanel.transform));
        Btn("ShareSkin", shareSkinPanel.transform, shareManager.ShareWheelSkin, gm.FBLog_Click_ShareButton);
        Btn("Share", ui, gm.UpdateShareMoney, shareManager.ShareMoney);
        Btn("ShareBoost", ui, shareManager.ShareBoost);
        Btn("ShareTapping", ui, shareManager.ShareTappingTheWheels);
        // A successful share pays the share money once and closes the skin panel.
        shareManager.shareSucceed.AddListener(() => gm.GetShareMoney(1));
        shareManager.shareSucceed.AddListener(() => shareSkinPanel.SetActive(false));

        var skinPanel = Panel("SkinPanel");
        var skinList = Make("SkinList", skinPanel.transform);
        Add<ToggleGroup>(skinList);
        Btn("Skins", ui, () => skinPanel.SetActive(true));

        var purchaser = Add<Purchaser>(Make("Purchaser", root.transform));
        var removeAds = Btn("RemoveAds", ui, purchaser.BuyRemoveAds);
        removeAds.interactable = false;
        // Purchaser gets the button and the price label under it, both set before the root is
        // activated.
        purchaser.removeAdsButton = removeAds;
        purchaser.removeText = Label("RemoveAdsPrice", removeAds.transform);
        Btn("Restore", ui, purchaser.RestorePurchases);

        Add<FacebookSetup>(Make("FacebookSetup", root.transform));
        Add<UmengSetup>(Make("UmengSetup", root.transform));
        Add<BuglySetup>(Make("BuglySetup", root.transform));

        // The world: blocks fall from between the ranges onto two gears whose teeth turn inwards,
        // in a box whose only way out is the gap between the gears, too narrow for all but the
        // smallest pieces; below it the chute, then the floor that pays for them.
        var gears = new[] { MakeGear("GearLeft", root.transform, -1.6f, -1), MakeGear("GearRight", root.transform, 1.6f, 1) };
        // Gear bodies are 2.7 wide at x = ±1.6, so their inner edges sit at ±0.25 and leave a gap
        // 0.5 wide; the walls at ±3.15, 0.4 thick, leave 5.9 inside and run from y = -1 to 9,
        // where the 6.7-wide lid closes the top. Of the square sizes 0.35, 0.6 and 1, only 0.35
        // fits the gap.
        foreach (var (name, x, y, width, height) in new[] { ("GearLeftBody", -1.6f, 0f, 2.7f, 2.7f), ("GearRightBody", 1.6f, 0f, 2.7f, 2.7f),
            ("WallLeft", -3.15f, 4f, 0.4f, 10f), ("WallRight", 3.15f, 4f, 0.4f, 10f), ("Lid", 0f, 9f, 6.7f, 0.4f) })
            Add<BoxCollider2D>(Make(name, root.transform, x, y)).size = new Vector2(width, height);
        var zone = Make("SpeedDown", root.transform, 0, 1.4f);
        var speedDown = Add<SpeedDown>(zone);
        speedDown.spriteMask = Add<SpriteMask>(zone);
        // The trigger is 1.6 by 1.2 around (0, 1.4), covering x from -0.8 to 0.8 and y from 0.8 to
        // 2.0, over the upper end of the gap.
        Trigger(zone, 1.6f, 1.2f);
        speedDown.slowDownValue = 0.05f;
        speedDown.upSpeed = 0.5f;
        speedDown.downSpeed = 0.5f;
        speedDown.interval = 0.5f;
        var floor = Make("Floor", root.transform, 0, -8);
        Add<RecycleSquare>(floor).money = 1;
        // The floor trigger is 40 wide at y = -8, far wider than the 6.7-wide box above it.
        Trigger(floor, 40, 1);
        var chute = Make("Chute", root.transform, 0, -3);
        chute.tag = AppConst.k_tagDownHelper;
        // The chute is 0.5 wide, as wide as the gap between the gear bodies, spans y from -3 - 1
        // to -3 + 1, and carries AppConst.k_tagDownHelper as its tag.
        Trigger(chute, 0.5f, 2);

        var skins = new GM.GearConfig[9];
        for (int i = 0; i != skins.Length; i++)
            skins[i] = new GM.GearConfig { sprite = new Sprite { name = "Gear" + (i + 1) }, toothColor = new Color(1 - i / 9f, 0.5f, i / 9f) };
        // Pairs of field name and value; the Label and Add calls inside the list create their
        // objects while the argument array is built, all still under the inactive root.
        Fields(gm,
            "gearCongif", skins, "spawnTime", 2f, "interval", 10f, "squareMaxCount", 90,
            "lRange", Make("LeftRange", root.transform, -1.2f, 6).transform,
            "rRange", Make("RightRange", root.transform, 1.2f, 6).transform,
            "speedUPMaxTime", 10f, "speedUPMask", Add<SpriteMask>(Make("SpeedUpMask", root.transform)),
            "bonusMinTime", 60f, "bonusMaxTime", 120f, "bonusTime", 60L,
            "rareMinTime", 90f, "rareMaxTime", 180f, "rareTime", 120L, "shareBonusTime", 60L,
            "forceCurve4Square", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)), "maxForce", 3f, "minForce", 1f,
            "levelUpBonusTime", 60L, "maxAwayTime", 7200L, "minAwayTime", 3L, "moneyRateOnAway", 2UL,
            "m_refMoneyText", money, "m_refMoneyShortText", moneyShort, "m_refGears", gears,
            "m_refGearSpeedMoneyText", Label("SpeedPrice", ui), "m_refGearSpeedText", Label("SpeedValue", ui),
            "m_refGravityMoneyText", Label("GravityPrice", ui), "m_refGravityText", Label("GravityValue", ui),
            "m_refPowerMoneyText", Label("PowerPrice", ui), "m_refPowerText", Label("PowerValue", ui),
            "m_refToothMoneyText", Label("ToothPrice", ui), "m_refToothText", Label("ToothValue", ui),
            "m_refToothSizeMoneyText", Label("ToothSizePrice", ui), "m_refToothSizeText", Label("ToothSizeValue", ui),
            "m_refMarketingMoneyText", Label("MarketingPrice", ui), "m_refMarketingText", Label("MarketingValue", ui),
            "m_refSpeedUpButton", speedUp, "m_refGravityUpButton", gravityUp, "m_refPowerUpButton", powerUp,
            "m_refToothUpButton", toothUp, "m_refToothSizeUpButton", toothSizeUp, "m_refMarketingUpButton", marketingUp,
            "m_refBoosterButton", boosterButtons, "m_refBoosterImage", boosterImages, "m_refBoosterRemainingTimeText", boosterTimes,
            "m_refBoosterHintText", boosterHintText, "m_refLevelSilder", slider, "m_levelText", levelText,
            "m_refGearlevelParent", skinList.transform, "m_refGearSkinPlane", skinPanel, "m_refLevelUpButton", levelUp,
            "m_refEarendPlane", awayPanel, "m_refEarendText", awayMoney, "m_refBonus", bonus.gameObject,
            "m_refBonusMoneyText", bonusMoney, "m_speedDown", speedDown,
            "m_refRareMoneyText", rareMoney, "m_refRarePanel", rarePanel,
            "m_refShareSkinMoneyText", shareSkinMoney, "m_refShareWheelImage", shareWheel, "m_refShareSkinPanel", shareSkinPanel,
            "m_refLevelUpMoneyBonusText", levelUpMoney, "m_reflevelUpPanel", levelUpPanel,
            "m_refRemoveAdsButton", removeAds, "m_removeAdsGO", removeAds.gameObject);

        root.SetActive(true);
        return gm;
    }

    /// <summary>
    /// direction is -1 for the left gear and 1 for the right; the body is kinematic, so physics
    /// forces do not move it, and the child Teeth is handed to the private m_toothParent.
    /// </summary>
    static Gear MakeGear(string name, Transform parent, float x, float direction)
    {
        var go = Make(name, parent, x, 0);
        var gear = Add<Gear>(go);
        gear.direction = direction;
        Add<SpriteRenderer>(go);
        Add<Rigidbody2D>(go).isKinematic = true;
        Fields(gear, "m_toothParent", Make("Teeth", go.transform).transform);
        return gear;
    }

    static void RegisterPrefabs(Transform holder)
    {
        float[] sizes = { 0.35f, 0.6f, 1f };
        // Each lambda captures the loop variable level, which works because Prefab calls build at
        // once; run later, every lambda would see level 3.
        for (int level = 0; level != 3; level++)
            Prefab("Square" + level, holder, go => MakeSquare(go, level, sizes[level]));
        Prefab("RareSquare", holder, go =>
        {
            // A rare square is a level-2 block of size 1, like Square2, plus the rare flag, an
            // animation and a Button whose click calls OnClickRareSquare.
            var square = MakeSquare(go, 2, 1);
            square.isRare = true;
            Add<RareAnimation>(go);
            Add<Button>(go).onClick.AddListener(square.OnClickRareSquare);
        });
        Prefab("Tooth", holder, go =>
        {
            var body = Make("ToothBody", go.transform, 0, 1.4f);
            body.tag = AppConst.k_tagTooths;
            body.transform.localScale = new Vector3(0.3f, 0.6f, 1);
            Add<Tooth>(body);
            Add<SpriteRenderer>(body);
            Trigger(body, 1, 1);
        });
        string[] sparks = { "Spark1", "Spark2", "RareSpark" };
        for (int level = 1; level <= 3; level++)
            Prefab(sparks[level - 1], holder, go =>
            {
                Add<ParticleSystem>(go);
                var spark = Add<Spark>(go);
                spark.level = level;
                spark.lifetime = 0.5f;
            });
        Prefab("Boom", holder, go =>
        {
            Add<Boom>(go).force = 100;
            Trigger(go, 4, 4);
        });
        Prefab("GearToggle", holder, go =>
        {
            Add<Toggle>(go);
            Add<Image>(Make("Background", go.transform));
            Label("Label", go.transform);
            Add<Image>(Make("Skin", go.transform));
        });
        // English maps to the font named Latin and Chinese to CJK; no other language has an entry.
        Prefab("SimpleLocalization", holder, go => Add<SimpleLocalization>(go).fontList = new List<SimpleLocalization.FontInfo>
        {
            new SimpleLocalization.FontInfo { font = new Font { name = "Latin" }, Language = SystemLanguage.English },
            new SimpleLocalization.FontInfo { font = new Font { name = "CJK" }, Language = SystemLanguage.Chinese },
        });
    }

    static Square MakeSquare(GameObject go, int level, float size)
    {
        go.tag = AppConst.k_tagSquare;
        var square = Add<Square>(go);
        square.level = level;
        // Both spacings are a quarter of the side: 0.0875, 0.15 and 0.25 for sizes 0.35, 0.6 and
        // 1.
        square.hspace = square.vspace = size / 4;
        square.force = 100;
        Add<SpriteRenderer>(go);
        Add<BoxCollider2D>(go).size = new Vector2(size, size);
        Add<Rigidbody2D>(go).gravityScale = 0.5f;
        Add<DownHelper>(go);
        return square;
    }

    static void Prefab(string name, Transform holder, Action<GameObject> build)
    {
        var go = Make(name, holder);
        build(go);
        // Registering a name again replaces the earlier prefab, as Register writes through the
        // dictionary's indexer.
        Resources.Register(name, go);
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // Passing false to SetParent keeps the local values, and the position below is local, so x
        // and y are relative to the parent; with no parent the object stays at the top level.
        if (parent) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    static void Trigger(GameObject go, float width, float height)
    {
        var box = Add<BoxCollider2D>(go);
        box.isTrigger = true;
        box.size = new Vector2(width, height);
    }

    static Text Label(string name, Transform parent) => Add<Text>(Make(name, parent));

    static Button Btn(string name, Transform parent, params UnityAction[] calls)
    {
        var button = Add<Button>(Make(name, parent));
        foreach (var call in calls) button.onClick.AddListener(call);
        return button;
    }

    /// <summary>
    /// Every component made by this class passes through Serialized before any caller sets its
    /// fields.
    /// </summary>
    static T Add<T>(GameObject go) where T : Component => Serialized(go.AddComponent<T>());

    /// <summary>
    /// As Unity's serialization does, gives every serialized string, list, array, event and
    /// serializable class that is still null an empty one.
    /// </summary>
    static T Serialized<T>(T target)
    {
        // Walks from the runtime type up to, but not into, MonoBehaviour or object; with
        // DeclaredOnly each class gives only its own fields, so none is visited twice.
        for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type type = f.FieldType;
                // Only public or [SerializeField] fields count, and one that already holds a
                // value, such as one set by a field initialiser, is left alone.
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(target) != null) continue;
                // Strings become empty and arrays zero-length; lists, events and [Serializable]
                // classes are created and filled by a recursive call, while Unity objects and
                // delegates stay null.
                if (type == typeof(string)) f.SetValue(target, "");
                else if (type.IsArray) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                    && (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) || typeof(UnityEventBase).IsAssignableFrom(type)
                        || type.IsDefined(typeof(SerializableAttribute), false)))
                    f.SetValue(target, Serialized(Activator.CreateInstance(type)));
            }
        // Returning the target lets Add and AdButton use the call inline.
        return target;
    }

    /// <summary>Sets fields by name, private ones too, as the scene file does.</summary>
    static void Fields(object target, params object[] namesAndValues)
    {
        // Arguments come in name, value pairs; a name that matches no field makes GetField return
        // null and the SetValue call throw, and private fields of base classes are not found by
        // this lookup.
        for (int i = 0; i < namesAndValues.Length; i += 2)
            target.GetType().GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(target, namesAndValues[i + 1]);
    }
}
