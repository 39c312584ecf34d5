/*
 * Drives login. Start opens the platform login, and the SDK's success callback sends command 11000
 * with the platform fields. The reply is queued by dataCallback and handled in Update. Code 1 with
 * user data stores the user and loads the hall; any other reply, or a failed connection, hides the
 * loading panel and shows a message. Network delegates are attached on enable and detached on
 * disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using YZSocket;

namespace SYNEVAN
{
    /// <summary>
    /// 登录场景:平台登录成功后向服务器登录,成功则进入大厅
    /// </summary>
    public class LoginScript : AbstractNetCallback
    {
        public SdkScript sdk;
        public GameObject loadingWidget;
        public UILabel labTips;
        public UIButton btnLogin;

        private bool bInitDelegate = false;
        /// <summary>
        /// Replies wait here until Update handles them, one per frame.
        /// </summary>
        private List<Message> messageList = new List<Message>();

        void Awake()
        {
            sdk.loginsuccess_callback = loginSuccess;
            UIEventListener.Get(btnLogin.gameObject).onClick = onClickLogin;
        }

        void OnEnable()
        {
            addDelegate();
        }

        void OnDisable()
        {
            removeDelegate();
        }

        void Start()
        {
            login();
        }

        void Update()
        {
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                messageList.RemoveAt(0);
                handleUIMessage(msg);
            }
        }

        void addDelegate()
        {
            // The flag stops the delegates from being added twice; initNetWork is called before
            // sclient is used.
            if (!bInitDelegate)
            {
                initNetWork();
                Constant.callBack_Connect += connectCallback;
                sclient.CallBack_Login_Event += dataCallback;
                bInitDelegate = true;
            }
        }

        void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= connectCallback;
                sclient.CallBack_Login_Event -= dataCallback;
                bInitDelegate = false;
            }
        }

        /// <summary>
        /// 调起平台登录
        /// </summary>
        public void login()
        {
            labTips.text = string.Empty;
            loadingWidget.SetActive(true);
            // Uses the first camera, so at least one camera must exist.
            SdkScript.login(Camera.allCameras[0]);
        }

        void onClickLogin(GameObject go)
        {
            login();
        }

        /// <summary>
        /// 平台登录成功: 平台标识|渠道id|用户id|imsi
        /// </summary>
        void loginSuccess(string param)
        {
            // Expects at least four fields, for example plat|channel|uid|imsi; the fourth field
            // also becomes the cached IMSI.
            string[] pArr = param.Split('|');
            UserInfo.getInstance().Imsi = pArr[3];
            Hashtable ht = new Hashtable();
            ht.Add("plat", pArr[0]);
            ht.Add("channel", pArr[1]);
            ht.Add("uid", pArr[2]);
            ht.Add("imsi", pArr[3]);
            sclient.send(11000, ht);
        }

        void handleUIMessage(Message msg)
        {
            // Other commands queued here are dropped.
            if (msg.cid != 11000)
            {
                return;
            }
            LitJson.JsonData data = msg.getJData();
            int nCode = ConvertUtil.ToInt32(data["code"]);
            if (nCode == 1 && data["user"] != null)
            {
                UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                Loader.GetInstance().LoadHallSence(this);
            }
            else
            {
                loadingWidget.SetActive(false);
                labTips.text = InfoMgr.getInstance().getErrorInfo(nCode);
            }
        }

        public void dataCallback(Message msg)
        {
            messageList.Add(msg);
        }

        public void connectCallback(bool success, Erro_Socket error, string exception)
        {
            // A successful connection changes nothing here; only a failure resets the screen.
            if (!success)
            {
                loadingWidget.SetActive(false);
                labTips.text = "您的网络连接己断开,请连接后重试!";
            }
        }
    }
}
