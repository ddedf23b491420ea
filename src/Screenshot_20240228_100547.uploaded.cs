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

public class LanguageController : MonoBehaviour
{
    Text text;
    public string[] card;
    public string[] ship;
    public string[] tile;
    public string[] wait;
    public string[] start;
    public string[] win;
    public string[] lose;
    public string[] disconnect;
    public string[] tapToQuit;


    public bool userStartFunction = true;

    public string spanish = string.Empty;
    public string portuguese = string.Empty;
    public string russian = string.Empty;
    public string japanese = string.Empty;
    public string chenese = string.Empty;
    public string arabic = string.Empty;
    public string korean = string.Empty;

    void Start()
    {
        text = gameObject.GetComponent<Text>();

        // For a system language not listed below, the text keeps whatever was set in the editor.
        // An empty language field blanks the label.
        if (userStartFunction == true)
        {

            switch (Application.systemLanguage)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseTraditional:
                case SystemLanguage.ChineseSimplified:
                    text.text = chenese;
                    break;

                case SystemLanguage.Japanese:
                    text.text = japanese;
                    break;

                case SystemLanguage.Russian:
                    text.text = russian;
                    break;

                case SystemLanguage.Portuguese:
                    text.text = portuguese;
                    break;

                case SystemLanguage.Korean:
                    text.text = korean;
                    break;

                case SystemLanguage.Spanish:
                    text.text = spanish;
                    break;

                case SystemLanguage.Arabic:
                    text.text = arabic;
                    break;

            }
        }

    }

    /// <summary>
    /// Sets this object's Text to the entry for word in the device language. An unknown word leaves
    /// the text as it was. tapToQuit is never read here.
    /// </summary>
    public void Translate(string word)
    {
        // This lookup repeats the one in Start, so Translate also works when it is called before
        // Start has run.
        text = gameObject.GetComponent<Text>();

        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseTraditional:
            case SystemLanguage.ChineseSimplified:

                if (word == "card")
                {
                    // Each string array is indexed by language: 0 Spanish, 1 Russian, 2 Japanese,
                    // 3 Portuguese, 4 Chinese, 5 Arabic, 6 Korean, 7 every other language. Every
                    // array filled in the Inspector needs at least 8 entries, or this throws
                    // IndexOutOfRangeException.
                    text.text = card[4];

                }
                else if (word == "ship")
                {
                    text.text = ship[4];

                }
                else if (word == "tile")
                {
                    text.text = tile[4];

                }
                else if (word == "wait")
                {
                    text.text = wait[4];

                }
                else if (word == "start")
                {
                    text.text = start[4];

                }
                else if (word == "win")
                {
                    text.text = win[4];

                }
                else if (word == "lose")
                {
                    text.text = lose[4];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[4];
                }

                break;

            case SystemLanguage.Japanese:
                if (word == "card")
                {
                    text.text = card[2];

                }
                else if (word == "ship")
                {
                    text.text = ship[2];

                }
                else if (word == "tile")
                {
                    text.text = tile[2];

                }
                else if (word == "wait")
                {
                    text.text = wait[2];

                }
                else if (word == "start")
                {
                    text.text = start[2];

                }
                else if (word == "win")
                {
                    text.text = win[2];

                }
                else if (word == "lose")
                {
                    text.text = lose[2];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[2];
                }

                break;

            case SystemLanguage.Russian:
                if (word == "card")
                {
                    text.text = card[1];

                }
                else if (word == "ship")
                {
                    text.text = ship[1];

                }
                else if (word == "tile")
                {
                    text.text = tile[1];

                }
                else if (word == "wait")
                {
                    text.text = wait[1];

                }
                else if (word == "start")
                {
                    text.text = start[1];

                }
                else if (word == "win")
                {
                    text.text = win[1];

                }
                else if (word == "lose")
                {
                    text.text = lose[1];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[1];
                }

                break;

            case SystemLanguage.Portuguese:
                if (word == "card")
                {
                    text.text = card[3];

                }
                else if (word == "ship")
                {
                    text.text = ship[3];

                }
                else if (word == "tile")
                {
                    text.text = tile[3];

                }
                else if (word == "wait")
                {
                    text.text = wait[3];

                }
                else if (word == "start")
                {
                    text.text = start[3];

                }
                else if (word == "win")
                {
                    text.text = win[3];

                }
                else if (word == "lose")
                {
                    text.text = lose[3];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[3];
                }

                break;

            case SystemLanguage.Korean:

                if (word == "card")
                {
                    text.text = card[6];

                }
                else if (word == "ship")
                {
                    text.text = ship[6];

                }
                else if (word == "tile")
                {
                    text.text = tile[6];

                }
                else if (word == "wait")
                {
                    text.text = wait[6];

                }
                else if (word == "start")
                {
                    text.text = start[6];

                }
                else if (word == "win")
                {
                    text.text = win[6];

                }
                else if (word == "lose")
                {
                    text.text = lose[6];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[6];
                }

                break;

            case SystemLanguage.Spanish:
                if (word == "card")
                {
                    text.text = card[0];

                }
                else if (word == "ship")
                {
                    text.text = ship[0];

                }
                else if (word == "tile")
                {
                    text.text = tile[0];

                }
                else if (word == "wait")
                {
                    text.text = wait[0];

                }
                else if (word == "start")
                {
                    text.text = start[0];

                }
                else if (word == "win")
                {
                    text.text = win[0];

                }
                else if (word == "lose")
                {
                    text.text = lose[0];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[0];
                }

                break;

            case SystemLanguage.Arabic:
                
                if (word == "card")
                {
                    text.text = card[5];

                }
                else if (word == "ship")
                {
                    text.text = ship[5];

                }
                else if (word == "tile")
                {
                    text.text = tile[5];

                }
                else if (word == "wait")
                {
                    text.text = wait[5];

                }
                else if (word == "start")
                {
                    text.text = start[5];

                }
                else if (word == "win")
                {
                    text.text = win[5];

                }
                else if (word == "lose")
                {
                    text.text = lose[5];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[5];
                }

                break;

            default:

                if (word == "card")
                {
                    text.text = card[7];

                }
                else if (word == "ship")
                {
                    text.text = ship[7];

                }
                else if (word == "tile")
                {
                    text.text = tile[7];

                }
                else if (word == "wait")
                {
                    text.text = wait[7];

                }
                else if (word == "start")
                {
                    text.text = start[7];

                }
                else if (word == "win")
                {
                    text.text = win[7];

                }
                else if (word == "lose")
                {
                    text.text = lose[7];

                }
                else if (word == "disconnect")
                {
                    text.text = disconnect[7];
                }

                break;
        }

        
    }
}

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

    string currentNickname = string.Empty;
    public string url = "http://203.0.113.10:8000/create_nickname";

    public static string lastFriendPlayed = string.Empty;

    private bool isPlayMenuActive = false;

    public string warningMessage = string.Empty;

    private AudioSource audio;
    public static BannerView bannerView;

    InterstitialAd interstitial;

    string currentMenu = string.Empty;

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

        // Short delay after SDK initialisation before the first banner request.
        yield return new WaitForSeconds(0.5f);
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);

        // Interstitial bookkeeping lives in PlayerPrefs, so the counters carry across sessions.
        int interstitialsWatched = PlayerPrefs.GetInt("interstitialsWatched");
        interstitial = new InterstitialAd(interstitialId);
        // Create an empty ad request.
        AdRequest interstitialRequest = new AdRequest.Builder().Build();
        interstitial.LoadAd(interstitialRequest);
    }

    IEnumerator pendingAd()
    {
        yield return new WaitForSeconds(1.0f);

        // On the very first launch no ad is shown. That run only records that it has happened.
        int isFirstTimeEver = PlayerPrefs.GetInt("isFirstTimeEver");

        if (isFirstTimeEver == 0)
        {
            PlayerPrefs.SetInt("isFirstTimeEver", 1);
        }
        else
        {
            int n = PlayerPrefs.GetInt("adWatched");

            // adWatched gates one ad per flag. It is set here before showing, and also in
            // SimpleHandleResult.
            if (n == 0)
            {
                int interstitialsWatched = PlayerPrefs.GetInt("interstitialsWatched");
                PlayerPrefs.SetInt("adWatched", 1);

                // After three interstitials the next one is swapped for a Unity Ads "video"
                // placement, and the counter resets to 0.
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
                    // The counter only goes up when an interstitial actually shows.
                    if (interstitial.IsLoaded())
                    {
                        PlayerPrefs.SetInt("interstitialsWatched", interstitialsWatched + 1);
                        interstitial.Show();
                    }
                }

                int freeAds = PlayerPrefs.GetInt("freeAds");

                // freeAds counts down to 0 and never goes negative.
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

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        StartCoroutine(loadBanner());
        StartCoroutine(pendingAd());

        AdController.SHOWADS = true;
        AdController.ISQUICKMATCH = false;
        AdController.WITHFRIEND = false;
        AdController.ISMALE = true;

        audio = GetComponent<AudioSource>();

        // Orthographic size is chosen by width/height: 6.8 at 0.49 or below (tall phones), 5.75
        // between 0.49 and 0.57, and 5.55 above 0.57. A ratio of exactly 0.57 falls through and
        // keeps the camera's default.
        float ratio = Camera.main.aspect;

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

        // An empty stored nickname means the player has not registered yet.
        currentNickname = PlayerPrefs.GetString("nickname");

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
        StartCoroutine(ShowAMenuCoroutine(menu));
    }

    public void PageChanged(int num)
    {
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
            // The Escape target depends on the last menu stored. An empty state (before any menu
            // was shown) quits the app, the same as the main menu.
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
        // Asking again for the menu that is already current does nothing. "rate" and
        // "closeQuickMatchModal" store a different currentMenu, so they can be triggered again.
        if (currentMenu != menu)
        {           
            // The first wait lets the button sound and the press finish. Then every panel is
            // closed, and the 0.35-second wait lets the shrink animation (about 0.08 seconds)
            // finish before the next panel grows.
            yield return new WaitForSeconds(0.3f);

            // Opening the store page leaves the menus as they are and only sets the state back to
            // the main menu.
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
                    // The socket is closed before renaming, so no connection stays open under the
                    // old nickname.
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
                case "PlayButton":
                    // The banner is static and would stay on screen in the next scene, so it is
                    // destroyed before the load.
                    bannerView.Destroy();
                    SceneManager.LoadScene(1);
                    break;
                case "createRoom":
                    title.GetComponent<SpriteRenderer>().enabled = true;
                    currentNickname = PlayerPrefs.GetString("nickname");
                    
                    // Creating a room needs a saved nickname. Without one the flow moves over to
                    // the nickname menu.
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
                    // Static, so the friend's name is still filled in when this scene loads again.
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
        if (nicknameInput.text != string.Empty)
        {
            StartCoroutine("nicknameService");
        }
    }

    IEnumerator nicknameService()
    {
        // The nickname is URL-escaped so that spaces or symbols reach the server intact as one
        // query value.
        WWW www = new WWW(url + "?nickname=" + WWW.EscapeURL(nicknameInput.text));
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            responseText.text = "Please, try again later.";
        }
        else
        {
            // The reply must be JSON that matches Response. Its message is shown whether or not
            // the request succeeded.
            Response response = JsonUtility.FromJson<Response>(www.text);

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
            case ShowResult.Finished:
                AdController.SHOWADS = false;
                int remainingFreeAds = PlayerPrefs.GetInt("freeAds");
                // A finished rewarded video resets freeAds to 3 and turns ads off for this
                // session.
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

        // Whatever the result, the modals close and the main menu comes back.
        closeModals();
        mainMenu.GetComponent<MenuShowHide>().Show();
    }

    void SimpleHandleResult(ShowResult result)
    {
        PlayerPrefs.SetInt("adWatched", 1);
    }

    public void optionSelectedSound()
    {
        audio.clip = optionSelected;
        audio.Play();
    }

    public void backButtonSound()
    {
        audio.clip = backButton;
        audio.Play();
    }
}

public class MainMenuAnimations : MonoBehaviour
{
    float angularSpeed;
    Vector3 startPostition;
    float angle;
    public float speed = 5.0f;
    public float radius = 5.0f;

    // Start is called before the first frame update
    void Start()
    {
        // Start a quarter turn back (-90° as radians, 90 × π/180), so the first Update frame puts
        // the object straight below the centre.
        angle -= (float)(90 * 0.01745329251994329576923690768489);
        // One full turn (360° as radians). Dividing by speed in Update makes one lap take speed
        // seconds, so with the default 5 a lap takes 5 seconds.
        angularSpeed = (float)(360 * 0.01745329251994329576923690768489);
        // The centre of the circle is one radius above the placed position, so the object starts
        // out on the circle at its bottom point rather than jumping there on the first frame.
        transform.position = new Vector2(transform.position.x, transform.position.y + radius);
        startPostition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Angle grows every frame and is never wrapped. Cos and Sin are periodic, so the position
        // still repeats each lap.
        angle += angularSpeed * Time.deltaTime / speed;
        transform.position = startPostition + (new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius));
    }
}

