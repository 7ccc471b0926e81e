using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using com.unity3d.player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Scene paths of the two popups and the children the tests click or read; each longer path is
    /// built from its popup's path, so renaming a popup changes all of them.
    /// </summary>
    const string Promo = "Canvas/PopUps/PopUpInterstitial";
    const string PromoPicture = Promo + "/AnimationHolder/Body/ContentHolder/InterstitialPicture";
    const string OfferWall = "Canvas/PopUps/PopUpCrossPromotionOfferWall";
    const string OfferWallApps = OfferWall + "/AnimationHolder/Body/ContentHolder/ContentBg/ScrollView/";

    /// <summary>
    /// Binding to port 0 lets the system pick an unused loopback port; the listener is stopped
    /// straight away so the server process can bind the same number.
    /// </summary>
    static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Walks up from the test binaries' folder until one holds a "stubs" folder, so the test runs
    /// from any output depth.
    /// </summary>
    static string PromoServerFolder()
    {
        DirectoryInfo folder = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(folder.FullName, "stubs")))
            folder = folder.Parent;
        return Path.Combine(folder.FullName, "stubs", "promo-server");
    }

    /// <summary>
    /// Polls the root URL for up to 100 attempts, each with a one-second client timeout and a 100
    /// ms pause, so the worst case is about 110 seconds. Refused connections and timeouts reach
    /// here as AggregateException because of .Result; they and non-success statuses count as a
    /// failed attempt.
    /// </summary>
    static void WaitUntilAnswering(string baseUrl)
    {
        using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(1) })
        {
            for (int attempt = 0; attempt < 100; attempt++)
            {
                try
                {
                    if (client.GetAsync(baseUrl + "/").Result.IsSuccessStatusCode)
                        return;
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(100);
            }
        }
        throw new TimeoutException("the promo server did not answer at " + baseUrl);
    }

    /// <summary>
    /// ArgumentList passes each argument separately, so a folder path with spaces is not split.
    /// </summary>
    static Process StartPromoServer(int port)
    {
        ProcessStartInfo start = new ProcessStartInfo("python3")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        foreach (string argument in new[] { "-m", "http.server", port.ToString(), "--bind", "127.0.0.1", "--directory", PromoServerFolder() })
            start.ArgumentList.Add(argument);
        Process server = Process.Start(start);
        // Both redirected streams are read and thrown away; a redirected pipe that nobody reads
        // can fill up and block the server.
        server.OutputDataReceived += (sender, line) => { };
        server.ErrorDataReceived += (sender, line) => { };
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();
        return server;
    }

    /// <summary>
    /// With online false nothing is started, yet baseURL still points at the fresh free port, so
    /// every request from the game fails and the offline paths run.
    /// </summary>
    static void WithPromoServer(bool online, Action play)
    {
        string savedBaseUrl = WWW.baseURL;
        int port = FreePort();
        string baseUrl = "http://127.0.0.1:" + port;
        Process server = null;
        try
        {
            if (online)
            {
                server = StartPromoServer(port);
                WaitUntilAnswering(baseUrl);
            }
            WWW.baseURL = baseUrl;
            play();
        }
        finally
        {
            // The finally block restores the previous baseURL and ends the server even when an
            // assertion inside play throws, so later tests start from the same state.
            WWW.baseURL = savedBaseUrl;
            if (server != null)
            {
                if (!server.HasExited)
                    server.Kill();
                // Waiting after Kill lets the process exit fully before Dispose.
                server.WaitForExit();
                server.Dispose();
            }
        }
    }

    /// <summary>
    /// A popup counts as open only when its object is active and its Animator's IsOpen flag is set;
    /// a closing popup can still be active with the flag cleared.
    /// </summary>
    static bool IsOpen(string path)
    {
        return Play.Find(path).activeSelf && Play.Get<Animator>(path).GetBool("IsOpen");
    }

    /// <summary>
    /// Matches whole call strings, argument included, in the order-free list of calls the activity
    /// recorded.
    /// </summary>
    static bool Called(string call)
    {
        return UnityPlayer.currentActivity.calls.Contains(call);
    }

    [Fact]
    public void MainMenuArrivalPlaysTheHomeScreenVoiceOnce()
    {
        Play.Boot();
        Assert.Equal("MainScene", Application.loadedLevelName);
        // Count of exactly 1 checks that booting logs the arrival voice a single time.
        Assert.Equal(1, Play.Count("[Sound] homeScreenArrival-Voice"));
        Assert.True(SoundManager.Instance.homeScreenArrival.isPlaying);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void BackKeyClosesThePromoThenOffersTheExitInterstitialThenQuits()
    {
        Play.Boot();
        // The ad fill is switched on after boot, before the first back key asks whether an
        // interstitial is available.
        UnityPlayer.adsFill = true;
        Assert.True(IsOpen(Promo));
        // The first press only closes the start promo and makes no ad query; the second shows the
        // interstitial; the third quits.
        Play.Do("key escape");
        Assert.False(Play.Find(Promo).activeSelf);
        Assert.False(Called("IsInterstitialAvailable(6)"));
        Play.Do("key escape");
        Assert.True(Called("IsInterstitialAvailable(6)"));
        Assert.True(Called("ShowInterstitial(6)"));
        Assert.False(Play.Find(Promo).activeSelf);
        Assert.False(Application.quitRequested);
        Play.Do("key escape");
        Assert.True(Application.quitRequested);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void BackKeyWithoutAdFillClosesTheLastPopUpFirstAndClosingTheExitPromoQuits()
    {
        WithPromoServer(true, () =>
        {
            Play.Boot();
            UnityPlayer.adsFill = false;
            // Opening the offer wall over the start promo and pressing back closes the promo
            // beneath while the offer wall stays open.
            Play.Do("click Canvas/ButtonCrossPromotion", "key escape");
            Assert.False(Play.Find(Promo).activeSelf);
            Assert.True(IsOpen(OfferWall));
            Play.Do("key escape");
            Assert.False(Play.Find(OfferWall).activeSelf);
            // With no popup left and no ad fill, back opens the promo popup with the exit picture
            // instead of an interstitial.
            Play.Do("key escape");
            Assert.True(IsOpen(Promo));
            Assert.True(Called("IsInterstitialAvailable(6)"));
            Assert.DoesNotContain(UnityPlayer.currentActivity.calls, call => call.StartsWith("ShowInterstitial"));
            Assert.EndsWith("/interstitial/Portrait/exit.png", Play.Get<RawImage>(PromoPicture).texture.name);
            Play.Do("click " + PromoPicture);
            Assert.Equal("market://details?id=com.example.oceanmatch", Application.openedURLs.Last());
            // Closing the exit promo does not quit at once; the quit arrives only after the
            // 1.1-second wait.
            Play.Do("key escape");
            Assert.False(Play.Find(Promo).activeSelf);
            Assert.False(Application.quitRequested);
            Play.Do("wait 1.1");
            Assert.True(Application.quitRequested);
            Assert.Empty(Host.errors);

            // Second half: closing the start promo with its button and waiting never quits, while
            // closing the exit promo opened by back does.
            Play.Restart();
            UnityPlayer.adsFill = false;
            Play.Do("click " + Promo + "/AnimationHolder/Body/CloseButton", "wait 1.1");
            Assert.False(Play.Find(Promo).activeSelf);
            Assert.False(Application.quitRequested);
            Play.Do("key escape", "click " + Promo + "/AnimationHolder/Body/CloseButton");
            Assert.False(Application.quitRequested);
            Play.Do("wait 1.1");
            Assert.True(Application.quitRequested);
            Assert.Empty(Host.errors);
        });
    }

    [Fact]
    public void BackKeyWithRemoveAdsOwnedShowsNoAdvertButQuitsOnlyOnTheSecondPress()
    {
        Play.Boot();
        // The purchase is made from the game scene; after the restart the start promo stays closed
        // and the first back press neither queries ads nor opens the exit promo.
        Play.Do("key escape", "click Canvas/PlayButton", "wait 1");
        Play.Buy("remove_ads");
        Assert.Empty(Host.errors);
        Play.Restart();
        Assert.False(Play.Find(Promo).activeSelf);
        Play.Do("key escape");
        Assert.False(Called("IsInterstitialAvailable(6)"));
        Assert.False(Play.Find(Promo).activeSelf);
        Assert.False(Application.quitRequested);
        Play.Do("key escape");
        Assert.True(Application.quitRequested);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void SoundButtonTurnsSoundAndMusicOffSwapsTheIconAndARestartKeepsThem()
    {
        Play.Boot();
        Play.Do("click Canvas/SoundButton");
        Assert.Equal(0, SoundManager.soundOn);
        Assert.Equal(0, SoundManager.musicOn);
        // The button's sprite must be the very sprite of the hidden off icon, not just an
        // equal-looking one.
        Assert.Same(Play.Get<Image>("Canvas/SoundOffIcon").sprite, Play.Get<Image>("Canvas/SoundButton").sprite);
        Assert.False(SoundManager.Instance.backgroundMusic.isPlaying);
        // The click that turns sound off does not log its own click sound.
        Assert.False(Play.Logged("[Sound] buttonClick3-Sound"));
        // The defaults passed are the opposite of the expected values, so the asserts prove the
        // settings were written. The same holds for the later asserts with default 0.
        Assert.Equal(0, PlayerPrefs.GetInt("SoundOn", 1));
        Assert.Equal(0, PlayerPrefs.GetInt("MusicOn", 1));

        Play.Restart();
        Assert.Equal(0, SoundManager.soundOn);
        Assert.Equal(0, SoundManager.musicOn);
        // After the restart the stored settings hold, so nothing at all is logged under the sound
        // prefix.
        Assert.False(Play.Logged("[Sound]"));
        Assert.Same(Play.Get<Image>("Canvas/SoundOffIcon").sprite, Play.Get<Image>("Canvas/SoundButton").sprite);
        Play.Do("key escape", "click Canvas/PlayButton", "wait 1");
        Assert.Same(Play.Get<Image>("Canvas/SoundOffIcon").sprite, Play.Get<Image>("Canvas/MenuHolder/SoundButton").sprite);
        // Two clicks on the in-game button toggle sound back to off before returning home, where
        // the main button must still show the off icon.
        Play.Do("click Canvas/MenuHolder/SoundButton", "click Canvas/MenuHolder/SoundButton", "click Canvas/MenuHolder/HomeButton", "wait 1");
        Assert.Same(Play.Get<Image>("Canvas/SoundOffIcon").sprite, Play.Get<Image>("Canvas/SoundButton").sprite);
        Play.Do("click Canvas/SoundButton");
        Assert.Equal(1, SoundManager.soundOn);
        Assert.Equal(1, SoundManager.musicOn);
        Assert.Same(Play.Get<Image>("Canvas/SoundOnIcon").sprite, Play.Get<Image>("Canvas/SoundButton").sprite);
        Assert.True(SoundManager.Instance.backgroundMusic.isPlaying);
        Assert.True(Play.Logged("[Sound] backgroundMusic"));
        Assert.Equal(1, PlayerPrefs.GetInt("SoundOn", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("MusicOn", 0));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void SoundManagerKeepsOneSoundAndOneVoiceAndLoopsUntilStopped()
    {
        Play.Boot();
        SoundManager sounds = SoundManager.Instance;
        Play.Do("click Canvas/ButtonCrossPromotion");
        // One sound source plays at a time: a new sound stops the previous sound but leaves the
        // voice playing, and a new voice stops the old voice but not the sound.
        Assert.True(sounds.buttonClick1.isPlaying);
        Assert.True(sounds.homeScreenArrival.isPlaying);
        sounds.PlaySound(sounds.buttonClick2);
        Assert.False(sounds.buttonClick1.isPlaying);
        Assert.True(sounds.homeScreenArrival.isPlaying);
        sounds.PlaySound(sounds.pickScreenArrival);
        Assert.False(sounds.homeScreenArrival.isPlaying);
        Assert.True(sounds.buttonClick2.isPlaying);

        // Starting the same loop twice logs it only once, and it keeps playing after three
        // seconds.
        sounds.PlaySoundLooped(sounds.runningShower, true);
        sounds.PlaySoundLooped(sounds.runningShower, true);
        Play.Do("wait 3");
        Assert.True(sounds.runningShower.isPlaying);
        Assert.Equal(1, Play.Count("[Sound] runningShower-Sound"));
        sounds.PlaySoundLooped(sounds.runningShower, false);
        Assert.False(sounds.runningShower.isPlaying);
        sounds.PlaySoundLooped(sounds.steamFace, true);
        // The sound button is clicked while steamFace loops; stopping the loop afterwards still
        // stops it, and the second click turns sound back on.
        Play.Do("click Canvas/SoundButton");
        sounds.PlaySoundLooped(sounds.steamFace, false);
        Assert.False(sounds.steamFace.isPlaying);
        Play.Do("click Canvas/SoundButton");

        sounds.PlaySound(sounds.buttonClick3);
        // Setting the static flag directly makes PlaySound stop the current sound without starting
        // or logging the new one.
        SoundManager.soundOn = 0;
        sounds.PlaySound(sounds.buttonClick4);
        Assert.False(sounds.buttonClick3.isPlaying);
        Assert.False(Play.Logged("[Sound] buttonClick4-Sound"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PlayAndHomeButtonsGoThroughPreloadSceneAndKeepThePersistentObjects()
    {
        Play.Boot();
        ZenvirixCMS cms = ZenvirixCMS.Instance;
        SoundManager sounds = SoundManager.Instance;
        // Play goes through PreloadScene and, one second later, reaches GameScene.
        Play.Do("key escape", "click Canvas/PlayButton");
        Assert.Equal("PreloadScene", Application.loadedLevelName);
        Play.Do("wait 1");
        Assert.Equal("GameScene", Application.loadedLevelName);
        // The same component instances are found after the scene change, so these objects survive
        // scene loads.
        Assert.Same(cms, GameObject.Find("ZenvirixCMS").GetComponent<ZenvirixCMS>());
        Assert.Same(sounds, GameObject.Find("SoundManager").GetComponent<SoundManager>());
        Assert.True(Play.Logged("[Sound] pickScreenArrival-Voice"));

        // Home hides the banner and returns through PreloadScene; the arrival voice is counted
        // again, giving 2, and the start promo stays closed.
        Play.Do("click MenuHolder/HomeButton");
        Assert.Equal("PreloadScene", Application.loadedLevelName);
        Assert.True(Called("HideBanner()"));
        Play.Do("wait 1");
        Assert.Equal("MainScene", Application.loadedLevelName);
        Assert.Same(cms, GameObject.Find("ZenvirixCMS").GetComponent<ZenvirixCMS>());
        Assert.NotNull(GameObject.Find("CrossPromotion"));
        Assert.Equal(2, Play.Count("[Sound] homeScreenArrival-Voice"));
        Assert.False(Play.Find(Promo).activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void OnlineTheOfferWallAndStartPromoHoldTheDownloadedAppsWithoutThisOne()
    {
        WithPromoServer(true, () =>
        {
            Play.Boot();
            // Online, the start promo shows the downloaded start picture; clicking it opens the
            // first app's store page without a referrer.
            Assert.EndsWith("/interstitial/Portrait/start.png", Play.Get<RawImage>(PromoPicture).texture.name);
            Play.Do("click " + PromoPicture, "key escape", "click Canvas/ButtonCrossPromotion");
            Assert.Equal("market://details?id=com.example.puzzlegarden", Application.openedURLs.Last());
            // The offer wall lists the two downloaded apps first and fills the remaining slots
            // with house games.
            Assert.Equal(new[] { "Puzzle Garden", "Ocean Match", "House game 2", "House game 3" },
                Enumerable.Range(0, 4).Select(app => Play.Get<Text>(OfferWallApps + "App" + app + "/Name").text));
            Assert.EndsWith("/icons/puzzlegarden.png", Play.Get<RawImage>(OfferWallApps + "App0/IconHolder/Icon").texture.name);
            Assert.EndsWith("/icons/oceanmatch.png", Play.Get<RawImage>(OfferWallApps + "App1/IconHolder/Icon").texture.name);
            Play.Do("click " + OfferWallApps + "App0");
            // Clicks from the offer wall add an OfferWall referrer to the store link.
            Assert.Equal("market://details?id=com.example.puzzlegarden&referrer=utm_source=OfferWall", Application.openedURLs.Last());

            RawImage changer = Play.Get<RawImage>("Canvas/ButtonCrossPromotion");
            Assert.EndsWith("/icons/puzzlegarden.png", changer.texture.name);
            // After three seconds the cross-promotion button moves from the first app's icon to
            // the second.
            Play.Do("wait 3");
            Assert.EndsWith("/icons/oceanmatch.png", changer.texture.name);
            Assert.Empty(Host.errors);
        });
    }

    [Fact]
    public void OfflineTheIconChangerRotatesItsOwnIconsAndTheHouseBannerOpensItsStorePage()
    {
        WithPromoServer(false, () =>
        {
            Play.Boot();
            // Offline, the offer wall and icon changer fall back to house entries and textures
            // loaded from Resources.
            Assert.Equal("House game 0", Play.Get<Text>(OfferWallApps + "App0/Name").text);
            OfferWallIconChanger changer = Play.Get<OfferWallIconChanger>("Canvas/ButtonCrossPromotion");
            RawImage icon = Play.Get<RawImage>("Canvas/ButtonCrossPromotion");
            Assert.Equal("Textures/OfferWall/Offline0", icon.texture.name);
            List<(float time, string name)> changes = new List<(float time, string name)>();
            // Each frame the icon name is compared with the one before, and each change is
            // recorded with Time.time.
            for (int frame = 0; frame < 7 * 30; frame++)
            {
                string before = icon.texture.name;
                Host.Frame();
                if (icon.texture.name != before)
                    changes.Add((Time.time, icon.texture.name));
            }
            Assert.Equal(new[] { "Textures/OfferWall/Offline1", "Textures/OfferWall/Offline0" }, changes.Select(change => change.name));
            // Exactly two changes must occur, back and forth, spaced timePeriodOfChange apart
            // within 0.05 seconds.
            Assert.InRange(changes[1].time - changes[0].time, changer.timePeriodOfChange - 0.05f, changer.timePeriodOfChange + 0.05f);

            Assert.Equal("House game 0", Play.Get<Text>("Canvas/ZenvirixBanner/AnimationHolder/Text").text);
            Play.Do("click Canvas/ZenvirixBanner/AnimationHolder");
            Assert.Equal("market://details?id=com.example.house0", Application.openedURLs.Last());
            Assert.Empty(Host.errors);
        });
    }

    [Fact]
    public void PopUpsOpenThroughTheAnimatorAndTheSideMenuPlaysItsAnimations()
    {
        Play.Boot();
        Play.Do("click Canvas/ButtonCrossPromotion");
        Assert.True(IsOpen(OfferWall));
        Play.Do("click " + OfferWall + "/AnimationHolder/Body/CloseButton");
        // Closing clears IsOpen and leaves the popup inactive by the time Play.Do returns.
        Assert.False(Play.Get<Animator>(OfferWall).GetBool("IsOpen"));
        Assert.False(Play.Find(OfferWall).activeSelf);

        // In the game scene the side menu's Animator state names the animation each button played.
        Play.Do("key escape", "click Canvas/PlayButton", "wait 1", "click MenuHolder/SideMenu/OpenMenuButton");
        Assert.Equal("OpenMenu", Play.Get<Animator>("Canvas/MenuHolder/SideMenu").currentState);
        Play.Do("click MenuHolder/SideMenu/CloseMenuButton");
        Assert.Equal("CloseMenu", Play.Get<Animator>("Canvas/MenuHolder/SideMenu").currentState);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AClosedPopUpEndsAtTheEndOfTheFrameUnlessReopenedAndDisableObjectSkipsMissingOnes()
    {
        Play.Boot();
        MenuManager menu = Play.Get<MenuManager>("Canvas");
        GameObject promo = Play.Find(Promo);
        // Inside Host.Run the closed popup stays active with IsOpen cleared; it is only
        // deactivated by the following frame.
        Host.Run(() => menu.ClosePopUpMenu(promo));
        Assert.True(promo.activeSelf);
        Assert.False(promo.GetComponent<Animator>().GetBool("IsOpen"));
        Host.Frame();
        Assert.False(promo.activeSelf);

        // Show, close and show again in one run leave the popup open after the frame, so the
        // pending deactivation is dropped on reopen.
        Host.Run(() =>
        {
            menu.ShowPopUpMenu(promo);
            menu.ClosePopUpMenu(promo);
            menu.ShowPopUpMenu(promo);
        });
        Host.Frame();
        Assert.True(IsOpen(Promo));

        Menu panel = promo.GetComponent<Menu>();
        // DisableObject finds the object by name; a second call on the already inactive popup and
        // a call with an unknown name log no error.
        panel.DisableObject("PopUpInterstitial");
        Assert.False(promo.activeSelf);
        panel.DisableObject("PopUpInterstitial");
        panel.DisableObject("NoSuchPanel");
        Assert.False(promo.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void LogHelpersWrapTextInRichTextTagsAndLogTextIsFoundInTheMainScene()
    {
        Play.Boot();
        Assert.Same(Play.Get<Text>("Canvas/LogText"), HelperScript.LogText);
        // Colored accepts both a Colors value and a hex string and wraps the text in a color tag.
        Assert.Equal("<color=red>offline</color>", "offline".Colored(Colors.red));
        Assert.Equal("<color=#00ff00>ready</color>", "ready".Colored("#00ff00"));
        Assert.Equal("<size=14>level</size>", "level".Sized(14));
        // Italics is applied first, so its tag sits inside the bold tag.
        Assert.Equal("<b><i>done</i></b>", "done".Italics().Bold());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void IntroLoadingLoadsTheSplash()
    {
        // Booting with false, then disabling PreloadScript, leaves LoadSpashScreen as the only
        // scene change, which Host.Frame then lets load.
        Play.Boot(false);
        Play.Get<PreloadScript>("Preload").enabled = false;
        Play.Get<IntroLoading>("Preload").LoadSpashScreen();
        Host.Frame();
        Assert.Equal("Splash", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("SoundManager"));
        Assert.Empty(Host.errors);
    }
}
