/*
 * Drives one ship on the board. Each frame the ship bobs in position and scale on sine waves, and
 * its shadow follows with an offset and a scale that move against the ship's for P1 pieces and
 * with it for P2. Other code calls moveSpaceship every frame until it returns true. A click
 * selects the piece through GameController and, in a quick match, sends the pick over the socket.
 * shot launches the bullet, and when the bullet reaches its target in Update, the target's
 * getBeaten shakes the camera, spawns an explosion and deactivates the ship and its shadow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Pieces : MonoBehaviour
{
	public bool isBoss;
	public bool isP1Piece;

	public Vector2 pos;

	public Vector2 startPosition;
	public Quaternion startRotation = new Quaternion();
	public Vector3 startScale = new Vector3();

	public bool isSelected = false;
	public float shipSpeed;

	public GameObject[] muzzle;
	public GameObject backFire;

	private bool is_moving = false;

	public Transform shadow;
	public Vector3 shadowOffset;
	public AudioSource AudioSourceShips;
	public AudioClip shootSound;
	public AudioClip engineSound;
	public AudioClip shipExplosionSound;
	public AudioClip shipPickedSound;

	public GameObject explosion;

	public bool isBeaten;
	public Transform bullet;
	private GameController gc;
	private Vector3 bulletOrigin;

	private bool bulletMove;
	private GameObject targetShip;

	public float amplitude = 1;
	public float positionAmplitude = 1;

	private float angle = 0;

	private float scaleOffset;
	private Vector2 positionOffset;

	private Vector3 shadowStartScale = new Vector3();

	private Vector2 currentFixedPosition;


	void Start()
	{
		// pos must already be set, from the inspector or other code, before Start runs.
		startPosition = pos;
		startRotation = transform.rotation;
		startScale = transform.localScale;

		shadowStartScale = shadow.localScale;

		gc = Camera.main.GetComponent<GameController>();

		bulletOrigin = bullet.transform.localPosition;

		// Random phases between 0 and 2π keep the pieces from bobbing in step.
		scaleOffset = UnityEngine.Random.Range(0, Mathf.PI * 2);
		positionOffset = new Vector2(
			UnityEngine.Random.Range(0, Mathf.PI * 2),
			UnityEngine.Random.Range(0, Mathf.PI * 2));

		currentFixedPosition = transform.position;
	}

	void Update()
	{
		angle += Time.deltaTime;

		// angle grows by seconds, so dynamicScale swings between -amplitude and amplitude; with
		// amplitude 1 and angle+scaleOffset at π/2, the scale becomes startScale+(1,1,0).
		float dynamicScale = Mathf.Sin(angle + scaleOffset) * amplitude;
		Vector2 dynamicPosition =
			new Vector2(Mathf.Sin(angle + positionOffset.x) * positionAmplitude,
			Mathf.Sin(angle + positionOffset.y) * positionAmplitude);

		Vector3 shadowPositionOffset = Vector3.zero;

		// While a move is in progress, moveSpaceship controls the position; otherwise the ship
		// bobs around currentFixedPosition, which changes only when a move arrives.
		if (!is_moving) {
			transform.position = currentFixedPosition + dynamicPosition;
		}

		// For P1 the shadow's offset shrinks as the ship grows, and its scale rises by 0.75 of the
		// ship's change; for P2 both signs are reversed.
		if (isP1Piece)
		{
			transform.localScale = startScale
				+ new Vector3(dynamicScale, dynamicScale, 0);

			shadowPositionOffset = shadowOffset
				- new Vector3(dynamicScale, dynamicScale, 0);

			shadow.localScale = shadowStartScale
				+ new Vector3(dynamicScale * 0.75f, dynamicScale * 0.75f, 0);
		}
		else
		{
			transform.localScale = startScale
				+ new Vector3(dynamicScale, dynamicScale, 0);

			shadowPositionOffset = shadowOffset
				+ new Vector3(dynamicScale, dynamicScale, 0);

			shadow.localScale = shadowStartScale
				- new Vector3(dynamicScale * 0.75f, dynamicScale * 0.75f, 0);
		}

		shadow.position = transform.position + shadowPositionOffset;
		shadow.rotation = transform.rotation;

		if (bullet && bullet.gameObject && bulletMove)
		{
			// The bullet moves 15 units per second toward the target's current position;
			// targetShip is set by shot, and getBeaten fires once the bullet is within 0.01.
			bullet.position = Vector3.MoveTowards(bullet.position, targetShip.transform.position, Time.deltaTime * 15);

			if (Vector3.Distance(bullet.position, targetShip.transform.position) < 0.01f)
			{
				bulletMove = false;
				bullet.gameObject.SetActive(false);

				targetShip.GetComponent<Pieces>().getBeaten();
			}
		}
	}

	void OnMouseDown()
	{
		piecePicked();
	}

	public void piecePicked()
	{
		// Names are compared, so selecting the already-selected piece again does nothing, and two
		// pieces with the same name would block each other.
		if (GameController.SELECTEDPIECE == null || GameController.SELECTEDPIECE.name != this.gameObject.name)
		{
			if (GameController.ISPAUSED == false && GameController.ISP1TURN == isP1Piece && Camera.main.GetComponent<GameController>().state == StatesEnum.play_selection && GameController.SELECTEDCARD != null)
			{
				GameController.SELECTEDPIECE = gameObject;
				isSelected = true;

				AudioSourceShips.clip = shipPickedSound;
				AudioSourceShips.Play();

				Camera.main.GetComponent<GameController>().ShowPaths(gameObject);

                if (AdController.ISQUICKMATCH)
                {
                    // Only the player whose turn it is sends the pick: the ISMALE side sends on P1
                    // turns and the other side on P2 turns. SocketClient replays a received pick
                    // only on the opposite turns, so a replayed pick is not sent again.
                    if ((AdController.ISMALE && GameController.ISP1TURN) || ((!AdController.ISMALE) && (GameController.ISP1TURN == false)))
                    {
                        string msg = "{\"pieceName\": \"" + transform.name + "\"," +
                        "\"user_unique_id\": \"" + AdController.ONLINE_ID + "\"," +
                        "\"messageEvent\": \"piecePicked\"}";

                        GameObject.Find("AdController").GetComponent<SocketIO.SocketClient>().SendMessage(msg);
                    }
                }
			}

		}
	}

	public void shot(GameObject target)
	{
		// The target is marked beaten at once, though it disappears only when the bullet arrives.
		target.GetComponent<Pieces>().isBeaten = true;
		targetShip = target;
		bulletMove = true;
		bullet.gameObject.SetActive(true);
		// The bullet goes back to its recorded local start, so each shot begins from the same
		// place.
		bullet.localPosition = bulletOrigin;

		StartCoroutine(showMuzzle());
	}

	IEnumerator showMuzzle()
	{
		AudioSourceShips.clip = shootSound;
		AudioSourceShips.Play();
		// Clearing shouldSound stops the next moveSpaceship call from restarting the engine clip,
		// which this coroutine plays itself after the flash.
		shouldSound = false;

		// One muzzle flash is picked at random, so muzzle needs at least one entry.
		int muzz = UnityEngine.Random.Range(0, muzzle.Length);
		muzzle[muzz].gameObject.SetActive(true);

		yield return new WaitForSeconds(0.15f);

		muzzle[muzz].gameObject.SetActive(false);

		AudioSourceShips.clip = engineSound;
		AudioSourceShips.Play();
	}

	public void ResetRotation()
	{
		transform.rotation = startRotation;
		transform.localScale = startScale;
	}

	private bool shouldSound = true;
	/// <summary>
	/// Called once per frame; returns true when the ship is within 0.001 of destiny, and then fixes
	/// that point as the bobbing centre and stops the backfire and sound. At shipSpeed 5 and 60 fps
	/// the ship covers about 0.083 units per frame.
	/// </summary>
	public bool moveSpaceship(Vector2 destiny)
	{
		if (shouldSound)
		{
			AudioSourceShips.clip = engineSound;
			AudioSourceShips.Play();
			shouldSound = false;
		}

		is_moving = true;

		transform.position = Vector2.MoveTowards(transform.position, new Vector2(destiny.x, destiny.y), Time.deltaTime * shipSpeed);

		if (Vector2.Distance(transform.position, destiny) < 0.001f)
		{
			currentFixedPosition = destiny;
			backFire.SetActive(false);
			is_moving = false;
			AudioSourceShips.Stop();
			shouldSound = true;
			return true;
		}

		// Backfire appears only while the sprite is visible, so it stays off while the pause menu
		// hides the ships.
		if (gameObject.GetComponent<SpriteRenderer>().enabled)
		{
			backFire.SetActive(true);
		}

		return false;
	}

	public void getBeaten()
	{
		Camera.main.GetComponent<CameraShake>().ShakeCamera(0.75f);

		gc.PlayASound(shipExplosionSound);

		GameObject exp = Instantiate(explosion, transform.position, Quaternion.identity);

		// The explosion is removed after 0.75 s, while the ship is only deactivated, not
		// destroyed.
		Destroy(exp, 0.75f);
		gameObject.SetActive(false);
		shadow.gameObject.SetActive(false);
	}

	public void HideShip()
	{
		GetComponent<SpriteRenderer>().enabled = false;
		backFire.SetActive(false);
	}

	public void ShowShip()
	{
		GetComponent<SpriteRenderer>().enabled = true;
	}
}
