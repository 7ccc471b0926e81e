/*
 * Follows the app's start from PreloadScene through Splash to MainScene and checks that the
 * persistent manager objects exist, each found by name, and that the home arrival voice is played.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartUpGoesThroughSplashToTheMainMenuWithThePersistentObjectsOnce()
    {
        Play.Boot(false);
        Assert.Equal("PreloadScene", Application.loadedLevelName);
        // PreloadScene stays loaded until two frames have passed, and only then is Splash the
        // loaded scene.
        Host.Frame();
        Host.Frame();
        Assert.Equal("Splash", Application.loadedLevelName);
        Host.Run(Scenes.SplashTime + 0.5f);
        Assert.Equal("MainScene", Application.loadedLevelName);
        foreach (string name in new[] { "SoundManager", "ZenvirixCMS", "ZenvirixAndroidInApps", "CrossPromotion", "NotifficationsManager" })
            Assert.NotNull(GameObject.Find(name));
        Assert.True(Play.Logged("[Sound] homeScreenArrival-Voice"));
        Assert.Empty(Host.errors);
    }
}
