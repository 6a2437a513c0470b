// One test a job of ../shared/JOBS.md (the pools are in PoolTests), played through the example's scene.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Play;

/// <summary>
/// Each test starts with Fresh, which returns the GM and may take key-value pairs such as ("Money",
/// "150"). It then drives the scene with Wait, Until and Click, and asserts on labels, GM fields
/// and the log text that Log captures.
/// </summary>
public class JobTests
{
    [Fact]
    public void StartShowsTablesMoneyLevelSkinsAndThreeFallingBlocks()
    {
        Fresh();
        Wait(0.1f);
        // These are the starting table values: speed costs 100 and gives 10, and marketing costs
        // 500 and gives 1. Later tests depend on these numbers.
        Assert.Equal(("100", "10", "500", "1"), (Label("SpeedPrice"), Label("SpeedValue"), Label("MarketingPrice"), Label("MarketingValue")));
        Assert.Equal("$ 0", Label("Money"));
        Assert.Equal("Level 1", Label("Level"));
        // Nine skin toggles exist, and only the first is usable at level 1.
        Assert.Equal(new[] { true, false, false, false, false, false, false, false, false }, Skins().Select(t => t.interactable));
        Assert.Equal(3, Blocks("Square2"));
        // A negative y velocity means the first block is already falling.
        Assert.True(Object.FindObjectOfType<Square>().m_rigidbody.velocity.y < 0);
    }

    [Fact]
    public void GearsCrushBlocksIntoPieces()
    {
        Fresh();
        Quaternion before = Find("GearLeft").transform.rotation;
        // Crushing is checked stage by stage: Square2 blocks must turn into Square1 and then into
        // Square0, each within 10 seconds.
        Assert.True(Until(() => Blocks("Square1") > 0, 10));
        Assert.True(Until(() => Blocks("Square0") > 0, 10));
        Assert.NotEqual(before, Find("GearLeft").transform.rotation);
        Spark spark = Object.FindObjectOfType<Spark>();
        // The spark goes inactive within 0.6 seconds.
        Assert.True(Until(() => !spark.gameObject.activeSelf, 0.6f));
    }

    [Fact]
    public void BlocksReachingTheBottomPayAndMoreBlocksFall()
    {
        GM gm = Fresh();
        Wait(30);
        // Thirty seconds of falling blocks must earn more than 50, and the Money label must match
        // the exact value.
        Assert.True(gm.CurrentMoney > 50);
        Assert.Equal("$ " + gm.CurrentMoney, Label("Money"));
        Assert.True(Blocks("Square2") + Blocks("Square1") + Blocks("Square0") > 9);
    }

    [Fact]
    public void UpgradesCostTheirPriceAndShowTheNextStep()
    {
        GM gm = Fresh(("Money", "150"));
        Assert.False(Usable("MarketingUp"));
        // Click returns "clicked <name>" for a usable button and "<name> is not usable now"
        // otherwise.
        string log = Log(() => Assert.Equal("clicked SpeedUp", Click("SpeedUp")));
        // Starting at 150 and paying the speed price of 100 leaves 50.
        Assert.Equal(50UL, gm.CurrentMoney);
        Assert.Equal(("160", "12"), (Label("SpeedPrice"), Label("SpeedValue")));
        // gearSpeed is the speed value times 6, so the new value 12 gives 72.
        Assert.Equal(12 * 6, gm.gearSpeed);
        // The remaining 50 is below the next price of 160, and the marketing price of 500 was
        // never affordable.
        Assert.False(Usable("SpeedUp"));
        Assert.Contains("[Umeng] Event Click_Speed 1", log);
        Assert.Equal("MarketingUp is not usable now", Click("MarketingUp"));
    }

