/*
 * Moves this object toward a target point at meteorSpeed units per second, turns it to face that
 * point, and reports arrival once within 0.1 units. It can also switch its sprite between a human
 * and an alien bomb image.
 */
using UnityEngine;

public class Meteor : MonoBehaviour {

    public float angleOffset;
    public Sprite humanBomb;
    public Sprite alienBomb;
    public float meteorSpeed = 3.0f;

    public bool hasCrashShip(Vector2 destiny)
    {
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
        delta.Normalize();
        float rot_z = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
        // Atan2 gives the heading from +x, and -90 + 180 adds a net 90 degrees, so a target
        // straight above (heading 90) gives z = 180 plus angleOffset.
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
