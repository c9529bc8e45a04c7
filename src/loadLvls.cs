/*
 * Runs the level selection screen. Awake reads "Unlock", the highest level index open to play.
 * PlayLevel(i) shows that level's description and image, saves i under "Level" and makes the Lets
 * Go button interactable only when i is at or below the unlock value. LetsGoButton loads the
 * "Game" scene, where GamePlay reads "Level", and BackButton loads "Menu", both through
 * LoadAsyncronously. source and Music reach the one AudioSource added in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Button))]
public class loadLvls : MonoBehaviour
{
    public AudioClip soundFx;
    public AudioClip BGMusic;
    AudioSource source { get { return GetComponent<AudioSource>(); } }
    AudioSource Music { get { return GetComponent<AudioSource>(); } }


    public GameObject loadingScreen;
    public GameObject LevelSelection;

    public GameObject LetsGobuttons;

    public Text progressText;

    public Slider slider;

    public Text DescriptionText;
    public string[] descriptions;

    public Image LevelImages_;
    public Sprite[] LevelImages;

    /// <summary>
    /// Read once in Awake; it does not change while this scene is open.
    /// </summary>
    int UnlockLevel;

    public static loadLvls instance;
    private void Awake()
    {
        print("cash : " + PlayerPrefs.GetInt("Cash"));

        instance = this;
        UnlockLevel = PlayerPrefs.GetInt("Unlock");
        print("TOTAL Unlocked : " + UnlockLevel);
    }
    private void Start()
    {
       
        
        
        LevelImages_ = LevelImages_.GetComponent<Image>();
        // Must come before the source and Music accesses below, which fetch this component.
        gameObject.AddComponent<AudioSource>();
        source.clip = soundFx;
        Music.clip = BGMusic;
        BGSound();
        source.playOnAwake = false;
        GoogleAnalyticsV4.instance.LogScreen("Level Selection");

    }

    public void BGSound()
    {
        Music.PlayOneShot(BGMusic);
    }
    public void ButtonPressSound()
    {
        source.PlayOneShot(soundFx);
    }
    public void LetsGoButton()
    {
        loadingScreen.SetActive(true);
        LevelSelection.SetActive(false);
        StartCoroutine(LoadAsyncronously("Game"));
    }
    public void PlayLevel(int i)
    {
        // The button starts disabled and is re-enabled below only for unlocked levels.
        LetsGobuttons.GetComponent<Button>().interactable = false;
        if (i <= 0)
        {
            DescriptionText.text = descriptions[i];
            LevelImages_.sprite = LevelImages[i];
        }

        // With Unlock 2, levels 0 to 2 can be started and level 3 cannot.
        if (i <= UnlockLevel)
        {

            LetsGobuttons.GetComponent<Button>().interactable = true;

        }
        else
        {
            LetsGobuttons.GetComponent<Button>().interactable = false;
        }
        // The choice is saved even for a locked level; the disabled button then keeps it from
        // loading.
        PlayerPrefs.SetInt("Level", i);
        // descriptions and LevelImages need an entry for every index a level button passes in.
        DescriptionText.text = descriptions[i];
        LevelImages_.sprite = LevelImages[i];
        LetsGobuttons.SetActive(true);


    }
    public void BackButton()
    {
        loadingScreen.SetActive(true);
        // The loading screen is shown but the level selection panel is left as it is.
        StartCoroutine(LoadAsyncronously("Menu"));
    }
    IEnumerator LoadAsyncronously(string sceneName)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        while (!operation.isDone)
        {
            float progress = Mathf.Clamp01(operation.progress / 0.9f);
            slider.value = progress;
            progressText.text = (progress * 100f).ToString("00") + "%";
            yield return null;
        }
    }
}
