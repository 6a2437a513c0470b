// Stand-in for the Facebook SDK (Facebook.Unity): sign-in and analytics are not rebuilt. Init
// initialises and calls back on a later frame; ActivateApp only logs.
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        static HideUnityDelegate onHide;

        public static bool IsInitialized { get; private set; }

        internal static void Reset()
        {
            IsInitialized = false;
            onHide = null;
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            Debug.Log("[FB] Init");
            onHide += onHideUnity;
            EnginePlayer.Later(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp() => Debug.Log("[FB] ActivateApp");

        /// <summary>For a host or test: the SDK's overlay hides (false) or shows (true) the game.</summary>
        public static void HideUnity(bool isUnityShown) => onHide?.Invoke(isUnityShown);
    }
}
