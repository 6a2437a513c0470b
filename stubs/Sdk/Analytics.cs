// Stand-ins for the analytics and crash services, which are not rebuilt: Firebase, Umeng and
// Bugly. Each call is logged with its values.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public static class FirebaseApp
    {
        /// <summary>Answers Available on a later frame.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            var answer = new TaskCompletionSource<DependencyStatus>();
            // The answer is always Available, one frame later. The real call checks the device's
            // dependencies and can answer another status.
            EnginePlayer.Later(() => answer.SetResult(DependencyStatus.Available));
            return answer.Task;
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string UserPropertySignUpMethod = "sign_up_method";

        static void Log(string what) => Debug.Log("[Firebase] " + what);
        public static void SetAnalyticsCollectionEnabled(bool enabled) => Log("SetAnalyticsCollectionEnabled " + enabled);
        public static void SetUserProperty(string name, string value) => Log("SetUserProperty " + name + " " + value);
        public static void SetUserId(string id) => Log("SetUserId " + id);
        public static void SetMinimumSessionDuration(TimeSpan duration) => Log("SetMinimumSessionDuration " + duration);
        public static void SetSessionTimeoutDuration(TimeSpan duration) => Log("SetSessionTimeoutDuration " + duration);
        public static void LogEvent(string name) => Log("LogEvent " + name);
        public static void LogEvent(string name, string parameter, int value) => Log("LogEvent " + name + " " + parameter + "=" + value);
        public static void LogEvent(string name, string parameter, string value) => Log("LogEvent " + name + " " + parameter + "=" + value);
    }
}

namespace Umeng
{
    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) => Debug.Log("[Umeng] Start " + appKey + " " + channelId);
        public static void Event(string eventId) => Debug.Log("[Umeng] Event " + eventId);
        public static void Event(string eventId, string label) => Debug.Log("[Umeng] Event " + eventId + " " + label);
    }

    public static class GA
    {
        public static void StartLevel(string level) => Debug.Log("[Umeng] StartLevel " + level);
    }
}

public static class BuglyAgent
{
    public static void ConfigDebugMode(bool enable) => Debug.Log("[Bugly] ConfigDebugMode " + enable);
    public static void InitWithAppId(string appId) => Debug.Log("[Bugly] InitWithAppId " + appId);
    public static void EnableExceptionHandler() => Debug.Log("[Bugly] EnableExceptionHandler");
}
