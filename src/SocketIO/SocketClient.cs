/*
 * Connects to a websocket server on a worker thread and turns incoming JSON messages into game
 * actions on the main thread. OnMessage runs on the socket's thread and only appends to a locked
 * queue. Every 0.2 s the Start coroutine sorts that queue by datetime, takes the earliest message
 * and updates static AdController flags or this object's fields, sometimes setting state. Update
 * then carries out the state changes that need scene objects and returns to StandBy. Awake must
 * build ws before Connect; outgoing messages are hand-built JSON sent through ws.Send or
 * SendMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using SocketIO;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WebSocketSharp;


namespace SocketIO
{
    /// <summary>
    /// The shape JsonUtility fills from each incoming message; datetime decides the order in which
    /// queued messages are handled.
    /// </summary>
    [System.Serializable]
    public class SMessage
    {
        public string messageEvent = string.Empty;
        public string user_unique_id = string.Empty;
        public string group_id = string.Empty;
        public string message = string.Empty;
        public string chosen_cards = string.Empty;
        public string shuffle_order = string.Empty;
        public string cardName = string.Empty;
        public string pieceName = string.Empty;
        public string tile_x = string.Empty;
        public string tile_y = string.Empty;
        public bool is_male = false;
        public bool p1_ready = false;
        public bool p2_ready = false;
        public int datetime = 0;
    }


    public class SocketClient : MonoBehaviour
    {

        Thread socketThread;
        private WebSocket ws;

        public SMessage myObject;

        /// <summary>
        /// Set by the coroutine and used by Update, which turns it into scene actions.
        /// </summary>
        public StateConnection state = StateConnection.StandBy;

        public string current_app_version = "1.0";

        public string url = "ws://127.0.0.1:8000/";

        public bool receivedCardsReady = false;
        public bool receivedTileReady = false;
        /// <summary>
        /// Both arrays are replaced by Split results, so their length follows the received message,
        /// not 6.
        /// </summary>
        public string[] receivedChosenCards = new string[6];
        public string[] receivedorderCards = new string[6];
        public string opponentPickedCard = string.Empty;
        public string opponentPickedPiece = string.Empty;
        public string opponentTile_x = string.Empty;
        public string opponentTile_y = string.Empty;

        public bool p1_ready = false;
        public bool p2_ready = false;

        public Text onlineWaitingText;


        public WebSocket socket { get { return ws; } }
        
        /// <summary>
        /// Filled from the websocket thread and drained by the Start coroutine, each under a lock on it.
        /// </summary>
        List<WebSocketSharp.MessageEventArgs> queue = new List<WebSocketSharp.MessageEventArgs>();

        public void Awake()
        {
            state = StateConnection.StandBy;

            // url is read only here, so a value changed after Awake has no effect on this socket.
            ws = new WebSocket(url);

            ws.OnMessage += OnMessage;

            queue = new List<WebSocketSharp.MessageEventArgs>();

        }

        IEnumerator Start()
        {
            while (true)
            {
                // The lock covers only the if block, and the wait below is outside it. One message
                // is handled per 0.2 s tick, so three queued messages take about 0.6 s.
                lock (queue)
                if (queue.Count > 0)
                {
                    //ordena a lista pelo datetime
                    for (int i = 0; i < queue.Count; i++)
                    {
                        // For each i, any later entry with a smaller datetime is swapped in, which
                        // leaves the earliest message at index 0; a late-arriving message with an
                        // earlier datetime is still handled first.
                        for (int j = i; j < queue.Count; j++)
                        {
                            SMessage item_i = JsonUtility.FromJson<SMessage>(queue[i].Data);
                            SMessage item_j = JsonUtility.FromJson<SMessage>(queue[j].Data);

                            if (item_i.datetime > item_j.datetime)
                            {
                                var aux = queue[i];
                                queue[i] = queue[j];
                                queue[j] = aux;
                            }
                        }
                    }

                    SMessage received = JsonUtility.FromJson<SMessage>(queue[0].Data);
                    Debug.Log(queue[0].Data);
                    queue.RemoveAt(0);

                    // Events not listed below are dequeued and dropped.
                    switch (received.messageEvent)
                    {
                        case "connectionOpened":
                            onlineWaitingText.text = "Waiting for Opponent...";
                            AdController.ISQUICKMATCH = true;
                            AdController.ONLINE_ID = received.user_unique_id;

                            string my_nickname = PlayerPrefs.GetString("nickname");
                            // Values are joined in by hand; the nicknames, typed by players, have
                            // their backslashes and quotes escaped so the JSON stays valid.
                            string msgPairingInfo = "{\"user_unique_id\": \"" + received.user_unique_id + "\", \"with_friend\": \"" + AdController.WITHFRIEND + "\", \"with_friend_ismale\": \"" + AdController.WITHFRIEND_ISMALE + "\", \"friend_nickname\": \"" + AdController.FRIENDNICKNAME.Replace("\\", "\\\\").Replace("\"", "\\\"") +
                                "\", \"my_nickname\": \"" + my_nickname.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\", \"current_version\": \"" + current_app_version + "\", \"messageEvent\": \"getPairingInfo\"}";
                            ws.Send(msgPairingInfo);

                            break;
                        case "friendNotFound":
                            warningMessage = received.message;
                            state = StateConnection.FriendNotFound;
                            break;
                        case "pairingInfo":
                            AdController.ISMALE = received.is_male;
                            // Only the is_male side asks the server for an opponent.
                            if(received.is_male)
                            {
                                string msg = "{\"user_unique_id\": \"" + received.user_unique_id + "\", \"messageEvent\": \"getOpponent\"}";
                                ws.Send(msg);
                            }
                            break;
                        case "pairedWithOpponent":
                            // ISMALE is replaced here only in friend matches; otherwise the value
                            // from pairingInfo stays.
                            if (AdController.WITHFRIEND)
                            {
                                AdController.ISMALE = received.is_male;
                            }
                            state = StateConnection.ChangeLevel;
                            break;
                        case "playerReady":
                            if (received.p2_ready)
                            {
                                p2_ready = true;
                            }
                            if (received.p1_ready)
                            {
                                p1_ready = true;
                            }
                            break;

                        case "getChosenCards":
                            // Only the side that is not ISMALE takes the card list and shuffle
                            // order, both split on commas.
                            if (AdController.ISMALE == false)
                            {
                                receivedChosenCards = received.chosen_cards.Split(',');
                                receivedorderCards = received.shuffle_order.Split(',');
                                receivedCardsReady = true;
                            }
                            break;

                        case "cardPicked":
                            // The server's echo of this player's own pick carries the same id and
                            // is ignored.
                            if (AdController.ONLINE_ID != received.user_unique_id)
                            {
                                opponentPickedCard = received.cardName;
                                state = StateConnection.GetPickedCard;
                            }
                            break;
                        case "piecePicked":
                            if (AdController.ONLINE_ID != received.user_unique_id)
                            {
                                opponentPickedPiece = received.pieceName;
                                state = StateConnection.GetPickedPiece;
                            }
                            break;
                        case "tilePicked":
                            if (AdController.ONLINE_ID != received.user_unique_id)
                            {
                                // A tile is stored only on the opponent's turn: with ISMALE true
                                // and ISP1TURN false it is accepted, and with ISMALE true and
                                // ISP1TURN true it is dropped.
                                if ((AdController.ISMALE && GameController.ISP1TURN == false) || ((!AdController.ISMALE) && GameController.ISP1TURN))
                                {
                                    opponentTile_x = received.tile_x;
                                    opponentTile_y = received.tile_y;
                                    receivedTileReady = true;
                                }
                            }
                            break;
                        case "userDisconnected":
                            state = StateConnection.OpponentQuit;
                            break;
                    }
                }
                yield return new WaitForSeconds(0.2f);
            }

        }

        string warningMessage = string.Empty;
        /// <summary>
        /// Each handled state goes back to StandBy, so its scene action runs only once.
        /// </summary>
        private void Update()
        {
            switch (state)
            {
                case StateConnection.StandBy:
                    break;
                case StateConnection.FriendNotFound:
                    CloseConnection();
                    // Needs an object named "Canvas" with a MainMenu, which is found only in the
                    // menu scene.
                    GameObject.Find("Canvas").GetComponent<MainMenu>().warningMessage = warningMessage;
                    GameObject.Find("Canvas").GetComponent<MainMenu>().ShowAMenu("showWarningModal");
                    state = StateConnection.StandBy;
                    break;

                case StateConnection.OpponentQuit:
                    Camera.main.GetComponent<GameController>().OpponentQuit();
                    state = StateConnection.StandBy;
                    break;

                case StateConnection.ChangeLevel:
                    /*banner */
                    MainMenu.bannerView.Destroy();

                    SceneManager.LoadScene(1);
                    state = StateConnection.StandBy;
                    break;

                case StateConnection.GetPickedCard:
                    if ((AdController.ISMALE && GameController.ISP1TURN == false) || ((!AdController.ISMALE) && GameController.ISP1TURN))
                    {
                        // The opponent's card is found by its object name, so card names must
                        // match between both clients.
                        GameObject.Find(opponentPickedCard).GetComponent<Card>().cardPicked();
                    }
                    state = StateConnection.StandBy;
                    break;
                case StateConnection.GetPickedPiece:
                    if ((AdController.ISMALE && GameController.ISP1TURN == false) || ((!AdController.ISMALE) && GameController.ISP1TURN))
                    {
                        GameObject.Find(opponentPickedPiece).GetComponent<Pieces>().piecePicked();
                    }
                    state = StateConnection.StandBy;
                    break;
            }

        }

        /// <summary>
        /// The blocking Connect runs on a new thread so the main thread doesn't wait; ws must
        /// already exist from Awake.
        /// </summary>
        public void Connect()
        {
            socketThread = new Thread(RunSocketThread);
            socketThread.Start(ws);
        }

        private void RunSocketThread(object obj)
        {
            WebSocket webSocket = (WebSocket)obj;
            webSocket.Connect();
        }

        public void SendMessage(string message)
        {
            ws.Send(message);
        }

        /// <summary>
        /// Runs on the socket's thread, so it only queues; Unity objects are touched only in the
        /// coroutine.
        /// </summary>
        private void OnMessage(object sender, WebSocketSharp.MessageEventArgs e)
        {
            lock (queue)
                queue.Add(e);
        }

        /// <summary>
        /// Errors on close are logged and swallowed; this runs on quit, on destroy and from
        /// PauseMenu's quitYes.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                ws.Close();
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        private void OnApplicationQuit()
        {
            CloseConnection();
        }

        void OnDestroy()
        {
            CloseConnection();
        }
    }

}
