/*
 * Builds the two scenes in code. It creates each object the game scripts expect, with the names,
 * tags and components they look for, and fills their public fields with one another. Register
 * opens the prefs file, sets the engine language and gives the engine one builder per scene index,
 * to be called when that scene loads. The menu builder wires the menu panels, the socket client
 * and the social buttons. The match builder lays out the board, ten ships, card slots and
 * templates, blockers and match texts, with translations kept in parallel arrays in the index
 * order LanguageController reads.
 */
using System;
using System.Linq;
using Facebook.Unity.Example;
using SocketIO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The two scenes as the scripts expect them: the names, tags and inspector fields they look up or
/// are given. Art and sound are blank.
/// </summary>
public static class Scenes
{
    /// <summary>Registers scene 0 (menu) and 1 (match) with the engine, and sets the device.</summary>
    public static void Register(string server, string prefsFile, SystemLanguage language)
    {
        PlayerPrefs.Open(prefsFile);
        Engine.Language = language;
        // The lambda defers building and captures the server address, so the menu is built with it
        // whenever the engine calls the builder.
        Engine.RegisterScene(0, () => Menu(server));
        Engine.RegisterScene(1, Match);
    }

    /// <summary>
    /// Creates an object with the given components, parents it (a null parent leaves it at the
    /// root) and places it at z 0. Callers that need depth set localPosition again afterwards.
    /// </summary>
    static GameObject Make(string name, float x, float y, Transform parent, params Type[] types)
    {
        GameObject g = new GameObject(name, types);
        g.transform.SetParent(parent);
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    /// <summary>
    /// UI components need a RectTransform, so it is added before the component itself. The
    /// component is returned, not its object.
    /// </summary>
    static T Ui<T>(string name, float x, float y, Transform parent) where T : Component
    {
        return Make(name, x, y, parent, typeof(RectTransform), typeof(T)).GetComponent<T>();
    }

    static Text Label(string name, string text, float x, float y, Transform parent)
    {
        Text label = Ui<Text>(name, x, y, parent);
        label.text = text;
        return label;
    }

    /// <summary>A panel that grows and shrinks, shut at first unless it opens on start.</summary>
    static GameObject Panel(string name, Transform parent, bool onAwake = false)
    {
        // The AudioSource is required because MenuShowHide takes it in Start and plays its open
        // and close clips on it.
        GameObject panel = Make(name, 0, 0, parent, typeof(RectTransform), typeof(Image), typeof(AudioSource), typeof(MenuShowHide));
        // An x-scale of 0 is the shut state. MenuShowHide grows x to 1 on Show, and it only runs
        // Hide when x is not already 0.
        panel.transform.localScale = new Vector3(0, 1, 1);
        panel.GetComponent<MenuShowHide>().onAwake = onAwake;
        return panel;
    }

    static void Menu(string server)
    {
        // Camera.main finds the main camera by this tag.
        Make("Camera", 0, 0, null, typeof(Camera), typeof(AudioSource)).tag = "MainCamera";

        Transform canvas = Make("Canvas", 0, 0, null, typeof(RectTransform), typeof(AudioSource), typeof(MainMenu)).transform;
        MainMenu menu = canvas.GetComponent<MainMenu>();
        menu.url = server + "/create_nickname";
        menu.title = Make("Title", 0, 3, canvas, typeof(SpriteRenderer));
        menu.currentUser = Label("CurrentUser", string.Empty, 0, 4.5f, canvas);
        menu.nickName = Make("nickName", 0, 4.5f, canvas, typeof(EventTrigger));
        menu.mainMenu = Panel("MainMenuPanel", canvas, true);
        menu.playMenu = Panel("PlayMenu", canvas);
        menu.watchAdMenu = Panel("WatchAdMenu", canvas);
        menu.waitingModal = Panel("WaitingModal", canvas);
        // The waiting text is a child of the waiting modal, so it scales with that panel. The same
        // Text is also handed to the socket client below.
        menu.onlineWaitingText = Label("OnlineWaitingText", string.Empty, 0, 0, menu.waitingModal.transform);
        menu.withFriendModal = Panel("WithFriendModal", canvas);
        menu.FriendNicknameInput = Ui<InputField>("FriendNicknameInput", 0, 0, menu.withFriendModal.transform);
        menu.warningModal = Panel("WarningModal", canvas);
        menu.warningText = Label("WarningText", string.Empty, 0, 0, menu.warningModal.transform);
        menu.instructionModal = Panel("InstructionModal", canvas);
        menu.instructionsTitle = Label("InstructionsTitle", string.Empty, 0, 2, menu.instructionModal.transform);
        menu.instructionsScroll = Ui<HorizontalScrollSnap>("InstructionsScroll", 0, 0, menu.instructionModal.transform);
        menu.changeUserName = Panel("ChangeUserName", canvas);
        menu.nicknameInput = Ui<InputField>("NicknameInput", 0, 0, menu.changeUserName.transform);
        menu.responseText = Label("ResponseText", string.Empty, 0, -1, menu.changeUserName.transform);

        GameObject adController = Make("AdController", 0, 0, null, typeof(AdController), typeof(SocketClient));
        adController.GetComponent<SocketClient>().url = "ws" + server.Substring(server.IndexOf(':')) + "/";
        adController.GetComponent<SocketClient>().onlineWaitingText = menu.onlineWaitingText;

        FacebookIntegration facebook = Make("Facebook", 0, 0, null, typeof(FacebookIntegration)).GetComponent<FacebookIntegration>();
        // The three buttons sit in a row at y -4.5, one unit apart.
        facebook.fbLogin = Ui<Image>("FbLogin", -1, -4.5f, canvas);
        facebook.fbShare = Ui<Image>("FbShare", 0, -4.5f, canvas);
        facebook.fbInvite = Ui<Image>("FbInvite", 1, -4.5f, canvas);

        // MainMenuAnimations raises the planet by its radius at Start and circles the raised
        // point, so a radius of 0.5 keeps the orbit tight around y -1.5.
        Make("Planet", 0, -2, null, typeof(SpriteRenderer), typeof(MainMenuAnimations)).GetComponent<MainMenuAnimations>().radius = 0.5f;
    }

    // The match texts in the order LanguageController reads them: Spanish, Russian, Japanese,
    // Portuguese, Chinese, Arabic, Korean, and English for every other language.
    static readonly string[] CardWords = { "Elige una carta", "Выберите карту", "カードを選んで", "Escolha uma carta", "选择一张卡", "اختر بطاقة", "카드를 고르세요", "Pick a card" };
    /// <summary>
    /// Each word array needs all eight entries in the same order. Translate reads up to index 7, so
    /// a shorter array throws for the languages past its end.
    /// </summary>
    static readonly string[] ShipWords = { "Elige una nave", "Выберите корабль", "船を選んで", "Escolha uma nave", "选择一艘飞船", "اختر سفينة", "함선을 고르세요", "Pick a ship" };
    static readonly string[] TileWords = { "Elige una casilla", "Выберите клетку", "マスを選んで", "Escolha uma casa", "选择一个格子", "اختر مربعا", "칸을 고르세요", "Pick a tile" };
    static readonly string[] WaitWords = { "Espera", "Ждите", "待って", "Aguarde", "请等待", "انتظر", "기다리세요", "Wait" };
    internal static readonly string[] StartWords = { "¡Empiezas tú!", "Вы начинаете!", "あなたから!", "Você começa!", "你先开始!", "أنت تبدأ!", "당신이 먼저!", "You start!" };
    static readonly string[] WinWords = { "¡Ganaste!", "Вы победили!", "勝利!", "Você venceu!", "你赢了!", "لقد فزت!", "승리!", "You win!" };
    static readonly string[] LoseWords = { "Perdiste", "Вы проиграли", "敗北", "Você perdeu", "你输了", "لقد خسرت", "패배", "You lose" };
    static readonly string[] DisconnectWords = { "El rival se fue", "Соперник вышел", "相手が退出しました", "O rival saiu", "对手已离开", "غادر الخصم", "상대가 나갔습니다", "Opponent left" };

    /// <summary>
    /// Builds an empty label whose text is only ever set through LanguageController.Translate.
    /// </summary>
    static Text MatchText(string name, float x, float y, Transform parent)
    {
        Text text = Label(name, string.Empty, x, y, parent);
        LanguageController words = text.gameObject.AddComponent<LanguageController>();
        // With this off, Start leaves the empty text alone instead of copying one of the
        // single-language fields, which are all empty here.
        words.userStartFunction = false;
        words.card = CardWords;
        words.ship = ShipWords;
        words.tile = TileWords;
        words.wait = WaitWords;
        words.start = StartWords;
        words.win = WinWords;
        words.lose = LoseWords;
        words.disconnect = DisconnectWords;
        return text;
    }

    // Moves from player 1's side: +y is towards the rival. Cards 0-7 and 8-15 are the two groups
    // chooseSixCards draws from; each card's name says its moves.
    static readonly int[][] Moves =
    {
        new[] { 0, 1 }, new[] { -1, 1, 1, 1 }, new[] { -1, 0, 1, 0 }, new[] { 0, 1, 0, -1 },
        new[] { -1, 1, 0, 1 }, new[] { 1, 1, 0, 1 }, new[] { -1, 0, 0, 1 }, new[] { 1, 0, 0, 1 },
        new[] { 0, 2 }, new[] { -1, 2, 1, 2 }, new[] { -2, 0, 2, 0 }, new[] { 0, 2, 0, 1 },
        new[] { -2, 2, 2, 2 }, new[] { 0, 3 }, new[] { -1, 1, 1, 1, 0, 2 }, new[] { -2, 1, 2, 1 },
    };
    /// <summary>
    /// The two destroy cards use the same flattened pair layout as Moves: { 0, 2, 0, 3 } means
    /// paths (0, 2) and (0, 3).
    /// </summary>
    static readonly int[][] Strikes = { new[] { 0, 2, 0, 3 }, new[] { -1, 2, 1, 2 } };

    static GameObject CardPrefab(string kind, int[] moves, bool isDestroyCard)
    {
        // Flattened pairs become paths, so {-1, 1, 1, 1} gives (-1, 1) and (1, 1). An odd-length
        // array loses its last number through the integer division.
        Vector2[] paths = Enumerable.Range(0, moves.Length / 2).Select(i => new Vector2(moves[2 * i], moves[2 * i + 1])).ToArray();
        // The name spells out the paths, so moves {-1, 1, 1, 1} produce "card[-1,1][1,1]".
        GameObject card = Make(kind + string.Concat(paths.Select(p => "[" + p.x + "," + p.y + "]")), 0, 0, null,
            typeof(SpriteRenderer), typeof(Card), typeof(BoxCollider2D));
        card.tag = "Card";
        card.transform.localScale = new Vector3(0.6f, 0.6f, 1);
        // The collider is 2 by 3 in local units, so the 0.6 scale makes it 1.2 by 1.8 in the
        // world.
        card.GetComponent<BoxCollider2D>().size = new Vector2(2, 3);
        card.GetComponent<Card>().paths = paths;
        card.GetComponent<Card>().isDestroyCard = isDestroyCard;
        Engine.MakePrefab(card);
        return card;
    }

    static GameObject Prefab(string name, params Type[] types)
    {
        GameObject prefab = Make(name, 0, 0, null, types);
        Engine.MakePrefab(prefab);
        return prefab;
    }

    /// <summary>
    /// Returns four bare placement objects for one player's cards. Direction 1 for P1 and -1 for P2
    /// mirrors every x, so P2's slot 0 is at x 2 and its cover at x -2.9.
    /// </summary>
    static GameObject[] Slots(string side, float y, int direction)
    {
        float[] xs = { -2, 0, 2.2f, 3.6f };
        // The waiting cards (slots 2 and 3) lie under a cover: only the two in hand can be picked.
        GameObject cover = Make(side + "_Queue", 2.9f * direction, y, null, typeof(BoxCollider2D));
        // Make placed the cover at z 0, and this moves it to z -1, nearer the camera than the
        // slots. Its 3-wide box centred at x 2.9 spans 1.4 to 4.4, which covers slots 2 and 3 (x
        // 2.2 and 3.6) but not slots 0 and 1.
        cover.transform.localPosition = new Vector3(2.9f * direction, y, -1);
        cover.GetComponent<BoxCollider2D>().size = new Vector2(3, 2);
        return xs.Select((x, i) => Make(side + "_Slot" + i, x * direction, y, null)).ToArray();
    }

    static void Ship(string name, int column, int row, bool isP1, Transform parent, Transform shadows, GameObject explosion)
    {
        // Grid coordinates run 0 to 6, and subtracting 3 centres the board. Column 1, row 0 is
        // therefore placed at (-2, -3), while pos keeps (1, 0).
        GameObject ship = Make(name, column - 3, row - 3, parent, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(AudioSource), typeof(Pieces));
        ship.tag = "Piece";
        ship.GetComponent<CircleCollider2D>().radius = 0.4f;
        Pieces piece = ship.GetComponent<Pieces>();
        // Only names ending in "boss", here p1_boss and p2_boss, make boss pieces.
        piece.isBoss = name.EndsWith("boss");
        piece.isP1Piece = isP1;
        piece.pos = new Vector2(column, row);
        piece.shipSpeed = 5;
        piece.amplitude = 0.02f;
        piece.positionAmplitude = 0.03f;
        piece.AudioSourceShips = ship.GetComponent<AudioSource>();
        piece.explosion = explosion;
        // The shadow is parented to the shared Shadows object rather than to the ship, so it does
        // not inherit the ship's transform. It starts at the same board spot.
        piece.shadow = Make(name + "_shadow", column - 3, row - 3, shadows).transform;
        piece.shadowOffset = new Vector3(0.1f, -0.1f, 0);
        piece.muzzle = new[] { Make(name + "_muzzle0", -0.2f, 0.4f, ship.transform, typeof(SpriteRenderer)), Make(name + "_muzzle1", 0.2f, 0.4f, ship.transform, typeof(SpriteRenderer)) };
        piece.backFire = Make(name + "_backFire", 0, -0.4f, ship.transform, typeof(SpriteRenderer));
        piece.bullet = Make(name + "_bullet", 0, 0.4f, ship.transform, typeof(SpriteRenderer)).transform;
        // The muzzle flashes, back fire and bullet all start hidden.
        foreach (GameObject part in piece.muzzle.Append(piece.backFire).Append(piece.bullet.gameObject)) part.SetActive(false);
    }

    static GameObject Blocker(string name, float y, float width, float height)
    {
        // Blockers start inactive at z -2, in front of the floor (z 1) and the queue covers (z
        // -1).
        GameObject block = Make(name, 0, y, null, typeof(BoxCollider2D));
        block.transform.localPosition = new Vector3(0, y, -2);
        block.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
        block.SetActive(false);
        return block;
    }

    static void Match()
    {
        // The camera object carries both GameController and CameraShake. At z -10 it faces the
        // board, which lies around z 0.
        GameObject camera = Make("Camera", 0, 0, null, typeof(Camera), typeof(AudioSource), typeof(CameraShake), typeof(GameController));
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 0, -10);
        GameController game = camera.GetComponent<GameController>();
        game.color_1 = new Color(0.2f, 0.2f, 0.3f);
        game.color_2 = new Color(0.3f, 0.3f, 0.4f);
        game.tile_available = new Color(1, 1, 1);
        game.target_green = new Texture { name = "target_green" };
        game.target_red = new Texture { name = "target_red" };

        // The floor sits behind the ships (higher z), so a touch on a ship reaches the ship.
        GameObject floor = Make("Floor", 0, 0, null, typeof(MeshRenderer), typeof(BoxCollider2D));
        floor.tag = "Floor";
        floor.transform.localPosition = new Vector3(0, 0, 1);
        floor.transform.localScale = new Vector3(7, 7, 1);
        // There is one material per tile, named column_row. For example, i = 10 gives "3_1", since
        // 10 % 7 = 3 and 10 / 7 = 1.
        floor.GetComponent<MeshRenderer>().sharedMaterials = Enumerable.Range(0, 49).Select(i => new Material { name = i % 7 + "_" + i / 7 }).ToArray();

        // One explosion template is shared by every ship and by the controller.
        GameObject explosion = Prefab("Explosion", typeof(SpriteRenderer));
        Transform shadows = Make("Shadows", 0, 0, null).transform;
        Transform p1 = Make("P1_Pieces", 0, 0, null).transform;
        Transform p2 = Make("P2_Pieces", 0, 0, null).transform;
        string[] names = { "ship1", "ship2", "boss", "ship3", "ship4" };
        // Five ships per side fill columns 1 to 5, P1 on row 0 and P2 on row 6. names[column - 1]
        // puts the boss in column 3, the middle of the 7-wide board.
        for (int column = 1; column <= 5; column++)
        {
            Ship("p1_" + names[column - 1], column, 0, true, p1, shadows, explosion);
            Ship("p2_" + names[column - 1], column, 6, false, p2, shadows, explosion);
        }

        game.AudioSourceCards = Make("AudioSourceCards", 0, 0, null, typeof(AudioSource)).GetComponent<AudioSource>();
        // P1's cards lie below the board at y -5, and P2's lie above at y 5 with x mirrored.
        game.p1_CardPositions = Slots("P1", -5, 1);
        game.p2_CardPositions = Slots("P2", 5, -1);
        // Sixteen move-card templates and two destroy-card templates are built once, in the order
        // of their arrays.
        game.availableCards = Moves.Select(m => CardPrefab("card", m, false)).ToArray();
        game.availableDestroyCards = Strikes.Select(m => CardPrefab("destroy", m, true)).ToArray();
        game.explosion = explosion;
        game.meteor = Prefab("Meteor", typeof(SpriteRenderer), typeof(Meteor));
        game.selectionMark = Make("SelectionMark", 0, 0, null, typeof(SpriteRenderer));
        // Each card blocker is 9 by 2.2 over its player's card row. The table blocker is 7 by 7,
        // the size of the scaled floor.
        game.p1_blockTiles = Blocker("P1_BlockTiles", -5, 9, 2.2f);
        game.p2_blockTiles = Blocker("P2_BlockTiles", 5, 9, 2.2f);
        game.table_blockTiles = Blocker("Table_BlockTiles", 0, 7, 7);

        Transform canvas = Make("MatchCanvas", 0, 0, null, typeof(RectTransform)).transform;
        game.bigPanel = Ui<Image>("BigPanel", 0, 0, canvas);
        game.bigPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(6, 3);
        game.whoStarts = MatchText("WhoStarts", 0, 0.5f, Make("WhoStartsPanel", 0, 0, canvas, typeof(RectTransform)).transform);
        game.winText = MatchText("WinText", 0, 0.5f, canvas);
        game.tapToQuit = Label("TapToQuit", "Tap to quit", 0, -0.5f, canvas);
        // This label keeps userStartFunction on, so its Start swaps the English text for the field
        // matching the device language. Languages without a field keep "Tap to quit".
        LanguageController tapWords = game.tapToQuit.gameObject.AddComponent<LanguageController>();
        tapWords.spanish = "Toca para salir";
        tapWords.russian = "Коснитесь, чтобы выйти";
        tapWords.japanese = "タップして終了";
        tapWords.portuguese = "Toque para sair";
        tapWords.chenese = "点击退出";
        tapWords.arabic = "انقر للخروج";
        tapWords.korean = "탭하여 나가기";
        // Unity runs Start only once the object is first active, so the translation is applied
        // when the label is shown.
        game.tapToQuit.gameObject.SetActive(false);
        game.actionText = MatchText("ActionText", 0, -3.9f, canvas);
        game.actionText_p2 = MatchText("ActionText_P2", 0, 3.9f, canvas);
        game.waitingOppText = Label("WaitingOppText", "Waiting for opponent...", 0, -1, canvas);

        GameObject pause = Make("PauseMenu", 0, 0, canvas, typeof(RectTransform), typeof(AudioSource), typeof(PauseMenu));
        PauseMenu pauseMenu = pause.GetComponent<PauseMenu>();
        pauseMenu.panel = Make("PausePanel", 0, 0, pause.transform, typeof(RectTransform), typeof(Image));
        // Both button groups are shut panels inside the pause panel, and the pause panel itself
        // starts inactive.
        pauseMenu.firstButtons = Panel("PauseButtons", pauseMenu.panel.transform);
        pauseMenu.secondButtons = Panel("QuitButtons", pauseMenu.panel.transform);
        pauseMenu.panel.SetActive(false);
        // The pause menu is given the two piece parents and the shadow root directly.
        pauseMenu.ships_p1 = p1;
        pauseMenu.ships_p2 = p2;
        pauseMenu.shadows = shadows.gameObject;
        game.pauseMenu = pause;
    }
}
