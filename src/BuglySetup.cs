/*
 * At Awake, sets up Bugly crash reporting with debug mode off and turns on native exception
 * capture.
 */
using UnityEngine;

public class BuglySetup : MonoBehaviour
{
	void Awake ()
	{
        // 关闭Debug模式，默认关闭
        BuglyAgent.ConfigDebugMode (false);
        BuglyAgent.InitWithAppId ("YOUR_BUGLY_APP_ID");

		// 开启Native异常捕获功能
		BuglyAgent.EnableExceptionHandler ();
	}
}
