/*
 * Runs the main menu scene. At start it sizes the camera, loads the banner and interstitial ads,
 * decides whether to show a pending ad and restores the saved nickname. Buttons call ShowAMenu
 * with a key; the coroutine hides every panel, waits, shows the panel for that key and records the
 * key in currentMenu, which Update reads to map Escape to a back step or to quitting. Online modes
 * set static flags on AdController and then ask the SocketClient on the "AdController" object to
 * connect. Nicknames come from an HTTP reply that is kept in PlayerPrefs.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using SocketIO;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;

public class MainMenu : MonoBehaviour
{
    public GameObject title;
    public GameObject mainMenu;

    public GameObject watchAdMenu;
    public GameObject waitingModal;
    public GameObject withFriendModal;
    public GameObject warningModal;
    public GameObject instructionModal;
    public GameObject playMenu;
    public GameObject nickName;

    public Text instructionsTitle;
    public HorizontalScrollSnap instructionsScroll;

    public AudioClip optionSelected;
    public AudioClip backButton;
    public Text warningText;
    public Text onlineWaitingText;
    public Text responseText;
    public GameObject changeUserName;
    public InputField nicknameInput;
    public InputField FriendNicknameInput;
    public Text currentUser;

    /// <summary>
    /// Reloaded from PlayerPrefs in Start and in "createRoom", so it reflects the stored nickname
    /// rather than what was typed into nicknameInput.
    /// </summary>
    string currentNickname = string.Empty;
    public string url = "http://203.0.113.10:8000/create_nickname";

    /// <summary>
    /// Static, so it keeps its value when the scene is loaded again; Start copies it back into
    /// FriendNicknameInput.
    /// </summary>
    public static string lastFriendPlayed = string.Empty;

    /// <summary>
    /// Remembers whether the play submenu was open, so that returning to the main menu or closing
    /// the waiting modal shows playMenu instead of mainMenu.
    /// </summary>
    private bool isPlayMenuActive = false;

    /// <summary>
    /// Set by other code before ShowAMenu("showWarningModal"); it is copied into warningText only
    /// when that panel is shown.
    /// </summary>
    public string warningMessage = string.Empty;

    private AudioSource audio;
    /// <summary>
    /// Static so that the "PlayButton" case can destroy the banner before the next scene is loaded.
    /// </summary>
    public static BannerView bannerView;

    InterstitialAd interstitial;

    /// <summary>
    /// Key of the panel last shown by ShowAMenuCoroutine. An empty string means no key has been
    /// recorded yet, and Escape then quits.
    /// </summary>
    string currentMenu = string.Empty;

    /// <summary>
    /// JsonUtility fills these fields by matching the JSON keys success, message and nickname, and
    /// it needs the Serializable attribute to do so; missing keys keep their defaults.
    /// </summary>
    [Serializable]
    public class Response
    {
        public bool success;
        public string message = string.Empty;
        public string nickname = string.Empty;
    }

    IEnumerator loadBanner()
    {
        string appId = "YOUR_ADMOB_APP_ID";
        string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
        string interstitialId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        MobileAds.Initialize(appId);
        bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);

        // The ad requests wait half a second after Initialize. pendingAd waits one second, so
        // interstitial already exists when pendingAd reads it.
        yield return new WaitForSeconds(0.5f);
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);

        interstitial = new InterstitialAd(interstitialId);
        // Create an empty ad request.
        AdRequest interstitialRequest = new AdRequest.Builder().Build();
        interstitial.LoadAd(interstitialRequest);
    }

    IEnumerator pendingAd()
    {
        yield return new WaitForSeconds(1.0f);

        // GetInt returns 0 for a missing key, so the first launch ever only sets the flag and
        // shows no ad.
        int isFirstTimeEver = PlayerPrefs.GetInt("isFirstTimeEver");

        if (isFirstTimeEver == 0)
        {
            PlayerPrefs.SetInt("isFirstTimeEver", 1);
        }
        else
        {
            int n = PlayerPrefs.GetInt("adWatched");

            // This block runs only while adWatched is 0, and it sets the value to 1 first, so it
            // runs once until something clears that value again.
            if (n == 0)
            {
                int interstitialsWatched = PlayerPrefs.GetInt("interstitialsWatched");
                PlayerPrefs.SetInt("adWatched", 1);

                // The counter cycles interstitials and videos. With values 0, 1 and 2, an
                // interstitial is shown and the counter goes up by one; at 3 the counter is reset
                // to 0 and a Unity Ads video is shown instead.
                if (interstitialsWatched >= 3)
                {
                    PlayerPrefs.SetInt("interstitialsWatched", 0);
                    string myPlacementId = "video";

                    ShowOptions options = new ShowOptions();
                    options.resultCallback = SimpleHandleResult;
                    Advertisement.Show(myPlacementId, options);
                }
                else
                {
                    // If the interstitial has not finished loading, nothing is shown and the
                    // counter stays where it is.
                    if (interstitial.IsLoaded())
                    {
                        PlayerPrefs.SetInt("interstitialsWatched", interstitialsWatched + 1);
                        interstitial.Show();
                    }
                }

                int freeAds = PlayerPrefs.GetInt("freeAds");

                // Each qualifying launch uses one free ad; the value stops at 0. HandleAdResult
                // sets it back to 3.
                if (freeAds > 0)
                {
                    freeAds = freeAds - 1;
                }

                PlayerPrefs.SetInt("freeAds", freeAds);
            }
        }       
    }

    // Use this for initialization
    void Start()
    {

        // Keeps the screen awake while the menu is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        StartCoroutine(loadBanner());
        StartCoroutine(pendingAd());

        AdController.SHOWADS = true;
        AdController.ISQUICKMATCH = false;
        AdController.WITHFRIEND = false;
        AdController.ISMALE = true;

        audio = GetComponent<AudioSource>();

        float ratio = Camera.main.aspect;

        // The zoom depends on the width-to-height ratio. A 9:18.5 portrait screen (about 0.486)
        // gets 6.8, 9:16 (0.5625) gets 5.75 and 3:4 (0.75) gets 5.55. A ratio of exactly 0.57
        // matches no branch and keeps the scene's default size.
        if (ratio <= 0.49f)
        {
            Camera.main.orthographicSize = 6.8f;
        }

        if (ratio > 0.49f && ratio < 0.57f)
        {
            Camera.main.orthographicSize = 5.75f;
        }

        if (ratio > 0.57f)
        {
            Camera.main.orthographicSize = 5.55f;
        }

        currentNickname = PlayerPrefs.GetString("nickname");

        // PlayerPrefs.GetString returns an empty string when no nickname was ever saved, so a
        // first run opens the nickname panel.
        if (currentNickname == string.Empty)
        {
            ShowAMenu("nickNameMenu");
            responseText.text = "Create a nickname";
            currentUser.text = "Choose nickname";
        }
        else
        {
            currentUser.text = "User: " + currentNickname;
        }

        FriendNicknameInput.text = lastFriendPlayed;
        mainMenu.SetActive(true);
    }

    void closeModals()
    {

        // The Unity object checks skip references that are unassigned or destroyed. The title,
        // nickName and currentUser objects are not touched here; the menu cases toggle them
        // separately.
        if (mainMenu)
        {
            mainMenu.GetComponent<MenuShowHide>().Hide();
        }

        if (watchAdMenu)
        {
            watchAdMenu.GetComponent<MenuShowHide>().Hide();
        }

        if (waitingModal)
        {
            waitingModal.GetComponent<MenuShowHide>().Hide();
        }

        if (changeUserName)
        {
            changeUserName.GetComponent<MenuShowHide>().Hide();
        }

        if (withFriendModal)
        {
            withFriendModal.GetComponent<MenuShowHide>().Hide();
        }

        if (warningModal)
        {
            warningModal.GetComponent<MenuShowHide>().Hide();
        }

        if (instructionModal)
        {
            instructionModal.GetComponent<MenuShowHide>().Hide();
        }

        if (playMenu)
        {
            playMenu.GetComponent<MenuShowHide>().Hide();
        }

    }

    public void ShowAMenu(string menu)
    {
        // The switch waits about 0.65 seconds before the new panel appears, presumably leaving
        // time for the hide to play out, so currentMenu changes only after that delay.
        StartCoroutine(ShowAMenuCoroutine(menu));
    }

    public void PageChanged(int num)
    {
        // Maps the page index from the scroll snap to its heading; pages 0–1 and 2–3 share titles,
        // and any other index leaves the title unchanged.
        switch (num)
        {
            case 0:
                instructionsTitle.text = "How to win!";
                break;
            case 1:
                instructionsTitle.text = "How to win!";
                break;
            case 2:
                instructionsTitle.text = "The Cards";
                break;
            case 3:
                instructionsTitle.text = "The Cards";
                break;
            case 4:
                instructionsTitle.text = "Cards rotation";
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // check escape events
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log(currentMenu);
            // Back steps: from the play submenu to the main menu, from any waiting modal to
            // closing the connection, and from the other panels to the main menu. From the main
            // menu, or before any panel has been recorded, the app quits.
            switch (currentMenu)
            {
                case "PlayMenu":
                    StartCoroutine(ShowAMenuCoroutine("returnToMainFromPlay"));
                    break;
                case "quickMatchButton":
                case "createRoom":
                case "joinFriend":
                    StartCoroutine(ShowAMenuCoroutine("closeQuickMatchModal"));
                    break;
                case "instructionsMenu":
                case "removeAdsMenu":
                case "nickNameMenu":
                case "playWithFriendMenu":
                case "showWarningModal":
                    StartCoroutine(ShowAMenuCoroutine("mainManu"));
                    break;
                case "mainManu":
                case "":
                    Application.Quit();
                    break;
            }
        }
    }

    IEnumerator ShowAMenuCoroutine(string menu)
    {
        // A request for the panel that is already current is ignored, so repeated taps do not
        // restart the hide and show cycle.
        if (currentMenu != menu)
        {           
            yield return new WaitForSeconds(0.3f);

            // "rate" only opens a link, so the current panels stay visible.
            if (menu != "rate")
            {
                closeModals();
            }
            
            yield return new WaitForSeconds(0.35f);

            switch (menu)
            {
                case "instructionsMenu":
                    instructionsScroll.ResetScreen();
                    currentUser.gameObject.SetActive(false);
                    title.GetComponent<SpriteRenderer>().enabled = false;
                    instructionModal.GetComponent<MenuShowHide>().Show();
                    currentMenu = menu;
                    break;
                case "mainManu":
                    currentUser.gameObject.SetActive(true);
                    title.GetComponent<SpriteRenderer>().enabled = true;
                    nickName.GetComponent<EventTrigger>().enabled = true;
                    // Going back to "mainManu" reopens whichever of the main and play menus was
                    // last active.
                    if (!isPlayMenuActive)
                    {
                        mainMenu.GetComponent<MenuShowHide>().Show();
                    }
                    else
                    {
                        playMenu.GetComponent<MenuShowHide>().Show();
                    }
                    currentMenu = menu;
                    break;
                case "PlayMenu":
                    isPlayMenuActive = true;
                    playMenu.GetComponent<MenuShowHide>().Show();
                    currentMenu = menu;
                    break;
                case "removeAdsMenu":
                    watchAdMenu.GetComponent<MenuShowHide>().Show();
                    currentMenu = menu;
                    break;
                case "playWithFriendMenu":
                    title.GetComponent<SpriteRenderer>().enabled = false;
                    withFriendModal.GetComponent<MenuShowHide>().Show();
                    currentMenu = menu;
                    break;
                case "nickNameMenu":
                    responseText.text = string.Empty;
                    // Opening the nickname panel drops any open socket connection first.
                    GameObject.Find("AdController").GetComponent<SocketClient>().CloseConnection();
                    changeUserName.GetComponent<MenuShowHide>().Show();
                    currentMenu = menu;
                    break;
                case "showWarningModal":
                    warningText.text = warningMessage;
                    warningModal.GetComponent<MenuShowHide>().Show();
                    currentMenu = menu;
                    break;
                case "rate":
                    Application.OpenURL("market://details?id=com.lansalio.spacebattleship");
                    // The recorded state goes back to the main menu, because no panel was changed.
                    currentMenu = "mainManu";
                    break;
                case "returnToMainFromPlay":
                    isPlayMenuActive = false;
                    mainMenu.GetComponent<MenuShowHide>().Show();
                    currentMenu = "mainManu";
                    break;
                case "justPlayButton":
                    AdController.SHOWADS = true;
                    mainMenu.GetComponent<MenuShowHide>().Show();
                    currentMenu = menu;
                    break;
                case "quickMatchButton":
                    // The nickname trigger is turned off while a connection attempt is pending;
                    // "closeQuickMatchModal" turns it on again.
                    nickName.GetComponent<EventTrigger>().enabled = false;

                    AdController.WITHFRIEND = false;
                    waitingModal.GetComponent<MenuShowHide>().Show();
                    onlineWaitingText.text = "Connecting to Server...";
                    GameObject.Find("AdController").GetComponent<SocketClient>().Connect();
                    currentMenu = menu;
                    break;
                case "closeQuickMatchModal":
                    nickName.GetComponent<EventTrigger>().enabled = true;

                    if (!isPlayMenuActive)
                    {
                        mainMenu.GetComponent<MenuShowHide>().Show();
                    }
                    else
                    {
                        playMenu.GetComponent<MenuShowHide>().Show();
                    }
                    AdController.WITHFRIEND = false;
                    AdController.ISQUICKMATCH = false;
                    GameObject.Find("AdController").GetComponent<SocketClient>().CloseConnection();
                    // The state is that of the menu shown again, so that its buttons and Escape work.
                    currentMenu = isPlayMenuActive ? "PlayMenu" : "mainManu";
                    break;
                // This case leaves currentMenu unchanged, because the scene is replaced. The
                // static banner is destroyed first so that it does not stay on screen in scene 1.
                case "PlayButton":
                    bannerView.Destroy();
                    SceneManager.LoadScene(1);
                    break;
                case "createRoom":
                    title.GetComponent<SpriteRenderer>().enabled = true;
                    currentNickname = PlayerPrefs.GetString("nickname");
                    
                    // A room can only be created with a saved nickname. Without one, the player is
                    // sent to the nickname panel: currentMenu reads "createRoom" until the nested
                    // call switches it to "nickNameMenu" about 0.65 seconds later.
                    if (currentNickname != string.Empty)
                    {
                        nickName.GetComponent<EventTrigger>().enabled = false;
                        
                        AdController.WITHFRIEND_ISMALE = false;
                        AdController.WITHFRIEND = true;
                        waitingModal.GetComponent<MenuShowHide>().Show();
                        onlineWaitingText.text = "Connecting to Server...";
                        GameObject.Find("AdController").GetComponent<SocketClient>().Connect();
                    }
                    else
                    {
                        responseText.text = "Create a nickname";
                        ShowAMenu("nickNameMenu");
                    }

                    currentMenu = menu;
                    break;
                case "joinFriend":
                    // The typed friend name is kept in the static field and in
                    // AdController.FRIENDNICKNAME before connecting, so it is there when the menu
                    // is opened again. WITHFRIEND_ISMALE is true when joining and false when
                    // creating a room.
                    lastFriendPlayed = FriendNicknameInput.text;
                    title.GetComponent<SpriteRenderer>().enabled = true;
                    nickName.GetComponent<EventTrigger>().enabled = false;

                    AdController.WITHFRIEND_ISMALE = true;
                    AdController.WITHFRIEND = true;
                    AdController.FRIENDNICKNAME = FriendNicknameInput.text;
                    waitingModal.GetComponent<MenuShowHide>().Show();
                    onlineWaitingText.text = "Connecting to Server...";
                    GameObject.Find("AdController").GetComponent<SocketClient>().Connect();
                    currentMenu = menu;
                    break;
            }
        }
    }

    public void WatchVideoAd()
    {
        string myPlacementId = "rewardedVideo";

        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleAdResult;
        Advertisement.Show(myPlacementId, options);
    }

    public void changeNickname()
    {
        // An empty name sends no request; any other text is sent to the server, which decides
        // whether the name is accepted.
        if (nicknameInput.text != string.Empty)
        {
            StartCoroutine("nicknameService");
        }
    }

    IEnumerator nicknameService()
    {
        // EscapeURL encodes spaces and symbols in the typed name so that it fits into the query
        // string.
        WWW www = new WWW(url + "?nickname=" + WWW.EscapeURL(nicknameInput.text));
        yield return www;

        // Network or HTTP errors show a generic retry message and leave the stored nickname
        // untouched.
        if (!string.IsNullOrEmpty(www.error))
        {
            responseText.text = "Please, try again later.";
        }
        else
        {
            Response response = JsonUtility.FromJson<Response>(www.text);

            // Only a reply with success set saves the nickname and returns to the main menu. The
            // server's message is shown in both cases, so a rejected name shows the server's
            // reason.
            if (response.success)
            {
                PlayerPrefs.SetString("nickname", response.nickname);
                ShowAMenu("mainManu");
                currentUser.text = "User: " + response.nickname;
            }

            responseText.text = response.message;
        }
    }

    void HandleAdResult(ShowResult result)
    {
        switch (result)
        {
            // A rewarded video that was watched to the end turns ads off for this session and sets
            // the free-ads count back to 3, which pendingAd then reduces by one on each qualifying
            // launch.
            case ShowResult.Finished:
                AdController.SHOWADS = false;
                int remainingFreeAds = PlayerPrefs.GetInt("freeAds");
                if (remainingFreeAds != 3)
                {
                    PlayerPrefs.SetInt("freeAds", 3);
                }
                break;
            case ShowResult.Skipped:
                AdController.SHOWADS = true;
                break;
            case ShowResult.Failed:
                AdController.SHOWADS = true;
                break;
        }

        // Whatever the result, every panel is hidden and the main menu is shown. currentMenu is
        // not updated here.
        closeModals();
        mainMenu.GetComponent<MenuShowHide>().Show();
    }

    void SimpleHandleResult(ShowResult result)
    {
        // Marks the ad as watched whatever the result, so skipping or failing the video counts the
        // same as finishing it.
        PlayerPrefs.SetInt("adWatched", 1);
    }

    public void optionSelectedSound()
    {
        // Both sound methods share one AudioSource, so a new click replaces a clip that is still
        // playing.
        audio.clip = optionSelected;
        audio.Play();
    }

    public void backButtonSound()
    {
        audio.clip = backButton;
        audio.Play();
    }
}
