/*
 * Drives the booted game through typed commands and stubbed platform answers to check the painting
 * component, bilinear texture scaling, in-app purchases, and the ad and server-message handlers.
 * Each test starts with Play.Boot, which gives it a fresh data folder and resets the static
 * fields, so tests do not share purchases or flags. Purchases are answered by sending InAppBought
 * messages through Play.Buy, and activity calls are read back from
 * UnityPlayer.currentActivity.calls. Every test ends by asserting that Host.errors is empty, so a
 * handler that logs an error fails the test even when the visible state looks right.
 */
using System;
using System.Linq;
using com.unity3d.player;
using ixbeZa;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServicesTests
{
    /// <summary>
    /// Path prefix of the store's product buttons; a product id is appended to reach one item, so
    /// the child names must equal the billing product ids.
    /// </summary>
    const string StoreItems = "Canvas/PopUps/PopUpStore/AnimationHolder/Body/ContentHolder/ContentBg/ScrollView/";
    const string CantBuyText = "Canvas/PopUps/PopUpCantBuy/AnimationHolder/Body/ContentHolder/TextBG/TextHeader";
    const string HouseBanner = "Canvas/ZenvirixBanner/AnimationHolder";

    /// <summary>
    /// Alpha 0 marks an unpainted canvas pixel; PaintedRun and the lock-area checks depend on that.
    /// </summary>
    static readonly Color32 Clear = new Color32(0, 0, 0, 0);
    static readonly Color32 Red = new Color32(255, 0, 0, 255);
    static readonly Color32 Green = new Color32(0, 255, 0, 255);
    static readonly Color32 Blue = new Color32(0, 0, 255, 255);

    /// <summary>
    /// Boots into a makeover and activates the drawing object; the optional setup runs before
    /// SetActive(true), so values the component reads when it first wakes, such as undoEnabled or
    /// customBrushes, are already in place; brush size, stroke connection and colour are set
    /// afterwards as shared defaults that each test may change.
    /// </summary>
    static MobilePaint ActivateCanvas(Action<MobilePaint> configureBeforeAwake = null)
    {
        Play.Boot();
        Play.ToMakeover();
        MobilePaint paint = GameScript.Instance.girlDraw.GetComponent<MobilePaint>();
        configureBeforeAwake?.Invoke(paint);
        GameScript.Instance.girlDraw.SetActive(true);
        paint.brushSize = 8;
        paint.connectBrushStokes = true;
        paint.paintColor = Red;
        return paint;
    }

    /// <summary>
    /// The texture's pixel array is row-major, so row y is the width-long slice starting at y *
    /// width; a new texture is read on each call, so the result reflects painting done since the
    /// last call.
    /// </summary>
    static Color32[] CanvasRow(MobilePaint paint, int y)
    {
        Texture2D canvas = paint.GetCanvasAsTexture();
        return canvas.GetPixels32().Skip(y * canvas.width).Take(canvas.width).ToArray();
    }

    /// <summary>
    /// The coordinates are added to both sides of the comparison so that a failure message names
    /// the pixel and not only the two colours.
    /// </summary>
    static void AssertPixel(Color32 expected, MobilePaint paint, int x, int y)
    {
        Assert.Equal(x + "," + y + " " + expected, x + "," + y + " " + CanvasRow(paint, y)[x]);
    }

    /// <summary>
    /// Allows a difference of one per colour channel, because interpolated values such as 85 or 170
    /// can round either way, while alpha must match exactly.
    /// </summary>
    static void AssertNear(Color32 expected, Color32 actual)
    {
        Assert.True(Math.Abs(expected.r - actual.r) <= 1 && Math.Abs(expected.g - actual.g) <= 1 && Math.Abs(expected.b - actual.b) <= 1 && expected.a == actual.a, expected + " != " + actual);
    }

    /// <summary>
    /// Finds the first and last painted pixels and asserts there is no transparent gap between
    /// them; a row with no paint fails at first &gt;= 0, because FindIndex returns -1 there.
    /// </summary>
    static Color32[] PaintedRun(Color32[] row)
    {
        int first = Array.FindIndex(row, c => c.a != 0);
        int last = Array.FindLastIndex(row, c => c.a != 0);
        Assert.True(first >= 0);
        Assert.All(row.Skip(first).Take(last - first + 1), c => Assert.NotEqual(0, c.a));
        return row.Skip(first).Take(last - first + 1).ToArray();
    }

    /// <summary>
    /// An item counts as owned only when both its Bought marker is shown and its button is
    /// disabled, so a half-applied purchase is caught.
    /// </summary>
    static bool Bought(string product)
    {
        GameObject item = Host.Find(StoreItems + product);
        // Host.Find is used because the store pop-up may be inactive, and GameObject.Find does not
        // return inactive objects.
        return item.transform.Find("Bought").gameObject.activeSelf && !item.GetComponent<Button>().interactable;
    }

    static string CantBuyMessage()
    {
        Assert.True(Host.Find("Canvas/PopUps/PopUpCantBuy").activeSelf);
        return Host.Find(CantBuyText).GetComponent<Text>().text;
    }

    /// <summary>
    /// The eye item that carries the special collection's price tag; its SpecialLocked text shows
    /// the price while it is locked.
    /// </summary>
    static ButtonsScript SpecialEyes()
    {
        return GameScript.Instance.actionModelsIcons[1].types[1].transform.GetChild(1).GetComponent<ButtonsScript>();
    }

    static FacebookNativeAd NativeAdOfSalon(int salon)
    {
        return GameScript.Instance.actionTypesIcons[salon].transform.Find("NativeAd").GetComponent<FacebookNativeAd>();
    }

    static void AssertAllUnlocked(bool[][] salon)
    {
        // Passes only if every item of every type in the salon is true, that is, unlocked.
        Assert.All(salon, type => Assert.All(type, Assert.True));
    }

    [Fact]
    public void PaintingBrushDrawsAConnectedFingerStrokeOntoTheCanvasTexture()
    {
        MobilePaint paint = ActivateCanvas();
        paint.drawMode = DrawMode.Default;

        // The stroke runs along y = 200 from x = 100 to x = 300; with connection on, points
        // sampled between the ends are joined, so x = 116 and x = 250 are painted.
        Play.Do("stroke 100 200 300 200");

        // The renderer's _MainTex is compared with the canvas, so the test checks that the paint
        // reaches the texture that is displayed, not only the internal buffer.
        Texture2D shown = (Texture2D)GameScript.Instance.girlDraw.GetComponent<Renderer>().material.GetTexture("_MainTex");
        Texture2D canvas = paint.GetCanvasAsTexture();
        Assert.Equal(shown.width, canvas.width);
        foreach (int x in new[] { 100, 116, 200, 250, 298 })
        {
            AssertPixel(Red, paint, x, 200);
            Assert.Equal(Red.ToString(), shown.GetPixels32()[200 * shown.width + x].ToString());
        }
        // 20 pixels off the line and 50 pixels past its end lie outside the 8-pixel brush, so both
        // stay transparent.
        AssertPixel(Clear, paint, 200, 220);
        AssertPixel(Clear, paint, 350, 200);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PaintingByMouseConnectsOnlyWhenAskedAndUndoesWithTheUKeyAndAfterClearing()
    {
        // Undo is switched on in the setup run before activation, because that is when the
        // component reads the setting.
        MobilePaint paint = ActivateCanvas(configured => configured.undoEnabled = true);
        paint.enableMouse = true;
        paint.enableTouch = false;
        paint.drawMode = DrawMode.Default;

        Play.Do("stroke 100 200 300 200");
        // The second stroke is made without connection, so only its sampled points are stamped: x
        // = 100 is red but x = 116, two brush widths along, stays clear.
        paint.connectBrushStokes = false;
        Play.Do("stroke 100 300 300 300");
        AssertPixel(Red, paint, 116, 200);
        AssertPixel(Red, paint, 100, 300);
        AssertPixel(Clear, paint, 116, 300);

        // The u key undoes only the last stroke, so the unconnected line goes and the first line
        // stays.
        Play.Do("key u");
        AssertPixel(Clear, paint, 100, 300);
        AssertPixel(Red, paint, 116, 200);

        // Clearing the image is itself undoable: DoUndo brings back the first line after
        // ClearImage removed it.
        paint.ClearImage();
        AssertPixel(Clear, paint, 116, 200);
        paint.DoUndo();
        AssertPixel(Red, paint, 116, 200);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void CustomBrushResizedThroughTextureScaleStampsItsBilinearColours()
    {
        // A 2x2 brush, red in the first column and blue in the second, is doubled to 4x4 before
        // activation; lock area and simple brush mode are set here too, because they are read when
        // the component wakes.
        MobilePaint paint = ActivateCanvas(configured =>
        {
            Texture2D brush = new Texture2D(2, 2);
            brush.SetPixels32(new[] { Red, Blue, Red, Blue });
            configured.customBrushes = new[] { brush };
            configured.brushSizeModifier = CustomBrushSizes.Twice;
            configured.useLockArea = true;
            configured.brushMode = BrushProperties.Simple;
        });
        paint.drawMode = DrawMode.CustomBrush;

        Play.Do("touch 200 400");
        // Scaling red to blue across 4 pixels samples at 0, 1/3, 2/3 and 1, so red falls 255, 170,
        // 85, 0 while blue rises 0, 85, 170, 255, which gives the four expected colours within
        // AssertNear's tolerance.
        Color32[] stamp = PaintedRun(CanvasRow(paint, 400));
        Assert.Equal(4, stamp.Length);
        AssertNear(Red, stamp[0]);
        AssertNear(new Color32(170, 0, 85, 255), stamp[1]);
        AssertNear(new Color32(85, 0, 170, 255), stamp[2]);
        AssertNear(Blue, stamp[3]);
        // The 4-pixel-tall stamp covers rows 398 to 401 around the touch at y = 400, two rows
        // before it and one after, and every one of those rows is exactly 4 pixels wide.
        Assert.Equal(new[] { 398, 399, 400, 401 }, Enumerable.Range(390, 20).Where(y => CanvasRow(paint, y).Any(c => c.a != 0)));
        Assert.All(Enumerable.Range(398, 4), y => Assert.Equal(4, PaintedRun(CanvasRow(paint, y)).Length));

        // Resizing to Four turns the 2x2 brush into 8x8, so the next stamp is 8 wide and still
        // runs from red at one end to blue at the other.
        paint.ResizeCustomBrush(CustomBrushSizes.Four);
        Play.Do("touch 200 600");
        stamp = PaintedRun(CanvasRow(paint, 600));
        Assert.Equal(8, stamp.Length);
        AssertNear(Red, stamp[0]);
        AssertNear(Blue, stamp[7]);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PatternModeCopiesThePatternScaledToTheCanvasAlongTheStroke()
    {
        MobilePaint paint = ActivateCanvas();
        // The pattern is scaled to the displayed texture's size, so a canvas pixel should equal
        // the pattern pixel at the same coordinates.
        Texture2D shown = (Texture2D)GameScript.Instance.girlDraw.GetComponent<Renderer>().material.GetTexture("_MainTex");
        Texture2D pattern = new Texture2D(2, 1);
        pattern.SetPixels32(new[] { Green, Blue });
        TextureScale.Bilinear(pattern, shown.width, shown.height);
        paint.customPatterns = new[] { pattern };
        // Reading the pattern is what switches the component into Pattern mode, which the next
        // assert checks.
        paint.ReadCurrentCustomPattern();
        Assert.Equal(DrawMode.Pattern, paint.drawMode);

        Play.Do("stroke 100 200 300 200");

        foreach (int x in new[] { 100, 116, 200, 298 })
            AssertPixel(pattern.GetPixels32()[200 * pattern.width + x], paint, x, 200);
        // The green-to-blue gradient makes the two ends of the stroke differ, which shows that the
        // pattern is sampled by position rather than stamped with one colour.
        Assert.NotEqual(CanvasRow(paint, 200)[100].ToString(), CanvasRow(paint, 200)[298].ToString());
        AssertPixel(Clear, paint, 200, 300);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void LockAreaAndFloodFillsKeepToTheRegionTheFingerStartsIn()
    {
        MobilePaint paint = ActivateCanvas();
        paint.drawMode = DrawMode.Default;
        paint.paintColor = Blue;
        // Four blue strokes draw a square outline with corners (100,300) and (300,500); the later
        // strokes test which side of this border paint may cross.
        Play.Do("stroke 100 300 300 300", "stroke 300 300 300 500", "stroke 300 500 100 500", "stroke 100 500 100 300");

        paint.paintColor = Red;
        // With lock area on, a stroke is limited to the region where it started: starting at
        // (200,400) inside the square, it paints up to the border but not the blue at x = 299 or
        // anything beyond it.
        paint.useLockArea = true;
        Play.Do("stroke 200 400 400 400");
        AssertPixel(Red, paint, 250, 400);
        AssertPixel(Blue, paint, 299, 400);
        AssertPixel(Clear, paint, 350, 400);

        paint.useLockArea = false;
        // A flood fill from (400,650), outside the square, covers the whole outer region,
        // including the corner (5,5) and the pixels the locked stroke did not reach, but leaves
        // the border, the inside and the red stroke as they were.
        paint.drawMode = DrawMode.FloodFill;
        paint.paintColor = Green;
        Play.Do("touch 400 650");
        AssertPixel(Green, paint, 399, 650);
        AssertPixel(Green, paint, 5, 5);
        AssertPixel(Green, paint, 350, 400);
        AssertPixel(Blue, paint, 299, 400);
        AssertPixel(Clear, paint, 150, 450);
        AssertPixel(Red, paint, 250, 400);

        Color32 yellow = new Color32(255, 255, 0, 255);
        paint.paintColor = yellow;
        // A threshold of 255 lets the fill accept every colour, so the yellow fill from inside the
        // square passes the blue border and reaches the outer green area as well.
        paint.useThreshold = true;
        paint.paintThreshold = 255;
        Play.Do("touch 150 450");
        AssertPixel(yellow, paint, 299, 400);
        AssertPixel(yellow, paint, 5, 5);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TextureScaleBilinearResizesInPlaceWithInterpolatedPixels()
    {
        Color32 black = new Color32(0, 0, 0, 255);
        Color32 white = new Color32(255, 255, 255, 255);
        Texture2D texture = new Texture2D(2, 2);
        texture.SetPixels32(new[] { black, white, Red, Blue });

        // Scaling 2x2 to 3x3 adds midpoints: between black and white (255 / 2 = 127.5) gives 128,
        // and the centre averages all four corners, so r = (0 + 255 + 255 + 0) / 4 = 127.5 -> 128,
        // g = 255 / 4 = 63.75 -> 64, b = 128.
        TextureScale.Bilinear(texture, 3, 3);

        Assert.Equal(3, texture.width);
        Assert.Equal(3, texture.height);
        Color32[] expected = { black, new Color32(128, 128, 128, 255), white, new Color32(128, 0, 0, 255), new Color32(128, 64, 128, 255), new Color32(128, 128, 255, 255), Red, new Color32(128, 0, 128, 255), Blue };
        Assert.Equal(expected.Select(c => c.ToString()), texture.GetPixels32().Select(c => c.ToString()));

        // Scaling back down to 2x2 hits the corner samples exactly, so the original four colours
        // come back unchanged.
        TextureScale.Bilinear(texture, 2, 2);
        Assert.Equal(new[] { black, white, Red, Blue }.Select(c => c.ToString()), texture.GetPixels32().Select(c => c.ToString()));
    }

    [Fact]
    public void StoreShowsTheBillingPricesAndAnUnpaidPurchaseOpensTheCantBuyPopUp()
    {
        Play.Boot();
        Play.ToMakeover();

        Play.Do("click MenuHolder/StoreButton", "wait 0.5");

        Assert.True(Play.Get<Menu>("Canvas/PopUps/PopUpStore").IsOpen);
        string[] products = { "unlock_hair_salon", "unlock_wardrobe", "unlock_all_items", "unlock_accessories", "double_experience" };
        string[] prices = { "$1.99", "$1.99", "$4.99", "$1.99", "$0.99" };
        // The prices come from the billing answer, so each product's price label and the special
        // collection's price text, which appears twice, must show the value the billing side
        // reported for that product id.
        Assert.Equal(prices, products.Select(id => Play.Get<Text>(StoreItems + id + "/Price/PriceInner").text));
        Assert.Equal("$2.99", SpecialEyes().transform.Find("SpecialLocked").GetComponent<Text>().text);
        Assert.Equal("For only $2.99, you will get all of these items:", Host.Find("Canvas/PopUps/SpecialItemsPopUp/AnimationHolder/Body/ContentHolder/TextBG/TextHeader").GetComponent<Text>().text);

        // The click is answered without a paid status (Play.Buy is the only place that answers
        // "0"), so the activity gets BuyInApp, the cannot-buy pop-up opens and the wardrobe lock
        // stays in place.
        Play.Do("click " + StoreItems + "unlock_wardrobe", "wait 0.5");

        Assert.Contains("BuyInApp(unlock_wardrobe)", UnityPlayer.currentActivity.calls);
        Assert.Equal("Could not buy this item. Please try again later.", CantBuyMessage());
        Assert.False(GameScript.Instance.itemLockStatus[1][0][1]);
        Assert.False(Bought("unlock_wardrobe"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PaidSalonPurchasesUnlockTheirSalonAndAllThreeMarkTheAllItemsPack()
    {
        Play.Boot();
        Play.ToMakeover();
        // Opens the hair list on the second screen so that a locked item's Lock marker can be
        // watched while the purchase is applied.
        Play.Do(Play.Next, "wait 1", "click ActionTypes1Ads/Hair", "wait 0.5");
        ButtonsScript lockedHair = Play.Get<ButtonsScript>("HairModels(Clone)/Hair-Model2");
        Assert.True(lockedHair.transform.Find("Lock").gameObject.activeSelf);
        bool[][][] locks = GameScript.Instance.itemLockStatus;

        // itemLockStatus is indexed [salon][type][item]; the hair purchase unlocks all of salon 0
        // but leaves the wardrobe salon locked, updates the live button and the stored PlayerPrefs
        // flag, and marks its own store item as bought.
        Play.Buy("unlock_hair_salon");
        Assert.True(lockedHair.itemUnlocked);
        Assert.False(lockedHair.transform.Find("Lock").gameObject.activeSelf);
        AssertAllUnlocked(locks[0]);
        Assert.Contains(false, locks[1][0]);
        Assert.Equal(1, PlayerPrefs.GetInt("ItemLock1-0-2"));
        Assert.True(Bought("unlock_hair_salon"));

        Play.Buy("unlock_wardrobe");
        AssertAllUnlocked(locks[1]);
        Assert.Contains(false, locks[2][1]);
        // Two of the three salon purchases are not enough for the all-items pack; the third,
        // accessories, marks it as bought without being bought itself.
        Assert.False(Bought("unlock_all_items"));

        Play.Buy("unlock_accessories");
        AssertAllUnlocked(locks[2]);
        Assert.True(Bought("unlock_all_items"));
        Assert.Equal(1, PlayerPrefs.GetInt("ItemLock3-1-1"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PaidAllItemsSpecialAndDoubleExperienceSurviveReopeningTheStore()
    {
        Play.Boot();
        Play.ToMakeover();
        GameScript game = GameScript.Instance;

        // The all-items purchase also marks each salon product as bought, and double experience
        // sets expModifier to 2; the next lines check these together with the special collection.
        Play.Buy("unlock_all_items");
        Play.Buy("special_collection");
        Play.Buy("double_experience");

        foreach (bool[][] salon in game.itemLockStatus.Take(3))
            AssertAllUnlocked(salon);
        Assert.All(new[] { "unlock_hair_salon", "unlock_wardrobe", "unlock_all_items", "unlock_accessories", "double_experience" }, id => Assert.True(Bought(id)));
        Assert.True(SpecialEyes().itemUnlocked);
        Assert.False(SpecialEyes().transform.Find("SpecialLocked").GetComponent<Text>().enabled);
        Assert.Equal(2, game.expModifier);

        // Reopening the store must not reset the modifier or the special unlock; the exact
        // PlayerPrefs values stored for the purchases are checked as they stand.
        Play.Do("click MenuHolder/StoreButton", "wait 0.5");
        Assert.Equal(2, game.expModifier);
        Assert.Equal(1354, PlayerPrefs.GetInt("DoubleExpBought"));
        Assert.Equal(9865, PlayerPrefs.GetInt("SpecialItems"));
        Assert.True(SpecialEyes().itemUnlocked);

        // Status -1 gives the no-internet message and leaves ads on, which shows that only status
        // "0" counts as paid.
        Play.Buy("remove_ads", "-1");
        Assert.Equal("No internet connection. Please connect to the internet and try again.", CantBuyMessage());
        Assert.True(game.shouldShowAds);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void RemoveAdsPurchaseHidesEveryAdAndTellsTheActivity()
    {
        Play.Boot();
        Play.ToMakeover();
        Play.Do(Play.Next, "wait 1");
        GameScript game = GameScript.Instance;
        FacebookNativeAd listAd = NativeAdOfSalon(1);
        float listWidth = game.actionTypesIcons[1].GetComponent<RectTransform>().sizeDelta.x;
        // The interstitial count is taken before the purchase, so the later check shows that
        // moving to the next screen adds none.
        int interstitials = Play.Count("[Java] ShowInterstitial");

        Play.Buy("remove_ads");

        Assert.False(game.shouldShowAds);
        Assert.True(ZenvirixAndroidInApps.removeAdsOwned);
        Assert.Equal(5641, PlayerPrefs.GetInt("RemoveAdsBought"));
        Assert.True(Bought("remove_ads"));
        // Without the banner, the three UI holders move to y = -100, and the native ad's slot is
        // removed from the salon list, whose width shrinks by 397.
        Assert.All(new[] { game.menuHolder, game.screenHolder, game.levelHolder }, holder => Assert.Equal(-100f, holder.GetComponent<RectTransform>().anchoredPosition.y));
        Assert.False(game.contestAdHolder.activeSelf);
        Assert.False(game.choseGirlAdHolder.activeSelf);
        Assert.False(Host.Find(HouseBanner).activeSelf);
        Assert.False(listAd.gameObject.activeSelf);
        Assert.Equal(listWidth - 397, game.actionTypesIcons[1].GetComponent<RectTransform>().sizeDelta.x);
        Assert.Contains("HideBanner()", UnityPlayer.currentActivity.calls);
        Assert.Contains("RemoveAds()", UnityPlayer.currentActivity.calls);

        // The next screen shows no interstitial, and its list is ActionTypes2, not a variant with
        // Ads in its name such as the ActionTypes1Ads used elsewhere.
        Play.Do(Play.Next, "wait 1");
        Assert.Equal(interstitials, Play.Count("[Java] ShowInterstitial"));
        Assert.Equal("ActionTypes2", Host.Find("Canvas/ActionTypeHolder/ActionTypeHolderScrollRect/ScrollViewHolder").transform.GetChild(0).name);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void OfflinePurchasesAreRestoredFromPlayerPrefsAndTheStoreStaysShut()
    {
        Play.Boot();
        Play.ToMakeover();
        Play.Buy("double_experience");
        Play.Buy("special_collection");
        Play.Buy("remove_ads");

        // Restart keeps the data folder, so purchases saved in PlayerPrefs carry over; the billing
        // load then answers failure, which clears canBuyInApp before the makeover is entered.
        Play.Restart();
        GameObject.Find("ZenvirixAndroidInApps").SendMessage("OnInAppLoad", "0#Billing unavailable");
        Assert.False(ZenvirixAndroidInApps.canBuyInApp);
        Play.ToMakeover();
        Play.Do("wait 1");

        GameScript game = GameScript.Instance;
        // Without a billing connection, double experience, the special items and ad removal still
        // come back from PlayerPrefs, and no banner request is sent.
        Assert.Equal(2, game.expModifier);
        Assert.True(SpecialEyes().itemUnlocked);
        Assert.False(SpecialEyes().transform.Find("SpecialLocked").GetComponent<Text>().enabled);
        Assert.False(game.shouldShowAds);
        Assert.False(Host.Find(HouseBanner).activeSelf);
        Assert.DoesNotContain("ShowBanner(1)", UnityPlayer.currentActivity.calls);

        // With billing unavailable, the store button shows the cannot-connect pop-up instead of
        // opening the store.
        Play.Do("click MenuHolder/StoreButton", "wait 0.5");
        Assert.False(Host.Find("Canvas/PopUps/PopUpStore").activeSelf);
        Assert.Equal("Cannot connect to the store. Please check your internet connection and try again.", CantBuyMessage());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void FilledCmsBannerReplacesTheHouseBannerAndSalonChangesShowInterstitialsAndNativeAds()
    {
        Play.Boot();
        Assert.True(Host.Find(HouseBanner).activeSelf);

        // The CMS banner is requested about 15 seconds after boot; when it fills, ShowBanner(1) is
        // called and the house banner is hidden.
        Play.Do("wait 15.5");
        Assert.Contains("ShowBanner(1)", UnityPlayer.currentActivity.calls);
        Assert.True(ZenvirixCMS.bannerVisible);
        Assert.False(Host.Find(HouseBanner).activeSelf);

        Play.ToMakeover();
        Assert.False(Host.Find(HouseBanner).activeSelf);
        Play.Do("wait 0.5");
        Assert.Equal("Sponsored app Salon0", NativeAdOfSalon(0).title.text);
        // Each salon screen loads its own native ad titled with its salon index, and moving to the
        // next screen asks for interstitial 2.
        Play.Do(Play.Next, "wait 1");
        Assert.Contains("ShowInterstitial(2)", UnityPlayer.currentActivity.calls);
        FacebookNativeAd listAd = NativeAdOfSalon(1);
        Assert.True(listAd.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal("Sponsored app Salon1", listAd.title.text);

        int shown = UnityPlayer.currentActivity.calls.Count(call => call == "ShowBanner(1)");
        // Going home and waiting past the same delay leads to exactly one more ShowBanner(1) call,
        // and the house banner stays hidden.
        Play.Do("click Canvas/MenuHolder/HomeButton", "wait 16");
        Assert.Equal(shown + 1, UnityPlayer.currentActivity.calls.Count(call => call == "ShowBanner(1)"));
        Assert.False(Host.Find(HouseBanner).activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void WithoutAdFillTheHouseBannerRotatesAndVideosAndNativeAdsFallBack()
    {
        Play.Boot(false);
        // Fill is turned off between boot and the end of the splash, so the first ad requests
        // already get no fill.
        UnityPlayer.adsFill = false;
        Host.Run(Scenes.SplashTime + 0.5f);
        RawImage icon = Play.Get<RawImage>(HouseBanner + "/Icon");
        Text name = Play.Get<Text>(HouseBanner + "/Text");
        Assert.True(Host.Find(HouseBanner).activeSelf);
        Assert.Equal("Textures/Banner/0", icon.texture.name);
        Assert.Equal("House game 0", name.text);

        // Without fill the house banner stays up and moves to the next of its entries about every
        // 15 seconds, going back to entry 0 after entry 1.
        Play.Do("wait 15.5");
        Assert.Contains("IsBannerAvailable(1)", UnityPlayer.currentActivity.calls);
        Assert.False(ZenvirixCMS.bannerVisible);
        Assert.True(Host.Find(HouseBanner).activeSelf);
        Assert.Equal("Textures/Banner/1", icon.texture.name);
        Assert.Equal("House game 1", name.text);
        Play.Do("wait 15");
        Assert.Equal("House game 0", name.text);

        Play.ToMakeover();
        Play.Do("wait 1");
        Assert.True(Host.Find(HouseBanner).activeSelf);
        // Clicking a locked hair item asks for a reward video; with no fill the video pop-up
        // reports it unavailable, the item stays locked, and the failed native ad keeps its
        // content child hidden.
        Play.Do(Play.Next, "wait 1", "click ActionTypes1Ads/Hair", "wait 0.5", "click HairModels(Clone)/Hair-Model2", "wait 0.5");
        Assert.False(NativeAdOfSalon(1).transform.GetChild(0).gameObject.activeSelf);
        Assert.True(Play.Logged("Native ad failed to load with error: No fill"));
        Assert.Equal("Video unavailable. Please try again later.", CantBuyMessage());
        Assert.False(GameScript.Instance.itemLockStatus[0][0][2]);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void NativeAdsStopReloadingOnceTheFinalScreenPutsTheirListsAway()
    {
        Play.Boot();
        Play.ToMakeover();
        // Three Next clicks reach the fourth salon, whose native ad loads; the fourth click
        // reaches the final screen.
        Play.Do(Play.Next, "wait 1", Play.Next, "wait 1", Play.Next, "wait 1");
        Assert.Equal("Sponsored app Salon3", NativeAdOfSalon(3).title.text);

        Play.Do(Play.Next, "wait 1");
        // Once the final screen is shown, waiting 9 seconds must log no more ad loads.
        int loads = Play.Count("Usao u Load Add");
        Play.Do("wait 9");
        Assert.Equal(loads, Play.Count("Usao u Load Add"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ActivityCallsAnswerBackThroughTheCmsHandlers()
    {
        Play.Boot();
        Assert.True(Play.Logged("CMS je inicijalizovan :)"));
        Assert.True(ZenvirixAndroidInApps.canBuyInApp);
        ZenvirixCMS cms = ZenvirixCMS.Instance;

        cms.IsInterstitialAvailable(6);
        cms.IsBannerAvailable(1);
        cms.IsStickeeAdsAvailable(5);
        cms.IsADreadyForActionForID(7);
        cms.GetValueFromServer(10, 83);
        cms.GetCurrentTimeFromServer();
        cms.CheckAndRequestPermission("CAMERA");
        cms.CheckForPermission("STORAGE");
        // The stubbed activity answers by message, and one Host.Frame is enough for every handler
        // below to have run.
        Host.Frame();

        Assert.True(ZenvirixCMS.interstitialReady);
        Assert.True(ZenvirixCMS.bannerReady);
        Assert.Contains("ShowStickeeAds(5)", UnityPlayer.currentActivity.calls);
        Assert.True(Play.Logged("Reklama sa ID: 7 je spremna"));
        // The stub answers GetValueFromServer(10, 83) with 1, and the handler logs the value
        // together with both ids.
        Assert.True(Play.Logged("Procitana vrednost sa servera je: 1 , za optionID: 10 , za fieldID: 83"));
        Assert.True(Play.Logged("Trenutno vreme na serveru je: "));
        Assert.True(ZenvirixCMS.cameraGranted);
        Assert.True(ZenvirixCMS.storageGranted);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void NotReadyDeniedAndUnknownAnswersClearTheFlagsAndFallBack()
    {
        Play.Boot();
        Play.ToMakeover();
        Play.Do("wait 1");
        ZenvirixCMS cms = ZenvirixCMS.Instance;
        Assert.True(ZenvirixCMS.storageGranted);
        // Turning fill off and setting the permission answer to DENIED after boot means only the
        // following requests get negative answers.
        UnityPlayer.adsFill = false;
        UnityPlayer.permissionAnswer = "DENIED";

        cms.CheckAndRequestPermission("STORAGE");
        cms.IsInterstitialAvailable(2);
        cms.IsStickeeAdsAvailable(5);
        cms.IsADreadyForActionForID(7);
        cms.IsBannerAvailable(1);
        cms.IsVideoRewardAvailable(3);
        Host.Frame();

        Assert.False(ZenvirixCMS.storageGranted);
        Assert.False(ZenvirixCMS.interstitialReady);
        Assert.DoesNotContain("ShowStickeeAds(5)", UnityPlayer.currentActivity.calls);
        Assert.True(Play.Logged("Reklama sa ID: 7 nije spremna"));
        Assert.False(ZenvirixCMS.bannerReady);
        Assert.False(ZenvirixCMS.bannerVisible);
        Assert.True(Host.Find(HouseBanner).activeSelf);
        // The unavailable reward video opens the same pop-up that the no-fill test uses.
        Assert.Equal("Video unavailable. Please try again later.", CantBuyMessage());

        // Malformed or unexpected messages are sent straight to the handlers: each logs its own
        // message and none of them adds to Host.errors.
        GameObject cmsObject = GameObject.Find("ZenvirixCMS");
        cmsObject.SendMessage("OnCMSReady", "false");
        cmsObject.SendMessage("BannerStatus", "Unknown");
        cmsObject.SendMessage("VideoRewardStatus", "Reward#9");
        cmsObject.SendMessage("ReturnedValueFromServer", "1#11#83");
        Assert.True(Play.Logged("Doslo je do greske, CMS jos uvek nije inicijalizovan!"));
        Assert.True(Play.Logged("GRESKA. Lose prosledjena poruka f-ji BannerStatus"));
        Assert.True(Play.Logged("Lose prosledjen ID 9 VideoADAlert-u"));
        Assert.True(Play.Logged("GRESKA. Lose prosledjena option_ID f-ji ReturnedValueFromServer iz Native dela"));
        Assert.Empty(Host.errors);
    }
}
