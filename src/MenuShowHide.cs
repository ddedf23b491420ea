/*
 * Opens and closes a panel by animating its x-scale between 0 and 1 while playing an open or close
 * sound. Show and Hide only set a flag and put the state machine back to init. The next Update
 * applies the flag, snaps the scale to its starting end, plays the clip and moves to grow or
 * shrink. Those states run until x is within 0.01 of the target, then snap and rest in standby.
 */
using UnityEngine;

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
        // The open size is always (1, 1, 1), whatever scale the panel was built with.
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
        // A panel already shut to x 0 is not hidden again, so no close sound plays. Show has no
        // such check and restarts from 0.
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
                if(show)
                {
                    transform.localScale = new Vector3(0, transform.localScale.y, transform.localScale.z);
                    audio.clip = openMenuSound;
                    audio.Play();
                    show = false;
                    state = ScaleState.grow;
                }

                // If both flags are set in one frame, the hide runs last and wins, ending in
                // shrink.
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
                // At 12 units per second, the full width takes about 1/12 s.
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
