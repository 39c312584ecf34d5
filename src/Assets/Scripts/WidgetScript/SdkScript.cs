/*
 * Connects the game to an Android plugin class and to the TalkingDataGA analytics session. Methods
 * call the plugin's static methods through AndroidJavaClass for login, payment, profile display,
 * head editing, clipboard, sharing, channel lookup and logging. The callback region parses
 * '|'-separated strings handed to public methods. The analytics session starts in Start, ends on
 * pause or quit and starts again on resume. The channel id is fetched from the plugin once and
 * cached in CHANNEL_ID, and the login string is forwarded to loginsuccess_callback when one is
 * set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
namespace SYNEVAN
{
   public class SdkScript : MonoBehaviour
    {
        /// <summary>
        /// Signature of loginsuccess_callback, which receives the raw, unsplit login string.
        /// </summary>
        public delegate void callBack_loginSuccess_delegate(String param);
        public GameObject loadingWidget;
        public GameObject userIcon;
        public callBack_loginSuccess_delegate loginsuccess_callback;
       /// <summary>
       /// Cache for getChannelId. Null or empty means not fetched yet, so an empty plugin result is
       /// queried again on the next call.
       /// </summary>
       public static String CHANNEL_ID = String.Empty;
        // Use this for initialization
        void Start()
        {
            OnTalkingDataGAStart();
            // Reports the name of the loaded scene to Loader.
            Loader.GetInstance().senceLoaded(Application.loadedLevelName);
           
        }

        void OnApplicationFocus()
        {
        }

        void Awake()
        {
            QualitySettings.SetQualityLevel(3, true);
            // Awake runs before Start, so the channel id is first fetched here for the crash
            // helper, and the analytics start in Start reuses the cached value.
            TestinCrashHelper.Init("YOUR_TESTIN_APP_ID", SdkScript.getChannelId());
        }

       public static void OnTalkingDataGAStart()
        {
            YZDebug.Log("OnTalkingDataGAStart");
            // Any exception from logging or from starting the session is discarded, so Start and
            // resume carry on.
            try
            {
                YZDebug.Log("TalkingDataGA TalkingDataGA_OnStart_APPID:" + TalkingDataGA.APPID);
                YZDebug.Log("TalkingDataGA TalkingDataGA_OnStart_ChannelId:" + SdkScript.getChannelId());
                TalkingDataGA.OnStart(TalkingDataGA.APPID, SdkScript.getChannelId());
            }
            catch (Exception)
            {

            }
        }

        void OnApplicationPause(bool isPause)
        {
           
            // A pause ends the session, and the resume starts a new one with the same app id and
            // channel id.
            if (isPause)
            {
                TalkingDataGA.OnEnd();
            }
            else
            {
                OnTalkingDataGAStart();
            }
        }

        void OnApplicationQuit()
        {
            TalkingDataGA.OnEnd();
        }
        /// <summary>
        /// 登陆
        /// </summary>
        /// <param name="camera"></param>
        public static void login(Camera camera)
        {
            using (AndroidJavaClass jo = new AndroidJavaClass("co.welrivex.game.unity.plugin.CallbackCenter"))
            {
                // The only difference from relogin is this flag: login passes false and relogin
                // passes true.
                bool isSwitch = false;
                jo.CallStatic("startLogin", new object[] { camera.name, isSwitch});
            }
        }

        public static void relogin(Camera camera)
        {
            using (AndroidJavaClass jo = new AndroidJavaClass("co.welrivex.game.unity.plugin.CallbackCenter"))
            {
                bool isSwitch = true;
                jo.CallStatic("startLogin", new object[] { camera.name, isSwitch });
            }
        }

        /// <summary>
        /// 充值
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="amount"></param>
        /// <param name="nature"></param>
        public static void pay(Camera camera, string uid, string orderid, string amount, string nature)
        {
            using (AndroidJavaClass jo = new AndroidJavaClass("co.welrivex.game.unity.plugin.CallbackCenter"))
            {
                // The plugin receives six arguments in this order: object name, uid, order id,
                // amount, nature and an empty sixth value.
                jo.CallStatic("startPay", new object[] { "Camera", uid, orderid, amount, nature,string.Empty });
            }
        }
        /// <summary>
        /// 显示用户信息,如果在游戏外请在游戏外再调用一次
        /// </summary>
        public void showUserInfo(Camera camera)
        {
            using (AndroidJavaClass jo = new AndroidJavaClass("co.welrivex.game.unity.plugin.CallbackCenter"))
            {
                jo.CallStatic("startShowInfo", new object[] { camera.name });
            }
        }

        /// <summary>
        /// 调起相册,在登录成功后,自定义上传头像
        /// </summary>
        public void uploadFaceImg(Camera camera)
        {
            using (AndroidJavaClass jo = new AndroidJavaClass("co.welrivex.game.unity.plugin.CallbackCenter"))
            {
                jo.CallStatic("startEditHead", new object[] { "Camera" });
            }
        }

        #region callback
        public void setClientParams(string param)
        {
            // Expects "platform|channel". Input with no '|' makes pArr[1] throw, and a non-numeric
            // platform makes Convert.ToInt32 throw; for example, "2|abc" sets Plat to 2 and Cid to
            // "abc".
            if(param == null || param == string.Empty)
            {
                return ;
            }
            //平台标识|用户渠道
            string[] pArr = param.Split('|');
            String plat = pArr[0];
            String channel = pArr[1];
            UserInfo.getInstance().Plat = Convert.ToInt32(plat);
            UserInfo.getInstance().Cid = channel;
        }
        /// <summary>
        /// 充值成功之后的回调,
        /// 返回内容  平台标识|订单Id
        /// </summary>
        /// <param name="param"></param>
        public void paySuccess(string param)
        {
            if (param == null || param == string.Empty)
            {
                return;
            }
            // The text must contain at least one '|' or pArr[1] throws.
            string[] pArr = param.Split('|');
            String plat = pArr[0];
            String orderId = pArr[1];
        }
        /// <summary>
        /// 充值失败之后的回调,
        /// 返回内容  平台标识|订单Id
        /// </summary>
        /// <param name="param"></param>
        public void payFail(string param)
        {
            if (param == null || param == string.Empty)
            {
                return;
            }
            string[] pArr = param.Split('|');
            String plat = pArr[0];
            String orderId = pArr[1];
        }
        /// <summary>
        /// 登陆成功之后的回调,
        /// 返回内容  平台标识|渠道id|用户id|imsi
        /// </summary>
        /// <param name="param"></param>
        public void loginSuccess(string param)
        {
            // Unlike the other callbacks there is no null or empty check here: the string must
            // hold at least four '|'-separated fields, and field 0 (platform) is not read.
            string[] pArr = param.Split('|');
            String cid = pArr[1];
            String uid = pArr[2];
            String imsi = pArr[3];
            YZDebug.Log("TalkingDataGA 开始调用登录成功的事件----------start");
            Dictionary<string, object> sdkInfo = new Dictionary<string, object>();
            sdkInfo.Add("uid", uid);
            sdkInfo.Add("imsi", imsi);
            sdkInfo.Add("cid", cid);
            TalkingDataGA.OnEvent("完成sdk登陆", sdkInfo);
            YZDebug.Log("TalkingDataGA 开始调用登录成功的事件----------end");
            // The full unparsed string goes to the callback, which does its own splitting.
            if (loginsuccess_callback != null)
            {
                loginsuccess_callback(param);
            }
        }
        //调用从jar中获取头像的地址回来
        public void newHeadUpload(string param)
        {
            Debug.Log("调用了的上传头像成功的方法 param->" + param);
            if (param == null || param == string.Empty)
            {
                return;
            }
            //头像地址|平台标识|用户id|用户名称
            string[] pArr = param.Split('|');
            // Only the first field, the image URL, is used. Its file name selects the cache path:
            // name "abc" gives faceDir + "user_abc.png" and resource name "common/user_abc".
            String headIconPath = pArr[0];
            string strName = UserInfo.getUrlFileName(headIconPath);
            if (string.IsNullOrEmpty(strName))
            {
                return;
            }
            string strResPath = YZSocket.Constant.getFaceDir();
            string strTargetPath = string.Format("{0}user_{1}.png", strResPath, strName);
            // The download is queued only when userIcon has a UserTexture; otherwise the new head
            // image is ignored. The texture is first marked to wait for key strName, the same key
            // the task carries.
            if (userIcon != null)
            {
                UserTexture tex = userIcon.GetComponent<UserTexture>();
                if (tex != null)
                {
                    tex.setWaitForUpdate(true, strName);

                    DownloadTask task = new DownloadTask();
                    task.m_strUrl = headIconPath;
                    task.m_strResPath = strTargetPath;
                    task.m_strResName = string.Format("common/user_{0}", strName);
                    task.m_strResKey = strName;
                    DownloadMgr.getInstance().addTask(task);
                }
            }
        }
        #endregion
        /// <summary>
        /// 进行复制操作
        /// </summary>
        /// <param name="str"></param>
        public void copyString(string str)
        {
            using (AndroidJavaClass jo = new AndroidJavaClass("co.welrivex.game.unity.plugin.CallbackCenter"))
            {
                jo.CallStatic("copyString", new object[] { str});
            }
        }


        /// <summary>
        /// 进入分享
        /// </summary>
        /// <param name="shareurl"></param>
        public void startShare(string shareurl)
        {
            using (AndroidJavaClass jo = new AndroidJavaClass("co.welrivex.game.unity.plugin.CallbackCenter"))
            {
                jo.CallStatic("startShare", new object[] { shareurl });
            }
        }

        /// <summary>
        /// 切换账号sdk
        /// </summary>
        public void changeAccount()
        {
            // Sets the switch-account flag, which turns gameLog into a no-op while it is set. It
            // also clears StartShow.bShowToday before loading the login scene.
            UserInfo.getInstance().setSwitchAccount(true);
            StartShow.bShowToday = false;
            Loader.GetInstance().LoadLoginSence(this);
        }

        public void onFinish()
        {
            using (AndroidJavaClass jo = new AndroidJavaClass("co.welrivex.game.unity.plugin.CallbackCenter"))
            {
                jo.CallStatic("onFinish", new object[] {});
            }
        }

        public static string getChannelId()
        {
            // The plugin is queried only while the cache is empty.
            if (CHANNEL_ID == null || CHANNEL_ID == String.Empty)
            {
                //执行获取android的渠道id
                using (AndroidJavaClass jo = new AndroidJavaClass("co.welrivex.game.unity.plugin.CallbackCenter"))
                {
                     SdkScript.CHANNEL_ID =  jo.CallStatic<string>("getChannelId");
                }
                YZDebug.Log("getchannelId->" + SdkScript.CHANNEL_ID);
            }
            return SdkScript.CHANNEL_ID;
        }

       /// <summary>
       /// 游戏统计，用于sdk调用
       /// </summary>
       /// <param name="strTips"></param>
       /// <param name="strUUID"></param>
        public static void gameStat(string strTips, string strUUID)
       {
           YZDebug.Log("send game state to server");
           using (AndroidJavaClass jo = new AndroidJavaClass("co.welrivex.game.unity.plugin.CallbackCenter"))
           {
               jo.CallStatic("GameStat", new object[] { strTips, strUUID });
           }
       }

       public static void gameLog(int nStep, string strParamEx)
       {
           bool bSwitch = UserInfo.getInstance().getSwitchAccount();
           // While an account switch is flagged, nothing is logged.
           if (bSwitch)
           {
               return;
           }
           YZDebug.Log("send game log to server");
           using (AndroidJavaClass jo = new AndroidJavaClass("co.welrivex.game.unity.plugin.CallbackCenter"))
           {
               jo.CallStatic("GameLog", new object[] { nStep, strParamEx});
           }
       }     
    }
}
