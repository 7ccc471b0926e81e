/*
 * End-to-end xUnit tests that boot the game through Play, drive it with scripted text commands
 * (click, wait, swipe, drag, stroke, key) and then check scene objects, GameScript state, saved
 * PlayerPrefs, recorded Java calls and logged sounds. Most tests call Play.Boot and then
 * Play.ToMakeover or ToGirlSelector before acting, and every test ends by asserting that
 * Host.errors is empty, so anything collected there fails the test even when the other checks
 * pass. Play.Restart is used between steps to check what a new run keeps, such as unlock flags,
 * level, experience and tutorial marks. The static helpers turn scene paths into objects and read
 * sprites, texts, locks, lists and pop-ups from them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.unity3d.player;
using ixbeZa;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    /// <summary>
    /// These are command strings and a path prefix shared by several tests: a click on the
    /// previous-screen icon, a click on the reset pop-up's Yes button, and the contest pop-up's
    /// content holder, to which each test appends a child path.
    /// </summary>
    const string Previous = "click Canvas/ScreenHolder/PreviousScreenIcon";
    const string ResetYes = "click Canvas/PopUps/PopUpReset/AnimationHolder/Body/ContentHolder/YesButton";
    const string Contest = "Canvas/PopUps/PopUpContest/AnimationHolder/Body/ContentHolder/";

    /// <summary>
    /// The instance is read on every access rather than cached, so a test that restarts or boots
    /// again sees whichever instance is current at that moment.
    /// </summary>
    static GameScript Game
    {
        get { return GameScript.Instance; }
    }

    /// <summary>
    /// This steps forward one screen at a time with Play.Next plus a one-second wait, so each fade
    /// completes before the next step. The start is read once, so nothing happens when the game is
    /// already at or past salon. For example, from category 1, ToSalon(4) loops for 1, 2 and 3,
    /// which is three steps.
    /// </summary>
    static void ToSalon(int salon)
    {
        for (int screen = Game.currentActionCategory; screen < salon; screen++)
        {
            Play.Do(Play.Next, "wait 1");
        }
    }

    /// <summary>
    /// This presses escape, clicks the play button and waits a second; the tests call it right
    /// after Boot or Restart to reach the girl selector.
    /// </summary>
    static void ToGirlSelector()
    {
        Play.Do("key escape", "click Canvas/PlayButton", "wait 1");
    }

    /// <summary>
    /// The part name is appended directly to the Girl prefix, so Part("Hair") finds the object
    /// ending in AnimationHolder/GirlHair.
    /// </summary>
    static GameObject Part(string name)
    {
        return Play.Find("Canvas/GirlHolderWrapper/GirlHolderOuter/GirlHolder/AnimationHolder/Girl" + name);
    }

    /// <summary>
    /// This returns the name of the sprite on the object's Image, which the tests compare with
    /// paths such as Textures/Hair/default or Textures/Hair/&lt;model&gt;/&lt;color&gt;.
    /// </summary>
    static string SpriteOf(GameObject target)
    {
        return target.GetComponent<Image>().sprite.name;
    }

    /// <summary>
    /// The painting tests read this texture pixel by pixel to see what a stroke left baked into the
    /// part.
    /// </summary>
    static Texture2D TextureOf(string part)
    {
        return Part(part).GetComponent<Image>().sprite.texture;
    }

    /// <summary>
    /// Pop-ups are addressed by their index in MenuManager.disabledObjects on the Canvas. The tests
    /// use 0 for reset, 1 for the contest, 7 for the salon reset, 8 for a level lock, 9 for the
    /// store error and 10 for the first prompt on a locked Eyes model.
    /// </summary>
    static GameObject PopUp(int index)
    {
        return Play.Get<MenuManager>("Canvas").disabledObjects[index];
    }

    /// <summary>
    /// Both conditions must hold, so a panel that is active but whose Menu does not report open
    /// counts as closed.
    /// </summary>
    static bool IsOpen(GameObject panel)
    {
        return panel.activeSelf && panel.GetComponent<Menu>().IsOpen;
    }

    static string Header(int index)
    {
        // This reads the header under the pop-up's content holder, so every pop-up checked with it
        // must have that same child layout.
        return PopUp(index).transform.Find("AnimationHolder/Body/ContentHolder/TextBG/TextHeader").GetComponent<Text>().text;
    }

    static string TextOf(string path)
    {
        return Play.Get<Text>(path).text;
    }

    /// <summary>
    /// This checks the item's child named Lock. An item with no Lock child gives a null Find
    /// result, so the free model is checked with Assert.Null instead of through this helper.
    /// </summary>
    static bool LockShown(string item)
    {
        return Play.Find(item).transform.Find("Lock").gameObject.activeSelf;
    }

    static string[] ListsIn(string holder)
    {
        // This returns the names of the direct children of the holder's ScrollViewHolder, in
        // order. The holder name appears twice because its scroll rect is named after it:
        // ActionTypeHolder gives
        // Canvas/ActionTypeHolder/ActionTypeHolderScrollRect/ScrollViewHolder.
        return Play.Find("Canvas/" + holder + "/" + holder + "ScrollRect/ScrollViewHolder").transform.Cast<Transform>().Select(child => child.name).ToArray();
    }

    static void ClickTimes(string path, int times)
    {
        for (int i = 0; i < times; i++)
        {
            Play.Do("click " + path);
        }
    }

    /// <summary>
    /// This returns the active flag of each click-tutorial part in order; the tutorial test expects
    /// exactly one true, moving one step along as each action is done.
    /// </summary>
    static bool[] ClickTutorialParts()
    {
        return Game.tutorialClickPart.Select(part => part.activeSelf).ToArray();
    }

    [Fact]
    public void GirlSelectorSnapsToTheSwipedGirlAndUnlocksTheVideoGirlForHerMakeover()
    {
        Play.Boot();
        ToGirlSelector();
        // A swipe of -100 moves the selector on by one girl and it snaps there; the steps are 0.5,
        // so there are three positions (0, 0.5, 1) and girl 1 is selected and greets.
        Play.Do("swipe GirlSelectorScrollRect -100", "wait 1");
        Assert.Equal(0.5f, Play.Get<Scrollbar>("GirlSelectorScrollbar").value, 3);
        Assert.Equal("GirlSelectorSelect", Play.Get<Animator>("GirlSelectView/Girl1").currentState);
        Assert.Equal("GirlSelectorDeselect", Play.Get<Animator>("GirlSelectView/Girl0").currentState);
        Assert.True(Play.Logged("[Sound] girlGreeting1-Voice"));
        Assert.True(LockShown("GirlSelectView/Girl1"));
        // Two more swipes from the middle reach the end and stay there, because the value ends at
        // 1 and not beyond it.
        Play.Do("swipe GirlSelectorScrollRect -100", "wait 1", "swipe GirlSelectorScrollRect -100", "wait 1");
        Assert.Equal(1f, Play.Get<Scrollbar>("GirlSelectorScrollbar").value, 3);
        Assert.True(Play.Logged("[Sound] girlGreeting2-Voice"));
        Assert.Empty(Host.errors);

        // The first click on the locked girl 1 requests a rewarded video with argument 3 and
        // unlocks her at once, saving ItemLock4-0-1, while the selector stays open. Only the
        // second click actually picks her.
        Play.Do("click GirlSelectView/Girl1");
        Assert.Contains("ShowVideoReward(3)", UnityPlayer.currentActivity.calls);
        Assert.False(LockShown("GirlSelectView/Girl1"));
        Assert.Equal(1, PlayerPrefs.GetInt("ItemLock4-0-1"));
        Assert.True(Play.Find("Canvas/GirlSelector").activeSelf);

        // The second click selects girl 1, loads her base body sprite and replaces the selector
        // with the game screen.
        Play.Do("click GirlSelectView/Girl1", "wait 1");
        Assert.Equal(1, Game.currentSelectedGirl);
        Assert.Equal("Textures/GirlBase/1/1", SpriteOf(Part("Body")));
        Assert.False(Play.Find("Canvas/GirlSelector").activeSelf);
        Assert.True(Game.screenHolder.activeSelf);
        Assert.True(Play.Logged("[Sound] gameScreenArrival-Voice"));

        // After a restart the unlock is read back from PlayerPrefs, both as a hidden lock and as
        // ButtonsScript.itemUnlocked.
        Play.Restart();
        ToGirlSelector();
        Assert.False(LockShown("GirlSelectView/Girl1"));
        Assert.True(Play.Get<ButtonsScript>("GirlSelectView/Girl1").itemUnlocked);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void SalonScreensFadeToTheirOwnListsAndLeavingWorkAsksBeforeResetting()
    {
        Play.Boot();
        Play.ToMakeover();
        // At category 0, only the first salon's item list sits under the type holder.
        Assert.Equal(new[] { "ActionTypes0Ads" }, ListsIn("ActionTypeHolder"));

        // Right after Next, the fade is showing and the category is still 0. It becomes 1 during
        // the one-second wait, and exactly one interstitial request with argument 2 is logged.
        Play.Do(Play.Next);
        Assert.True(Game.fadeHolder.activeSelf);
        Assert.Equal(0, Game.currentActionCategory);
        Play.Do("wait 1");
        Assert.False(Game.fadeHolder.activeSelf);
        Assert.Equal(1, Game.currentActionCategory);
        Assert.Equal(new[] { "ActionTypes1Ads" }, ListsIn("ActionTypeHolder"));
        Assert.Equal(1, Play.Count("[Java] ShowInterstitial(2)"));

        // After something is changed in salon 1, going back opens the salon-reset pop-up instead
        // of moving, so the category stays 1.
        Play.Do("click ActionTypes1Ads/Hair", "wait 0.1", "click HairModels(Clone)/Hair-Model0", Previous, "wait 1");
        Assert.True(IsOpen(PopUp(7)));
        Assert.Equal("Are you sure you want to reset the progress of the Hair and Makeup Salon?", Header(7));
        Assert.Equal(1, Game.currentActionCategory);

        // Confirming returns to category 0 and undoes the hair choice back to the default sprite.
        Play.Do("click Canvas/PopUps/PopUpSalonReset/AnimationHolder/Body/ContentHolder/YesButton", "wait 1");
        Assert.False(PopUp(7).activeSelf);
        Assert.Equal(0, Game.currentActionCategory);
        Assert.Equal("Textures/Hair/default", SpriteOf(Part("Hair")));
        Assert.Equal(new[] { "ActionTypes0Ads" }, ListsIn("ActionTypeHolder"));

        // Category 4 is the final screen. It has no item lists, so the type holder is both hidden
        // and empty.
        ToSalon(4);
        Assert.False(Play.Find("Canvas/ActionTypeHolder").activeSelf);
        Assert.Empty(ListsIn("ActionTypeHolder"));
        Assert.True(Game.finalScreenHolder.activeSelf);

        // Going back from the final screen returns straight to category 3 with that salon's list.
        Play.Do(Previous, "wait 1");
        Assert.Equal(3, Game.currentActionCategory);
        Assert.Equal(new[] { "ActionTypes3Ads" }, ListsIn("ActionTypeHolder"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ItemsOpenTheirModelAndColorListsAndDressTheGirl()
    {
        Play.Boot();
        Play.ToMakeover();
        ToSalon(1);
        // Choosing an item type opens its model list; the color list stays hidden until a model is
        // chosen.
        Play.Do("click ActionTypes1Ads/Hair", "wait 0.1");
        Assert.Equal(new[] { "HairModels(Clone)" }, ListsIn("ActionModelHolder"));
        Assert.False(Play.Find("Canvas/ActionColorHolder").activeSelf);

        Play.Do("click HairModels(Clone)/Hair-Model0", "wait 0.1");
        Assert.Equal(new[] { "HairColors0(Clone)" }, ListsIn("ActionColorHolder"));
        Assert.True(Play.Find("Canvas/ActionColorHolder").activeSelf);
        // The hair sprite path follows the model and color indexes, so model 0 with color 1 gives
        // Textures/Hair/0/1.
        Play.Do("click HairColors0(Clone)/Hair-Color1");
        Assert.Equal("Textures/Hair/0/1", SpriteOf(Part("Hair")));

        ToSalon(2);
        // Dress model 9 hides the pants, and model 0 shows them again. Clicking model 0 without
        // choosing a color gives color 0, which is Textures/Dress/0/0.
        Play.Do("click ActionTypes2Ads/Dress", "wait 0.1", "click DressModels(Clone)/Dress-Model9", "wait 0.1", "click DressColors9(Clone)/Dress-Color1");
        Assert.Equal("Textures/Dress/9/1", SpriteOf(Part("Dress")));
        Assert.False(Part("Pants").activeSelf);

        Play.Do("click DressModels(Clone)/Dress-Model0");
        Assert.Equal("Textures/Dress/0/0", SpriteOf(Part("Dress")));
        Assert.True(Part("Pants").activeSelf);

        // Counting the dress model clicks in this test (9, 0, 3, 4, 5, then model 6 five times),
        // selectWardrobe plays on the fifth click (model 5) and on the tenth (the fifth click on
        // model 6), and on no click in between.
        Play.Do("click DressModels(Clone)/Dress-Model3", "click DressModels(Clone)/Dress-Model4");
        Assert.Equal(0, Play.Count("[Sound] selectWardrobe"));
        Play.Do("click DressModels(Clone)/Dress-Model5");
        Assert.Equal(1, Play.Count("[Sound] selectWardrobe"));
        ClickTimes("DressModels(Clone)/Dress-Model6", 4);
        Assert.Equal(1, Play.Count("[Sound] selectWardrobe"));
        Play.Do("click DressModels(Clone)/Dress-Model6");
        Assert.Equal(2, Play.Count("[Sound] selectWardrobe"));

        // A 5-pixel drag followed by a wait lets the model list settle, and the settled value is
        // the baseline for the longer drag.
        Scrollbar models = Play.Get<Scrollbar>("Canvas/ActionModelHolder/ActionModelHolderScrollbar");
        Play.Do("drag ActionModelHolderScrollRect 200 300 200 295", "wait 1");
        float snapped = models.value;
        List<float> values = new List<float>();
        Host.OnFrame += () => values.Add(models.value);
        // During a 50-pixel drag, OnFrame records the scrollbar value every frame. The sample
        // three frames from the end must be more than 0.02 past the settled value, which shows the
        // list followed the drag.
        Play.Do("drag ActionModelHolderScrollRect 200 300 200 250");
        Assert.True(values[values.Count - 3] > snapped + 0.02f);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void LocksExperienceAndLevelsGateItemsAndAreSaved()
    {
        Play.Boot();
        Play.ToMakeover();
        ToSalon(1);
        Play.Do("click ActionTypes1Ads/Hair", "wait 0.1");
        // Model 0 has no Lock child at all, while models 1 and 2 start locked.
        Assert.True(LockShown("HairModels(Clone)/Hair-Model1"));
        Assert.True(LockShown("HairModels(Clone)/Hair-Model2"));
        Assert.Null(Play.Find("HairModels(Clone)/Hair-Model0").transform.Find("Lock"));

        // The level-locked model 1 opens pop-up 8 naming level 2 and leaves the hair sprite at its
        // default.
        Play.Do("click HairModels(Clone)/Hair-Model1");
        Assert.True(IsOpen(PopUp(8)));
        Assert.Contains("unlock at level 2", Header(8));
        Assert.Equal("Textures/Hair/default", SpriteOf(Part("Hair")));

        // Model 2 is unlocked by its own click and saved as ItemLock1-0-2, while model 1 stays
        // locked.
        Play.Do("click HairModels(Clone)/Hair-Model2");
        Assert.False(LockShown("HairModels(Clone)/Hair-Model2"));
        Assert.True(LockShown("HairModels(Clone)/Hair-Model1"));
        Assert.Equal(1, PlayerPrefs.GetInt("ItemLock1-0-2"));

        // Each lipstick color click gives experience: 1 point at the normal rate, then 2 once
        // double_experience sets expModifier to 2, so 1/5 becomes 3/5.
        Play.Do("click ActionTypes1Ads/Lipstick", "click LipstickColors0(Clone)/Lipstick-Color0");
        Assert.Equal("1/5", TextOf("LevelHolder/XPText"));
        Play.Buy("double_experience");
        Assert.Equal(2, Game.expModifier);
        Play.Do("click LipstickColors0(Clone)/Lipstick-Color1");
        Assert.Equal("3/5", TextOf("LevelHolder/XPText"));
        Assert.False(Game.itemLockStatus[0][0][1]);
        // The next doubled click makes 3 + 2 = 5 of 5. That levels up to 2, starts the bar at 0 of
        // 10, plays the level-up sound and sets the level-gated entries in itemLockStatus.
        Play.Do("click LipstickColors0(Clone)/Lipstick-Color0");
        Assert.Equal("2", TextOf("LevelHolder/LevelText"));
        Assert.Equal("0/10", TextOf("LevelHolder/XPText"));
        Assert.True(Play.Logged("[Sound] levelUp-Sound"));
        Assert.True(Game.itemLockStatus[0][0][1]);
        Assert.True(Game.itemLockStatus[1][0][2]);

        // Eyes model 1 first opens pop-up 10. After the store object reports a failed load through
        // OnInAppLoad, the same click opens pop-up 9 with the connection message.
        Play.Do("click ActionTypes1Ads/Eyes", "wait 0.1", "click EyesModels(Clone)/Eyes-Model1");
        Assert.True(IsOpen(PopUp(10)));
        Assert.False(IsOpen(PopUp(9)));
        GameObject.Find("ZenvirixAndroidInApps").SendMessage("OnInAppLoad", "0#Billing unavailable");
        Play.Do("click EyesModels(Clone)/Eyes-Model1");
        Assert.True(IsOpen(PopUp(9)));
        Assert.Equal("Cannot connect to the store. Please check your internet connection and try again.", Header(9));

        // After a restart, level, experience, their texts and the unlock flags are read back from
        // what was saved.
        Play.Restart();
        Play.ToMakeover();
        Assert.Equal(2, Game.currentLevel);
        Assert.Equal(0, Game.currentXP);
        Assert.Equal("2", TextOf("LevelHolder/LevelText"));
        Assert.Equal("0/10", TextOf("LevelHolder/XPText"));
        Assert.True(Game.itemLockStatus[0][0][2]);
        Assert.False(Game.itemLockStatus[1][0][1]);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void BeautyToolDragPaintsItsPatternIntoThePartAndSidewaysDragScrolls()
    {
        Play.Boot();
        Play.ToMakeover();
        Assert.True(Game.tutorialDrag.activeSelf);
        ParticleSystem steam = Play.Get<ParticleSystem>("ActionTypes0Ads/Pimples-Steam/Steam");
        bool steamWhileDragging = false;
        bool drawingWhileDragging = false;
        // The flags are OR-ed every frame, so they record whether the steam and the drawing layer
        // were ever on during the drag, while the asserts after it check that both are off again.
        Host.OnFrame += () =>
        {
            steamWhileDragging |= steam.isPlaying;
            drawingWhileDragging |= Game.girlDraw.activeSelf;
        };

        Play.Do("drag ActionTypes0Ads/Pimples-Steam 100 100 120 300");
        Assert.True(steamWhileDragging);
        Assert.False(steam.isPlaying);
        Assert.True(drawingWhileDragging);
        Assert.False(Game.girlDraw.activeSelf);
        // Where the stroke ran, near (110, 200), the paint canvas is white, and it stays
        // transparent at (400, 700) and (30, 38). The part texture is opaque at both of the first
        // two spots once the painting is baked in.
        Texture2D canvas = Game.girlDraw.GetComponent<MobilePaint>().GetCanvasAsTexture();
        Assert.Equal(Color.white, canvas.GetPixel(110, 200));
        Assert.Equal(0f, canvas.GetPixel(400, 700).a);
        Assert.Equal(0f, canvas.GetPixel(30, 38).a);
        Assert.Equal(1f, TextureOf("Pimples").GetPixel(110, 200).a);
        Assert.Equal(1f, TextureOf("Pimples").GetPixel(400, 700).a);
        Assert.True(Play.Logged("[Sound] pickUpItem-Sound"));
        Assert.True(Play.Logged("[Sound] applyOnFace-Sound"));
        Assert.True(Play.Logged("[Sound] steamFace-Sound"));
        // Finishing the first drag ends the drag tutorial and saves that it was seen; it also
        // counts one experience point and one click for screen 0.
        Assert.False(Game.tutorialDrag.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialDragWatched"));
        Assert.Equal("1/5", TextOf("LevelHolder/XPText"));
        Assert.Equal(1, Game.currentScreenClicks[0]);

        // The first cucumber slice goes to the left side and the second to the right, and applying
        // the face mask removes both.
        Play.Do("drag ActionTypes0Ads/Cucumber-Slice 100 100 120 300");
        Assert.True(Game.cucumberLeft.activeSelf);
        Assert.False(Game.cucumberRight.activeSelf);
        Play.Do("drag ActionTypes0Ads/Cucumber-Slice 100 100 120 300");
        Assert.True(Game.cucumberRight.activeSelf);
        Play.Do("drag ActionTypes0Ads/FaceMask-GreenCreme 100 100 120 300");
        Assert.False(Game.cucumberLeft.activeSelf);
        Assert.False(Game.cucumberRight.activeSelf);
        Assert.True(Play.Logged("[Sound] applyFacialMask-Voice"));
        Assert.Equal(1f, TextureOf("FaceMask").GetPixel(110, 200).a);

        // A swipe started on a tool scrolls the type list instead of applying the tool, so the
        // mask sprite, experience, click count and drawing layer must all stay as they were.
        Sprite mask = Part("FaceMask").GetComponent<Image>().sprite;
        string experience = TextOf("LevelHolder/XPText");
        int clicks = Game.currentScreenClicks[0];
        Play.Do("swipe ActionTypes0Ads/Pimples-Remove -100");
        Assert.True(Play.Get<Scrollbar>("ActionTypeHolderScrollbar").value > 0f);
        Assert.True(Play.Logged("[Sound] swipeScrollbar-Sound"));
        Assert.Same(mask, Part("FaceMask").GetComponent<Image>().sprite);
        Assert.Equal(experience, TextOf("LevelHolder/XPText"));
        Assert.Equal(clicks, Game.currentScreenClicks[0]);
        Assert.False(Game.girlDraw.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void HairDyeHidesTheInterfaceWhilePaintingAndGivesExperienceOncePerStroke()
    {
        Play.Boot();
        Play.ToMakeover();
        ToSalon(1);
        Play.Do("click ActionTypes1Ads/Hair", "wait 0.1", "click HairModels(Clone)/Hair-Model0", "click HairColors0(Clone)/Hair-Color1");
        Assert.Equal("0/5", TextOf("LevelHolder/XPText"));
        bool hiddenWhilePainting = false;
        // This becomes true once the menu, screen and level holders have all been hidden in the
        // same frame.
        Host.OnFrame += () => hiddenWhilePainting |= !Game.menuHolder.activeSelf && !Game.screenHolder.activeSelf && !Game.levelHolder.activeSelf;

        // A stroke with a hair color chosen paints on the girl. Afterwards the interface,
        // including the color list, is back, and 1 experience point is given.
        Play.Do("stroke 200 300 260 360", "wait 0.5");
        Assert.True(hiddenWhilePainting);
        Assert.True(Game.menuHolder.activeSelf);
        Assert.True(Game.screenHolder.activeSelf);
        Assert.True(Game.levelHolder.activeSelf);
        Assert.True(Play.Find("Canvas/ActionColorHolder").activeSelf);
        Assert.Equal("1/5", TextOf("LevelHolder/XPText"));
        Texture2D canvas = Game.girlDraw.GetComponent<MobilePaint>().GetCanvasAsTexture();
        Assert.Equal(1f, canvas.GetPixel(230, 330).a);
        Assert.Equal(0f, canvas.GetPixel(60, 700).a);

        // A second stroke with the same color gives one more point, because experience is given
        // per stroke and not once per color.
        Play.Do("stroke 200 300 260 360", "wait 0.5");
        Assert.Equal("2/5", TextOf("LevelHolder/XPText"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ResetPopUpRestoresTheCurrentSalonAndOnTheFinalScreenTheGirlAndBackground()
    {
        Play.Boot();
        Play.ToMakeover();
        Play.Do("drag ActionTypes0Ads/Pimples-Remove 100 100 120 300", "drag ActionTypes0Ads/Cucumber-Slice 100 100 120 300");
        Assert.NotEqual("Textures/Pimples/default", SpriteOf(Part("Pimples")));
        Assert.True(Game.cucumberLeft.activeSelf);

        // Reset on a salon screen restores that salon's parts and sets its click counter back to
        // 0.
        Play.Do("click Canvas/MenuHolder/ResetButton");
        Assert.True(IsOpen(PopUp(0)));
        Play.Do(ResetYes, "wait 0.1");
        Assert.False(PopUp(0).activeSelf);
        Assert.Equal("Textures/Pimples/default", SpriteOf(Part("Pimples")));
        Assert.False(Game.cucumberLeft.activeSelf);
        Assert.Equal(0, Game.currentScreenClicks[0]);

        // On the final screen the girl can be dragged and the background changed, and reset there
        // returns her to the start position and the background to 0.
        ToSalon(4);
        RectTransform girl = Game.girlHolderOuter.GetComponent<RectTransform>();
        Vector2 start = girl.anchoredPosition;
        Play.Do("click Canvas/FinalScreenHolder/ChangeBackgroundButton", "drag Canvas/GirlHolderWrapper/GirlHolderOuter 100 100 200 300");
        Assert.NotEqual(start, girl.anchoredPosition);
        Assert.Equal("Textures/Backgrounds/1", SpriteOf(Game.background));

        Play.Do("click Canvas/MenuHolder/ResetButton", ResetYes, "wait 0.1");
        Assert.Equal(start, girl.anchoredPosition);
        Assert.Equal("Textures/Backgrounds/0", SpriteOf(Game.background));
        Assert.False(PopUp(0).activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ChangeBackgroundCyclesThroughTheBackgroundsAndWraps()
    {
        Play.Boot();
        Play.ToMakeover();
        ToSalon(4);
        List<string> seen = new List<string>();
        // With three backgrounds, starting at 0, four clicks give 1, 2, 0, 1. Each click plays the
        // change sound and logs an interstitial request with argument 9.
        for (int i = 0; i < 4; i++)
        {
            Play.Do("click Canvas/FinalScreenHolder/ChangeBackgroundButton");
            seen.Add(SpriteOf(Game.background));
        }
        Assert.Equal(new[] { "Textures/Backgrounds/1", "Textures/Backgrounds/2", "Textures/Backgrounds/0", "Textures/Backgrounds/1" }, seen);
        Assert.Equal(4, Play.Count("[Sound] changeBackground-Sound"));
        Assert.Equal(4, Play.Count("[Java] ShowInterstitial(9)"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ContestOpensJudgesAndAVideoImprovesThePlaceWhileDecliningKeepsIt()
    {
        Play.Boot();
        Play.ToMakeover();
        ToSalon(4);
        // The contest opens on a judging text and shows the place after about a second, which is
        // why the test waits 1.1 seconds.
        Play.Do("click Canvas/FinalScreenHolder/ContestButton");
        Assert.True(IsOpen(PopUp(1)));
        Assert.True(Game.isContestOpen);
        Assert.Equal("Judging...", TextOf(Contest + "PlaceText"));
        Assert.True(Play.Logged("[Sound] contestScreenArrival-Voice"));

        Play.Do("wait 1.1");
        Assert.Equal("Place 4", TextOf(Contest + "PlaceText"));
        Assert.True(Play.Find(Contest + "VideoOffer").activeSelf);
        // Declining the video keeps place 4, hides the offer and shows the result text; closing
        // then clears isContestOpen.
        Play.Do("click " + Contest + "VideoOffer/NoVideoButton");
        Assert.Equal("Place 4", TextOf(Contest + "PlaceText"));
        Assert.Equal("Your girl took place 4!", TextOf(Contest + "Result/ResultText"));
        Assert.False(Play.Find(Contest + "VideoOffer").activeSelf);
        Play.Do("click " + Contest + "Result/CloseContestButton", "wait 0.1");
        Assert.False(PopUp(1).activeSelf);
        Assert.False(Game.isContestOpen);

        // Watching the video moves the girl up by one place, from 4 to 3, and plays the swap
        // sound.
        Play.Do("click Canvas/FinalScreenHolder/ContestButton", "wait 1.1", "click " + Contest + "VideoOffer/WatchVideoButton");
        Assert.Contains("ShowVideoReward(4)", UnityPlayer.currentActivity.calls);
        Assert.Equal("Place 3", TextOf(Contest + "PlaceText"));
        Assert.Equal("Your girl took place 3!", TextOf(Contest + "Result/ResultText"));
        Assert.True(Play.Logged("[Sound] contestSwapPlaces-Sound"));
        // Closing with the body's close button also ends the contest and logs an interstitial
        // request with argument 8.
        Play.Do("click Canvas/PopUps/PopUpContest/AnimationHolder/Body/CloseButton", "wait 0.1");
        Assert.False(PopUp(1).activeSelf);
        Assert.False(Game.isContestOpen);
        Assert.True(Play.Logged("[Java] ShowInterstitial(8)"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ScreenshotGoesIntoTheGalleryFolderOnlyWithTheStoragePermission()
    {
        Play.Boot();
        Play.ToMakeover();
        ToSalon(4);
        // The menu is hidden while the screenshot is taken and is back after a second.
        Play.Do("click Canvas/FinalScreenHolder/ScreenshotButton");
        Assert.False(Game.menuHolder.activeSelf);
        Play.Do("wait 1");
        Assert.True(Game.menuHolder.activeSelf);
        // Exactly one Makeover_*.png lands in Pictures/Makeover under the persistent data path,
        // and it starts with the four fixed header bytes. Nothing lands in the plain Makeover
        // folder, and a gallery refresh naming the file is logged.
        string gallery = Path.Combine(Application.persistentDataPath, "Pictures", "Makeover");
        string[] shots = Directory.GetFiles(gallery, "Makeover_*.png");
        Assert.Single(shots);
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(shots[0]).Take(4).ToArray());
        Assert.Empty(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "Makeover")));
        Assert.True(Play.Logged("[Java] RefreshGallery(") && Play.Logged(Path.GetFileName(shots[0]) + ")"));
        Assert.True(Play.Logged("[Sound] takeScreenshot-Sound"));

        Play.Boot();
        // On a second boot, with the storage permission answered DENIED, the permission is
        // requested and no PNG exists anywhere under the persistent data path.
        UnityPlayer.permissionAnswer = "DENIED";
        Play.ToMakeover();
        ToSalon(4);
        Play.Do("click Canvas/FinalScreenHolder/ScreenshotButton", "wait 1");
        Assert.Contains("CheckAndRequestPermission(STORAGE)", UnityPlayer.currentActivity.calls);
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*.png", SearchOption.AllDirectories));
        Assert.False(Play.Logged("[Java] RefreshGallery("));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TutorialsShowOnceAndAreRememberedAcrossRuns()
    {
        Play.Boot();
        Play.ToMakeover();
        Assert.True(Game.tutorialDrag.activeSelf);
        // Applying the last facial care item ends the drag tutorial and shows the next-screen
        // hint.
        Play.Do("drag ActionTypes0Ads/MoisturisingCreme-Apply 100 100 120 300");
        Assert.False(Game.tutorialDrag.activeSelf);
        Assert.True(Game.tutorialNextScreen.activeSelf);
        Assert.True(Play.Logged("[Sound] applyLastFacialCareItem-Voice"));

        Play.Do(Play.Next, "wait 1");
        Assert.False(Game.tutorialNextScreen.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialNextScreenWatched"));
        Assert.True(Game.tutorialClick.activeSelf);
        // The click tutorial marks one step at a time: item type, model, color, and then the
        // stroke that finishes it and saves TutorialClickWatched.
        Assert.Equal(new[] { true, false, false, false }, ClickTutorialParts());
        Play.Do("click ActionTypes1Ads/Hair", "wait 0.1");
        Assert.Equal(new[] { false, true, false, false }, ClickTutorialParts());
        Play.Do("click HairModels(Clone)/Hair-Model0", "wait 0.1");
        Assert.Equal(new[] { false, false, true, false }, ClickTutorialParts());
        Play.Do("click HairColors0(Clone)/Hair-Color1", "wait 0.1");
        Assert.Equal(new[] { false, false, false, true }, ClickTutorialParts());
        Play.Do("stroke 200 300 260 360");
        Assert.False(Game.tutorialClick.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialClickWatched"));

        // After a restart, the saved marks keep all three tutorials hidden.
        Play.Restart();
        Play.ToMakeover();
        Assert.False(Game.tutorialDrag.activeSelf);
        Play.Do("drag ActionTypes0Ads/MoisturisingCreme-Apply 100 100 120 300", "wait 0.1");
        Assert.False(Game.tutorialNextScreen.activeSelf);
        Play.Do(Play.Next, "wait 1");
        Assert.False(Game.tutorialClick.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void DailyReminderUnlocksThePendingItemPicksTheNextAndStopsWhenNoneIsLeft()
    {
        Play.Boot();
        ToGirlSelector();
        // On the first run, item 1-0-1 is stored as the pending unlock and a notification with id
        // 55443310 is scheduled, while the item itself stays locked.
        Assert.Equal("1-0-1", PlayerPrefs.GetString("PendingUnlockItem"));
        Assert.True(UnityPlayer.currentActivity.notifications.ContainsKey(55443310));
        Assert.False(Game.itemLockStatus[0][0][1]);

        Play.Restart();
        // Starting from a clicked notification unlocks the pending item and saves it, then picks
        // 1-0-2 as the next pending item with a new notification.
        UnityPlayer.notificationClicked = true;
        ToGirlSelector();
        Assert.True(Game.itemLockStatus[0][0][1]);
        Assert.Equal(1, PlayerPrefs.GetInt("ItemLock1-0-1"));
        Assert.Equal("1-0-2", PlayerPrefs.GetString("PendingUnlockItem"));
        Assert.True(UnityPlayer.currentActivity.notifications.ContainsKey(55443310));
        // Going home and playing again within the same run neither unlocks 1-0-2 nor changes the
        // pending item.
        Play.Do("click Canvas/MenuHolder/HomeButton", "wait 2", "click Canvas/PlayButton", "wait 1");
        Assert.False(Game.itemLockStatus[0][0][2]);
        Assert.Equal("1-0-2", PlayerPrefs.GetString("PendingUnlockItem"));

        // Once unlock_all_items is bought, the next start from a notification finds nothing left,
        // so the pending value becomes NoItems and no notification is sent or kept.
        Play.Do("click GirlSelectView/Girl1");
        Play.Buy("unlock_all_items");
        Play.Restart();
        UnityPlayer.notificationClicked = true;
        ToGirlSelector();
        Assert.Equal("NoItems", PlayerPrefs.GetString("PendingUnlockItem"));
        Assert.DoesNotContain(UnityPlayer.currentActivity.calls, call => call.StartsWith("SendNotification"));
        Assert.Empty(UnityPlayer.currentActivity.notifications);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ResettingTheWardrobeRestoresOnlyItsPartsAndBringsBackThePants()
    {
        Play.Boot();
        Play.ToMakeover();
        Play.Do("drag ActionTypes0Ads/Pimples-Remove 100 100 120 300");
        ToSalon(1);
        Play.Do("click ActionTypes1Ads/Hair", "wait 0.1", "click HairModels(Clone)/Hair-Model0", "click HairColors0(Clone)/Hair-Color1");
        ToSalon(2);
        // Dress model 9 hides the pants, and shoes model 0 gives its color-0 sprite.
        Play.Do("click ActionTypes2Ads/Dress", "wait 0.1", "click DressModels(Clone)/Dress-Model9", "click ActionTypes2Ads/Shoes", "wait 0.1", "click ShoesModels(Clone)/Shoes-Model0");
        Assert.False(Part("Pants").activeSelf);
        Assert.Equal("Textures/Shoes/0/0", SpriteOf(Part("Shoes")));

        // Reset on the wardrobe screen (category 2) restores only its parts and its click count.
        // The hair from salon 1 and the pimple painting from salon 0 stay, along with their
        // counters of 1.
        Play.Do("click Canvas/MenuHolder/ResetButton", ResetYes, "wait 0.1");
        Assert.True(Part("Pants").activeSelf);
        Assert.Equal("Textures/Dress/default", SpriteOf(Part("Dress")));
        Assert.Equal("Textures/Shoes/default", SpriteOf(Part("Shoes")));
        Assert.Equal(0, Game.currentScreenClicks[2]);
        Assert.Equal("Textures/Hair/0/1", SpriteOf(Part("Hair")));
        Assert.Equal(1, Game.currentScreenClicks[1]);
        Assert.Equal(1f, TextureOf("Pimples").GetPixel(60, 160).a);
        Assert.Equal(1, Game.currentScreenClicks[0]);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ContestPlaceFollowsTheWorkAndAVideoNeverLiftsItPastFirst()
    {
        Play.Boot();
        Play.ToMakeover();
        ToSalon(3);
        Play.Do("click ActionTypes3Ads/Necklace", "wait 0.1");
        // Eight necklace clicks in salon 3 are enough work for place 2 before any video.
        ClickTimes("NecklaceModels(Clone)/Necklace-Model0", 8);
        ToSalon(4);
        Play.Do("click Canvas/FinalScreenHolder/ContestButton", "wait 1.1");
        Assert.Equal("Place 2", TextOf(Contest + "PlaceText"));
        // The video lifts the girl from place 2 to 1. A further reward message for the same offer
        // leaves her at 1 and does not play the swap sound a second time.
        Play.Do("click " + Contest + "VideoOffer/WatchVideoButton");
        Assert.Equal("Place 1", TextOf(Contest + "PlaceText"));
        GameObject.Find("ZenvirixCMS").SendMessage("VideoRewardStatus", "Reward#4");
        Assert.Equal("Place 1", TextOf(Contest + "PlaceText"));
        Assert.Equal("Your girl took place 1!", TextOf(Contest + "Result/ResultText"));
        Assert.Equal(1, Play.Count("[Sound] contestSwapPlaces-Sound"));

        // Four more necklace clicks give place 1 directly, so no video offer is shown.
        Play.Do("click " + Contest + "Result/CloseContestButton", Previous, "wait 1", "click ActionTypes3Ads/Necklace", "wait 0.1");
        ClickTimes("NecklaceModels(Clone)/Necklace-Model0", 4);
        Play.Do(Play.Next, "wait 1", "click Canvas/FinalScreenHolder/ContestButton", "wait 1.1");
        Assert.Equal("Place 1", TextOf(Contest + "PlaceText"));
        Assert.False(Play.Find(Contest + "VideoOffer").activeSelf);
        Assert.Equal("Your girl took place 1!", TextOf(Contest + "Result/ResultText"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void BakingLaysANewPaintingOverThePartsEarlierPainting()
    {
        Play.Boot();
        Play.ToMakeover();
        // The pimple part starts from a blank 8x8 sprite, so after the first drag its texture
        // holds only that stroke, opaque at (110, 200) and clear at (310, 200).
        Part("Pimples").GetComponent<Image>().sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
        Play.Do("drag ActionTypes0Ads/Pimples-Steam 100 100 120 300");
        Texture2D first = TextureOf("Pimples");
        Assert.Equal(1f, first.GetPixel(110, 200).a);
        Assert.Equal(0f, first.GetPixel(310, 200).a);

        // For a second stroke elsewhere, the canvas holds only the new stroke, while the part gets
        // a new texture that keeps both strokes.
        Play.Do("drag ActionTypes0Ads/Pimples-Steam 300 100 320 300");
        Texture2D canvas = Game.girlDraw.GetComponent<MobilePaint>().GetCanvasAsTexture();
        Assert.Equal(0f, canvas.GetPixel(110, 200).a);
        Assert.Equal(1f, canvas.GetPixel(310, 200).a);
        Texture2D second = TextureOf("Pimples");
        Assert.NotSame(first, second);
        Assert.Equal(1f, second.GetPixel(110, 200).a);
        Assert.Equal(1f, second.GetPixel(310, 200).a);
        Assert.Empty(Host.errors);
    }
}
