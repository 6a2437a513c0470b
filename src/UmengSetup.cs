/*
 * Starts the analytics session with a key and a channel, then logs a level-start event.
 */
using UnityEngine;

public class UmengSetup : MonoBehaviour {

    // Use this for initialization
    void Start () {
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "supercrush");
        Umeng.GA.StartLevel("Open_Game");
    }
}
