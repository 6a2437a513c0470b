// The rules that the jobs rest on, related cases together.
using System.Linq;
using System.Reflection;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Play;

public class RuleTests
{
    [Fact]
    public void MoneyFormatsPutCommasEveryThreeDigitsAndShortenToOneDecimal()
    {
        GM gm = Fresh();
        // Commas are counted from the right, so 12345678901 becomes 12,345,678,901, always after
        // "$ ".
        Assert.Equal(new[] { "$ 999", "$ 1,000", "$ 123,456", "$ 1,234,567", "$ 12,345,678,901" },
            new ulong[] { 999, 1000, 123456, 1234567, 12345678901 }.Select(gm.GetMoneyString));
        // GetMoneyStringShort is not public, so reflection calls it. It cuts rather than rounds:
        // 8484 gives 8.4k, not 8.5k, and a whole value drops its decimal, so 1000 gives 1k.
        MethodInfo shortForm = typeof(GM).GetMethod("GetMoneyStringShort", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.Equal(new[] { "999", "1k", "8.4k", "1.2m", "1.5b", "2.5t" },
            new ulong[] { 999, 1000, 8484, 1234567, 1500000000, 2500000000000 }.Select(m => (string)shortForm.Invoke(gm, new object[] { m })));
    }

    [Fact]
    public void EarningsAwayCountAtLeastSixABucketAndPayAtLeastAHundred()
    {
        GM gm = Fresh();
        // Buckets holding 0, 600 and 300 with an argument of 100 give 3020. With every bucket at
        // zero the result is 100 for an argument of 100 and 600 for one of 1000.
        gm.earned = new ulong[] { 0, 600, 300 };
        Assert.Equal(3020UL, gm.GetEarnedWhileYouWereAway(100));
        gm.earned = new ulong[] { 0, 0, 0 };
        Assert.Equal(100UL, gm.GetEarnedWhileYouWereAway(100));
        Assert.Equal(600UL, gm.GetEarnedWhileYouWereAway(1000));
    }

    [Fact]
    public void TheLastRowOfATableShowsMaxAndDisablesItsButton()
    {
        // Speed level 19 and marketing level 9 are the last rows, so they show MAX and their top
        // values, 48 and 10. Gravity, at its default, stays buyable with this much money.
        Fresh(("SpeedLevel", 19), ("MarketingLevel", 9), ("Money", "100000000"));
        Assert.Equal(("MAX", "48", "MAX", "10"), (Label("SpeedPrice"), Label("SpeedValue"), Label("MarketingPrice"), Label("MarketingValue")));
        Assert.False(Usable("SpeedUp"));
        Assert.False(Usable("MarketingUp"));
        Assert.True(Usable("GravityUp"));
    }

    [Fact]
    public void MoreTeethWaitForTheirLevel()
    {
        // With one tooth bought, a stored Level of 3 shows the "Lv5" requirement instead of a
        // price and disables the button. A stored Level of 4 shows the price 660.
        Fresh(("ToothLevel", 1), ("Level", 3), ("Money", "100000"));
        Assert.Equal("Lv5", Label("ToothPrice"));
        Assert.False(Usable("ToothUp"));
        Fresh(("ToothLevel", 1), ("Level", 4), ("Money", "100000"));
        Assert.Equal("660", Label("ToothPrice"));
        Assert.True(Usable("ToothUp"));
        Click("ToothUp");
        // Buying the tooth shows 6, adds a sixth tooth to the left gear, and moves the next
        // requirement to Lv10.
        Assert.Equal(("6", "Lv10"), (Label("ToothValue"), Label("ToothPrice")));
        Assert.Equal(6, Find("GearLeft").GetComponent<Gear>().tooths.Count);
    }

    [Fact]
    public void ASecondBoosterReplacesTheFirstAndExpiresAfterItsTime()
    {
        GM gm = Fresh();
        Wait(0.1f);
        // Booster3 replaces Booster2. Booster2 becomes usable again with no timer, and 0.2 seconds
        // later the hint reads x3 and the timer 2 : 59.
        Click("Booster2");
        Wait(0.1f);
        Click("Booster3");
        Wait(0.1f);
        Assert.True(Usable("Booster2") && Shown("Booster2Image") && !Shown("Booster2Time"));
        Assert.False(Usable("Booster3") || Shown("Booster3Image"));
        Assert.Equal(("x3", "2 : 59"), (Label("BoosterHintText"), Label("Booster3Time")));
        // The booster lasts 180 seconds: it is still 3 just before that and back to 1 one second
        // later, with its button, image and hint restored.
        Wait(179);
        Assert.Equal(3, gm.booster);
        Wait(1);
        Assert.Equal(1, gm.booster);
        Assert.True(Usable("Booster3") && Shown("Booster3Image"));
        Assert.False(Shown("BoosterHint") || Shown("Booster3Time"));
    }

    [Fact]
    public void TheSlowDownStopsAtAFifthAndWearsOff()
    {
        GM gm = Fresh();
        var zone = Object.FindObjectOfType<SpeedDown>();
        // The zone is moved to (20, 20) so that real blocks stay out of it. A hundred copies of
        // one collider then stand in for a jam, and a downSpeed of 100 reaches the floor fast.
        zone.transform.position = new Vector3(20, 20);
        Wait(0.1f);
        zone.tooth = 1;
        zone.squareList.AddRange(Enumerable.Repeat(Object.FindObjectOfType<Square>().m_boxCollider, 100));
        zone.downSpeed = 100;
        while (zone.current == 1) EnginePlayer.Frame();
        // current stops at 0.2, where GetCurrentSpeedUP reports 0.76. Once the list is cleared it
        // recovers to between 0.65 and 0.75 after a second and to 1 after two, with the mask's
        // alpha cutoff back at 0.
        Assert.Equal(0.2f, zone.current);
        Assert.Equal(0.76f, gm.GetCurrentSpeedUP(), 3);
        zone.squareList.Clear();
        Wait(1);
        Assert.InRange(zone.current, 0.65f, 0.75f);
        Wait(1);
        Assert.Equal(1, gm.GetCurrentSpeedUP(), 2);
        Assert.Equal(0, zone.spriteMask.alphaCutoff);
    }

    [Fact]
    public void AnAdThatIsLoadingAgainIsNotPlayed()
    {
        GM gm = Fresh();
        Wait(0.1f);
        // Starting a load of Booster2's ad first makes the click play nothing, so the booster
        // stays 1 and the button stays usable.
        Object.FindObjectOfType<ADVUNGLE>().LoadAdByName("Booster2");
        Click("Booster2");
        Wait(1);
        Assert.Equal(1, gm.booster);
        Assert.True(Usable("Booster2"));
    }

    [Fact]
    public void APaidRemoveAdsPurchaseRemovesTheButtonAndIsSaved()
    {
        GM gm = Fresh();
        // PayForTests lets the purchase that follows the click succeed.
        UnityPurchasing.PayForTests();
        Wait(0.1f);
        Click("RemoveAds");
        Wait(0.1f);
        Assert.Null(Find("RemoveAds"));
        Assert.True(gm.NoAds());
        Assert.Equal(1, PlayerPrefs.GetInt("remove_ad"));
    }

    [Fact]
    public void AFailedOrCancelledShareInvokesShareFaildAndPaysNothing()
    {
        GM gm = Fresh();
        var sdk = Object.FindObjectOfType<ShareSDK>();
        var manager = Object.FindObjectOfType<ShareSDKManager>();
        int failed = 0;
        manager.shareFaild.AddListener(() => failed++);
        Wait(0.1f);
        // Fail and Cancel both leave the money unchanged even though shareMoney is positive, and
        // each fires shareFaild once, hence the count of 2.
        foreach (var result in new[] { ResponseState.Fail, ResponseState.Cancel })
        {
            sdk.result = result;
            ulong money = gm.CurrentMoney;
            Click("Share");
            Wait(0.1f);
            Assert.True(gm.shareMoney > 0);
            Assert.Equal(money, gm.CurrentMoney);
        }
        Assert.Equal(2, failed);
    }

    [Fact]
    public void ASquareSplitsIntoThreeSmallerOnesOnceItsHitPointsAreGone()
    {
        GM gm = Fresh(("Level", 5));
        // At level 5 a square from squarePool2 has 4 hit points. Crush returns false while any
        // remain and true when the last goes, which deactivates the square and fills t_pieces with
        // Square1 pieces. The first piece sits at (0.25, 5.75), from a square at (0, 6) turned 90
        // degrees.
        Square square = gm.squarePool2.Allocate(new Vector3(0, 6), Quaternion.Euler(0, 0, 90)).GetComponent<Square>();
        Assert.Equal(4, square.hp);
        Assert.False(square.Crush(3));
        Assert.True(square.Crush(1));
        Assert.False(square.gameObject.activeSelf);
        Assert.All(Square.t_pieces, piece => Assert.Equal("Square1", piece.name));
        Vector3 first = Square.t_pieces[0].transform.position;
        Assert.Equal((0.25f, 5.75f), ((float)System.Math.Round(first.x, 3), (float)System.Math.Round(first.y, 3)));
        Square piece0 = gm.squarePool.Allocate().GetComponent<Square>();
        Assert.False(piece0.Crush(10));
        Assert.True(piece0.gameObject.activeSelf);
    }

    [Fact]
    public void TheShareSkinPanelOpensOnlyBelowLevelNine()
    {
        // At level 8 the panel opens showing the Gear9 sprite, and at level 9 it stays closed.
        GM gm = Fresh(("Level", 8));
        gm.TryShareSkin();
        Assert.True(Shown("ShareSkinPanel"));
        Assert.Equal("Gear9", Find("ShareWheel").GetComponent<UnityEngine.UI.Image>().sprite.name);
        gm = Fresh(("Level", 9));
        gm.TryShareSkin();
        Assert.False(Shown("ShareSkinPanel"));
    }
}