    [Fact]
    public void LevelUpPaysItsRewardAndUnlocksTheNextSkin()
    {
        GM gm = Fresh();
        Assert.False(Usable("LevelUp"));
        // Level up becomes usable only after up to 32 seconds of earning.
        Assert.True(Until(() => Usable("LevelUp"), 32));
        Click("LevelUp");
        Assert.True(Shown("LevelUpPanel"));
        Collect(gm, "LevelUpMoney", "LevelUpCollect");
        Assert.Equal("Level 2", Label("Level"));
        Assert.False(Shown("LevelUpPanel"));
        Assert.True(Skins()[1].interactable);
        Assert.True(Shown("ShareSkinPanel"));
        Assert.False(Usable("LevelUp"));
    }

    [Fact]
    public void AChosenSkinDressesTheGearsAndIsKeptAfterARestart()
    {
        Fresh(("Level", 2));
        Click("Skins");
        Assert.Contains("Chose_Skin 2", Log(() => Click("GearToggle(Clone)", 3)));
        Gear gear = Find("GearLeft").GetComponent<Gear>();
        Assert.Equal("Gear3", gear.GetComponent<SpriteRenderer>().sprite.name);
        // The expected tooth colour is (1 - 2/9, 0.5, 2/9), about (0.778, 0.5, 0.222), which
        // matches the reported skin 2.
        Assert.Equal(new Color(1 - 2 / 9f, 0.5f, 2 / 9f), gear.tooths[0].GetComponent<SpriteRenderer>().color);
        Assert.False(Shown("SkinPanel"));
        // The chosen sprite must still be Gear3 after Restart.
        Restart();
        Assert.Equal("Gear3", Find("GearLeft").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void BoostersMultiplyEarningsForTheirTime()
    {
        GM gm = Fresh();
        Wait(0.1f);
        Click("Booster2");
        Wait(0.1f);
        Assert.Equal("x2", Label("BoosterHintText"));
        // After about 0.1 s of the booster, its 60-second timer shows 0 : 59.
        Assert.Equal("0 : 59", Label("Booster2Time"));
        Assert.False(Usable("Booster2"));
        ulong money = gm.CurrentMoney;
        gm.GetMoney(1);
        // Under x2, GetMoney(1) adds 2.
        Assert.Equal(money + 2, gm.CurrentMoney);
        Wait(60);
        Assert.True(Usable("Booster2"));
        Assert.False(Shown("BoosterHint"));
    }

    [Fact]
    public void TappingSpeedsTheGearsUpWhileTheTimerLasts()
    {
        GM gm = Fresh();
        Assert.Equal(1, gm.GetCurrentSpeedUP());
        Assert.Contains("Click_DoubleSpeed", Log(() => Click("Tap")));
        Assert.Equal(2, gm.GetCurrentSpeedUP());
        Transform gear = Find("GearRight").transform;
        float angle = gear.localEulerAngles.z;
        Wait(0.5f);
        // At a speed-up of 2, half a second turns the gear by gearSpeed × 2 × 0.5 = gearSpeed
        // degrees. Adding 360 and taking % 360 keeps the difference positive when the angle wraps
        // past 0.
        Assert.InRange((gear.localEulerAngles.z - angle + 360) % 360, gm.gearSpeed - 1, gm.gearSpeed + 1);
        Wait(2);
        // After two more seconds the tap speed-up is back to 1.
        Assert.Equal(1, gm.GetCurrentSpeedUP());
    }

    [Fact]
    public void TheBonusIsShownPaidAndHidesWhenItsTimeRunsOut()
    {
        GM gm = Fresh();
        Vector3 size = Find("Bonus").transform.localScale;
        Assert.True(Until(() => Shown("Bonus"), 121));
        Wait(0.3f); // hidden mid-swing, it comes back at its own size
        Click("Bonus");
        Assert.True(Shown("BonusPanel"));
        Assert.False(Shown("Bonus"));
        Collect(gm, "BonusMoney", "BonusCollect");
        Assert.False(Shown("BonusPanel"));
        Assert.True(Until(() => Shown("Bonus"), 121));
        Wait(0.1f);
        // The shown bonus swings its x scale as base + 0.05 × sin(5t). It is compared to 5 decimal
        // places, so it must restart from the base size saved before the first showing.
        Assert.Equal(size.x + 0.05f * Mathf.Sin(Time.time * 5), Find("Bonus").transform.localScale.x, 5);
        Wait(10.1f);
        // Left unclicked, the bonus hides after 10 seconds.
        Assert.False(Shown("Bonus"));
    }

    [Fact]
    public void ARareBlockPaysWhenClickedAndBlowsUpWhenCrushed()
    {
        GM gm = Fresh();
        // A rare block that a tooth bursts pushes none of the pieces of an earlier split.
        Square block = gm.squarePool2.Allocate(new Vector3(20, 20), Quaternion.identity).GetComponent<Square>();
        block.Crush(block.hp);
        Square[] pieces = Square.t_pieces.ToArray();
        // The rare block is placed at the highest tooth and given hp 1, so it bursts within 0.1 s.
        Square rare = gm.squareRarePool.Allocate(Object.FindObjectsOfType<Tooth>().OrderBy(t => t.transform.position.y).Last().transform.position, Quaternion.identity).GetComponent<Square>();
        rare.hp = 1;
        Wait(0.1f);
        Assert.False(rare.gameObject.activeSelf);
        // The pieces saved from the earlier split must keep an x velocity of 0 through the rare
        // block's burst.
        Assert.All(pieces, piece => Assert.Equal(0, piece.m_rigidbody.velocity.x));
        Assert.True(Until(() => Blocks("RareSquare") == 1, 181));
        Assert.Contains("Click_Special", Log(() => Click("RareSquare")));
        Assert.Equal(0, Blocks("RareSquare"));
        Collect(gm, "RareMoney", "RareCollect");
        Assert.True(Until(() => Blocks("RareSquare") == 1, 181));
        // A spark of level 3 marks a rare block crushed by the gears. After that, no rare block is
        // left to click.
        Assert.True(Until(() => Object.FindObjectsOfType<Spark>().Any(s => s.level == 3), 20));
        Assert.Equal(0, Blocks("RareSquare"));
    }

    [Fact]
    public void TimeAwayIsPaidOnReturn()
    {
        GM gm = Fresh();
        Wait(30);
        // A minAwayTime of -1 lets an absence of any length count.
        gm.minAwayTime = -1;
        EnginePlayer.Focus(false);
        // Losing focus already stores the money under the key "Money".
        Assert.Equal(gm.CurrentMoney.ToString(), PlayerPrefs.GetString("Money"));
        EnginePlayer.Focus(true);
        Assert.True(Shown("AwayPanel"));
        // Collect returns the paid amount, expected here to be 100 / 2 = 50.
        Assert.Equal(100UL / 2, Collect(gm, "AwayMoney", "AwayCollect"));
        Assert.False(Shown("AwayPanel"));
    }

    [Fact]
    public void ProgressIsBackAfterARestart()
    {
        GM gm = Fresh(("Money", "100000"));
        Click("SpeedUp");
        Click("MarketingUp");
        Wait(31);
        Click("LevelUp");
        Click("LevelUpCollect");
        // Without PayForTests the stub store declines, so the ad removal would not be bought.
        UnityPurchasing.PayForTests();
        Click("RemoveAds");
        Wait(0.1f);
        ulong[] earned = gm.earned.ToArray();
        ulong money = gm.CurrentMoney;
        gm = Restart();
        Wait(0.1f);
        Assert.Equal(("Level 2", "12", "2"), (Label("Level"), Label("SpeedValue"), Label("MarketingValue")));
        Assert.Equal(money, gm.CurrentMoney);
        Assert.Equal(earned, gm.earned);
        // After the paid removal, the RemoveAds button is gone on restart.
        Assert.Null(Find("RemoveAds"));
        Assert.True(gm.NoAds());
    }

    [Fact]
    public void TheThirtySecondSaveKeepsProgressWithoutAQuit()
    {
        GM gm = Fresh(("Money", "1000"));
        Click("SpeedUp");
        // Waiting 31 seconds passes the thirty-second save. Unload and Start then reload without a
        // focus change.
        Wait(31);
        EnginePlayer.Unload();
        gm = Start();
        Assert.Equal("12", Label("SpeedValue"));
        // 1000 minus the speed price of 100 leaves at least 900.
        Assert.True(gm.CurrentMoney >= 900);
    }

    [Fact]
    public void ACrowdedZoneSlowsTheGearsUntilItClears()
    {
        GM gm = Fresh();
        var zone = Object.FindObjectOfType<SpeedDown>();
        // A crowded zone lowers current below 0.95 within 60 seconds, and the GM speed-up drops
        // below 1 with it.
        Assert.True(Until(() => zone.current < 0.95f, 60));
        Assert.True(gm.GetCurrentSpeedUP() < 1);
        // Moving the zone off to (20, 20) empties it, so current climbs back to at least 0.99
        // within a second.
        zone.transform.position = new Vector3(20, 20);
        Assert.True(Until(() => zone.current >= 0.99f, 1));
        Wait(0.1f);
        Assert.Equal(0, zone.spriteMask.alphaCutoff);
    }

    [Fact]
    public void TheChuteStraightensAFallingBlockAndLetsItGo()
    {
        Fresh();
        Square square = null;
        // A block with a trigger collider is one the chute holds. It must be centred at x 0 with
        // no sideways velocity and normal gravity.
        Assert.True(Until(() => (square = Object.FindObjectsOfType<Square>().FirstOrDefault(s => s.m_boxCollider.isTrigger)) != null, 60));
        Assert.Equal(0, square.transform.position.x);
        Assert.Equal(0, square.m_rigidbody.velocity.x);
        Assert.Equal(1, square.m_rigidbody.gravityScale);
        Assert.True(Until(() => square.transform.position.y < -4.2f, 5));
        // Once below y -4.2, the block has left the chute and its collider is solid again.
        Assert.False(square.m_boxCollider.isTrigger);
    }

    [Fact]
    public void TextsFollowTheDeviceLanguageAndLaterStartsReadTheCopiedFiles()
    {
        Fresh();
        Application.systemLanguage = SystemLanguage.Chinese;
        Wait(0.1f);
        Assert.Equal("等级 1", Label("Level"));
        Click("Skins");
        Assert.Equal("达到等级 2!", Skins()[1].GetComponentInChildren<UnityEngine.UI.Text>().text);
        string copy = Path.Combine(Application.persistentDataPath, "v1.0", "Localization", "Chinese.xml");
        // Editing the copied file under persistentDataPath changes the level label on the next
        // start, which shows the copy is read.
        File.WriteAllText(copy, File.ReadAllText(copy).Replace("等级<", "关卡<"));
        Restart();
        Assert.Equal("关卡 1", Label("Level"));
        Application.systemLanguage = SystemLanguage.French;
        Restart();
        // French falls back to the English text with the Latin font.
        Assert.Equal("Level 1", Label("Level"));
        Assert.Equal("Latin", Find("Level").GetComponent<UnityEngine.UI.Text>().font.name);
    }

    [Fact]
    public void EachAdButtonsRewardArrivesAfterItsAd()
    {
        Fresh();
        Wait(31);
        Click("LevelUp");
        Click("LevelUpCollect2");
        // The LevelUpCollect2 reward waits for its ad, so the level is still 1 straight after the
        // click and 2 after 0.1 s.
        Assert.Equal("Level 1", Label("Level"));
        Wait(0.1f);
        Assert.Equal("Level 2", Label("Level"));
        var ads = Object.FindObjectOfType<ADVUNGLE>();
        var placement = ads.m_placementList.Single(p => p.name == "LevelUpCollect2");
        Assert.True(Until(() => placement.adPlayable, 0.1f));
        int starts = 0;
        placement.adStartEvent.AddListener(() => starts++);
        ads.ShowRewardBasedVideo(placement.id);
        Wait(0.1f);
        // A second rewarded video, shown directly, raises the level to 3 and fires adStartEvent
        // once.
        Assert.Equal(("Level 3", 1), (Label("Level"), starts));
        Assert.Same(placement, ads.FindPlacement(placement.id));
        // An unknown placement id gives null and logs the failed lookup.
        Assert.Contains("Find ID:nothing Failed", Log(() => Assert.Null(ads.FindPlacement("nothing"))));
    }

    [Fact]
    public void TheRemoveAdsPriceIsShownAndAnUnpaidPurchaseFails()
    {
        GM gm = Fresh();
        Wait(0.1f);
        // The $0.99 price comes from the stub store, which gives every product that price.
        Assert.Equal("$0.99", Label("RemoveAdsPrice"));
        string log = Log(() => { Click("RemoveAds"); Wait(0.1f); });
        Assert.Contains("OnPurchaseFailed", log);
        Assert.True(Shown("RemoveAds"));
        Assert.False(gm.NoAds());
        // Restoring logs that it is not supported and changes nothing.
        Assert.Contains("RestorePurchases FAIL. Not supported", Log(() => Click("Restore")));
    }

    [Fact]
    public void ASuccessfulSharePaysAndTheScreenshotIsSaved()
    {
        GM gm = Fresh();
        Object.FindObjectOfType<cn.sharesdk.unity3d.ShareSDK>().platform = cn.sharesdk.unity3d.PlatformType.Twitter;
        // Shared at once, while the first start still copies the language files.
        Click("Share");
        Wait(0.1f);
        // The first share, made from 0 money, pays exactly shareMoney.
        Assert.Equal(gm.shareMoney, gm.CurrentMoney);
        Wait(20);
        // Old screenshots are deleted so that Single finds only the one the next share saves.
        foreach (string old in Directory.GetFiles("/sdcard/DCIM", "ScreenShot.jpg", SearchOption.AllDirectories)) File.Delete(old);
        ulong money = gm.CurrentMoney;
        string log = Log(() => { Click("Share"); Wait(0.1f); });
        Assert.True(gm.shareMoney > 0);
        // The upper bound allows up to 20 more earned by falling blocks during the 0.1 s wait.
        Assert.InRange(gm.CurrentMoney, money + gm.shareMoney, money + gm.shareMoney + 20);
        Assert.Contains("I have earned $ ", log);
        string shot = Directory.GetFiles("/sdcard/DCIM", "ScreenShot.jpg", SearchOption.AllDirectories).Single();
        // A JPEG file begins with the bytes FF D8.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(shot).Take(2));
        Assert.Contains("My gears are boosted!", Log(() => { Click("ShareBoost"); Wait(0.1f); }));
        Assert.Contains("Tap the wheels", Log(() => { Click("ShareTapping"); Wait(0.1f); }));
    }

    [Fact]
    public void SdksStartAndClicksAreReported()
    {
        // The Firebase answer comes on a later frame, and GM takes it on a worker thread.
        string log = Log(() => { Fresh(); Wait(0.1f); Assert.True(System.Threading.SpinWait.SpinUntil(() => GM.Instance.firebaseInitialized, 5000)); });
        foreach (string line in new[] { "[FB] Init", "[FB] ActivateApp", "[Umeng] Start", "[Umeng] StartLevel Open_Game", "[Bugly] InitWithAppId", "[Firebase] LogEvent Open_Game" })
            Assert.Contains(line, log);
        log = Log(() => Click("Tap"));
        Assert.Contains("[Umeng] Event Click_DoubleSpeed", log);
        Assert.Contains("[Firebase] LogEvent Click_DoubleSpeed", log);
        // The SDK overlay hiding the game sets timeScale to 0, and showing it again sets timeScale
        // back to 1.
        Facebook.Unity.FB.HideUnity(false);
        Assert.Equal(0, Time.timeScale);
        Facebook.Unity.FB.HideUnity(true);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void MoneyIsShownWithCommasAndInShortForm()
    {
        GM gm = Fresh(("Money", "1234567"));
        Wait(0.1f);
        Assert.Equal("$ 1,234,567", Label("Money"));
        // 1,234,567 is shown in short form with one decimal, as 1.2m.
        Assert.Equal("1.2m", Label("MoneyShort"));
    }
}
