/*
 * Every MinimalTimer seconds, compares GameMaster.Instance.FPS against two thresholds: it
 * deactivates every object in ToSwitchOff when FPS falls below MinFrameToOff, and reactivates them
 * once FPS rises above MaxFrameToOn. State is true while the objects are off.
 */
using UnityEngine;

public class DetailSwitcher : MonoBehaviour {

    public GameObject[] ToSwitchOff;
    protected float timer;
    protected bool State;

    public int MinFrameToOff = 15;
    public int MaxFrameToOn = 45;

    /// <summary>
    /// Seconds between FPS checks; Awake starts the countdown at this value, so the first check
    /// comes one full interval after start.
    /// </summary>
    public float MinimalTimer = 2f;

    // Use this for initialization
    void Awake () {
        timer = MinimalTimer;
    }
	
	// Update is called once per frame
	void Update () {
        timer-=Time.deltaTime;

        if (timer>0) {
            return;
        }

        timer = MinimalTimer;   

        // Because the thresholds differ (15 and 45 by default), FPS readings between them, say 30,
        // change nothing, so the objects do not flip on and off at every check.
        if (State) {
            if (GameMaster.Instance.FPS > MaxFrameToOn) {
                State = false;
                foreach (var v in ToSwitchOff) {
                    v.SetActive(true);
                }
            }
        }else{
            
            if (GameMaster.Instance.FPS < MinFrameToOff) {
                State = true;
                foreach (var v in ToSwitchOff) {
                    v.SetActive(false);
                }
            }

        }
	}
}
