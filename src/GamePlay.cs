/*
 * Runs one level from start to checkout. Start reads the level index, cash and ATM balance from
 * PlayerPrefs, activates that level under levels, places the player and starts a cutscene or
 * description. HaveItems counts pickups reported by ClickableObjects through ItemsPickUp; Update
 * and CartPickup use it to show the next item's markers, and LastPoint appears once it reaches the
 * level's item count. Money lives in the "Cash" and "CashAtm" keys: BuyStuff pays, WithDrawCash
 * moves ATM money to pocket, and victory raises "Unlock". Scene changes go through
 * LoadAsyncronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GamePlay : MonoBehaviour
{
    public static GamePlay instance;

    public GameObject env;

    public int[] ItemsPrice;
    public int[] RewardCash;
    public int[] Number_Of_Items_in_Level;
    public AudioClip SoundFx;
    public AudioClip GamePlayBG;
    public AudioClip LevelCompeletFx;
    public AudioClip ButtonPressed;
    public AudioClip cashSfx;
    /// <summary>
    /// All five properties call GetComponent and so reach the one AudioSource that Start adds. Each
    /// clip assignment in Start overwrites the last, and every play call passes its clip to
    /// PlayOneShot.
    /// </summary>
    AudioSource CashFX { get { return GetComponent<AudioSource>(); } }
    AudioSource SFX { get { return GetComponent<AudioSource>(); } }
    AudioSource BPress { get { return GetComponent<AudioSource>(); } }
    AudioSource MFX { get { return GetComponent<AudioSource>(); } }
    AudioSource LevelCompelete { get { return GetComponent<AudioSource>(); } }
    [HideInInspector]
    public int lvl;
    [HideInInspector]
    public int cash;
    [HideInInspector]
    public int AtmCash;
    [HideInInspector]
    public int HaveItems;
    Transform target;

    Animator groceriesAnimator;
    Animator tipsAnimator;
    public string[] descriptions;
    public string[] Tips;
    public string[] ListItems;
    public Transform levels;
    public Transform MartDoor;
    public Transform cart;

    public GameObject NotConToInternetPanel;
    public GameObject ATmRewardButton;
    public GameObject PlayerCam;
    public GameObject payCashTip;
    public GameObject Tipspanel;
    public Text DescriptionText;
    public Text Tip_;
    public GameObject DownButton_;
    public GameObject UpButton_;
    public GameObject Groceriespanel;
    public GameObject GroceriesBackListButton_;
    public GameObject GroceriesListButton_;
    public GameObject ATM;
    public GameObject RccCanvs;
    public GameObject RccCam;
    public GameObject Arrow;
    public GameObject CartControls;
    public GameObject CartPickButton;
    public GameObject NextButton;
    public GameObject CartLeaveButton;
    public GameObject MiniMap;
    public GameObject CarDoorButton;

    public GameObject Player;
    public GameObject PlayerCar;

    public GameObject Casheir;

    public GameObject LvlEndPlayer;

    public GameObject TLController;

    public GameObject CarPlayerTransform;
    public GameObject PausePanel;



    public GameObject LevelCompeletePanel;
    public GameObject NotEnoughCashpanel;
    public GameObject ATMNotEnoughCash;
    public Text progressText;
    public GameObject LoadingScreen;
    public GameObject ATMButton;
    public Text CashTxt;
    public Text TotalPrice;
    public Text ATMCash_;
    public Text List;
    public GameObject PayBillPanel;

    public GameObject CartCam;
    public GameObject CartCashWalaSpawn;

    public GameObject LastPoint;

    public GameObject DiscriptionPanel;

    public Slider slider;
    public Image Bill;
    public Sprite[] BillImages;

    void Start()
    {

        instance = this;
        env.SetActive(true);

        // Must run before the property accesses below, because each of them fetches this
        // component.
        gameObject.AddComponent<AudioSource>();
        SFX.clip = SoundFx;
        MFX.clip = GamePlayBG;
        BPress.clip = ButtonPressed;
        CashFX.clip = cashSfx;
        LevelCompelete.clip = LevelCompeletFx;
        BPress.playOnAwake = false;
        SFX.playOnAwake = false;
        CashFX.playOnAwake = false;
        LevelCompelete.playOnAwake = false;
        groceriesAnimator = Groceriespanel.GetComponent<Animator>();
        tipsAnimator = Tipspanel.GetComponent<Animator>();

        Bill = Bill.GetComponent<Image>();

        // GetInt yields 0 for a missing key, so a first run starts at level 0 with no cash.
        lvl = PlayerPrefs.GetInt("Level");
        print("level : " + lvl);
        cash = PlayerPrefs.GetInt("Cash");
        AtmCash = PlayerPrefs.GetInt("CashAtm");

        CashTxt.text = PlayerPrefs.GetInt("Cash").ToString();

        // descriptions, Tips and ListItems need one entry per level index.
        DescriptionText.text = descriptions[lvl];
        Tip_.text = Tips[lvl];
        List.text = ListItems[lvl];

        levels.GetChild(lvl).gameObject.SetActive(true);
        // Child 0 of the level is the player's spawn pose.
        Player.transform.SetPositionAndRotation(levels.GetChild(lvl).GetChild(0).position, levels.GetChild(lvl).GetChild(0).rotation);

        // Levels 0 and 2 open with a cutscene, levels 1 and 3 to 9 show the description panel, and
        // any other index gets neither.
        if (lvl == 0)
        {
            TLController.GetComponent<TimelineController>().Cutscene = Cutscene.Level1Start;
            TLController.GetComponent<TimelineController>().Play();
        }
        else if (lvl == 2)
        {
            TLController.GetComponent<TimelineController>().Cutscene = Cutscene.Level3Start;
            TLController.GetComponent<TimelineController>().Play();
        }
        else if (lvl == 1 || lvl == 3 || lvl == 4 || lvl == 5 || lvl == 6 || lvl == 7 || lvl == 8 || lvl == 9)
        {
            DiscriptionPanel.SetActive(true);
        }
        print("cash : " + PlayerPrefs.GetInt("Cash"));
        GoogleAnalyticsV4.instance.LogScreen("Game Play Level : " + lvl);
    }
    void Update()
    {
        if (GameObject.FindGameObjectWithTag("Parking") != null)
        {
            target = GameObject.FindWithTag("Parking").transform;
        }
        Arrow.transform.LookAt(target);
        // Markers are refreshed only while the cart camera is active.
        if (CartCam.activeInHierarchy)
        {
            if (HaveItems < Number_Of_Items_in_Level[lvl])
            {
                // Children 1 and 3 of the level hold one marker per item, chosen by HaveItems:
                // with HaveItems 1 the second markers turn on. Earlier markers are not turned off
                // here.
                levels.GetChild(lvl).GetChild(1).GetChild(HaveItems).gameObject.SetActive(true);
                levels.GetChild(lvl).GetChild(3).GetChild(HaveItems).gameObject.SetActive(true);
            }
            else if (HaveItems == Number_Of_Items_in_Level[lvl])
            {
                
                if (CartMove.instance.lastPoint)
                {
                    LastPoint.SetActive(true);
                }
            }
        }

    }
    public void CartPickup()
    {
        // The pickup runs only while the player's collision info names the object "CART".
        if (Player.GetComponent<playerConditioner>().CollInfo.name == "CART")
        {
            CartMove.instance.enabled = true;
            MiniMap.GetComponent<MapCanvasController>().playerTransform = cart;
            CartMove.instance.moveValue = 0;
            // The cart has physics only while pushed; CartLeave sets it kinematic again.
            cart.gameObject.GetComponent<Rigidbody>().isKinematic = false;
            CartCam.transform.position = cart.GetChild(1).position;
            CartCam.transform.rotation = cart.GetChild(1).rotation;
            CartPickButton.SetActive(false);
            // With nothing picked yet, the first item's markers are shown straight away.
            if (HaveItems <= 0)
            {
                levels.GetChild(lvl).GetChild(1).GetChild(0).gameObject.SetActive(true);
                levels.GetChild(lvl).GetChild(3).GetChild(0).gameObject.SetActive(true);
            }
        }
    }
    public void CartLeave()
    {
        Player.transform.SetPositionAndRotation(
            CartMove.instance.cartPlayerSwapn.position,
            CartMove.instance.cartPlayerSwapn.rotation
            );
        MiniMap.GetComponent<MapCanvasController>().playerTransform = Player.transform;
        cart.gameObject.GetComponent<MapMarker>().isActive = true;
        cart.gameObject.GetComponent<Rigidbody>().isKinematic = true;
        // Hides the markers of the item being sought; the count check keeps the index in range
        // once every item is taken.
        if (HaveItems < Number_Of_Items_in_Level[lvl])
        {
            levels.GetChild(lvl).GetChild(1).GetChild(HaveItems).gameObject.SetActive(false);
            levels.GetChild(lvl).GetChild(3).GetChild(HaveItems).gameObject.SetActive(false);
        }

    }
    public void CarLeave()
    {
        Player.transform.SetPositionAndRotation(
            CarPlayerTransform.transform.position,
            CarPlayerTransform.transform.rotation
            );
        TLController.GetComponent<TimelineController>().Cutscene = Cutscene.CarOut;
        TLController.GetComponent<TimelineController>().Play();
        MiniMap.GetComponent<MapCanvasController>().playerTransform = Player.transform;
        PlayerCar.GetComponent<Rigidbody>().isKinematic = true;
        PlayerCar.GetComponent<MapMarker>().isActive = true;
        CartLeaveButton.SetActive(false);
        
    }
    public void CarDrive()
    {
        // Entering the car requires the player's collision info to name "CarDoorOpenObject".
        if (Player.GetComponent<playerConditioner>().CollInfo.name == "CarDoorOpenObject")
        {
            TLController.GetComponent<TimelineController>().Cutscene = Cutscene.EnteringCar;
            TLController.GetComponent<TimelineController>().Play();
            MiniMap.GetComponent<MapCanvasController>().playerTransform = PlayerCar.transform;
            PlayerCar.GetComponent<MapMarker>().isActive = false;
            PlayerCar.GetComponent<Rigidbody>().isKinematic = false;
            CarDoorButton.SetActive(false);
        }
        
    }
    public void BuyStuff()
    {
        // Uses the saved "Cash", not the cash field. For example, 500 cash against a price of 300
        // leaves 200 and adds RewardCash[lvl] to the ATM balance.
        if (PlayerPrefs.GetInt("Cash") >= ItemsPrice[lvl])
        {
            PlayerPrefs.SetInt("Cash", (PlayerPrefs.GetInt("Cash") - ItemsPrice[lvl]));
            PlayerPrefs.SetInt("CashAtm", (PlayerPrefs.GetInt("CashAtm") + RewardCash[lvl]));           
            victory();
        }
        else
        {
            NotEnoughCashpanel.SetActive(true);
            Debug.Log("Not enough cash");
        }

    }
    public void ATMButton_()
    {
        ATMCash_.text = PlayerPrefs.GetInt("CashAtm").ToString();

    }
    public void WithDrawCash(int amount)
    {
        // Moves the amount from the ATM balance to pocket cash only if all of it is there; there is
        // no partial withdrawal.
        if (PlayerPrefs.GetInt("CashAtm") >= amount)
        {

            // With 1500 in the ATM, withdrawing 1000 leaves 500 there and adds 1000 to pocket
            // cash, and ATMButton_ refreshes the shown balance.
            PlayerPrefs.SetInt("CashAtm", PlayerPrefs.GetInt("CashAtm") - amount);
            ATMButton_();

            PlayerPrefs.SetInt("Cash", (PlayerPrefs.GetInt("Cash") + amount));
            CashTxt.text = PlayerPrefs.GetInt("Cash").ToString();
        }
        else
        {
            ATMNotEnoughCash.SetActive(true);
            print("Not enough cash");
        }
    }
    public void NotEnoughCashOkButton()
    {
        // Returns the cart to CartCashWalaSpawn and the player to the cart's exit pose, switches
        // back to the player camera and shows LastPoint again five seconds later.
        cart.SetPositionAndRotation(
            CartCashWalaSpawn.transform.position,
            CartCashWalaSpawn.transform.rotation
            );

        Player.transform.SetPositionAndRotation(
            CartMove.instance.cartPlayerSwapn.position,
            CartMove.instance.cartPlayerSwapn.rotation
            );
        LvlEndPlayer.SetActive(false);
        LastPoint.SetActive(false);
        CartCam.SetActive(false);
        PlayerCam.SetActive(true);
        Invoke("lastPointFun",5);
    }
    void lastPointFun() 
    {
        LastPoint.SetActive(true);
    }

    public void ItemsPickUp()
    {
        // The check caps HaveItems at the level's item count. With 3 items, the third pickup makes
        // it 3 and shows LastPoint and payCashTip.
        if (HaveItems < Number_Of_Items_in_Level[lvl])
        {
            HaveItems++;
            Debug.Log(HaveItems);
        }
        if (HaveItems == Number_Of_Items_in_Level[lvl])
        {
            
            LastPoint.SetActive(true);
            payCashTip.SetActive(true);
        }
    }

    public void victory()
    {
        // Unlock rises only when the finished level is the highest unlocked one: Level 2 with
        // Unlock 2 gives 3, while replaying level 1 leaves it unchanged.
        if (PlayerPrefs.GetInt("Level") == PlayerPrefs.GetInt("Unlock"))
        {
            PlayerPrefs.SetInt("Unlock", PlayerPrefs.GetInt("Unlock") + 1);
        }
        // Index 9 is treated as the last level, so no Next button is offered.
        if (PlayerPrefs.GetInt("Level") == 9)
        {
            NextButton.SetActive(false);
        }

        LevelCompeletSound();
        LevelCompeletePanel.SetActive(true);
        AddsCalling.LevelCompleted();
        GoogleAnalyticsV4.instance.LogScreen("Completed Level : " + lvl);
    }
    public void Home()
    {
        StartCoroutine(LoadAsyncronously("Menu"));
        LoadingScreen.SetActive(true);
        // Restores time in case Pause had stopped it.
        Time.timeScale = 1.0f;
    }
    public void RePlay()
    {
        StartCoroutine(LoadAsyncronously("Game"));
        Time.timeScale = 1.0f;
        LoadingScreen.SetActive(true);
    }
    public void NextLevel()
    {
        Time.timeScale = 1.0f;
        // The incremented "Level" is saved before loading, so Start in the reloaded scene reads
        // the new index.
        PlayerPrefs.SetInt("Level", PlayerPrefs.GetInt("Level") + 1);
        LoadingScreen.SetActive(true);
        StartCoroutine(LoadAsyncronously("Game"));
    }
    public void GroceriesListButton()
    {
        groceriesAnimator.SetBool("h", true);
        groceriesAnimator.SetBool("back", false);
        GroceriesListButton_.SetActive(false);
        GroceriesBackListButton_.SetActive(true);
    }
    public void GroceriesBackListButton()
    {
        groceriesAnimator.SetBool("h", false);
        groceriesAnimator.SetBool("back", true);
        GroceriesBackListButton_.SetActive(false);
        GroceriesListButton_.SetActive(true);
    }

    public void Upbutton()
    {
        tipsAnimator.SetBool("down", true);
        tipsAnimator.SetBool("up", false);
        UpButton_.SetActive(false);
        DownButton_.SetActive(true);

    }
    public void DownButton()
    {
        tipsAnimator.SetBool("down", false);
        tipsAnimator.SetBool("up", true);
        UpButton_.SetActive(true);
        DownButton_.SetActive(false);
    }
    public void Resume()
    {
        Time.timeScale = 1.0f;
        PausePanel.SetActive(false);
        // The RCC canvas comes back only when its camera is active.
        if (RccCam.activeInHierarchy)
        {
            RccCanvs.SetActive(true);
        }
        else
        {
            RccCanvs.SetActive(false);
        }
       

    }
    public void Pause()
    {
        // With timeScale 0 deltaTime becomes 0, so the per-frame moves and lerps in the game
        // scripts stop, although Update still runs.
        Time.timeScale = 0.0f;
        PausePanel.SetActive(true);
        AddsCalling.Pause();

    }
    public void ButtonpressedSound()
    {
        BPress.PlayOneShot(ButtonPressed);
        BPress.loop = false;
    }


    public void LevelCompeletSound()
    {
        LevelCompelete.PlayOneShot(LevelCompeletFx);
        LevelCompelete.loop = false;
    }
    public void BGMusic()
    {
        MFX.PlayOneShot(GamePlayBG);
        MFX.loop = true;
    }
    public void CashSound()
    {
        CashFX.PlayOneShot(cashSfx);
        CashFX.loop = false;
    }
    public void GrabThingsSfx()
    {
        SFX.PlayOneShot(SoundFx);
        SFX.loop = false;
    }
    IEnumerator LoadAsyncronously(string sceneName)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        while (!operation.isDone)
        {
            // The reported progress stalls at 0.9 until activation, so dividing by 0.9 maps it to
            // 0 to 1. For example, 0.45 becomes 0.5 and shows "50%", and the "00" format keeps at
            // least two digits.
            float progress = Mathf.Clamp01(operation.progress / 0.9f);
            slider.value = progress;
            progressText.text = (progress * 100f).ToString("00") + "%";
            yield return null;
        }
    }
    public void Run_(bool running)
    {
        // Sets the player's "run" animator flag to the given value.
        if (running)
        {
            Player.GetComponent<Animator>().SetBool("run", true);
        }
        else
        {
            Player.GetComponent<Animator>().SetBool("run", false);
        }
    }
    //Advertisement Calling
    public void Free_Cash()
    {
        // Without a connection only the panel shows. Otherwise the ATM balance rises by 1000
        // before AddsCalling.RewardedVideo is called, and the reward button stays non-interactable
        // afterwards.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NotConToInternetPanel.SetActive(true);
        }
        else
        {
            PlayerPrefs.SetInt("CashAtm", PlayerPrefs.GetInt("CashAtm") + 1000);
            ATMCash_.text = PlayerPrefs.GetInt("CashAtm").ToString();
            ATmRewardButton.GetComponent<Button>().interactable = false;
            AddsCalling.RewardedVideo();
        }
    }
}
