/*
 * Runs one match of a two-player board game on a square grid of numTiles tiles per side, as a
 * state machine in Update driven by the state field. Init resets pieces, cards and UI, and
 * card_setting deals six cards. play_selection turns a selected card, a selected piece and a floor
 * tap into a target tile. Then piece_moving, or the two meteor states, resolve the move before
 * change_cards and change_player pass the played card to the rival and flip ISP1TURN. In online
 * play (AdController.ISQUICKMATCH) the dealt cards, ready flags and picked tiles travel as JSON
 * strings through the SocketClient on the AdController object, and the receive methods poll its
 * fields every frame. RestartGame, HandleAdResult and OpponentQuit end the match, show ads
 * according to PlayerPrefs counters and reload scene 0.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;
using SocketIO;
/// <summary>
/// Update goes through these roughly in declared order each match; online_waiting_cards is entered
/// only by the non-ISMALE side in online play, and finished_game is the idle end state.
/// </summary>
public enum StatesEnum { Init, card_setting, ready, play_selection, meteor_instantiate , meteor_crashing, piece_moving, change_cards, change_player, end_game, online_waiting_cards,  finished_game };

/// <summary>
/// Unity calls Start once and Update every frame; the public methods are entry points called from
/// outside this class.
/// </summary>
public class GameController : MonoBehaviour {

    /// <summary>
    /// Which side moves now. Init picks it at random offline and forces it true online;
    /// change_player flips it after every turn.
    /// </summary>
    public static bool ISP1TURN = true;
    // state 

    public StatesEnum state = StatesEnum.Init;
    /// <summary>
    /// play_selection waits until both of these are non-null, and change_player sets both back to
    /// null.
    /// </summary>
    public static GameObject SELECTEDPIECE = null;
    public static GameObject SELECTEDCARD = null;

    /// <summary>
    /// Move offsets for the selected card, read by ShowPaths: added to a P1 piece's tile and
    /// subtracted from a P2 piece's tile. Cleared in change_player.
    /// </summary>
    public static Vector2[] PATHS = null;

    /// <summary>
    /// While true, Update runs no state at all, so the match and its Time.deltaTime timers freeze.
    /// </summary>
    public static bool ISPAUSED = false;
    /// <summary>
    /// Set true once a match starts (in HideWhoStarts offline, in the ready state online) and set
    /// false in finished_game.
    /// </summary>
    public static bool CANPAUSE = false;
    public static bool ISMENUPAUSE = false;
    public Color color_1, color_2, tile_available;

    public Texture target_red, target_green;

    /// <summary>
    /// Side length of the board in tiles; ShowPaths and receiveChosenTile reject coordinates
    /// outside 0..numTiles-1.
    /// </summary>
    public int numTiles = 7;
    private int turnsPlayed = 1;

    /// <summary>
    /// World size of one tile, equal to the floor's renderer bounds divided by numTiles; a floor 7
    /// units wide with 7 tiles gives 1 unit per tile.
    /// </summary>
    private float tileWidth;
    private float tileHeight;

	public float cardsAnimationSpeed = 10;


    /// <summary>
    /// Card prefabs. Indices 0..7 and 8..15 of availableCards are dealt as two separate groups, and
    /// availableDestroyCards supplies the third group.
    /// </summary>
    public GameObject[] availableCards, availableDestroyCards;
    private GameObject[] cardsInGame;
    /// <summary>
    /// Dealt card indices as strings, in pick order, so sendChosenCards can share them with the
    /// rival.
    /// </summary>
    private List<string> online_cardsForGame = new List<string> ();
    /// <summary>
    /// The position shuffle removed at each step, sent along so the rival can replay the same
    /// order.
    /// </summary>
    private List<string> online_cardsOrder = new List<string> ();


    /// <summary>
    /// Card slots for each side: 0 and 1 hold the hand, 2 holds the first waiting card, and 3 is
    /// where a card from the rival arrives and where a meteor aimed at the other side starts.
    /// </summary>
    public GameObject[] p1_CardPositions;
    public GameObject[] p2_CardPositions;

    /// <summary>
    /// Tiles the selected piece may reach this turn; ShowPaths builds the list and every floor tap
    /// is checked against it.
    /// </summary>
    private List<Vector2> paintedTiles;

    /// <summary>
    /// Target tile in grid coordinates, set from a local tap or by receiveChosenTile.
    /// </summary>
    private Vector2 tileToMove;

    private GameObject floor;

    /// <summary>
    /// World position of the floor's bottom-left corner. Subtracting it from a world point measures
    /// from the board corner; adding it turns grid positions back into world space.
    /// </summary>
    private Vector2 offset;

    /// <summary>
    /// 0 while play goes on, 1 when P1 wins, 2 when P2 wins; end_game reads it to choose the result
    /// text.
    /// </summary>
    private int winner;

    /// <summary>
    /// Lets the card-show sound play only once per card change; change_player sets it back to true.
    /// </summary>
    private bool shouldCardShowSound = true;

    public Text winText, tapToQuit, whoStarts, actionText, actionText_p2;

    public GameObject pauseMenu;

    public Text waitingOppText;

    public Image bigPanel;

    public GameObject explosion;
    public GameObject meteor;

    private GameObject meteorInst;

    /// <summary>
    /// Each side's waiting cards. Index 0 is the card that will replace the next card played, and
    /// change_player appends the played card to the rival's list.
    /// </summary>
    private List<GameObject> cardInLimbo_p1;
    private List<GameObject> cardInLimbo_p2;

    /// <summary>
    /// Filled in Start while every piece is still active. RestartPiecePositions uses this array
    /// because FindGameObjectsWithTag does not return pieces that were deactivated when beaten.
    /// </summary>
    private GameObject[] pieces_in_game;

    int matchesPlayed = 0;

    /// <summary>
    /// Start scale of the who-starts panel and its negation; the negated scale mirrors a panel on
    /// both axes.
    /// </summary>
    private Vector3 textStartScale, invertTextStartScale;

    public GameObject selectionMark;

    public AudioClip optionSelected;
    public AudioClip shipExplosion;
    public AudioClip cardHide;
    public AudioClip cardShow;

    /// <summary>
    /// AudioSource on this object, used by PlayASound; card sounds go through AudioSourceCards
    /// instead.
    /// </summary>
    private AudioSource audio;

    public float timer;

    /// <summary>
    /// Seconds the played card has stayed flat; at 0.75 the replacement card starts to appear.
    /// </summary>
    private float cardsAnimationTimer = 0;
    /// <summary>
    /// Set once the replacement card reaches full size, which lets change_cards move on to
    /// change_player.
    /// </summary>
    private bool cardsChangeReady = false;
	public AudioSource AudioSourceCards;

	/// <summary>
	/// These three objects are switched on by Init and change_player for the side that is not
	/// moving in online play, and turnBlocksOff clears all of them.
	/// </summary>
	public GameObject p1_blockTiles;
	public GameObject p2_blockTiles;
	public GameObject table_blockTiles;

	/// <summary>
	/// Copied every frame in the ready state from the SocketClient on the AdController object.
	/// </summary>
	public bool p1_ready = false;
	public bool p2_ready = false;

	/// <summary>
	/// Looked up by name in Init only after RestartPiecePositions has reactivated them, since
	/// GameObject.Find skips inactive objects.
	/// </summary>
	private GameObject boss2, boss1;

    /// <summary>
    /// Loaded in Start and shown by RestartGame when no free-ad credit remains and fewer than three
    /// interstitials have been counted.
    /// </summary>
    private InterstitialAd interstitial;

    /// <summary>
    /// Narrower screens get a larger orthographic size so that the whole board width stays in view.
    /// An aspect of 0.46 (1080×2340 portrait) gives 6.8, and 0.5625 (9:16) gives 5.75.
    /// </summary>
    void Start () {
		var aspect =  Camera.main.aspect;
        if (aspect <= 0.49f) {
            Camera.main.orthographicSize = 6.8f;
        }
        if (aspect > 0.49f && aspect < 0.57f) {
            Camera.main.orthographicSize = 5.75f;
        }
        if (aspect > 0.57f) {
            Camera.main.orthographicSize = 5.55f;
        }
        // Keeps the screen awake during a match.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        ISMENUPAUSE = false;
        audio = GetComponent<AudioSource>();
        textStartScale = whoStarts.transform.localScale;
        invertTextStartScale = whoStarts.transform.localScale * -1;
        pieces_in_game = GameObject.FindGameObjectsWithTag("Piece");
        tileWidth = GameObject.FindWithTag("Floor").GetComponent<Renderer>().bounds.size.x / numTiles;
        tileHeight = GameObject.FindWithTag("Floor").GetComponent<Renderer>().bounds.size.y / numTiles;
        state = StatesEnum.Init;
        floor = GameObject.FindWithTag("Floor");
        // The floor's centre minus half its size on each axis; a 7-unit floor centred at (0,0)
        // gives (-3.5, -3.5).
        offset = new Vector2(floor.transform.position.x - floor.gameObject.GetComponent<Renderer>().bounds.size.x / 2, floor.transform.position.y - floor.gameObject.GetComponent<Renderer>().bounds.size.y / 2);
		ClearTiles();
        selectionMark.SetActive(false);

        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        interstitial = new InterstitialAd(adUnitId);
        // Requesting the ad here gives it time to load before RestartGame checks IsLoaded.
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    // method for unity engine
    void Update() {
        if (!ISPAUSED) {
            switch (state) {
                // Init runs for a single frame per match: it resets counters, card lists and UI,
                // lays out the pieces, then chooses who starts and which state follows.
                case StatesEnum.Init:
                    turnsPlayed = 1;
                    timer = 0;
                    cardInLimbo_p1 = new List<GameObject>();
                    cardInLimbo_p2 = new List<GameObject>();
                    // Destroys every active Card-tagged object from a previous match; Destroy is
                    // deferred to the end of the frame, and new cards are dealt on a later frame.
                    DestroyCards();
                    whoStarts.transform.parent.gameObject.SetActive(true);
                    bigPanel.gameObject.SetActive(true);
                    waitingOppText.gameObject.SetActive(false);
                    selectionMark.SetActive(false);

                    // Online, the panel grows by 10 units to fit the waiting text, and end_game
                    // and OpponentQuitCoroutine take those 10 units back. The non-ISMALE side
                    // turns this object half a turn and mirrors the pause menu.
                    if (AdController.ISQUICKMATCH) {
                        bigPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(bigPanel.GetComponent<RectTransform>().rect.width, bigPanel.GetComponent<RectTransform>().rect.height + 10f);
                        waitingOppText.gameObject.SetActive(true);
                        if (AdController.ISMALE) {
                            whoStarts.GetComponent<LanguageController>().Translate("start");
                            actionText_p2.GetComponent<LanguageController>().Translate("wait");
                            transform.eulerAngles = new Vector3(0, 0, 0);
                            pauseMenu.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                        }
                        else {
                            whoStarts.transform.parent.localScale = invertTextStartScale;
                            whoStarts.GetComponent<LanguageController>().Translate("wait");
                            actionText_p2.GetComponent<LanguageController>().Translate("wait");
                            transform.eulerAngles = new Vector3(0, 0, 180);
                            pauseMenu.GetComponent<RectTransform>().localScale = new Vector3(-1, -1, -1);

                        }
                    }
                    else {


                        // Random.Range with int bounds excludes the maximum, so this is a coin
                        // toss between 0 and 1.
                        ISP1TURN = UnityEngine.Random.Range(0, 2) == 0 ? true : false;

                        // The start panel is mirrored when P2 begins.
                        whoStarts.transform.parent.localScale = ISP1TURN ? textStartScale : textStartScale * -1;

                        if (ISP1TURN) {
                            whoStarts.GetComponent<LanguageController>().Translate("start");
                            actionText_p2.GetComponent<LanguageController>().Translate("wait");
                        }
                        else {
                            whoStarts.GetComponent<LanguageController>().Translate("start");
                            actionText.GetComponent<LanguageController>().Translate("wait");
                        }

                    
                    }


                    // Pieces are reset before the boss lookups below, because Find returns only
                    // active objects.
                    RestartPiecePositions();
                    boss2 = GameObject.Find("p2_boss");
                    boss1 = GameObject.Find("p1_boss");
                    winner = 0;
                    winText.gameObject.SetActive(false);
                    // Online play always starts with P1. The ISMALE side deals the cards, while
                    // the other side switches on every blocker and waits for the dealt cards.
                    if (AdController.ISQUICKMATCH) {
                        ISP1TURN = true;
                        if (AdController.ISMALE) {
                            p2_blockTiles.SetActive(true);
                            state = StatesEnum.card_setting;
                        }
                        else {
                            p2_blockTiles.SetActive(true);
                            p1_blockTiles.SetActive(true);
                            table_blockTiles.SetActive(true);
                            state = StatesEnum.online_waiting_cards;
                        }

                    }
                    else {
                        state = StatesEnum.card_setting;

                    }


                    break;
                case StatesEnum.online_waiting_cards:
                    // Polls every frame until receiveChosenCards has rebuilt cardsInGame from the
                    // socket data.
                    if (receiveChosenCards()) {
                        state = StatesEnum.card_setting;
                    }
                    break;
                case StatesEnum.card_setting:

                    // Only the dealing side calls chooseSixCards; the other online side already
                    // has cardsInGame filled by receiveChosenCards.
                    if (AdController.ISQUICKMATCH) {

                        if (AdController.ISMALE) {
                            chooseSixCards();
                            sendChosenCards();
                        }
                    }
                    else {
                        chooseSixCards();
                    }


                    // After shuffle, cardsInGame runs [group 0..7, group 8..15, destroy] for P1,
                    // then the same three kinds for P2. So entries 0 and 1 go to P1's hand, 3 and
                    // 4 to P2's hand, and 2 and 5 become the waiting cards.
                    GameObject b1 = Instantiate(cardsInGame[0], p1_CardPositions[0].transform.position, Quaternion.identity);
                    GameObject b2 = Instantiate(cardsInGame[1], p1_CardPositions[1].transform.position, Quaternion.identity);

                    GameObject b3 = Instantiate(cardsInGame[3], p2_CardPositions[0].transform.position, Quaternion.identity);
                    GameObject b4 = Instantiate(cardsInGame[4], p2_CardPositions[1].transform.position, Quaternion.identity);

                    GameObject b5 = Instantiate(cardsInGame[2], p1_CardPositions[2].transform.position, Quaternion.identity);
                    GameObject b6 = Instantiate(cardsInGame[5], p2_CardPositions[2].transform.position, Quaternion.identity);


                    b1.GetComponent<Card>().onP1Side = true;
                    b2.GetComponent<Card>().onP1Side = true;
                    b3.GetComponent<Card>().onP1Side = false;
                    b4.GetComponent<Card>().onP1Side = false;
                    b5.GetComponent<Card>().onP1Side = true;
                    b6.GetComponent<Card>().onP1Side = false;

                    cardInLimbo_p1.Add(b5);
                    cardInLimbo_p2.Add(b6);

                    // P2's cards get a negated scale, which mirrors them.
                    b3.transform.localScale *= -1;
                    b4.transform.localScale *= -1;
                    b6.transform.localScale *= -1;



                    // Enables colliders only on the pieces of the side whose turn it is.
                    removePiecesColliders();

                    // Offline, the game stays in ready until HideWhoStarts sets play_selection.
                    state = StatesEnum.ready;
                    break;
                case StatesEnum.ready:
                    // Online, both ready flags are copied from SocketClient every frame. Pausing
                    // opens once the rival reports ready, and play starts once both flags are set.
                    if (AdController.ISQUICKMATCH) {
						p1_ready = GameObject.Find ("AdController").GetComponent<SocketClient> ().p1_ready;
						p2_ready = GameObject.Find ("AdController").GetComponent<SocketClient> ().p2_ready;
						if ((AdController.ISMALE && p2_ready) || !AdController.ISMALE && p1_ready) {
                            waitingOppText.gameObject.SetActive(false);
                            CANPAUSE = true;
						}
						if (p1_ready && p2_ready) {
                            whoStarts.transform.parent.gameObject.SetActive(false);
                            bigPanel.gameObject.SetActive(false);

                            if (ISP1TURN) {
                                actionText.GetComponent<LanguageController>().Translate("card");
                                if (AdController.ISQUICKMATCH) {
                                    actionText_p2.GetComponent<LanguageController>().Translate("wait");
                                }
                                else {
                                    actionText_p2.GetComponent<LanguageController>().Translate("wait");
                                }
                            }
                            else {
                                actionText_p2.GetComponent<LanguageController>().Translate("card");
                                if (AdController.ISQUICKMATCH) {
                                    actionText.GetComponent<LanguageController>().Translate("wait");
                                }
                                else {
                                    actionText.GetComponent<LanguageController>().Translate("wait");
                                }
                            }

                            state = StatesEnum.play_selection;
                        }
                   }
                    break;
                case StatesEnum.play_selection:
                    // Nothing happens until both a card and a piece are selected.
                    if (SELECTEDCARD != null && SELECTEDPIECE != null) {
                        if (AdController.ISQUICKMATCH) {
                            // Online, this device handles taps only on its own turn: the ISMALE
                            // side plays P1 and the other side plays P2. On the rival's turn it
                            // polls for the rival's tile instead.
                            if ((AdController.ISMALE && ISP1TURN) || (!AdController.ISMALE && !ISP1TURN)) {
                                if (Input.GetMouseButtonDown(0)) {
                                    // A ray of zero length returns the collider under the tap;
                                    // only hits on the Floor count.
                                    RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

                                    if (hit.collider != null) {
                                        if (hit.transform.gameObject.tag == "Floor") {
                                            Vector2 trueOffset;
                                            // trueOffset is just without the offset
                                            trueOffset = new Vector2(hit.point.x - offset.x, hit.point.y - offset.y);

                                            // Tile index measured from the floor corner. With
                                            // offset (-3.5,-3.5) and 1-unit tiles, a tap at
                                            // (0.2,-1.4) gives (3.7, 2.1) and tile (3, 2).
                                            Vector2 ts = new Vector2(Mathf.FloorToInt(trueOffset.x / tileWidth), Mathf.FloorToInt(trueOffset.y / tileHeight));
                                            // Only a highlighted tile is accepted; a tap anywhere
                                            // else leaves the state unchanged.
                                            foreach (Vector2 b in paintedTiles) {
                                                if (b == ts) {
                                                    selectionMark.SetActive(false);
                                                    tileToMove = b;
                                                    // Sends the tile to the rival as JSON with both
                                                    // coordinates, ONLINE_ID and messageEvent
                                                    // tilePicked, before the local move starts.
                                                    string data2 = "{\"tile_x\": \"" + tileToMove.x.ToString() + "\"," +
                                                                    "\"tile_y\": \"" + tileToMove.y.ToString() + "\"," +
                                                                    "\"user_unique_id\": \"" + AdController.ONLINE_ID + "\"," +
                                                                    "\"messageEvent\": \"tilePicked\"}";
                                                    GameObject.Find("AdController").GetComponent<SocketClient>().SendMessage(data2);
                                                    // A destroy card fires a meteor at the tile instead
                                                    // of moving the piece.
                                                    if (SELECTEDCARD.GetComponent<Card>().isDestroyCard) {
                                                        state = StatesEnum.meteor_instantiate;
                                                    }
                                                    else {
                                                        // Turns the piece toward the target before
                                                        // piece_moving starts.
                                                        lookAt2D(SELECTEDPIECE.transform, ts);
                                                        state = StatesEnum.piece_moving;
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else {
                                // break leaves the switch, so the state stays play_selection and
                                // the check repeats on the next frame.
                                if (!receiveChosenTile()) {
                                    Debug.Log("waiting tile . . .");
                                    break;
                                }
                                else {
                                    if (SELECTEDCARD.GetComponent<Card>().isDestroyCard) {
                                        state = StatesEnum.meteor_instantiate;
                                    }
                                    else {
                                        lookAt2D(SELECTEDPIECE.transform, tileToMove);
                                        selectionMark.SetActive(false);
                                        state = StatesEnum.piece_moving;
                                    }
                                }
                            }

                        }
                        else {

                            // Offline, both players share the device, so taps are handled on every
                            // turn.
                            if (Input.GetMouseButtonDown(0)) {
                                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

                                if (hit.collider != null) {
                                    if (hit.transform.gameObject.tag == "Floor") {
                                        Vector2 trueOffset;
                                        // trueOffset is just without the offset
                                        trueOffset = new Vector2(hit.point.x - offset.x, hit.point.y - offset.y);

                                        Vector2 ts = new Vector2(Mathf.FloorToInt(trueOffset.x / tileWidth), Mathf.FloorToInt(trueOffset.y / tileHeight));
                                        foreach (Vector2 b in paintedTiles) {
                                            if (b == ts) {
                                                selectionMark.SetActive(false);
                                                tileToMove = b;

                                                if (SELECTEDCARD.GetComponent<Card>().isDestroyCard) {
                                                    state = StatesEnum.meteor_instantiate;
                                                }
                                                else {
                                                    lookAt2D(SELECTEDPIECE.transform, ts);
                                                    state = StatesEnum.piece_moving;
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                       
                    }
                    break;
                case StatesEnum.meteor_instantiate:
                    ClearTiles();
                    // The meteor starts at card slot 3 on the side of the player who is not
                    // moving; this state lasts a single frame.
                    Vector2 meteorInitPosition = !ISP1TURN ? p1_CardPositions[3].transform.position : p2_CardPositions[3].transform.position;
                    meteorInst = Instantiate(meteor, meteorInitPosition, Quaternion.identity);
                    meteorInst.GetComponent<Meteor>().changeSprite(ISP1TURN);
                    state = StatesEnum.meteor_crashing;
                    break;
                case StatesEnum.meteor_crashing:

                    // Centre of the target tile: grid coordinate times tile size, plus the corner
                    // offset, plus half a tile. Tile (3,2) on a 7-unit floor centred at (0,0)
                    // gives (0, -1).
                    Vector2 basePointCrash = new Vector2(tileWidth * tileToMove.x, tileHeight * tileToMove.y) + offset + new Vector2(tileWidth / 2, tileHeight / 2);

                    // Polled every frame until the meteor reports that it has reached that point.
                    if (meteorInst.GetComponent<Meteor>().hasCrashShip(basePointCrash)) {
                        // Destroy takes effect at the end of the frame, so meteorInst's position
                        // is still readable when the explosion is spawned below.
                        Destroy(meteorInst);
                        Camera.main.GetComponent<CameraShake>().ShakeCamera(0.75f);
                        GameObject exp = Instantiate(explosion, meteorInst.transform.position, Quaternion.identity);

                        // The explosion object is removed 0.75 s after it appears.
                        Destroy(exp, 0.75f);
                        // A meteor on the rival flagship's tile ends the game at once. Otherwise
                        // isEnemyPieceBeaten removes any other enemy piece on that tile.
                        if (ISP1TURN) {
                            if (tileToMove == boss2.GetComponent<Pieces>().pos) {
                                winner = 1;
                                PlayASound(shipExplosion);
                                boss2.GetComponent<Pieces>().shadow.gameObject.SetActive(false);
                                boss2.SetActive(false);
                                state = StatesEnum.end_game;
                                break;
                            }
                        } else {
                            if (tileToMove == boss1.GetComponent<Pieces>().pos) {
                                winner = 2;
                                PlayASound(shipExplosion);
                                boss1.GetComponent<Pieces>().shadow.gameObject.SetActive(false);
                                boss1.SetActive(false);
                                state = StatesEnum.end_game;
                                break;
                            }
                        }

                        // The result is not used: whether or not a piece stood on the tile, the
                        // turn moves on to change_cards.
                        isEnemyPieceBeaten(tileToMove, false);

					    AudioSourceCards.clip = cardHide;
					    AudioSourceCards.Play ();

                        state = StatesEnum.change_cards;
                    }
                    break;
                case StatesEnum.piece_moving:
                    // timer starts at 0 (reset in Init and in change_player), and the ship starts
                    // moving only after 0.4 s.
                    timer += Time.deltaTime;
                    ClearTiles();

                    Vector2 basePoint = new Vector2(tileWidth * tileToMove.x, tileHeight * tileToMove.y) + offset + new Vector2(tileWidth / 2, tileHeight / 2);

                    // Called every frame while the piece travels. isEnemyPieceBeaten returns after
                    // the first un-beaten enemy piece on the tile.
                    isEnemyPieceBeaten(tileToMove, true);

                    if (timer > 0.4f) {
                        // Called every frame with the tile centre; the move counts as finished
                        // once it returns true.
                        if (SELECTEDPIECE.GetComponent<Pieces>().moveSpaceship(basePoint)) {
                            if (ISP1TURN) {
                                // && binds tighter than ||, so P1 wins when p1_boss reaches tile
                                // (3,6) or when any P1 piece lands on the P2 flagship's tile. The
                                // P2 check below mirrors this with p2_boss and tile (3,0).
                                if (tileToMove == new Vector2(3, 6) && SELECTEDPIECE.name == "p1_boss" || tileToMove == boss2.GetComponent<Pieces>().pos) {
                                    winner = 1;
                                    state = StatesEnum.end_game;
                                    break;
                                }
                            } else {
                                if (tileToMove == new Vector2(3, 0) && SELECTEDPIECE.name == "p2_boss" || tileToMove == boss1.GetComponent<Pieces>().pos) {
                                    winner = 2;
                                    state = StatesEnum.end_game;
                                    break;
                                }
                            }
                            // pos is updated only after the move ends, so isTileFree and
                            // isEnemyPieceBeaten still see the old position while the ship is
                            // travelling.
                            SELECTEDPIECE.GetComponent<Pieces>().pos = tileToMove;
                            SELECTEDPIECE.GetComponent<Pieces>().ResetRotation();
							AudioSourceCards.clip = cardHide;
							AudioSourceCards.Play ();
							state = StatesEnum.change_cards;

                        }
                    }
                    break;
                // Flip animation: the played card's y scale eases toward 0. After 0.75 s flat, the
                // waiting card moves into its place and grows to full size.
                case StatesEnum.change_cards:

                    // Lerp by deltaTime×speed covers a fixed share of the remaining gap each
                    // frame, about a sixth at speed 10 and 60 fps. The value nears 0 without
                    // reaching it, which is why a 0.01 threshold is used.
                    SELECTEDCARD.transform.localScale = Vector3.Lerp(SELECTEDCARD.transform.localScale, new Vector3(SELECTEDCARD.transform.localScale.x, 0, 1), Time.deltaTime * cardsAnimationSpeed);

                    if ((Vector3.Distance(SELECTEDCARD.transform.localScale, new Vector3(SELECTEDCARD.transform.localScale.x, 0, 1)) < 0.01f) &&
                        cardsAnimationTimer <= 1) {
                        cardsAnimationTimer += Time.deltaTime;
                    }
                    if (cardsAnimationTimer >= 0.75f) {
                        if (shouldCardShowSound) {
                            AudioSourceCards.clip = cardShow;
                            AudioSourceCards.Play();
                            shouldCardShowSound = false;
                        }
                        if (ISP1TURN) {
                            cardInLimbo_p1[0].transform.position = SELECTEDCARD.transform.position;

                            // P1 cards settle at scale (0.6, 0.6) and P2 cards at (-0.6, -0.6),
                            // which keeps P2's cards mirrored.
                            cardInLimbo_p1[0].transform.localScale = Vector3.Lerp(cardInLimbo_p1[0].transform.localScale, new Vector3(0.6f, 0.6f, 1f), Time.deltaTime * cardsAnimationSpeed);
                            if (Vector3.Distance(cardInLimbo_p1[0].transform.localScale, new Vector3(0.6f, 0.6f, 1f)) < 0.01f) {
                                // Snaps to the exact scale once within 0.01, since the lerp alone
                                // would only approach it.
                                cardInLimbo_p1[0].transform.localScale = new Vector3(0.6f, 0.6f, 1f);
                                cardsChangeReady = true;
                            }
                        } else {
                            cardInLimbo_p2[0].transform.position = SELECTEDCARD.transform.position;

                            cardInLimbo_p2[0].transform.localScale = Vector3.Lerp(cardInLimbo_p2[0].transform.localScale, new Vector3(-0.6f, -0.6f, 1f), Time.deltaTime * cardsAnimationSpeed);
                            if (Vector3.Distance(cardInLimbo_p2[0].transform.localScale, new Vector3(-0.6f, -0.6f, 1f)) < 0.01f) {
                                cardInLimbo_p2[0].transform.localScale = new Vector3(-0.6f, -0.6f, 1f);
                                cardsChangeReady = true;
                            }
                        }
                    }
                    if (cardsChangeReady) {
                        state = StatesEnum.change_player;
                    }
                    break;
                // Runs once per turn: it resets the turn counters, passes the cards on, flips
                // ISP1TURN, sets the online blockers and clears the selection.
                case StatesEnum.change_player:

                    #region VariableReset
                    cardsAnimationTimer = 0;
                    shouldCardShowSound = true;
                    cardsChangeReady = false;
                    turnsPlayed++;
                    timer = 0;
                    #endregion

                    #region CardChangeBehaviour
                    // The waiting card already sits in the played card's spot, so it leaves the
                    // list, and the next waiting card moves to slot 2. The played card moves,
                    // mirrored, to the rival's slot 3 and joins the end of the rival's list.
                    // Example: P1 plays X while waiting on [W]; W stays in P1's hand, and P2's
                    // list becomes [its card, X].
                    if (ISP1TURN) {
                        cardInLimbo_p1.RemoveAt(0);

                        if (cardInLimbo_p1.Count > 0) {
                            cardInLimbo_p1[0].transform.position = p1_CardPositions[2].transform.position;
                        }

                        SELECTEDCARD.transform.position = p2_CardPositions[3].transform.position;
                        SELECTEDCARD.transform.localScale *= -1;
                        SELECTEDCARD.GetComponent<Card>().onP1Side = false;
                        cardInLimbo_p2.Add(SELECTEDCARD);
                        actionText_p2.GetComponent<LanguageController>().Translate("card");
                        if (AdController.ISQUICKMATCH) {
                            actionText.GetComponent<LanguageController>().Translate("wait");
                        }
                        else {
                            actionText.GetComponent<LanguageController>().Translate("wait");
                        }
                    } else {
                        cardInLimbo_p2.RemoveAt(0);
                        if (cardInLimbo_p2.Count > 0) {
                            cardInLimbo_p2[0].transform.position = p2_CardPositions[2].transform.position;
                        }
                        SELECTEDCARD.transform.position = p1_CardPositions[3].transform.position;
                        SELECTEDCARD.transform.localScale *= -1;
                        SELECTEDCARD.GetComponent<Card>().onP1Side = true;
                        cardInLimbo_p1.Add(SELECTEDCARD);
                        actionText.GetComponent<LanguageController>().Translate("card");
                        if (AdController.ISQUICKMATCH) {
                            actionText_p2.GetComponent<LanguageController>().Translate("wait");
                        }
                        else {
                            actionText_p2.GetComponent<LanguageController>().Translate("wait");
                        }
                    }
                    // Flipped only after the card moves, because the branches above depend on
                    // whose turn just ended.
                    ISP1TURN = !ISP1TURN;
                    #endregion
                    #region PlayerChange
					// After every blocker is cleared, the online side that is not moving gets all
					// three, and the moving side gets only the rival's block area. Offline, none
					// stay on.
					turnBlocksOff ();
                    if (AdController.ISQUICKMATCH) {
                        if (ISP1TURN) {
							if(AdController.ISMALE)
								p2_blockTiles.SetActive (true);
							else
							{
								p1_blockTiles.SetActive (true);
								p2_blockTiles.SetActive (true);
								table_blockTiles.SetActive (true);
							}

						} else {
							if(AdController.ISMALE)
							{
								p1_blockTiles.SetActive (true);
								p2_blockTiles.SetActive (true);
								table_blockTiles.SetActive (true);
							}
							else
								p1_blockTiles.SetActive (true);
						}
                    }
                    


                    SELECTEDPIECE = null;
                    SELECTEDCARD = null;
                    PATHS = null;
                    #endregion
                    // Colliders follow the new ISP1TURN, so only the new mover's pieces stay
                    // hittable.
                    removePiecesColliders();
                    state = StatesEnum.play_selection;
                    break;
                // Shows the result once, then moves to finished_game.
                case StatesEnum.end_game:
                    int freeAds = PlayerPrefs.GetInt("freeAds", 0);

                    if (freeAds <= 0) {
                        PlayerPrefs.SetInt("adWatched", 0);
                    }

                    winText.gameObject.SetActive(true);
                    
                    tapToQuit.gameObject.SetActive(true);
                    bigPanel.gameObject.SetActive(true);
                    if (AdController.ISQUICKMATCH) {
                        // Takes back the 10 units Init added to the panel online.
                        bigPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(bigPanel.GetComponent<RectTransform>().rect.width, bigPanel.GetComponent<RectTransform>().rect.height - 10f);
                        
                        Vector3 tempScale = winText.GetComponent<RectTransform>().localScale;
                        Vector3 tempScale2 = tapToQuit.GetComponent<RectTransform>().localScale;

                        // The result is shown from this device's side: winner 1 is a win for the
                        // ISMALE side (P1) and a loss for the other side, which also mirrors both
                        // texts.
                        if (AdController.ISMALE) {
                            winText.GetComponent<RectTransform>().localScale = tempScale;
                            tapToQuit.GetComponent<RectTransform>().localScale = tempScale2;
                            if (winner == 1)
                                winText.GetComponent<LanguageController>().Translate("win");
                            else
                                winText.GetComponent<LanguageController>().Translate("lose");
                        }
                        else {
                            winText.GetComponent<RectTransform>().localScale = tempScale * -1;
                            tapToQuit.GetComponent<RectTransform>().localScale = tempScale2 * -1;
                            if (winner == 1)
                                winText.GetComponent<LanguageController>().Translate("lose");
                            else
                                winText.GetComponent<LanguageController>().Translate("win");
                        }
                    }
                    else {
                        // Offline, the text reads from P1's point of view.
                        if (winner == 1)
                            winText.GetComponent<LanguageController>().Translate("win");
                        else
                            winText.GetComponent<LanguageController>().Translate("lose");
                    }
                    state = StatesEnum.finished_game;
                    break;
                case StatesEnum.finished_game:
                    CANPAUSE = false;
                    break;
            }
        }
    }

	/// <summary>
	/// Switches off all three blockers; change_player calls this before turning on the set for the
	/// new turn.
	/// </summary>
	private void turnBlocksOff()
	{
		p1_blockTiles.SetActive (false);
		p2_blockTiles.SetActive (false);
		table_blockTiles.SetActive (false);
	}

    /// <summary>
    /// Highlights the tiles the given piece can reach with the current PATHS and stores them in
    /// paintedTiles for the tap check. PATHS and SELECTEDCARD must be set before this runs, and it
    /// also switches the moving player's prompt to tile.
    /// </summary>
    public void ShowPaths(GameObject piece) {
        Vector2 pos = piece.GetComponent<Pieces>().pos;
        bool isDestroyCard = SELECTEDCARD.GetComponent<Card>().isDestroyCard;
        paintedTiles = new List<Vector2>();
        foreach (Vector2 v in PATHS) {
            Vector2 path;
            if (ISP1TURN) {
                // Offsets are subtracted for P2. An offset of (0,1) sends a P1 piece from (3,0) to
                // (3,1) and a P2 piece from (3,6) to (3,5).
                path = pos + v;
                actionText.GetComponent<LanguageController>().Translate("tile");
            } else {
                path = pos - v;
                actionText_p2.GetComponent<LanguageController>().Translate("tile");
            }
            // A tile is kept only if no piece of the moving side stands on it and it lies on the
            // board. Tiles holding rival pieces stay, so those pieces can be attacked.
            if (isTileFree(path) && path.x >= 0 && path.y >= 0 && path.x < numTiles && path.y < numTiles) {
                paintedTiles.Add(path);
            }
        }

        MeshRenderer rend = GameObject.FindWithTag("Floor").GetComponent<MeshRenderer>();

        foreach (Material material in rend.materials) {
            // Checkerboard: material names begin with the tile's x and y digits, so "3_4
            // (Instance)" gives 3+4=7, which is odd and takes color_2. Reading characters 0 and 2
            // only works with single-digit coordinates.
            int n = int.Parse(material.name[0].ToString()) + int.Parse(material.name[2].ToString());
            if (n % 2 == 0) {
                material.color = color_1;
            } else {
                material.color = color_2;
            }

            // Clears any target texture before checking whether this tile is highlighted.
            material.mainTexture = null;

            foreach (Vector2 v in paintedTiles) {
                if (material.name == v.x + "_" + v.y + " (Instance)") {
                    // Shifts the texture to match this tile; tile (2,5) on a 7-tile board gets
                    // offset (-2, -1).
                    material.SetTextureOffset("_MainTex", new Vector2(-v.x,-(numTiles - 1 -v.y)));
                    material.color = tile_available;
                    // Green target for a move card, red target for a destroy card.
                    if (!isDestroyCard) {
                        material.mainTexture = target_green;
                    } else {
                        material.mainTexture = target_red;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides the result and returns to scene 0, first showing an ad unless a free-ad credit is
    /// spent. With no credits, restarts with interstitialsWatched at 0, 1 and 2 show the
    /// interstitial and raise the count; at 3 the count resets and a Unity Ads video plays.
    /// </summary>
    public void RestartGame() {
        tapToQuit.gameObject.SetActive(false);
        winText.gameObject.SetActive(false);
        bigPanel.gameObject.SetActive(false);


        int freeAds = PlayerPrefs.GetInt("freeAds");
        int watchedInterstitials = PlayerPrefs.GetInt("interstitialsWatched");

        if (freeAds <= 0) {
            if (watchedInterstitials >= 3) {
                PlayerPrefs.SetInt("interstitialsWatched", 0);
                string zoneId = "video";
                ShowOptions options = new ShowOptions();
                options.resultCallback = HandleAdResult;
                // HandleAdResult runs when the video ends and performs the scene change.
                Advertisement.Show(zoneId, options);
            } else {
                PlayerPrefs.SetInt("interstitialsWatched", watchedInterstitials + 1);
                if (interstitial.IsLoaded()) {
                    interstitial.Show();
                }
                // Called directly, so the scene changes right after Show; HandleAdResult does not
                // look at the result value.
                HandleAdResult(ShowResult.Failed);
            }
        } else {
            // Spending a credit skips every ad, closes the socket connection and reloads scene 0.
            freeAds--;
            PlayerPrefs.SetInt("freeAds", freeAds);
            GameObject.Find("AdController").GetComponent<SocketClient>().CloseConnection();
            Destroy(GameObject.Find("AdController"));
            SceneManager.LoadScene(0);

        }

    }

    /// <summary>
    /// Marks an ad as watched and uses up one free-ad credit if any remain, never going below 0. It
    /// then closes the socket connection, destroys the AdController object and reloads scene 0; the
    /// result argument is ignored.
    /// </summary>
    private void HandleAdResult(ShowResult result) {

        PlayerPrefs.SetInt("adWatched", 1);


        int freeAds = PlayerPrefs.GetInt("freeAds");
        if (freeAds > 0) {
            freeAds--;
        }

        PlayerPrefs.SetInt("freeAds", freeAds);

        GameObject.Find("AdController").GetComponent<SocketClient>().CloseConnection();
        Destroy(GameObject.Find("AdController"));
        SceneManager.LoadScene(0);

    }

    /// <summary>
    /// Finds the first active, not-yet-beaten rival piece on the tile. With isAShot it fires the
    /// selected piece's shot at that piece; otherwise it removes the piece with an explosion sound.
    /// Returns true only if such a piece was found.
    /// </summary>
    private bool isEnemyPieceBeaten(Vector2 tile, bool isAShot) {
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Piece")) {
            Pieces p = g.GetComponent<Pieces>();
            if (p.pos == tile) {
                if (ISP1TURN != p.isP1Piece) {
                    if (!p.isBeaten) {
                        if (isAShot) {
                            SELECTEDPIECE.GetComponent<Pieces>().shot(g);
                        } else {
                            PlayASound(shipExplosion);
                            g.GetComponent<Pieces>().shadow.gameObject.SetActive(false);
                            g.SetActive(false);
                        }
                        return true;
                    }

                }
            }
        }
        return false;
    }

    /// <summary>
    /// A tile is blocked only by an active piece of the side now moving; rival pieces and removed
    /// pieces never block it.
    /// </summary>
    private bool isTileFree(Vector2 tile) {
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Piece")) {
            Pieces p = g.GetComponent<Pieces>();
            if (p.pos == tile) {
                if (ISP1TURN == p.isP1Piece) {
                    return false;
                }
            }


        }
        return true;
    }

    /// <summary>
    /// Repaints every floor material in checkerboard colours and removes target textures, parsing
    /// material names the same way ShowPaths does.
    /// </summary>
    public void ClearTiles() {

        MeshRenderer rend = GameObject.FindWithTag("Floor").GetComponent<MeshRenderer>();

        foreach (Material material in rend.materials) {
            int n = int.Parse(material.name[0].ToString()) + int.Parse(material.name[2].ToString());
            if (n % 2 == 0) {
                material.color = color_1;
            } else {
                material.color = color_2;
            }
            material.mainTexture = null;
        }

    }

    private void DestroyCards() {
        GameObject[] list = GameObject.FindGameObjectsWithTag("Card");
        foreach (GameObject g in list) {
            Destroy(g);
        }
    }

    /// <summary>
    /// Enables the CircleCollider2D on each child of the moving side's parent (P1_Pieces or
    /// P2_Pieces) and disables the rival's, so the rival's pieces cannot be hit by raycasts. Every
    /// child needs that component.
    /// </summary>
    private void removePiecesColliders() {

        Transform p1_transform = GameObject.Find("P1_Pieces").transform;
        Transform p2_transform = GameObject.Find("P2_Pieces").transform;

        if (ISP1TURN) {
            foreach (Transform p1_t in p1_transform) {
                p1_t.GetComponent<CircleCollider2D>().enabled = true;
            }

            foreach (Transform p2_t in p2_transform) {
                p2_t.GetComponent<CircleCollider2D>().enabled = false;
            }

        }
        else {
            foreach (Transform p1_t in p1_transform) {
                p1_t.GetComponent<CircleCollider2D>().enabled = false;
            }

            foreach (Transform p2_t in p2_transform) {
                p2_t.GetComponent<CircleCollider2D>().enabled = true;
            }
          
        }
    }

    /// <summary>
    /// Reactivates each piece in pieces_in_game and centres it on its startPosition tile, keeping
    /// its z. Then it resets pos, shadow and rotation. A piece starting at (3,0) on a 7-unit floor
    /// centred at (0,0) lands at (0, -3).
    /// </summary>
    private void RestartPiecePositions() {
        foreach (GameObject g in pieces_in_game) {
            g.SetActive(true);
           Vector2 startPos = g.GetComponent<Pieces>().startPosition;
            Vector2 correctStartPosition = new Vector2(tileWidth * startPos.x, tileHeight * startPos.y) + offset + new Vector2(tileWidth / 2, tileHeight / 2);
            g.transform.position = new Vector3(correctStartPosition.x, correctStartPosition.y, g.transform.position.z);
            g.GetComponent<Pieces>().pos = startPos;
            g.GetComponent<Pieces>().shadow.gameObject.SetActive(true);
            g.GetComponent<Pieces>().ResetRotation();

        }

    }

    /// <summary>
    /// Handles a tap on the start panel. Offline it starts play at once; online it only sends
    /// playerReady with this side's flag, and the ready state starts play once SocketClient reports
    /// both flags.
    /// </summary>
    public void HideWhoStarts() {

        PlayASound(optionSelected);
        if(!AdController.ISQUICKMATCH ){
            CANPAUSE = true;
            whoStarts.transform.parent.gameObject.SetActive(false);
            bigPanel.gameObject.SetActive(false);
            if (ISP1TURN) {
                actionText.GetComponent<LanguageController>().Translate("card");
                actionText_p2.GetComponent<LanguageController>().Translate("wait");
            }
            else {
                actionText_p2.GetComponent<LanguageController>().Translate("card");
                actionText.GetComponent<LanguageController>().Translate("wait");
            }
            state = StatesEnum.play_selection;
        }
        else {
            string data_send = string.Empty;
            if (AdController.ISMALE) {
                data_send = "{\"p1_ready\": true, \"messageEvent\": \"playerReady\"}";
            }
            else {
                data_send = "{\"p2_ready\": true, \"messageEvent\": \"playerReady\"}";
            }

            GameObject.Find("AdController").GetComponent<SocketClient>().SendMessage(data_send);
        }
    }

    /// <summary>
    /// Picks two distinct indices from availableCards 0..7, two from 8..15 and two from
    /// availableDestroyCards, records each index in online_cardsForGame, then orders the cards with
    /// shuffle. availableCards needs at least 16 entries and availableDestroyCards at least two, or
    /// a retry loop cannot finish.
    /// </summary>
    private void chooseSixCards() {
        List<int> ints = new List<int>();
        int n = 0;
        int j = 0;
        List<GameObject> cardsforGame = new List<GameObject>();
        while (j < 2) {
            // The int overload excludes the maximum, so this gives 0..7; a repeated index is drawn
            // again.
            n = UnityEngine.Random.Range(0, 8);
            if (!ints.Contains(n)) {
                ints.Add(n);
                cardsforGame.Add(availableCards[n]);
                online_cardsForGame.Add(n.ToString());
                j++;
            }
        }
        j = 0;
        ints = new List<int> ();

        n = 0;
        while (j < 2) {
            n = UnityEngine.Random.Range(8, 16);
            if (!ints.Contains(n)) {
                ints.Add(n);
                cardsforGame.Add(availableCards[n]);
                online_cardsForGame.Add(n.ToString());
                j++;
            }
        }
        j = 0;
        ints = new List<int> ();

        n = 0;
        while (j < 2) {
            n = UnityEngine.Random.Range(0, availableDestroyCards.Length);
            if (!ints.Contains(n)) {
                ints.Add(n);
                cardsforGame.Add(availableDestroyCards[n]);
                online_cardsForGame.Add(n.ToString());
                j++;
            }
        }
        shuffle(cardsforGame);
    }

  



    /// <summary>
    /// At each step, takes the element at positions[n] from what remains of the list, removes it
    /// and logs the position. Input [A1,A2,B1,B2,D1,D2] gives [A1,B1,D1,A2,B2,D2], so each player's
    /// three slots get one card from each group. Expects exactly six cards.
    /// </summary>
    private void shuffle(List<GameObject> cardsforGame) {
        int n = 0;
        int[] positions = { 0, 1, 2, 0, 0, 0 };
        cardsInGame = new GameObject[cardsforGame.Count];
        while (cardsforGame.Count > 0) {
            cardsInGame[n] = cardsforGame[positions[n]];
            online_cardsOrder.Add(positions[n].ToString());
            cardsforGame.RemoveAt(positions[n]);
            n++;
        }
    }

    /// <summary>
    /// Rotates the transform about z to face the centre of a tile. Atan2 measures from the +x axis,
    /// subtracting 90 points the local up axis at the target, and adding 360 keeps the angle
    /// positive; a target straight to the right gives 0° → 270°.
    /// </summary>
    private void lookAt2D(Transform me, Vector2 him) {
        Vector2 tilePosition = new Vector2(him.x * tileWidth + offset.x + tileWidth / 2, him.y * tileHeight + offset.y + tileHeight / 2);
        Vector3 diff = new Vector3(tilePosition.x, tilePosition.y, 0) - me.position;
        diff.Normalize();
        float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        me.rotation = Quaternion.Euler(0f, 0f, rot_z - 90 + 360);
    }

    /// <summary>
    /// Switches the moving player's prompt to ship.
    /// </summary>
    public void CardClicked() {
        if (ISP1TURN) {
            actionText.GetComponent<LanguageController>().Translate("ship");
        } else {
            actionText_p2.GetComponent<LanguageController>().Translate("ship");
        }
    }

    /// <summary>
    /// Sends the dealt indices and shuffle positions in one JSON message with messageEvent
    /// getChosenCards, for example chosen_cards "3,6,9,14,0,2" and shuffle_order "0,1,2,0,0,0".
    /// </summary>
    private void sendChosenCards() {
        string c = string.Join(",", online_cardsForGame.ToArray());
        string r = string.Join(",", online_cardsOrder.ToArray());

        string data = "{\"chosen_cards\": \"" + c + "\", \"shuffle_order\": \""+r+"\",\"messageEvent\": \"getChosenCards\"}";
        GameObject.Find("AdController").GetComponent<SocketClient>().SendMessage(data);
    }

    /// <summary>
    /// Rebuilds cardsInGame from the indices the host sent. It returns false, and the caller keeps
    /// waiting, until the socket flags the cards as ready and every index parses and is in range.
    /// The first four entries index availableCards and the last two index availableDestroyCards,
    /// matching the order chooseSixCards appends them in.
    /// </summary>
    private bool receiveChosenCards() {
        SocketClient tempSocket = GameObject.Find("AdController").GetComponent<SocketClient>();
        var received = tempSocket.receivedChosenCards;
        var orders = tempSocket.receivedorderCards;
        var readyCards = tempSocket.receivedCardsReady;
        if (readyCards) {
            int n = 0;
            List<GameObject> cardsforGame = new List<GameObject>();


            if (received == null || orders == null || received.Count() < 6) {
                return false;
            }

            for (int i = 0; i < 4; i++) {
                int index;
                if (!int.TryParse(received[i], out index) || index < 0 || index >= availableCards.Length) {
                    return false;
                }
                cardsforGame.Add(availableCards[index]);
            }
            for (int i = 4; i < 6; i++) {
                int index;
                if (!int.TryParse(received[i], out index) || index < 0 || index >= availableDestroyCards.Length) {
                    return false;
                }
                cardsforGame.Add(availableDestroyCards[index]);
            }

            GameObject[] orderedCards = new GameObject[cardsforGame.Count];

            // Exactly six positions are needed, one for each card.
            if (orders.Count() != orderedCards.Length) {
                return false;
            }

            #region Shuffle Cards

            // Replays shuffle with the received positions on the same six cards, so both sides end
            // with an identical cardsInGame.
            foreach (string s in orders) {
                int p;
                if (!int.TryParse(s, out p) || p < 0 || p >= cardsforGame.Count) {
                    return false;
                }
                orderedCards[n] = cardsforGame[p];
                cardsforGame.RemoveAt(p);
                n++;
            }
            #endregion

            cardsInGame = orderedCards;

            return true;
        }


		return false;
    }
    /// <summary>
    /// Returns true once the socket holds a tile from the rival, and stores it in tileToMove. The
    /// flag is cleared on success and also on an unparsable or out-of-range tile, so each message
    /// is used at most once and a bad one is dropped.
    /// </summary>
    private bool receiveChosenTile() {
        SocketClient tempSocket = GameObject.Find("AdController").GetComponent<SocketClient>();
        var readyTile = tempSocket.receivedTileReady;
        if (readyTile) {
            int x;
            int y;
            if (!int.TryParse(tempSocket.opponentTile_x, out x) || !int.TryParse(tempSocket.opponentTile_y, out y) ||
                x < 0 || y < 0 || x >= numTiles || y >= numTiles) {
                tempSocket.receivedTileReady = false;
                return false;
            }

            tileToMove = new Vector2(x, y);
            GameObject.Find("AdController").GetComponent<SocketClient>().receivedTileReady = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ends the match after the rival leaves, unless it has already finished.
    /// </summary>
    public void OpponentQuit() {
        if (state != StatesEnum.finished_game)
            StartCoroutine(OpponentQuitCoroutine());
    }

    IEnumerator OpponentQuitCoroutine() {
        // The 0.75 s delay lets any move already in progress finish before the end panel covers
        // the board; a match that ended meanwhile keeps its result.
        yield return new WaitForSeconds(0.75f);
        if (state == StatesEnum.finished_game)
            yield break;
        // destroy lobby panel.
        whoStarts.transform.parent.gameObject.SetActive(false);

        // update end panel to loose
        winText.gameObject.SetActive(true);
        bigPanel.gameObject.SetActive(true);
        tapToQuit.gameObject.SetActive(true);
        // Takes back the 10 units Init added to the panel online.
        bigPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(bigPanel.GetComponent<RectTransform>().rect.width, bigPanel.GetComponent<RectTransform>().rect.height - 10);
        winText.GetComponent<LanguageController>().Translate("disconnect");
        pauseMenu.SetActive(false);

        Vector3 tempScale = winText.GetComponent<RectTransform>().localScale;
        Vector3 tempScale2 = tapToQuit.GetComponent<RectTransform>().localScale;

        // Mirrors both texts on the non-ISMALE side, as end_game does.
        if (!AdController.ISMALE) {
            winText.GetComponent<RectTransform>().localScale = tempScale * -1;
            tapToQuit.GetComponent<RectTransform>().localScale = tempScale2 *-1;
        } else {
           winText.GetComponent<RectTransform>().localScale = tempScale;
            tapToQuit.GetComponent<RectTransform>().localScale = tempScale2;
        }



        int freeAds = PlayerPrefs.GetInt("freeAds");

        if (freeAds == 0) {
            PlayerPrefs.SetInt("adWatched", 0);
        }

        // Once in finished_game, Update stops advancing the match and later OpponentQuit calls do
        // nothing.
        state = StatesEnum.finished_game;

    }

    /// <summary>
    /// Swaps the clip on this object's AudioSource and restarts it, so any sound still playing from
    /// that source stops.
    /// </summary>
    public void PlayASound(AudioClip clip) {
        audio.clip = clip;
        audio.Play();
    }

   
}