public class MenuShowHide : MonoBehaviour {

    public enum ScaleState { init, grow, shrink, standby };

    private Vector3 startScale;
    public ScaleState state;
    public bool onAwake;
    bool show = false;
    bool hide = false;

    private AudioSource audio;

    public AudioClip openMenuSound;
    public AudioClip closeMenuSound;

    void Start () {
        audio = GetComponent<AudioSource>();
        // Full scale is fixed at 1 and not read from the transform. A panel authored at a
        // different scale snaps to 1 the first time it opens.
        startScale = new Vector3(1.0f, 1.0f, 1.0f);
        if (onAwake)
        {
            Show();
        }
       
    }
	
    public void Show()
    {
        show = true;
        state = ScaleState.init;
    }

    public void Hide()
    {
        // A panel that is already collapsed on X is not hidden again, so closeModals does not
        // replay the close sound for panels that are already shut.
        if(transform.localScale != new Vector3(0, transform.localScale.y, transform.localScale.z))
        {
            hide = true;
            state = ScaleState.init;
        }
    }

	// Update is called once per frame
	void Update () {

        switch(state)
        {
            case ScaleState.init:
                // Show always snaps X to 0 before it grows, and Hide snaps to full scale before it
                // shrinks. Calling either one in the middle of an animation restarts it from the
                // end.
                if(show)
                {
                    transform.localScale = new Vector3(0, transform.localScale.y, transform.localScale.z);
                    audio.clip = openMenuSound;
                    audio.Play();
                    show = false;
                    state = ScaleState.grow;
                }

                // When Show and Hide both land in the same frame, the hide branch runs last and
                // wins.
                if (hide)
                {
                    transform.localScale = startScale;
                    audio.clip = closeMenuSound;
                    audio.Play();
                    hide = false;
                    state = ScaleState.shrink;
                }
                break;

            case ScaleState.grow:
                // At 12 units a second the X scale goes from 0 to 1 in about 0.083 seconds. Only X
                // animates, and Y and Z stay as they are.
                transform.localScale = Vector3.MoveTowards(transform.localScale, startScale, Time.deltaTime * 12.0f);
                
                if(Mathf.Abs(transform.localScale.x - startScale.x) < 0.01f)
                {
                    transform.localScale = startScale;
                    state = ScaleState.standby;
                }
                break;

            case ScaleState.shrink:
                transform.localScale = Vector3.MoveTowards(transform.localScale, new Vector3(0, transform.localScale.y, transform.localScale.z), Time.deltaTime * 12.0f);
                if (transform.localScale.x < 0.01f)
                {
                    transform.localScale = new Vector3(0, transform.localScale.y, transform.localScale.z);
                    state = ScaleState.standby;
                }
                break;

            case ScaleState.standby:
                break;
        }
	}
}

