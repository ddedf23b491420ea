/*
 * Handles a click on a card during card selection, for the side whose turn it is. A valid pick
 * stores the card's move offsets and the card itself in GameController's static selection, clears
 * any selected piece, and resets the tiles before the controller reacts. It then shows the
 * selection mark over the card, turned to the card owner's side. In a quick match, when the click
 * is on the local player's turn, it also sends the pick to the opponent as a JSON message over the
 * socket client.
 */
using UnityEngine;

public class Card : MonoBehaviour
{
    /// <summary>
    /// Move offsets copied into GameController.PATHS when this card is picked.
    /// </summary>
    public Vector2[] paths;

    public bool onP1Side;

    public bool isDestroyCard;

    private AudioSource AudioSourceCards;
    public AudioClip cardSelectedSound;

    void Start()
    {
    }
    void OnMouseDown()
    {
        cardPicked();
    }
    public void cardPicked()
    {
       

        // Clicking the card that is already selected does nothing, so it is not re-sent or
        // re-processed.
        if (GameController.SELECTEDCARD == null || GameController.SELECTEDCARD.name != gameObject.name)
        {
            if(!GameController.ISPAUSED)
            {
                // A quick match always passes here; otherwise the menu must not be paused.
                if((!GameController.ISMENUPAUSE && !AdController.ISQUICKMATCH) || AdController.ISQUICKMATCH)
                {
                    
                    // Only the side whose turn it is can pick, and only while the controller is in
                    // the play_selection state.
                    if (onP1Side == GameController.ISP1TURN && Camera.main.GetComponent<GameController>().state == StatesEnum.play_selection)
                    {
                        // The audio source is looked up by name on every pick, so an object named
                        // AudioSourceCards must exist in the scene.
                        AudioSourceCards = GameObject.Find("AudioSourceCards").GetComponent<AudioSource>();

                            AudioSourceCards.clip = cardSelectedSound;
                            AudioSourceCards.Play();

                        GameController.PATHS = paths;
                        GameController.SELECTEDCARD = this.gameObject;
                        GameController.SELECTEDPIECE = null;

                        GameController gc = Camera.main.GetComponent<GameController>();
                        gc.ClearTiles();
                        gc.CardClicked();
                        gc.selectionMark.SetActive(true);

                        // Mathf.Abs keeps the scale sign fixed however often this runs: positive
                        // on P1's side, negated on the other side, which rotates the mark by half
                        // a turn.
                        if (onP1Side)
                            gc.selectionMark.transform.localScale = new Vector3(Mathf.Abs(gc.selectionMark.transform.localScale.x), Mathf.Abs(gc.selectionMark.transform.localScale.y), 1);
                        else
                            gc.selectionMark.transform.localScale = new Vector3(-Mathf.Abs(gc.selectionMark.transform.localScale.x), -Mathf.Abs(gc.selectionMark.transform.localScale.y), 1);

                        gc.selectionMark.transform.position = new Vector2(transform.position.x, transform.position.y);


                                if(AdController.ISQUICKMATCH)
                                {
                                    // Sends only when the current turn belongs to the local
                                    // player: ISMALE true matches P1's turn and false matches the
                                    // other turn, so moves received from the opponent are not
                                    // echoed back.
                                    if((AdController.ISMALE && GameController.ISP1TURN) || (!AdController.ISMALE && !GameController.ISP1TURN))
                                    {
                                            // The message carries the card's object name, this
                                            // player's online id and the event name cardPicked.
                                            string data = "{\"cardName\": \""+transform.name+"\",\"user_unique_id\": \""+AdController.ONLINE_ID+"\",\"messageEvent\": \"cardPicked\"}";
                                             
                                            GameObject.Find("AdController").GetComponent<SocketIO.SocketClient>().SendMessage (data);
                                    }
                                }




                    }


                            }


            }


        }
    }


}
