/*
 * Plays the game's sounds from one object that is kept across scenes, using two static switches,
 * musicOn and soundOn. Update enforces musicOn on the background music every frame, so a toggle
 * takes effect on the next frame. SetSound flips both switches together and saves them. PlaySound
 * lets at most one clip with "-Sound" in its name and one with "-Voice" play at once, stopping the
 * previous clip of the same kind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour
{

    public AudioSource backgroundMusic;
    public AudioSource buttonClick1;
    public AudioSource buttonClick2;
    public AudioSource buttonClick3;
    public AudioSource buttonClick4;
    public AudioSource swipeScrollbar;
    public AudioSource applyOnFace;
    public AudioSource runningShower;
    public AudioSource steamFace;
    public AudioSource takeScreenshot;
    public AudioSource pickUpItem;
    public AudioSource levelUp;
    public AudioSource changeBackground;

    public AudioSource homeScreenArrival;
    public AudioSource pickScreenArrival;

    public AudioSource[] girlGreeting;

    public AudioSource gameScreenArrival;

    public AudioSource removePimples;
    public AudioSource applyFacialMask;
    public AudioSource applyLastFacialCareItem;
    public AudioSource selectHairstyle;
    public AudioSource selectEyes;
    public AudioSource selectEyeliner;
    public AudioSource selectEyeShadow;
    public AudioSource selectEyelashes;
    public AudioSource selectLipstick;

    public AudioSource[] selectWardrobe;


    public AudioSource contestScreenArrival;
    public AudioSource contestSwapPlaces;

    /// <summary>
    /// These are the last sources started for each kind, kept so they can be stopped when another
    /// clip of that kind starts.
    /// </summary>
    private AudioSource currentPlayingSound;
    private AudioSource currentPlayingVoice;

    private static SoundManager instance;

    /// <summary>
    /// A value of 1 means on and 0 means off; both stay 1 until saved values are loaded.
    /// </summary>
    public static int musicOn = 1;
    public static int soundOn = 1;

    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                // The lookup is lazy and returns null if no SoundManager exists in the scene.
                instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
            }
            return instance;
        }
    }

    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(gameObject);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // SetSound always writes both keys together, so checking one key is enough here.
        if (PlayerPrefs.HasKey("SoundOn"))
        {
            musicOn = PlayerPrefs.GetInt("MusicOn");
            soundOn = PlayerPrefs.GetInt("SoundOn");
        }
    }

    // Update is called once per frame
    void Update()
    {

        PlayMusic(backgroundMusic);

    }

    public void SetSound(GameObject soundButton, bool isClickedSoundButton)
    {

        // When the button was not clicked, the switches stay as they are and only the icon is
        // refreshed and the values saved again. For example, with soundOn at 1 and a click, both
        // switches become 0 and the off icon is shown.
        if (isClickedSoundButton && soundOn == 0)
        {
            soundOn = 1;
            musicOn = 1;
        }
        else if (isClickedSoundButton && soundOn == 1)
        {
            soundOn = 0;
            musicOn = 0;
        }

        if (soundOn == 1)
        {
            // The sprite is copied from scene objects named SoundOnIcon or SoundOffIcon, which
            // must exist when this runs.
            soundButton.GetComponent<Image>().sprite = GameObject.Find("SoundOnIcon").GetComponent<Image>().sprite;
        }
        else
        {
            soundButton.GetComponent<Image>().sprite = GameObject.Find("SoundOffIcon").GetComponent<Image>().sprite;
        }

        PlayerPrefs.SetInt("SoundOn", soundOn);
        PlayerPrefs.SetInt("MusicOn", musicOn);
        PlayerPrefs.Save();
    }

    public void PlaySound(AudioSource aSource)
    {

        // The stop happens even when soundOn is 0. For example, a playing "Tap-Sound" is stopped
        // when "Swipe-Sound" is requested.
        if (currentPlayingSound != null && currentPlayingSound.isPlaying && aSource.clip != null && aSource.clip.name.Contains("-Sound"))
        {
            currentPlayingSound.Stop();
        }

        if (currentPlayingVoice != null && currentPlayingVoice.isPlaying && aSource.clip != null && aSource.clip.name.Contains("-Voice"))
        {
            currentPlayingVoice.Stop();
        }

        // A clip whose name has neither tag plays alongside the others and is never tracked.
        if (aSource.clip != null && soundOn == 1)
        {
            aSource.Play();

            if (aSource.clip.name.Contains("-Sound"))
            {
                currentPlayingSound = aSource;
            }

            if (aSource.clip.name.Contains("-Voice"))
            {
                currentPlayingVoice = aSource;
            }
        }
    }

    public void PlaySoundLooped(AudioSource aSource, bool shouldPlay)
    {

        // Play is called only when the source is not already playing, so this can run every frame
        // without restarting the loop; only starting it needs soundOn to be 1.
        if (aSource.clip != null && soundOn == 1 && !aSource.isPlaying && shouldPlay)
        {
            aSource.Play();
        }
        else if (aSource.clip != null && aSource.isPlaying && !shouldPlay)
        {
            aSource.Stop();
        }
    }

    public void PlayMusic(AudioSource aSource)
    {

        // This runs every frame from Update, so music restarts from its beginning as soon as
        // musicOn returns to 1.
        if (aSource.clip != null && musicOn == 1 && !aSource.isPlaying)
        {
            aSource.Play();
        }
        else if (aSource.clip != null && musicOn == 0 && aSource.isPlaying)
        {
            aSource.Stop();
        }
    }

    IEnumerator FadeOut(AudioSource sound, float time)
    {
        float originalVolume = sound.volume;
        while (sound.volume != 0)
        {
            // The volume moves by at most time each frame, so time is a step per frame: a volume
            // of 1 with time 0.1 reaches 0 after 10 frames.
            sound.volume = Mathf.MoveTowards(sound.volume, 0, time);
            yield return null;
        }

        sound.Stop();
        // Restoring the volume makes the next Play start at the original level.
        sound.volume = originalVolume;
    }



}
