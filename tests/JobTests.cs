/*
 * Drives a game from xUnit tests through a scripted host. Each test builds a script of typed
 * commands: scene loads, handler calls, waits, walks, taps and object toggles. `Run` feeds that
 * script line by line to `Host.Run`. The test then checks objects looked up by name,
 * `PlayerPrefs`, `Time.timeScale` and the console lines captured in `output`. The script constants
 * build on one another, from `InGame` to `InCart` to `AtCheckout`, with `PickOne` repeated once
 * per listed item, so a later step relies on every command before it.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of the game, then the rules they rest on, all through the example host's
/// scenes and typed commands.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Chooses level index 0 and presses Let's Go. The 0.2 s wait outlasts the loading bar, which
    /// still shows 33% at 0.02 s in the loading test.
    /// </summary>
    const string InGame = "loadLvls PlayLevel 0\nloadLvls LetsGoButton\nwait 0.2\n";
    /// <summary>
    /// After the wait lets the cart's trigger register, the pickup is called and the cameras and
    /// controls are switched by hand.
    /// </summary>
    const string InCart = InGame + "walk CART\nwait 0.1\nGamePlay CartPickup\non CartCam\noff PlayerCam\non CartControls\non CartLeaveButton\n";
    /// <summary>
    /// The 0.3 s drive reaches the next stop, 1 s lets the shelf camera stop, the tap picks the
    /// item, and 2.5 s lets it go into the cart and the controls come back.
    /// </summary>
    const string PickOne = "CartMove Move 1\nwait 0.3\nwait 1\ntap\nwait 2.5\n";
    /// <summary>
    /// Two picks cover the two listed items (Milk, Bread), and the last one-second drive reaches
    /// the checkout.
    /// </summary>
    const string AtCheckout = InCart + PickOne + PickOne + "CartMove Move 1\nwait 1\n";
    /// <summary>
    /// Each test class instance gets its own writer, so EndsWith and Contains checks see only what
    /// this test's host printed.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public JobTests()
    {
        // Redirected before `Host.Start` because start-up already prints lines that
        // `ALevelStartsFromPlayerPrefs` checks for.
        System.Console.SetOut(output);
        Host.Start();
    }

    static void Run(string script)
    {
        // Every constant ends in a newline so the constants can be joined, and the pieces go to
        // the host strictly in order.
        foreach (var line in script.Split('\n'))
        {
            Host.Run(line);
        }
    }

    static GameObject Obj(string name)
    {
        return Host.Find(name);
    }

    static bool Shown(string name)
    {
        // Uses `activeInHierarchy`, so an object whose parent is off counts as hidden.
        return Host.Find(name).activeInHierarchy;
    }

    static T Comp<T>(string name)
    {
        return Host.Find(name).GetComponent<T>();
    }

    static void Near(Vector3 expected, Vector3 actual, float within = 0.01f)
    {
        // Compares by distance, not per axis. For example, an expected (0,0,10) against an actual
        // (0,0,10.005) passes under the default 0.01.
        Assert.True((expected - actual).magnitude < within, expected + " expected, got " + actual);
    }

    [Fact]
    public void ChoosingALevelShowsItSavesItAndLetsGoOnlyIfUnlocked()
    {
        Run("loadLvls PlayLevel 0");
        // Description and image use the 1-based level number, while the saved "Level" pref keeps
        // the 0-based index.
        Assert.Equal("Level 1: the shopping trip", Comp<Text>("DescriptionText").text);
        Assert.Equal("Level image 1", Comp<Image>("LevelImages_").sprite.name);
        Assert.True(Shown("LetsGobuttons"));
        Assert.True(Comp<Button>("LetsGobuttons").interactable);
        Assert.Equal(0, PlayerPrefs.GetInt("Level"));
        // A locked level keeps Let's Go off until it is unlocked.
        Run("loadLvls PlayLevel 3");
        Assert.False(Comp<Button>("LetsGobuttons").interactable);
        Assert.Equal("Level image 4", Comp<Image>("LevelImages_").sprite.name);
        Assert.Equal(3, PlayerPrefs.GetInt("Level"));
        PlayerPrefs.SetInt("Unlock", 3);
        // Going back and waiting before choosing again makes the selection re-read "Unlock".
        Run("loadLvls BackButton\nwait 0.1\nloadLvls PlayLevel 3");
        Assert.True(Comp<Button>("LetsGobuttons").interactable);
    }

    [Fact]
    public void ScenesChangeBehindTheLoadingBar()
    {
        Run("loadLvls PlayLevel 0\nloadLvls LetsGoButton\nwait 0.02");
        Assert.True(Shown("loadingScreen"));
        // One third of the bar at 0.02 s, compared to two decimal places.
        Assert.Equal(0.333f, Comp<Slider>("slider").value, 2);
        Assert.Equal("33%", Comp<Text>("progressText").text);
        // Pause leaves time frozen, so each exit from pause is checked for restoring `timeScale`
        // to 1.
        Run("wait 0.1\nGamePlay Pause\nGamePlay NextLevel");
        Assert.Equal(1, Time.timeScale);
        Run("wait 0.1\nGamePlay Pause\nGamePlay RePlay\nwait 0.1");
        Assert.Equal(1, Time.timeScale);
        // RePlay after NextLevel from level 0 stays on level 1.
        Assert.Equal(1, GamePlay.instance.lvl);
        Run("GamePlay Pause\nGamePlay Home\nwait 0.1");
        Assert.Equal(1, Time.timeScale);
        Assert.NotNull(Obj("LevelSelect"));
    }

    [Fact]
    public void ALevelStartsFromPlayerPrefs()
    {
        // Printed during `Host.Start` in the constructor, before any script runs.
        Assert.Contains("sound: BGMusic\nanalytics screen: Level Selection", output.ToString());
        PlayerPrefs.SetInt("Cash", 250);
        Run(InGame);
        Assert.Contains("analytics screen: Game Play Level : 0", output.ToString());
        Assert.Equal("250", Comp<Text>("CashTxt").text);
        Assert.Equal("Milk, Bread", Comp<Text>("List").text);
        Near(new Vector3(-20, 0, 0), Obj("Player").transform.position);
        Assert.True(Shown("Level1Start"));
        Assert.False(Shown("DiscriptionPanel"));
        // RePlay re-reads the "Level" pref: index 2 shows Level3Start, and index 1 shows the
        // description panel instead.
        PlayerPrefs.SetInt("Level", 2);
        Run("GamePlay RePlay\nwait 0.1");
        Assert.True(Shown("Level3Start"));
        PlayerPrefs.SetInt("Level", 1);
        Run("GamePlay RePlay\nwait 0.1");
        Assert.True(Shown("DiscriptionPanel"));
    }

    [Fact]
    public void ArrowsPointTheWay()
    {
        Run(InCart + "wait 0.02");
        Near(new Vector3(-1, 0, 0), Obj("Arrow").transform.forward);
        // The expected value is (0,3,20) scaled to length one, its magnitude being about 20.22.
        Near(new Vector3(0, 3, 20) * (1 / new Vector3(0, 3, 20).magnitude), Obj("CartArrow").transform.forward);
        // With no marker left on, the cart's arrow keeps aiming at the last one.
        Run("GamePlay CartLeave");
        // From (0,3,40) the last target at (0,3,20) lies along (0,0,-20), which normalises to the
        // (0,0,-1) checked below.
        Obj("CartArrow").transform.position = new Vector3(0, 3, 40);
        Run("wait 0.02");
        Near(new Vector3(0, 0, -1), Obj("CartArrow").transform.forward);
    }

    [Fact]
    public void TheCarIsEnteredAtItsDoorAndLeft()
    {
        Run(InGame + "walk CarDoorOpenObject\nwait 0.1");
        Assert.True(Shown("CarDoorButton"));
        Run("GamePlay CarDrive");
        Assert.True(Shown("EnteringCar"));
        Assert.Equal("PlayerCar", Comp<MapCanvasController>("MiniMap").playerTransform.name);
        // Driving turns the parked car's map marker off and hands its rigidbody to physics.
        Assert.False(Comp<MapMarker>("PlayerCar").isActive || Comp<Rigidbody>("PlayerCar").isKinematic);
        Assert.False(Shown("CarDoorButton"));
        // The leave button is switched on first so the test can see CarLeave hide it.
        Run("on CartLeaveButton\nGamePlay CarLeave");
        Near(new Vector3(-40, 0, 6), Obj("Player").transform.position);
        Assert.True(Shown("CarOut"));
        Assert.Equal("Player", Comp<MapCanvasController>("MiniMap").playerTransform.name);
        Assert.True(Comp<Rigidbody>("PlayerCar").isKinematic && Comp<MapMarker>("PlayerCar").isActive);
        Assert.False(Shown("CartLeaveButton"));
    }

    [Fact]
    public void TheCartIsTakenAtTheCartAndLeft()
    {
        Run(InGame + "walk CART\nwait 0.1");
        Assert.True(Shown("CartPickButton"));
        // Disabled and given a move value beforehand, so the pickup is shown to re-enable the cart
        // and reset `moveValue` to 0.
        Comp<CartMove>("CART").enabled = false;
        Run("CartMove Move 1\nGamePlay CartPickup");
        Assert.True(Comp<CartMove>("CART").enabled);
        Assert.Equal(0, Comp<CartMove>("CART").moveValue);
        Assert.Equal("CART", Comp<MapCanvasController>("MiniMap").playerTransform.name);
        Assert.False(Comp<Rigidbody>("CART").isKinematic);
        Near(Obj("CameraMount").transform.position, Obj("CartCam").transform.position);
        Assert.False(Shown("CartPickButton"));
        Assert.True(Shown("Stop 1") && Shown("Marker 1"));
        // Leaving still sets the player to (3,0,0) after walking away, unlike pickup, which needs
        // the cart's spot.
        Run("walk CarDoorOpenObject\nGamePlay CartLeave");
        Near(new Vector3(3, 0, 0), Obj("Player").transform.position);
        Assert.Equal("Player", Comp<MapCanvasController>("MiniMap").playerTransform.name);
        Assert.True(Comp<MapMarker>("CART").isActive && Comp<Rigidbody>("CART").isKinematic);
        Assert.False(Shown("Stop 1") || Shown("Marker 1"));
    }

    [Fact]
    public void HandlersDoNothingAwayFromTheirSpot()
    {
        // Standing at the car door, the cart pickup changes nothing, and the later car drive at
        // the cart likewise does nothing.
        Run(InGame + "walk CarDoorOpenObject\nwait 0.1\nGamePlay CartPickup");
        Assert.True(Comp<Rigidbody>("CART").isKinematic);
        Assert.Null(Comp<MapCanvasController>("MiniMap").playerTransform);
        Run("walk CART\nwait 0.1\nGamePlay CarDrive");
        Assert.True(Comp<Rigidbody>("PlayerCar").isKinematic);
        Assert.False(Shown("EnteringCar"));
    }

    [Fact]
    public void TheCartDrivesAndTurns()
    {
        Run(InGame + "CartMove Move 1\nwait 0.1");
        // Move 1 for 0.1 s covers 10 units, which is 100 units per second.
        Near(new Vector3(0, 0, 10), Obj("CART").transform.position);
        Run("CartMove Move 0\nCartMove Turn 1\nwait 0.5");
        Near(new Vector3(0, 0, 10), Obj("CART").transform.position);
        // Half a second of turning in place gives 50 degrees, so 100 degrees per second: (sin 50°,
        // 0, cos 50°) ≈ (0.766, 0, 0.643).
        Near(new Vector3(0.766f, 0, 0.643f), Obj("CART").transform.forward);
    }

    [Fact]
    public void ListedItemsArePickedAtTheirShelves()
    {
        // Driving 0.3 s reaches stop 1, which hides it, stops the cart, hides its controls and
        // starts the shelf camera.
        Run(InCart + "CartMove Move 1\nwait 0.3");
        Assert.False(Comp<MeshRenderer>("Stop 1").enabled || Comp<CartMove>("CART").enabled);
        Assert.False(Shown("CartControls") || Shown("CartLeaveButton"));
        Assert.True(Shown("ShelfHint") && ClickableObjects.instance.camera_move_enabled);
        // The used-up trigger does not fire again, so the shelf camera stops after one second.
        Run("wait 1");
        Assert.False(ClickableObjects.instance.camera_move_enabled);
        Assert.True(Obj("CartCam").transform.position.z > 8);
        // A tap with no coordinates picks the item and plays the pick sound.
        Run("tap");
        Assert.Equal(1, GamePlay.instance.HaveItems);
        Assert.EndsWith("sound: SoundFx\n", output.ToString());
        Assert.True(Obj("Grabbed").transform.Find("Milk").gameObject.activeInHierarchy);
        // A tap that misses while the item goes into the cart leaves the pick to finish.
        Run("tap 5 5\nwait 2.5");
        Assert.True(Obj("Held").transform.Find("Milk").gameObject.activeInHierarchy);
        Assert.True(Shown("CartControls") && Comp<CartMove>("CART").enabled);
        Assert.False(Shown("Milk") || Comp<MapMarker>("Milk").isActive);
        // The camera is on its way back to its start.
        Near(Obj("CameraMount").transform.position, Obj("CartCam").transform.position, 0.1f);
        Assert.True(Shown("Stop 2") && Shown("Marker 2"));
        Run(PickOne);
        Assert.Equal(2, GamePlay.instance.HaveItems);
        // After the second and last item, the pay spot and its tip appear.
        Assert.True(Shown("PayCheck") && Shown("payCashTip"));
    }

    [Fact]
    public void TapsThatMissOrPassTheCountPickNothing()
    {
        // A tap before any shelf stop picks nothing, and the item stays visible.
        Run(InCart + "tap\nwait 2.5");
        Assert.Equal(0, GamePlay.instance.HaveItems);
        Assert.True(Shown("Milk"));
        Run(PickOne + PickOne);
        var waypoint = Obj("Waypoint 3").transform;
        // Putting the camera at a third waypoint by hand checks that a tap there adds nothing
        // beyond the two listed items.
        Obj("CartCam").transform.SetPositionAndRotation(waypoint.position, waypoint.rotation);
        Run("tap");
        Assert.Equal(2, GamePlay.instance.HaveItems);
    }

    [Fact]
    public void TheCheckoutShowsTheBillThenThePayPanel()
    {
        Run(AtCheckout);
        Assert.False(Shown("PayCheck") || Shown("CartControls"));
        Near(Obj("CheckoutPose").transform.position, Obj("CartCam").transform.position);
        Assert.True(Comp<Animator>("Casheir").bools["typing"]);
        Assert.Equal("Bill 1", Comp<Image>("Bill").sprite.name);
        // Bill total for the two listed items.
        Assert.Equal("300", Comp<Text>("TotalPrice").text);
        Assert.True(Shown("LvlEndPlayer"));
        Assert.False(Shown("Basket") || Shown("PayBillPanel"));
        Run("wait 2.1");
        // After about two seconds the pay panel appears and the pay spot's collider is switched
        // on.
        Assert.True(Shown("PayBillPanel") && Comp<BoxCollider>("PayCheck").enabled);
    }

    [Fact]
    public void PayingTakesThePriceAndUnlocksTheNextLevel()
    {
        PlayerPrefs.SetInt("Cash", 1000);
        Run(InGame + "GamePlay BuyStuff");
        // The 300 price leaves 700 of the 1000. The ATM pref reads 500, and "Unlock" becomes 1,
        // the index after level 0.
        Assert.Equal(700, PlayerPrefs.GetInt("Cash"));
        Assert.Equal(500, PlayerPrefs.GetInt("CashAtm"));
        Assert.Equal(1, PlayerPrefs.GetInt("Unlock"));
        Assert.EndsWith("sound: LevelCompeletFx\nad: level completed\nanalytics screen: Completed Level : 0\n", output.ToString());
    }

    [Fact]
    public void PayingRules()
    {
        // Too little cash pays nothing.
        PlayerPrefs.SetInt("Cash", 299);
        // One below the 300 price.
        Run(InGame + "GamePlay BuyStuff");
        Assert.True(Shown("NotEnoughCashpanel"));
        Assert.Equal(299, PlayerPrefs.GetInt("Cash"));
        // Replaying a level below the highest unlocked one unlocks nothing.
        PlayerPrefs.SetInt("Cash", 5000);
        // With "Unlock" at 4, paying on level 0 leaves it at 4.
        PlayerPrefs.SetInt("Unlock", 4);
        Run("GamePlay BuyStuff");
        Assert.Equal(4, PlayerPrefs.GetInt("Unlock"));
        // Level index 9 is the last, so Next is hidden.
        PlayerPrefs.SetInt("Level", 9);
        // NextButton is switched on first so the test can see paying on index 9 hide it.
        Run("GamePlay RePlay\nwait 0.1\non NextButton\nGamePlay BuyStuff");
        Assert.False(Shown("NextButton"));
    }

    [Fact]
    public void TooLittleCashSendsTheCartBackForTheAtm()
    {
        // Two presses reach the too-little-cash case: BuyStuff at the checkout, then the panel's
        // OK.
        Run(AtCheckout + "wait 2.1\nGamePlay BuyStuff\nGamePlay NotEnoughCashOkButton");
        Near(new Vector3(0, 0, 100), Obj("CART").transform.position);
        Near(new Vector3(3, 0, 0), Obj("Player").transform.position);
        Assert.False(Shown("LvlEndPlayer") || Shown("PayCheck") || Shown("CartCam"));
        // About five seconds later the pay spot returns, and oFFPayCheck hides it again.
        Run("wait 5.1");
        Assert.True(Shown("PayCheck"));
        Run("CartMove oFFPayCheck");
        Assert.False(Shown("PayCheck"));
    }

    [Fact]
    public void TheAtmMovesWholeAmountsOnly()
    {
        PlayerPrefs.SetInt("CashAtm", 800);
        Run(InGame + "GamePlay ATMButton_");
        Assert.Equal("800", Comp<Text>("ATMCash_").text);
        // 800 minus 500 leaves 300 in the ATM, and 500 shows as cash.
        Run("GamePlay WithDrawCash 500");
        Assert.Equal("300", Comp<Text>("ATMCash_").text);
        Assert.Equal("500", Comp<Text>("CashTxt").text);
        Assert.Equal(300, PlayerPrefs.GetInt("CashAtm"));
        // 301 is one more than the 300 left, so nothing moves and the panel shows.
        Run("GamePlay WithDrawCash 301");
        Assert.True(Shown("ATMNotEnoughCash"));
        Assert.Equal(300, PlayerPrefs.GetInt("CashAtm"));
    }

    [Fact]
    public void ARewardedAdGivesFreeCashOnlyOnline()
    {
        Run(InGame + "offline\nGamePlay Free_Cash");
        Assert.True(Shown("NotConToInternetPanel"));
        Assert.Equal(0, PlayerPrefs.GetInt("CashAtm"));
        // Set directly to go back online after the offline command.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Run("GamePlay Free_Cash");
        // The reward adds 1000 to the ATM and disables the reward button.
        Assert.Equal("1000", Comp<Text>("ATMCash_").text);
        Assert.False(Comp<Button>("ATmRewardButton").interactable);
        Assert.EndsWith("ad: rewarded video\n", output.ToString());
    }

    [Fact]
    public void PauseFreezesTheGameAndResumeRestoresIt()
    {
        // Paused before the wait, so Move 1 leaves the cart at the origin.
        Run(InGame + "CartMove Move 1\nGamePlay Pause\nwait 0.5");
        Assert.True(Shown("PausePanel"));
        Assert.EndsWith("ad: pause\n", output.ToString());
        Near(new Vector3(0, 0, 0), Obj("CART").transform.position);
        // Resume hides RccCanvs unless RccCam is on, as the next step shows.
        Run("on RccCanvs\nGamePlay Resume");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Shown("PausePanel") || Shown("RccCanvs"));
        Run("on RccCam\nGamePlay Resume");
        Assert.True(Shown("RccCanvs"));
    }

    [Fact]
    public void PanelsOpenAndClose()
    {
        // The buttons are switched on first so the handlers can be seen hiding them.
        Run(InGame + "on GroceriesListButton_\non UpButton_\nGamePlay GroceriesListButton\nGamePlay Upbutton");
        var list = Comp<Animator>("Groceriespanel").bools;
        var tips = Comp<Animator>("Tipspanel").bools;
        Assert.True(list["h"] && !list["back"] && tips["down"] && !tips["up"]);
        Assert.False(Shown("GroceriesListButton_") || Shown("UpButton_"));
        Run("GamePlay GroceriesBackListButton\nGamePlay DownButton");
        Assert.True(!list["h"] && list["back"] && !tips["down"] && tips["up"]);
        Assert.False(Shown("GroceriesBackListButton_") || Shown("DownButton_"));
    }

    [Fact]
    public void EachSoundPlaysItsOwnClip()
    {
        Run("loadLvls ButtonPressSound\nloadLvls BGSound\n" + InGame
            + "GamePlay ButtonpressedSound\nGamePlay CashSound\nGamePlay GrabThingsSfx\nGamePlay LevelCompeletSound\nGamePlay BGMusic");
        var clips = Regex.Matches(output.ToString(), "sound: (.*)").Select(m => m.Groups[1].Value);
        // Start-up music comes first, then each command's clip in call order. The names differ in
        // case: ButtonPressSound gives "soundFx" but GrabThingsSfx gives "SoundFx", and the
        // BGMusic handler gives "GamePlayBG".
        Assert.Equal(new[] { "BGMusic", "soundFx", "BGMusic", "ButtonPressed", "cashSfx", "SoundFx", "LevelCompeletFx", "GamePlayBG" }, clips);
    }

    [Fact]
    public void ThePlayerRunsOnlyWhileRunIsOn()
    {
        // The argument sets the player animator's "run" flag directly, and the next step clears
        // it.
        Run(InGame + "GamePlay Run_ true");
        Assert.True(Comp<Animator>("Player").bools["run"]);
        Run("GamePlay Run_ false");
        Assert.False(Comp<Animator>("Player").bools["run"]);
    }
}
