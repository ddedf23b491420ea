/*
 * Runs the in-game pause menu and its buttons. Escape or a call to Pause, once
 * GameController.CANPAUSE allows it, hides the floor renderer, its child tile sprites, both
 * players' ships and the shadows, then shows the first button group and the panel. Quit starts a
 * coroutine that plays a sound, waits for the button groups' hide and show animations, and then
 * either resumes play, switches between the first and second button groups, or closes the socket
 * and loads scene 0. WatchAds shows a rewarded video whose result sets AdController.SHOWADS.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class PauseMenu : MonoBehaviour
{
	public GameObject panel;
	public GameObject firstButtons;
	public GameObject secondButtons;
	/// <summary>
	/// Found by the "Floor" tag in Start; its renderer and every child tile's SpriteRenderer are
	/// switched together, so each child needs a SpriteRenderer.
	/// </summary>
	MeshRenderer scenario;
	public AudioClip optionSelected;
	public AudioClip backButton;
	AudioSource audio;
	public Transform ships_p1;
	public Transform ships_p2;
	public GameObject shadows;


	void Start()
	{
		scenario = GameObject.FindWithTag("Floor").GetComponent<MeshRenderer>();
		// Pausing stays blocked from the start until other code sets CANPAUSE to true.
		GameController.CANPAUSE = false;
		audio = GetComponent<AudioSource>();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Pause();
		}
	}

	public void Pause()
	{
		if (GameController.CANPAUSE)
		{
			if (GameController.ISPAUSED == false)
			{
				scenario.enabled = false;

				foreach (Transform tile in scenario.transform)
				{
					tile.GetComponent<SpriteRenderer>().enabled = false;
				}

				GameController.ISMENUPAUSE = true;

				firstButtons.GetComponent<MenuShowHide>().Show();
				panel.SetActive(true);

				foreach (Transform ship in ships_p1)
				{
					ship.GetComponent<Pieces>().HideShip();
				}

				foreach (Transform ship in ships_p2)
				{
					ship.GetComponent<Pieces>().HideShip();
				}

				// An x scale of 0 flattens the shadows so they vanish without being deactivated;
				// "continue" restores (1,1,1).
				shadows.transform.localScale = new Vector3(0, 1, 1);

                // In a quick match ISPAUSED stays false, so code that checks it, such as
                // Pieces.piecePicked, still accepts input, and a second Escape repeats the hiding
                // steps above.
                if (AdController.ISQUICKMATCH == false)
                {
                    GameController.ISPAUSED = true;
                }
			}
		}

	}


	public void WatchAds()
	{
		string zoneId = "rewardedVideo";
		var options = new ShowOptions { resultCallback = HandleAdResult };
		Advertisement.Show(zoneId, options);
	}

	public void Quit(string action)
	{
		StartCoroutine(QuitMenu(action));
			
	}

	IEnumerator QuitMenu(string action)
	{
		switch (action)
		{
			case "continue":
				// ISMENUPAUSE is cleared at once, but ISPAUSED stays set through the 0.65 s of
				// waits until the scene is visible again.
				GameController.ISMENUPAUSE = false;
				audio.clip = optionSelected;
				audio.Play();

				yield return new WaitForSeconds(0.3f);

				firstButtons.GetComponent<MenuShowHide>().Hide();

				yield return new WaitForSeconds(0.35f);

				scenario.enabled = true;

				foreach (Transform tile in scenario.transform)
				{
					tile.GetComponent<SpriteRenderer>().enabled = true;
				}

				panel.SetActive(false);

				GameController.ISPAUSED = false;

				foreach (Transform ship in ships_p1)
				{
					ship.GetComponent<Pieces>().ShowShip();
				}

				foreach (Transform ship in ships_p2)
				{
					ship.GetComponent<Pieces>().ShowShip();
				}

				shadows.transform.localScale = new Vector3(1, 1, 1);

				break;

			case "openQuitMenu":
				audio.clip = optionSelected;
				audio.Play();

				yield return new WaitForSeconds(0.3f);

				firstButtons.GetComponent<MenuShowHide>().Hide();

				yield return new WaitForSeconds(0.2f);

				secondButtons.GetComponent<MenuShowHide>().Show();
				break;

			case "quitYes":
				audio.clip = optionSelected;
				audio.Play();

				// The SocketClient lives on the AdController object, so destroying that object
				// also runs its OnDestroy, which calls CloseConnection a second time.
				GameObject.Find("AdController").GetComponent<SocketIO.SocketClient>().CloseConnection();
				Destroy(GameObject.Find("AdController"));

				GameController.ISPAUSED = false;
				// ISPAUSED is static and outlives the scene load, so it is reset here.
				SceneManager.LoadScene(0);
				break;

			case "quitNo":
				audio.clip = backButton;
				audio.Play();

				yield return new WaitForSeconds(0.3f);

				secondButtons.GetComponent<MenuShowHide>().Hide();

				yield return new WaitForSeconds(0.2f);

				firstButtons.GetComponent<MenuShowHide>().Show();
				break;
		}
	}

	/// <summary>
	/// A finished video turns SHOWADS off, and a skipped or failed one turns it on; a stored
	/// freeAds above 3 is brought down to 3 (5 becomes 3, 2 is left alone).
	/// </summary>
	private void HandleAdResult(ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Finished:
				AdController.SHOWADS = false;

				// Reads and writes the same key, "freeAds".
				int freeAds = PlayerPrefs.GetInt("freeAds");
				if (freeAds >= 3)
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

			default:
				break;
		}
	}
}
