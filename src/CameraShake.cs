using UnityEngine;

/// <summary>
/// Shakes the camera it sits on for a given time, then puts it back where it was.
/// </summary>
public class CameraShake : MonoBehaviour
{
	public float magnitude = 0.1f;

	private Vector3 restPosition;
	private float shakeTimeLeft;

	public void ShakeCamera(float seconds)
	{
		// A shake that starts during another keeps the first rest position.
		if (shakeTimeLeft <= 0)
		{
			restPosition = transform.localPosition;
		}
		shakeTimeLeft = seconds;
	}

	void Update()
	{
		if (shakeTimeLeft > 0)
		{
			shakeTimeLeft -= Time.deltaTime;

			if (shakeTimeLeft > 0)
			{
				transform.localPosition = restPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * magnitude;
			}
			else
			{
				transform.localPosition = restPosition;
			}
		}
	}
}
