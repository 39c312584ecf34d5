/*
 * Edits the current user's profile. When enabled, it fills the nickname, sex, comment, contact and
 * address controls from UserInfo, and submitUseInfo sends their values with command 3001. Replies
 * arrive through dataCallbackDispatch, which queues only 3001, and Update handles one per frame.
 * The submitted values are kept in fields so that, on a success code, exactly those values are
 * written into UserInfo before the panel closes and a tip is shown.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using YZSocket;
using System.Collections;
using System;
using System.Collections.Generic;

namespace SYNEVAN
{
    public class ModifyUserInfo : AbstractNetCallback
    {
        public GameObject nickName;
        public GameObject sex;
        public GameObject comment;
        public GameObject contact;
        public GameObject addr;
        public GameObject tipsWidget;
        public GameObject loadingWidget;

        /// <summary>
        /// Keeps addDelegate and removeDelegate from subscribing twice, or removing handlers that
        /// were never added, across enable cycles.
        /// </summary>
        private bool bInitDelegate = false;

        /// <summary>
        /// Values from the last submit. modifyUserInfoCallback copies them into UserInfo on
        /// success, so edits made after submitting are not applied.
        /// </summary>
        string strNickName;
        int nSex;
        string strComment;
        string strContact;
        string strAddress;

        /// <summary>
        /// Replies waiting for Update; only command id 3001 is added.
        /// </summary>
        protected List<Message> messageList = new List<Message>();

        void addDelegate()
        {
            if (!bInitDelegate)
            {
                Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(this.ConnectCallback);
                Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(this.disconnectCallback);
                this.initNetWork();
                // The 3001 reply is received through the client's login event.
                sclient.CallBack_Login_Event += new YZSocket.Constant.CallBack_Login_Delegate(dataCallbackDispatch);
                bInitDelegate = true;
            }
        }
        void removeDelegate()
        {
            if (bInitDelegate)
            {
                Constant.callBack_Connect -= new Constant.CallBack_Connect_Delegate(this.ConnectCallback);
                Constant.callBack_Disconnect -= new Constant.CallBack_Disconnect_Delegate(this.disconnectCallback);
                sclient.CallBack_Login_Event -= new YZSocket.Constant.CallBack_Login_Delegate(dataCallbackDispatch);
                bInitDelegate = false;
            }
        }

        void Awake()
        {
            if (tipsWidget == null || loadingWidget == null)
            {
                Debug.LogError("the tipswidget or loading widget is not to set");
            }
        }

        // Use this for initialization
        void Start()
        { 
            
        }

        void OnEnable()
        {
            // Subscribes, then refills the controls from UserInfo on every enable, so unsaved
            // edits from an earlier visit are discarded.
            addDelegate();
            initUIInfo();
        }

        void OnDisable()
        {
            removeDelegate();
            if (loadingWidget != null)
                loadingWidget.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            // Handles at most one queued reply per frame, oldest first.
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }
        void handleUIMessage(Message msg)
        {
            int cid = msg.cid;
            switch (cid)
            {
                case 3001:
                {
                    modifyUserInfoCallback(msg.getJData());
                    loadingWidget.SetActive(false);
                }
                break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Code 1 applies the cached values and closes the panel. Code -1005 shows its own tip, and
        /// any other code shows a generic failure tip, leaving the panel open for another try.
        /// </summary>
        void modifyUserInfoCallback(JObject data)
        {
            if (data == null)
                return;
            JToken value = null;

            if (!data.TryGetValue("code", out value))
            {
                return;
            }

            // Convert.ToInt16 throws for non-numeric text or codes outside the Int16 range.
            int nErrorCode = Convert.ToInt16(value.ToString());
            TipsWidget tipsCtrl = tipsWidget.GetComponent<TipsWidget>();
            if (nErrorCode == 1)
            { 
                UserInfo.getInstance().modifyUserInfo(strNickName, nSex, strComment, strContact, strAddress);
                gameObject.SetActive(false);
                tipsCtrl.modifyUserInfoSucceed();
            }
            else
            {
                if (tipsWidget != null)
                {
                    if (nErrorCode == -1005)
                    {
                        tipsCtrl.operaterErrorWords();
                    }
                    else
                    {
                        tipsCtrl.operaterFailed();
                    }
                    
                }
            }
        }

        /// <summary>
        /// Each text value is written to both its label and the parent UIInput, so the input's
        /// value and the shown text start out the same.
        /// </summary>
        void initUIInfo()
        {
            UserInfo uInfo = UserInfo.getInstance();

            if (nickName != null)
            {
                nickName.GetComponent<UILabel>().text = uInfo.getNickName();
                nickName.transform.parent.GetComponent<UIInput>().value = uInfo.getNickName();
            }

            if (sex != null)
            {
                sex.GetComponent<SexSwitch>().setSex(uInfo.isBoy());
            }

            if (comment != null)
            {
                comment.GetComponent<UILabel>().text = uInfo.getComment();
                comment.transform.parent.GetComponent<UIInput>().value = uInfo.getComment();
            }

            if (contact != null)
            {
                contact.GetComponent<UILabel>().text = uInfo.getContact();
                contact.transform.parent.GetComponent<UIInput>().value = uInfo.getContact();
            }

            if (addr != null)
            {
                addr.GetComponent<UILabel>().text = uInfo.getAddress();
                addr.transform.parent.GetComponent<UIInput>().value = uInfo.getAddress();
            }
        }

        public void submitUseInfo()
        {
            // Nothing is sent unless all five controls are assigned.
            if (nickName == null || sex == null
                || comment == null || contact == null || addr == null)
            {
                return;
            }

            // A value is added to the request and cached only when its UILabel exists; a missing
            // label leaves that key out and keeps the previously cached value.
            Hashtable data = new Hashtable();
            UILabel labInfo = nickName.GetComponent<UILabel>();
            if (labInfo != null)
            {
                strNickName = labInfo.text;
                data.Add("nickname", strNickName);
            }

            SexSwitch sexCtrl = sex.GetComponent<SexSwitch>();
            if (sexCtrl != null)
            {
                // Convert.ToInt16 on the bool gives 1 when isBoy is true and 0 otherwise.
                nSex = Convert.ToInt16(sexCtrl.isBoy);
                data.Add("sex", nSex);
            }

            labInfo = comment.GetComponent<UILabel>();
            if (labInfo != null)
            {
                strComment = labInfo.text;
                data.Add("comment", strComment);
            }

            labInfo = contact.GetComponent<UILabel>();
            if (labInfo != null)
            {
                strContact = labInfo.text;
                data.Add("contact", strContact);
            }

            labInfo = addr.GetComponent<UILabel>();
            if (labInfo != null)
            {
                strAddress = labInfo.text;
                data.Add("addr", strAddress);
            }

            // The loading widget shown here is hidden when handleUIMessage handles the 3001 reply.
            sclient.send(3001, data);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
            
        }

        public override void netError()
        {
            
        }

        public void ConnectCallback(bool success, YZSocket.Erro_Socket error, string exception)
        {
            
        }
        public void disconnectCallback(bool success, YZSocket.Erro_Socket error, string exception)
        {
            
        }
        public void dataCallbackDispatch(YZSocket.Message message)
        {    
            int cid = message.cid;
            
            switch (cid)
            {
                case 3001:
                {
                    messageList.Add(message);
                }
                break;

                default:
                    break;
            }
        }

        /// <summary>
        /// When the input's value is null or empty, clears the child "Label" text and the input's
        /// defaultText so no leftover text shows.
        /// </summary>
        public void changeInputText(GameObject inputCtrl)
        {
            string strInputLabel = inputCtrl.GetComponent<UIInput>().value;
            if (string.IsNullOrEmpty(strInputLabel))
            {
                Transform trfLabel = inputCtrl.transform.FindChild("Label");
                trfLabel.GetComponent<UILabel>().text = string.Empty;
                inputCtrl.GetComponent<UIInput>().defaultText = string.Empty;
            }
        }
    }
}
