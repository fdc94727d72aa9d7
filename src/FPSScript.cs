using UnityEngine;


public class FPSScript : MonoBehaviour {
	private float accum = 0.0f;
    private int frames = 0;
    private float timeleft;
    public float updateInterval = 0.5f;

	// Use this for initialization
	void Start () {
	    if( !guiText )
        {
            print ("FramesPerSecond needs a GUIText component!");
            enabled = false;
            return;
        }
        timeleft = updateInterval;  
	}

	// Update is called once per frame
	void Update () {

        timeleft -= Time.deltaTime;
        // Dividing the time scale by the scaled frame time gives the real frame rate, so slow
        // motion does not lower the reading.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;
        // Interval ended - update GUI text and start new interval
        if( timeleft <= 0.0 )
        {               
            // display two fractional digits (f2 format)
            guiText.text = "" + (accum/frames).ToString("f2");
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
	
	}
}
