/*
 * Registers share-result callbacks on the sibling ShareSDK component, copies bundled share images
 * from StreamingAssets to a folder on external storage at startup, and builds per-platform share
 * content for the platform picker. Share entry points either reuse a copied image chosen by the
 * current level or capture the screen to a file first, then open the picker with localized text.
 * Listeners learn the outcome through two UnityEvents, and a successful share also sends an
 * analytics event.
 */
using UnityEngine;
using cn.sharesdk.unity3d;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Events;

public class ShareSDKManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start; the share methods rely on it being set first.
    /// </summary>
    private ShareSDK ssdk;

    /// <summary>
    /// Raised only for a successful share, while shareFaild is raised for both failure and
    /// cancellation.
    /// </summary>
    public UnityEvent shareSucceed;
    public UnityEvent shareFaild;
    //可用平台
    //微信平台【PlatformType.WeChat、WechatMoments、WechatFavorite】
    //QQ平台【PlatformType.QQ、QZone】
    //facebook【PlatformType.Facebook】
    //twitter【PlatformType.Twitter】
    //GooglePlays【PlatformType.GooglePlus】
    //Line【PlatformType.Line】
    //Whatsapp【PlatformType.WhatsApp】
    // Use this for initialization
    void Start()
    {
        // Registers the result callbacks on the ShareSDK component of the same object, then starts
        // copying the bundled share images in the background.
        ssdk = GetComponent<ShareSDK>();
        ssdk.authHandler = AuthResultHandler;
        ssdk.shareHandler = ShareResultHandler;
        ssdk.showUserHandler = GetUserInfoResultHandler;

        //对于图片加载，需要使用到StreamingAssets，见下方路径
        StartCoroutine(LoadShareImage());
    }

    public void OnClickShareButton()
    {
        // Same capture-and-share flow as ShareMoney.
        StartCoroutine(OnScreenCapture());
    }

    //分享结果回调
    void ShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("[ShareSDK]share result :");
            print(MiniJSON.jsonEncode(result));
            shareSucceed.Invoke();
            
            // The event name is the prefix plus the platform enum name, e.g.
            // Share_Success_Twitter; it always goes to the Umeng analytics call and to Firebase
            // only when the firebaseInitialized flag is set.
            string dispatchString = "Share_Success_" + type.ToString();
            Umeng.Analytics.Event(dispatchString);
            if (GM.Instance.firebaseInitialized)
            {
                Firebase.Analytics.FirebaseAnalytics.LogEvent(dispatchString);

            }
        }
        else if (state == ResponseState.Fail)
        {
            // Failure results carry the stack and msg entries printed here.
            print("[ShareSDK]fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
            shareFaild.Invoke();

        }
        else if (state == ResponseState.Cancel)
        {
            print("[ShareSDK]cancel !");
            // A cancelled share counts as a failure for listeners.
            shareFaild.Invoke();
        }
    }

    /// <summary>
    /// Authorization results are only logged.
    /// </summary>
    void AuthResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("[ShareSDK]authorize success !");
        }
        else if (state == ResponseState.Fail)
        {
            print("[ShareSDK]fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("[ShareSDK]cancel !");
        }
    }

    /// <summary>
    /// User-info results are only logged.
    /// </summary>
    void GetUserInfoResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {

            print("[ShareSDK]get user info result :");
            print(MiniJSON.jsonEncode(result));
        }
        else if (state == ResponseState.Fail)
        {
            print("[ShareSDK]fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("[ShareSDK]cancel !");
        }
    }


    /// <summary>
    /// Uses the copied image for the current level, e.g. level 2 shares Wheel_2.jpg; nothing is
    /// shown when the localized text is missing or empty.
    /// </summary>
    public void ShareWheelSkin()
    {
        string text = SimpleLocalization.Instance.GetText("share_skin_text");

        if (!string.IsNullOrEmpty(text))
        {
            ssdk.ShowPlatformList(null, GetContent("/sdcard/DCIM/SuperCrush/Share/Wheel_"+GM.Instance.CurrentLevel+".jpg", text), 100, 100);
        }
    }


    public void ShareMoney()
    {
       StartCoroutine(OnScreenCapture());


    }

    /// <summary>
    /// Shares the same level image as ShareWheelSkin with different localized text.
    /// </summary>
    public void ShareBoost()
    {
        string text = SimpleLocalization.Instance.GetText("share_boost_text");

        if (!string.IsNullOrEmpty(text))
        {
            ssdk.ShowPlatformList(null, GetContent("/sdcard/DCIM/SuperCrush/Share/Wheel_" + GM.Instance.CurrentLevel + ".jpg", text), 100, 100);

        }

    }

    /// <summary>
    /// Same image choice again, with its own text key.
    /// </summary>
    public void ShareTappingTheWheels()
    {
        string text = SimpleLocalization.Instance.GetText("share_tapping_the_wheels_text");

        if (!string.IsNullOrEmpty(text))
        {
            ssdk.ShowPlatformList(null, GetContent("/sdcard/DCIM/SuperCrush/Share/Wheel_" + GM.Instance.CurrentLevel + ".jpg", text), 100, 100);

        }
    }


    /// <summary>
    /// 组合分享内容
    /// </summary>
    /// <returns>The content.</returns>
    public ShareContent GetContent(string imagePath, string shareText)
    {

        Debug.Log("[ShareSDK]Set Content");
       
        var allPlatformShareContent= new ShareContent();

        ///Mail分享
        var mailContent = new ShareContent();
        mailContent.SetTitle("Super Crushhhhhhhhh!!!!!!!!!");
        mailContent.SetText(shareText);
        mailContent.SetUrl("https://play.google.com/store/apps/details?id=super.crush.deluxe");
        mailContent.SetImagePath(imagePath);
        allPlatformShareContent.SetShareContentCustomize(PlatformType.Mail, mailContent);


        ///SMS短信分享
        var smsContent = new ShareContent();
        smsContent.SetTitle(shareText);
        smsContent.SetText("https://play.google.com/store/apps/details?id=super.crush.deluxe");
        smsContent.SetImagePath(imagePath);
        allPlatformShareContent.SetShareContentCustomize(PlatformType.SMS, smsContent);


        ///Tumblr分享
        var tumblrContent = new ShareContent();
        tumblrContent.SetTitle("Super Crushhhhhhhhh!!!!!!!!!");
        tumblrContent.SetText(shareText);
        tumblrContent.SetUrl("https://play.google.com/store/apps/details?id=super.crush.deluxe");
        tumblrContent.SetImagePath(imagePath);
        allPlatformShareContent.SetShareContentCustomize(PlatformType.Tumblr, tumblrContent);

        ///Facebook分享
        var facebookContent = new ShareContent();
        facebookContent.SetUrl("https://play.google.com/store/apps/details?id=super.crush.deluxe");
        facebookContent.SetShareType((int)ContentType.Webpage);
        allPlatformShareContent.SetShareContentCustomize(PlatformType.Facebook, facebookContent);

        ///Twitter分享
        var twitterContent = new ShareContent();
        twitterContent.SetText(shareText + "\nhttps://play.google.com/store/apps/details?id=super.crush.deluxe");
        twitterContent.SetImagePath(imagePath);
        allPlatformShareContent.SetShareContentCustomize(PlatformType.Twitter, twitterContent);

        ///Instagram分享
        var instagramContent = new ShareContent();
        instagramContent.SetText(shareText + "\nhttps://play.google.com/store/apps/details?id=super.crush.deluxe");
        instagramContent.SetImagePath(imagePath);
        allPlatformShareContent.SetShareContentCustomize(PlatformType.Instagram, instagramContent);

        ///Line分享
        var lineContent = new ShareContent();
        lineContent.SetText("https://play.google.com/store/apps/details?id=super.crush.deluxe");
        allPlatformShareContent.SetShareContentCustomize(PlatformType.Line, lineContent);

        ///KakaoStory分享
        var kakaoStoryContent = new ShareContent();
        kakaoStoryContent.SetImagePath(imagePath);
        kakaoStoryContent.SetTitle(shareText);
        kakaoStoryContent.SetText("https://play.google.com/store/apps/details?id=super.crush.deluxe");
        allPlatformShareContent.SetShareContentCustomize(PlatformType.KakaoStory, kakaoStoryContent);

        // Removes KakaoTalk from the platform list, passed as its enum value in string form.
        allPlatformShareContent.SetHidePlatforms(new string[] { ((int)PlatformType.KakaoTalk).ToString() });

        ///WhatsApp分享
        var whatsAppContent = new ShareContent();
        whatsAppContent.SetText("https://play.google.com/store/apps/details?id=super.crush.deluxe");
        whatsAppContent.SetImagePath(imagePath);
        allPlatformShareContent.SetShareContentCustomize(PlatformType.WhatsApp, whatsAppContent);

        Debug.Log("[ShareSDK]Set Content End");
        return allPlatformShareContent;

    }

    /// <summary>
    /// 读文件（真机需要使用www对client进行读取）
    /// </summary>
    private IEnumerator LoadShareImage()
    {
        // Creates the share folder if needed and copies the bundled images; files already present
        // are skipped, so copying happens once, and a failed download leaves the file absent to be
        // retried on a later start.
        var destin = "/sdcard/DCIM/SuperCrush/Share";


        if (!Directory.Exists(destin))
        {
            Directory.CreateDirectory(destin);

        }

        // The loop runs for 1, 2, 3 and 4 and stops before 5, so levels above 4 have no copied
        // image for the level-based share methods.
        for (int i = 1; i != 5; i++)
        {
            var source = Application.streamingAssetsPath + "/Share/" + "Wheel_" + i + ".jpg";
            if (!File.Exists(destin + "/Wheel_" + i + ".jpg"))
            {
                Debug.Log("Load Image :" + destin + "/Wheel_" + i + ".jpg");

                WWW www = new WWW(source);
                // Waits for the read to finish before checking error; bytes are written only when
                // error is null or empty.
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    File.WriteAllBytes(destin + "/Wheel_" + i + ".jpg", www.bytes);
                }

            }
        }
      
    }

    /// <summary>
    /// Captures the finished frame to a JPEG in the screenshot folder and opens the platform list
    /// with the money text; any exception is logged and no list is shown.
    /// </summary>
    IEnumerator OnScreenCapture()
    {
        //等待渲染线程结束
        //EndOfFrame 可以等待屏幕上的所有渲染完成，截到的图会包含GUI等额外申请的贴图
        yield return new WaitForEndOfFrame();


        try {
            int width = Screen.width;
            int height = Screen.height;
            // Matches the full screen size; RGB24 drops alpha, which JPEG cannot store anyway.
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false); //RGB24不带透明度 ARGB32带透明度

            //将图片信息读出
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, true);

            // Encoding happens before Compress, so the saved JPEG comes from the uncompressed
            // pixels read from the screen.
            var encodedImage = tex.EncodeToJPG(); //将图片转化为流

            tex.Compress(false);

            //保存图片信息
            tex.Apply();

            //创建文件  
            var destin = "/sdcard/DCIM/SuperCrush/Screenshots";
            if (!Directory.Exists(destin))
            {
                Directory.CreateDirectory(destin);

            }

            // Each capture overwrites the same file name.
            File.WriteAllBytes(destin + "/ScreenShot.jpg", encodedImage);//二进制流写入内存卡
            Destroy(tex);


            // The localized text is used as a format string with the formatted current money as
            // {0}.
            string text = SimpleLocalization.Instance.GetText("share_money_text");
            ssdk.ShowPlatformList(null, GetContent(destin+"/ScreenShot.jpg", string.Format(text, GM.Instance.GetMoneyString(GM.Instance.CurrentMoney))), 100, 100);


        }
        catch (System.Exception e)
        {
            Debug.Log("ScreenCaptureError:" + e);
        }
        
    }


}
