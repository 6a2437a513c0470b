// Stand-in for ShareSDK (cn.sharesdk.unity3d), a sharing service that is not rebuilt. The
// platform menu is not shown: on a later frame the share ends with the result and platform
// set on the component (Success on Facebook unless changed), with that platform's content.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum ResponseState { Begin, Success, Fail, Cancel }

    public enum PlatformType
    {
        Unknown, SinaWeibo, QQ, QZone, WeChat, WeChatMoments, WechatFavorite, Facebook, Twitter,
        Instagram, GooglePlus, Tumblr, Line, WhatsApp, KakaoTalk, KakaoStory, Mail, SMS
    }

    public enum ContentType { Auto, Text, Image, Webpage }

    public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

    public class ShareSDK : MonoBehaviour
    {
        public EventHandler authHandler;
        public EventHandler shareHandler;
        public EventHandler showUserHandler;

        /// <summary>What the stand-in's share ends in, and on which platform.</summary>
        public ResponseState result = ResponseState.Success;
        public PlatformType platform = PlatformType.Facebook;

        int reqID;

        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            int id = ++reqID;
            ResponseState state = result;
            PlatformType type = platform;
            Hashtable data = state == ResponseState.Success ? content.For(type)
                : new Hashtable { ["msg"] = "share " + state, ["stack"] = "" };
            EnginePlayer.Later(() => shareHandler?.Invoke(id, state, type, data));
            return id;
        }
    }

    /// <summary>Keeps what it is given: the fields, per-platform customisations, hidden platforms.</summary>
    public class ShareContent
    {
        readonly Hashtable fields = new Hashtable();
        readonly Dictionary<PlatformType, ShareContent> customized = new Dictionary<PlatformType, ShareContent>();

        public void SetTitle(string title) => fields["title"] = title;
        public void SetText(string text) => fields["text"] = text;
        public void SetUrl(string url) => fields["url"] = url;
        public void SetImagePath(string path) => fields["imagePath"] = path;
        public void SetShareType(int type) => fields["type"] = type;
        public void SetShareContentCustomize(PlatformType platform, ShareContent content) => customized[platform] = content;
        public void SetHidePlatforms(string[] platforms) => fields["hidePlatforms"] = platforms;

        internal Hashtable For(PlatformType platform) =>
            new Hashtable(customized.TryGetValue(platform, out var own) ? own.fields : fields);
    }

    public static class MiniJSON
    {
        public static string jsonEncode(object json) => System.Text.Json.JsonSerializer.Serialize(json);
    }
}
