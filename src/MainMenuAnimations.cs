using UnityEngine;

public class MainMenuAnimations : MonoBehaviour
{
    float angularSpeed;
    Vector3 startPosition;
    float angle;
    public float speed = 5.0f;
    public float radius = 5.0f;

    // Start is called before the first frame update
    void Start()
    {
        // Start a quarter turn back (-90° as radians, 90 × π/180), so the first Update frame puts
        // the object straight below the centre.
        angle -= 90 * Mathf.Deg2Rad;
        // One full turn (360° as radians). Dividing by speed in Update makes one lap take speed
        // seconds, so with the default 5 a lap takes 5 seconds.
        angularSpeed = 360 * Mathf.Deg2Rad;
        // The centre of the circle is one radius above the placed position, so the object starts
        // out on the circle at its bottom point rather than jumping there on the first frame.
        transform.position = new Vector2(transform.position.x, transform.position.y + radius);
        startPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Angle grows every frame and is never wrapped. Cos and Sin are periodic, so the position
        // still repeats each lap.
        angle += angularSpeed * Time.deltaTime / speed;
        transform.position = startPosition + (new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius));
    }
}