public class Meteor : MonoBehaviour {

    public float angleOffset;
    public Sprite humanBomb;
    public Sprite alienBomb;
    public float meteorSpeed = 3.0f;

    /// <summary>
    /// Call this once per frame. Each call moves the meteor at most meteorSpeed × deltaTime toward
    /// destiny and turns it to face the target. It returns true once the meteor is within 0.1
    /// units.
    /// </summary>
    public bool hasCrashShip(Vector2 destiny)
    {
		// MoveTowards never overshoots, so the 0.1 distance check below is always reached at the
		// end and the meteor never passes the target.
		transform.position = Vector2.MoveTowards(transform.position, destiny, Time.deltaTime * meteorSpeed);
        lookAt2D(transform, destiny);

        if(Vector2.Distance(transform.position, destiny) < 0.1f)
        {
            return true;
        }
        return false;
    }

    void lookAt2D(Transform me, Vector2 him)
    {
        Vector3 delta = new Vector3(him.x, him.y, 0.0f) - me.position;
        // When the meteor already sits on the target, delta is zero. Normalize then leaves it at
        // zero, Atan2(0,0) returns 0, and the rotation falls back to the offset alone.
        delta.Normalize();
        float rot_z = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
        // Atan2 measures from the +X axis. Minus 90 and plus 180 give a net +90°, which turns the
        // sprite so that the heading points along the artwork's axis, plus a per-prefab
        // angleOffset. With a target straight up (delta 0,1), rot_z is 90 and the final z is 180 +
        // angleOffset.
        me.rotation = Quaternion.Euler(0.0f, 0.0f, rot_z - 90.0f + 180.0f + angleOffset);
    }

    public void changeSprite(bool isHuman)
    {
        if(isHuman == true)
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = humanBomb;
        }
        else
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = alienBomb;
        }
    }
}
