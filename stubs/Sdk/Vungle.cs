// Stand-in for the Vungle ads SDK: no ads are shown. After init a listed placement can be
// loaded; a loaded one is playable, and playing it raises started and then finished as a
// completed view, after which it must be loaded again. Callbacks come on later frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdFinishedEventArgs
{
    public bool IsCompletedView { get; set; }
    public bool WasCallToActionClicked { get; set; }
}

public static class Vungle
{
    public static event Action onInitializeEvent;
    public static event Action<string, bool> adPlayableEvent;
    public static event Action<string> onAdStartedEvent;
    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;

    static readonly HashSet<string> placements = new HashSet<string>();
    static readonly HashSet<string> loaded = new HashSet<string>();

    internal static void Reset()
    {
        onInitializeEvent = null;
        adPlayableEvent = null;
        onAdStartedEvent = null;
        onAdFinishedEvent = null;
        placements.Clear();
        loaded.Clear();
    }

    public static void init(string appId, string[] placementIds)
    {
        Debug.Log("[Vungle] init " + appId);
        placements.UnionWith(placementIds);
        EnginePlayer.Later(() => onInitializeEvent?.Invoke());
    }

    public static void loadAd(string placementId)
    {
        if (!placements.Contains(placementId))
        {
            Debug.Log("[Vungle] unknown placement " + placementId);
            return;
        }
        EnginePlayer.Later(() =>
        {
            loaded.Add(placementId);
            adPlayableEvent?.Invoke(placementId, true);
        });
    }

    public static void playAd(string placementId) => playAd(null, placementId);

    public static void playAd(Dictionary<string, object> options, string placementId)
    {
        if (!loaded.Remove(placementId))
        {
            Debug.Log("[Vungle] placement not playable " + placementId);
            return;
        }
        EnginePlayer.Later(() =>
        {
            onAdStartedEvent?.Invoke(placementId);
            EnginePlayer.Later(() => onAdFinishedEvent?.Invoke(placementId, new AdFinishedEventArgs { IsCompletedView = true }));
        });
    }
}
