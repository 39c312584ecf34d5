/*
 * Sends room-join requests to the server and handles the replies. joinRoom starts scene loading,
 * sends command 10000 with the room type and shows loadingWidget. Replies from the enter-room
 * socket event are queued, and Update passes them one per frame to enterRoom. Code 1 completes the
 * scene load. Codes -99 and -95 hide the loading widget and open a dialog offering recharge, a
 * quick start, or the backpack and a fresh join. A failed connect sets a flag, which Update turns
 * into a disconnect notice followed by a reconnect one second later.
 */
using System.Collections;
using UnityEngine;
using YZSocket;

namespace SYNEVAN {
    public class JoinGame : AbstractNetCallback {
        private bool bInitDelegate = false;
        public GameObject loadingWidget;
        public RechargeConfirmWidget rechargeConfirmWidget;
        public ShowRechargeWidget rechargeWidgetMgr;
        public SwitchWidget backpack_widget;
        public GameObject friendWidget;
        private bool m_bNetworkError = false;

        protected System.Collections.Generic.List<Message> messageList = new System.Collections.Generic.List<Message>();
        // Use this for initialization
        void Awake() {
            // This only logs a message, so a missing reference still fails later where it is used.
            if (loadingWidget == null || rechargeConfirmWidget == null) {
                Debug.LogError("there are some object not to set");
            }
        }

        void OnEnable() {
            addDelegate();
        }

        void OnDisable() {
            removeDelegate();
        }

        void addDelegate() {
            if (!bInitDelegate) {
                // The connect handler feeds m_bNetworkError, which Update reads.
                Constant.callBack_Connect += new Constant.CallBack_Connect_Delegate(connectCallback);
                Constant.callBack_Disconnect += new Constant.CallBack_Disconnect_Delegate(disconnectCallback);

                initNetWork();
                sclient.CallBack_Exchange_Enter_Room_Event += new Constant.CallBack_Enter_Room_Delegate(joinGamesCallBack);
                bInitDelegate = true;
            }
        }
        void removeDelegate() {
            if (bInitDelegate) {
                sclient.CallBack_Exchange_Enter_Room_Event -= new Constant.CallBack_Enter_Room_Delegate(joinGamesCallBack);
                bInitDelegate = false;
            }
        }

        void Update() {
            if (messageList.Count > 0) {
                Message message = messageList[0];
                enterRoom(message);
                messageList.Remove(message);
            }
            // The flag is cleared before the dialog opens, so each flagged error shows the notice
            // once.
            if (m_bNetworkError) {
                m_bNetworkError = false;
                ConfirmWidget.confirm("您的网络连接己断开,请连接后重试!", (bool bOK) => {
                    // Invoke finds reconnectSocket by its name string and runs it after one
                    // second, whichever button was pressed. Renaming that method silently stops
                    // the reconnect.
                    Invoke("reconnectSocket", 1f);
                });
            }
        }

        void reconnectSocket() {
            sclient.reconnect();
        }

        public void joinRoom(int nRoomType) {
            // LoadGameSence is called with false before the request is sent and with true once the
            // server answers with code 1.
            Loader.GetInstance().LoadGameSence(this, false);
            System.Collections.Hashtable ht = new System.Collections.Hashtable();
            ht.Add("roomtype", nRoomType);
            // Room type 3 comes from joinPrimaryRoom and 0 comes from fastJoinGame.
            sclient.send(10000, ht);
            loadingWidget.SetActive(true);
        }

        public void joinPrimaryRoom() {
            joinRoom(3);
        }

        public void joinRegalRoom() {
        }

        public void joinAdvRoom() {
        }

        /// <summary>
        /// 快速开始
        /// </summary>
        public void fastJoinGame() {

            joinRoom(0);
        }

        /// <summary>
        ///Joins the games call back. 
        /// </summary>
        /// <param name="msg">Message.</param>
        private void joinGamesCallBack(Message msg) {
            messageList.Add(msg);
        }

        /// <summary>
        ///Enters the room. 
        /// </summary>
        /// <param name="msg">Message.</param>
        private void enterRoom(Message msg) {
            LitJson.JsonData jd = msg.getJData();
            int code = ConvertUtil.ToInt32(jd["code"]);
            // Success returns early and skips the unLoading and unloadGameAssets calls at the end.
            // Every other code, including unknown ones, falls through to them.
            if (code == 1) {
                Loader.GetInstance().LoadGameSence(this, true);
                return;
            } else if (code==-99) {//金币不够
                loadingWidget.SetActive(false);
                int nRoomType = 1;
                // When the reply carries no roomtype, it is treated as room type 1.
                if (jd["roomtype"] != null) {
                    nRoomType =ConvertUtil.ToInt32(jd["roomtype"]);
                }
				RoomInfo info=UserInfo.getInstance().getRoomInfo(nRoomType);
				// When the room info or the widget is missing, no dialog appears, and only the
				// hidden loading widget shows that the join failed.
				if(info!=null&&rechargeConfirmWidget!=null){
					string strTips=string.Format("你的金币不足该场最低限制{0}",info.m_strMinLimit);
					string strNO;
                    if (nRoomType == 1) {
                        strNO = "取消";
                    } else {
                        strNO = "快速开始";
                    }
                    string strCancelTips = nRoomType==1?string.Empty:"*降低场次";
					string strOK="补充金币";
					string strOKTips="*首充返回双倍黄钻";
					rechargeConfirmWidget.showWidget(strTips, strNO, strOK, strCancelTips, strOKTips , (bool bOK) => {
                        if (bOK) {
                            // Worked example: room type 1 opens recharge list 0, and declining
                            // just closes. Room type 2 opens list 1, and declining calls
                            // joinRoom(0).
                            int nListType = nRoomType == 1 ? 0 : 1;
                            rechargeWidgetMgr.showRechargeWidget(nListType);
                        } else if(nRoomType>1) {
							joinRoom(0);
						}
                    });
				}
            } else if (code==-95) {
                loadingWidget.SetActive(false);
                string strMaxLimit = "0";
                // The limit shown to the player falls back to "0" when the reply has no "param".
                if (jd["param"] != null) {
                    strMaxLimit = ConvertUtil.ToString(jd["param"]);
                }
                string strInfo = string.Format("您携带的金币超出入场限制{0},可以选择:\n1.将金币存入钱包；\n2.去更高级的场次.", strMaxLimit.addUnit());
                ConfirmWidget.query(strInfo,"存钱", "换场", (bool bOK) => {
                    if (bOK) {
                        // A true answer calls fastJoinGame. A false answer hides friendWidget when
                        // it is set and opens backpack_widget on page 3.
                        fastJoinGame();
                    } else {
                        if (friendWidget != null) {
                            friendWidget.SetActive(false);
                        }
                        backpack_widget.showAndSwitchTo(3);
                    }
                });
            }

            Loader.GetInstance().unLoading(this);
            Loader.GetInstance().unloadGameAssets();
        }

        public override void netError() {

        }
        public void connectCallback(bool success, Erro_Socket error, string exception) {
            // Only a failed connect with CONNECT_CONNECED_ERROR raises the notice, and every other
            // connect result is ignored.
            if (!success && error == Erro_Socket.CONNECT_CONNECED_ERROR) {
                m_bNetworkError = true;
            }
        }
        public void disconnectCallback(bool success, Erro_Socket error, string exception) {

        }
    }
}
