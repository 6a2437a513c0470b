/*
 * Connects the Vungle ad SDK to per-placement UnityEvents set up in the inspector, and also starts
 * the Facebook SDK. Start calls InitializeVungle, which passes every placement id to Vungle.init
 * and then registers the SDK callbacks. When the SDK reports it is initialized, every placement is
 * loaded. Playable-state callbacks then update each Placement's adPlayable flag and fire its true
 * or false event. SDK callbacks find placements by id through FindPlacement, while PlayAdByName
 * and LoadAdByName match on the name field.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;
using Facebook.Unity;

public class ADVUNGLE : MonoBehaviour
{
    /// <summary>
    /// One inspector entry. The name is what PlayAdByName and LoadAdByName match, and the id is
    /// what SDK callbacks match. adPlayable holds the last playable state reported, or false after
    /// LoadAdByName.
    /// </summary>
    [System.Serializable]
    public class Placement
    {
        public string name;
        public bool adPlayable;
        public string id;
        public UnityEvent finishEvent;
        public UnityEvent failEvent;
        public UnityEvent playableTrueEvent;
        public UnityEvent playableFalseEvent;
        public UnityEvent adStartEvent;
    }

    /// <summary>
    /// Every lookup scans this list in order and returns the first match, so a duplicate id or name
    /// resolves to the earliest entry.
    /// </summary>
    public List<Placement> m_placementList;

    //修改为你自己的Vungle应用ID
    public string vungleAppID = "YOUR_VUNGLE_APP_ID";

    /// <summary>
    /// Handlers are attached after Vungle.init in InitializeVungle, so any callback raised
    /// before this point has no listener here.
    /// </summary>
    void initializeEventHandlers()
    {
        Vungle.onAdStartedEvent                 +=(placementID)=>{
            DebugLog("Ad " + placementID + " is starting!  Pause your game  animation or sound here.");
            FindPlacement(placementID).adStartEvent.Invoke();
        };
        Vungle.onAdFinishedEvent                += (placementID, args) => {

            // A view counts as rewarded if it was watched to the end or its call to action was
            // clicked; for example, a skipped ad that was clicked still fires finishEvent.
            if (args.IsCompletedView || args.WasCallToActionClicked)
            {
                FindPlacement(placementID).finishEvent.Invoke();
            }
            else
            {
                FindPlacement(placementID).failEvent.Invoke();
                DebugLog("closed,placementID " + placementID);
            }
            DebugLog("Ad finished - placementID " + placementID +
                ", was call to action clicked:" + args.WasCallToActionClicked +
                ", is completed view:" + args.IsCompletedView);
        };
        Vungle.adPlayableEvent += (placementID, adPlayable) => {
            DebugLog("Ad's playable state has been changed! placementID " + placementID + ". Now: " + adPlayable);
            // The flag is stored before the events run, so a listener can play the ad at once.
            FindPlacement(placementID).adPlayable = adPlayable;
            if (adPlayable)
            {
                FindPlacement(placementID).playableTrueEvent.Invoke();
            }
            else
            {
                FindPlacement(placementID).playableFalseEvent.Invoke();
            }

        };

        DebugLog("add SDK initialized callback");
        // Loads every placement in list order once the SDK signals readiness; the results arrive
        // later through adPlayableEvent.
        Vungle.onInitializeEvent += () =>
        {
            DebugLog("SDK initialized");
            // Load all placements here
            foreach(var pl in m_placementList)
            {
                Vungle.loadAd(pl.id);
            }
        };


    }

    private void DebugLog(string message)
    {
        Debug.Log("VungleUnitySample " + DateTime.Today + ": " + message);
    }



    void InitializeVungle()
    {
        Debug.Log("VungleUnitySample InitializeVungle");
        // Keeps list order, e.g. placements with ids A and B give the array {A, B}.
        string[] allIDs = new string[m_placementList.Count];
        for(int i = 0; i != allIDs.Length; i++)
        {
            allIDs[i] = m_placementList[i].id;
        }
        Debug.Log("Vungle" + vungleAppID);
        Vungle.init(this.vungleAppID, allIDs);
        initializeEventHandlers();
    }

    private void InitCallback()
    {
        // FB.Init reports back here. The app is activated only when initialization succeeded;
        // otherwise a message is logged.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Freezes game time while the Facebook SDK hides Unity, and sets the time scale back to 1 when
    /// the game is shown again, overwriting any other value.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    void Start ()
    {
        InitializeVungle();
        // Initializes Facebook only when nothing has done so already; otherwise only ActivateApp
        // is called.
        if (!FB.IsInitialized)
        {
            FB.Init(this.InitCallback, this.OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    public void ShowRewardBasedVideo(string id)
    {
        // Unlike PlayAdByName, this takes the SDK id directly and plays without checking
        // adPlayable.
        Dictionary<string, object> options = new Dictionary<string, object>();
        options["userTag"] = "test_user_id";
        // optional fields for iOS
        options["alertTitle"] = "Careful!";
        options["alertText"] = "If the video isn't completed you won't get your reward! Are you sure you want to close early?";
        options["closeText"] = "Close";
        options["continueText"] = "Keep Watching";

        Vungle.playAd(options,id);
    }

    /// <summary>
    /// Linear search by SDK id; logs an error and returns null when no entry matches.
    /// </summary>
    public Placement FindPlacement(string id)
    {
        foreach(var pl in m_placementList)
        {
            if (pl.id.Equals(id))
            {
                return pl;
            }
        }
        Debug.LogError("Find ID:" + id + " Failed");
        return null;
    }

    public void PlayAdByName(string name)
    {
        Debug.Log("[VungleUnitySample]尝试寻找对象：" + name);
        foreach (var pl in m_placementList)
        {
            if (pl.name.Equals(name))
            {
                // A placement that is found but not playable is skipped silently, and the method
                // returns without logging the not-found error.
                if (pl.adPlayable)
                {
                    Vungle.playAd(pl.id);
                }
                return;
            }
        }
        Debug.LogError("[VungleUnitySample.PlayAdByName]找不到" + name);
    }

    public void LoadAdByName(string name)
    {
        Debug.Log("[VungleUnitySample]尝试载入对象：" + name);
        foreach (var pl in m_placementList)
        {
            if (pl.name.Equals(name))
            {
                // Cleared first so PlayAdByName refuses this placement until adPlayableEvent
                // reports it ready again.
                pl.adPlayable = false;
                Vungle.loadAd(pl.id);
                Debug.Log("[VungleUnitySample]成功调用载入：" + name);
                return;
            }
        }
        Debug.LogError("[VungleUnitySample.LoadAdByName]找不到" + name);
    }
}
