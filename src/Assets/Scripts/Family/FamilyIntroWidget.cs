/*
 * Shows one family's profile card (name, ID, level, medals, reputation, honor, member count,
 * manifesto and member rows) from a JSON payload, and lets a player without a family send a join
 * request. setFamilyIntroInfo takes the card type from the calling widget, activates the object
 * and then fills the fields. On each activation, OnEnable binds the UI references, subscribes to
 * socket events and clears old rows. A join click sends command 8001; dataCallback queues the
 * reply in messageList, and Update handles one queued message per frame. The join button's state
 * comes from comparing applyFId with familyId half a second after enabling.
 */
using UnityEngine;
using System.Collections;

namespace SYNEVAN
{
    /// <summary>
    /// netError overrides a member of this base class, and sclient and initNetWork, which are used
    /// below without a local declaration, also come from it.
    /// </summary>
    public class FamilyIntroWidget : YZSocket.AbstractNetCallback {
        // 初始化ui
        private bool bInitControl;
        // 拖拽区域
        private GameObject drag;

        // 成员列表Grid
        private GameObject grid;

        // 拖拽使用的滚动条
        private UIScrollBar scrollbar;

        // 家族名
        private UILabel labFamilyName;

        // 勋章
        private GameObject medal1;
        private GameObject medal2;
        
        // 家族ID
        private UILabel labFamilyID;
        
        // 家族等级
        private UILabel labFamilyLevel;        
        private UISprite sprFamilyLevel;
        
        // 家族声望
        private UILabel labReputation;
        
        // 家族荣誉
        private UILabel labHonor;
        
        // 家族成员数量
        private UILabel labMemberNum;
        
        // 家族宣言前缀
        private UILabel labPrifixName;
        
        // 家族宣言
        private UILabel labManifesto;
        
        // 成员列表
        private GameObject memberListItem;

        // 加入按钮
        private UIButton btnJoinFamily;

        // 家族ID
        private int familyId;
        
        // 家族简介
        private int type = YZConstant.FAMILY_TOP;
        
        // 事件监听
        private GameObject eventListener;
        
        /// <summary>
        /// Medal tooltip node under medalConst/medalTipsbg; InitStatus hides it each time it runs.
        /// </summary>
        private GameObject medalTips;
        
        private UISprite sprMedal;
        
        private UILabel labMedalTitle;
        private UILabel labHowMuchMedalGave;
        private UILabel labAwardContent;

        // medal1的等级
        private int iMedal1Num;
        
        // medal2的等级
        private int iMedal2Num;
        
        // 消息
        private System.Collections.Generic.List<YZSocket.Message> messageList = new System.Collections.Generic.List<YZSocket.Message>();
        
        // 推送delegate
        private bool bInitDelegate;
        
        // 申请加入的zu ID
        private int applyFId;
        
        // 物品浮动提示脚本
        public TipsScript tipsScript;

        // 商城界面
        public GameObject shop_widget;

        // 支付方式界面
        public GameObject recharge_widget;

        // 玩家面板详情
        public PlayerInfoWidget playerInfoWidget;

        // 菊花界面
        public GameObject loadingWidget;
        
        /// <summary>
        /// 初始化UI
        /// </summary>
        private void InitControl()
        {
            // The join layout is used only when the player has no family (ID 0) and the card is of
            // the FAMILY_TOP type; any other case shows the regular family layout. btnJoinFamily
            // is looked up only in this branch.
            if (UserInfo.getInstance().getFamilyID() == 0 && type == YZConstant.FAMILY_TOP)
            {
                transform.FindChild("noFamily").gameObject.SetActive(true);
                transform.FindChild("family").gameObject.SetActive(false);
                drag = transform.FindChild("noFamily/Scroll View/drag_widget").gameObject;
                scrollbar = transform.findComponent<UIScrollBar>("noFamily/scrollbar");
                btnJoinFamily = transform.findComponent<UIButton>("noFamily/bottom/btnJoin");
                // Removing the delegate before adding it stops repeated InitControl runs (one per
                // enable) from stacking handlers, since NGUI matches EventDelegates by target and
                // method name.
                EventDelegate deleSendMessage = new EventDelegate(this, "joinFamily");
                btnJoinFamily.onClick.Remove(deleSendMessage);
                btnJoinFamily.onClick.Add(deleSendMessage);
            } else {
                transform.FindChild("noFamily").gameObject.SetActive(false);
                transform.FindChild("family").gameObject.SetActive(true);
                drag = transform.FindChild("family/Scroll View/drag_widget").gameObject;
                scrollbar = transform.findComponent<UIScrollBar>("family/scrollbar");
            }
            // Every later reference is looked up under whichever drag_widget was chosen, so both
            // layouts must share this child structure.
            grid = drag.transform.FindChild("MemberList/Grid").gameObject;
            labFamilyName = drag.transform.findComponent<UILabel>("familynameConst/familyname");
            medal1 = drag.transform.FindChild("medalConst/medal1").gameObject;
            medal2 = drag.transform.FindChild("medalConst/medal2").gameObject;
            labFamilyID = drag.transform.findComponent<UILabel>("FamilyIDConst/FamilyID");
            labFamilyLevel = drag.transform.findComponent<UILabel>("LevelConst/Level");
            sprFamilyLevel = drag.transform.findComponent<UISprite>("LevelConst/LevelSprite");
            labReputation = drag.transform.findComponent<UILabel>("reputationConst/reputation");
            labHonor = drag.transform.findComponent<UILabel>("honorConst/honor");
            labMemberNum = drag.transform.findComponent<UILabel>("MemberConst/Member");
            labPrifixName = drag.transform.findComponent<UILabel>("prefixNameConst/prefixName");
            labManifesto = drag.transform.findComponent<UILabel>("manifestoConst/manifesto");
            memberListItem = drag.transform.FindChild("MemberList/MemberListItem").gameObject;
            
            medalTips = drag.transform.FindChild("medalConst/medalTipsbg").gameObject;
            sprMedal = medalTips.transform.findComponent<UISprite>("medal");
            labMedalTitle = medalTips.transform.findComponent<UILabel>("medalTitle");
            labHowMuchMedalGave = medalTips.transform.findComponent<UILabel>("HowMuchHaveGave");
            labAwardContent = medalTips.transform.findComponent<UILabel>("AwardContent");

            // Blanks the newly bound labels before any data arrives.
            InitStatus();
            
            if (medal1 != null)
            {
                // Pressing shows the tip for medal 1 at the level read at press time, so later
                // data is reflected; releasing hides it.
                UIEventListener.Get(medal1).onPress = (go, state) => {
                    if (state == true) {
                        FamilyMedalTips.showWidget(1, iMedal1Num, go);
                    }
                    else {
                        FamilyMedalTips.hideWidget();
                    }
                };
            }

            if (medal2 != null)
            {
                // Same as medal1, but for medal type 2 and iMedal2Num.
                UIEventListener.Get(medal2).onPress = (go, state) => {
                    if (state == true) {
                        FamilyMedalTips.showWidget(2, iMedal2Num, go);
                    }
                    else {
                        FamilyMedalTips.hideWidget();
                    }
                };
            }
        }

        /// <summary>
        /// 初始化状态
        /// </summary>
        private void InitStatus()
        {
            // Resets every text to empty and both medals to their level-0 sprites; OnEnable runs
            // this after InitControl, so each activation starts blank until setFamilyIntroInfo
            // fills it in.
            labFamilyName.text = string.Empty;
            labFamilyID.text = string.Empty;
            labFamilyLevel.text = string.Empty;
            sprFamilyLevel.spriteName = string.Empty;
            labReputation.text = string.Empty;
            labHonor.text = string.Empty;
            labMemberNum.text = string.Empty;
            labPrifixName.text = string.Empty;
            labManifesto.text = string.Empty;
            // Both the sprite and the button's normalSprite are set, so the button does not
            // restore a different image when it returns to its normal state after hover or press.
            medal1.GetComponent<UISprite>().spriteName = FamilyWidget.getMedalSpriteName(1, 0);
            medal2.GetComponent<UISprite>().spriteName = FamilyWidget.getMedalSpriteName(2, 0);
            medal1.GetComponent<UIButton>().normalSprite = FamilyWidget.getMedalSpriteName(1, 0);
            medal2.GetComponent<UIButton>().normalSprite = FamilyWidget.getMedalSpriteName(2, 0);
            // Zeroing the levels matters because setFamilyIntroInfo overwrites them only when a
            // matching medal entry exists.
            iMedal1Num = 0;
            iMedal2Num = 0;
            medalTips.SetActive(false);
        }

        /// <summary>
        /// 设置家族简介类型
        /// </summary>
        /// <param name="iType">家族简介类型</param>
        public void setType(int iType)
        {
            // Only InitControl reads type, so the new value takes effect on the next enable.
            this.type = iType;
        }

        /// <summary>
        /// 设置家族简介信息
        /// </summary>
        /// <param name="info">传入数据</param>
        public void setFamilyIntroInfo(LitJson.JsonData data, GameObject go) {
            // When a join succeeds, joinFamilyCallback asks eventListener for a
            // FamilyRecruitWidget.
            eventListener = go;
            
            // The caller's rankType overrides type; if the object carries several of these
            // widgets, the last check (FamilyBidWidget) wins.
            if(go.GetComponent<FamilyRecruitWidget>() != null) {
                this.type = go.GetComponent<FamilyRecruitWidget>().rankType;
            }
            if(go.GetComponent<FamilyRankWidget>() != null) {
                this.type = go.GetComponent<FamilyRankWidget>().rankType;
            }
            if(go.GetComponent<FamilyBidWidget>() != null) {
                this.type = go.GetComponent<FamilyBidWidget>().rankType;
            }

            // Type is set before this line because activating an inactive object runs OnEnable,
            // which calls InitControl (reads type) and then clearList and InitStatus (wipe the
            // fields); the filling must come after, or the data would be erased.
            gameObject.SetActive(true);
            // applyfid is the family this player has already applied to;
            // checkFamilyApplicationStatus compares it with familyId.
            applyFId = SYNEVAN.ConvertUtil.ToInt32(data["applyfid"]);
            LitJson.JsonData jdResults = data["results"];
            // Without results the card stays blank from InitStatus, and no member rows or layout
            // refresh are done.
            if (jdResults == null) {
                return;
            }
            if (jdResults["id"] != null) {
                labFamilyID.text = SYNEVAN.ConvertUtil.ToInt32(jdResults["id"]).ToString();
                familyId = SYNEVAN.ConvertUtil.ToInt32(jdResults["id"]);
            }
            if (jdResults["level"] != null) {
                // The name is wrapped in NGUI color markup chosen by level, as [color]name[-], and
                // is written only when level is present.
                labFamilyName.text = "[" + FamilyWidget.getNameColor(SYNEVAN.ConvertUtil.ToInt32(jdResults["level"])) + "]" + SYNEVAN.ConvertUtil.ToString(jdResults["fname"]) + "[-]";
            }
            if (jdResults["prefix"] != null) {
                labPrifixName.text = SYNEVAN.ConvertUtil.ToString(jdResults["prefix"]);
            }
            if (jdResults["level"] != null) {
                // For level 3 this gives the text "L3" and the sprite family_level_3.
                labFamilyLevel.text = "L" + SYNEVAN.ConvertUtil.ToInt32(jdResults["level"]);
                sprFamilyLevel.spriteName = "family_level_" + SYNEVAN.ConvertUtil.ToInt32(jdResults["level"]);
            }
            // A later entry with the same medal id overwrites an earlier one, and ids other than 1
            // and 2 are ignored. If medal is missing or empty, the sprites keep the level-0 look
            // set by InitStatus.
            if (data["medal"] != null && data["medal"].Count != 0) {
                LitJson.JsonData jdMedal = data["medal"];
                int n_first = 0;
                int n_second = 0;
                for (int i = 0; i < jdMedal.Count; i++) {
                    if (jdMedal[i] != null) {
                        LitJson.JsonData jdListItem = jdMedal[i];
                        if (jdListItem["medal"] != null && jdListItem["level"] != null) {
                            if (SYNEVAN.ConvertUtil.ToInt32(jdListItem["medal"]) == 1) {
                                iMedal1Num = SYNEVAN.ConvertUtil.ToInt32(jdListItem["level"]);
                            } else if (SYNEVAN.ConvertUtil.ToInt32(jdListItem["medal"]) == 2) {
                                iMedal2Num = SYNEVAN.ConvertUtil.ToInt32(jdListItem["level"]);
                            }
                        }
                    }
                }

                // The sprite is only on or off: any level above 0 maps to variant 1, so level 4
                // gives getMedalSpriteName(1, 1). The exact level stays in iMedal1Num/iMedal2Num
                // for the press tips.
                if (iMedal1Num > 0) {
                    n_first = 1;
                }
                if (iMedal2Num > 0) {
                    n_second = 1;
                }
                medal1.GetComponent<UISprite>().spriteName = FamilyWidget.getMedalSpriteName(1, n_first);
                medal2.GetComponent<UISprite>().spriteName = FamilyWidget.getMedalSpriteName(2, n_second);
                medal1.GetComponent<UIButton>().normalSprite = FamilyWidget.getMedalSpriteName(1, n_first);
                medal2.GetComponent<UIButton>().normalSprite = FamilyWidget.getMedalSpriteName(2, n_second);
            }
            if (jdResults["prestige"] != null) {
                labReputation.text = SYNEVAN.ConvertUtil.ToInt32(jdResults["prestige"]).ToString();
            }
            if (jdResults["honor"] != null) {
                labHonor.text = SYNEVAN.ConvertUtil.ToInt32(jdResults["honor"]).ToString();
            }
            if (jdResults["size"] != null && jdResults["realsize"] != null) {
                // The "\\" literal is a single backslash, so 12 members out of 30 shows as 12\30.
                labMemberNum.text = SYNEVAN.ConvertUtil.ToInt32(jdResults["realsize"]) + "\\" + SYNEVAN.ConvertUtil.ToInt32(jdResults["size"]);
            }
            if (jdResults["descript"] != null) {
                string strManifesto = SYNEVAN.ConvertUtil.ToString(jdResults["descript"]);
                if (strManifesto != string.Empty)
                {
                    string strOutput = string.Empty;
                    // Wrap fits the text into the label's height. When it reports no fit, the last
                    // character of the fitted part is replaced by "...", so a fitted "abcdef"
                    // becomes "abcde...". An empty fitted result falls back to the full text.
                    bool b = labManifesto.Wrap(strManifesto, out strOutput, labManifesto.height);
                    if (!b && strOutput.Length > 0)
                    {
                        strOutput = strOutput.Substring(0, strOutput.Length - 1);
                        strOutput += "...";
                    } else if (strOutput.Length <= 0) {
                        strOutput = strManifesto;
                    }
                    labManifesto.text = strOutput;
                } else {
                    labManifesto.text = strManifesto;
                }
            }

            // Each user becomes a clone of the memberListItem template under grid and is given
            // this object. The MemberList bottom anchor is then moved to the last clone (never
            // null here, since the count is non-zero), so the list's bounds cover all rows before
            // the grid is repositioned.
            if (memberListItem != null && data["users"] != null && data["users"].Count != 0)
            {
                GameObject lastItem = null;
                LitJson.JsonData jdList = data["users"];
                for (int i = 0; i < jdList.Count; i++)
                {
                    MemberInfo outInfo;
                    this.parseMemberListItem(jdList[i], out outInfo);
                    GameObject item = NGUITools.AddChild(grid, memberListItem);
                    item.GetComponent<MemberListItem>().setItemInfo(outInfo, base.gameObject);
                    item.SetActive(true);
                    lastItem = item;
                }

                drag.transform.FindChild("MemberList").GetComponent<UIWidget>().enabled = false;
                FamilyAboutWidget.changeAnchor(drag.transform.FindChild("MemberList"), lastItem.transform, "bottom", "bottom", 0);
                drag.transform.FindChild("MemberList").GetComponent<UIWidget>().enabled = true;
                grid.GetComponent<UIGrid>().repositionNow = true;
                grid.transform.GetComponent<UIWidget>().enabled = true;
            }
            // 刷新家族排名
            this.flushRank();
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 加入回调函数
        /// </summary>
        private void addDelegate() {
            // The flag keeps subscriptions from doubling across repeated enables; initNetWork runs
            // before sclient's join event is hooked.
            if (bInitDelegate == false) {
                this.initNetWork();
                YZSocket.Constant.callBack_Connect += new YZSocket.Constant.CallBack_Connect_Delegate(connectCallback);
                YZSocket.Constant.callBack_Disconnect += new YZSocket.Constant.CallBack_Disconnect_Delegate(disconnectCallback);                
                sclient.CallBack_Join_Family_Event += new YZSocket.Constant.CallBack_Join_Family_Delegate(dataCallback);
                bInitDelegate = true;
            }
        }

        /// <summary>
        /// 移除回调函数
        /// </summary>
        private void removeDelegate() {
            if (bInitDelegate == true) {
                // Unsubscribing with new delegate instances works because C# delegate removal
                // matches by target and method.
                YZSocket.Constant.callBack_Connect -= new YZSocket.Constant.CallBack_Connect_Delegate(connectCallback);
                YZSocket.Constant.callBack_Disconnect -= new YZSocket.Constant.CallBack_Disconnect_Delegate(disconnectCallback);
                sclient.CallBack_Join_Family_Event -= new YZSocket.Constant.CallBack_Join_Family_Delegate(dataCallback);
                bInitDelegate = false;
            }
        }

        /// <summary>
        /// 每当切界面时，就加载一次UI 每当界面显示时，刷新界面
        /// </summary>
        private void OnEnable() {
            // OnDisable clears bInitControl, so InitControl runs again on every enable and picks
            // the layout again from the current family ID and type.
            if (!bInitControl) {
                this.InitControl();
                this.bInitControl = true;
            }
            
            this.addDelegate();
            // The half-second delay lets setFamilyIntroInfo finish storing applyFId and familyId,
            // which it does after activating the object, before the join button state is checked.
            Invoke("checkFamilyApplicationStatus", 0.5f);            
            // Rows are cleared and fields blanked on enable; setFamilyIntroInfo fills them again
            // afterwards.
            this.clearList();
            InitStatus();
        }

        /// <summary>
        /// 通知显示面板  清除数据
        /// </summary>
        private void OnDisable() {
            this.bInitControl = false;
            // Cancels a pending check so it cannot change the button after the card is hidden.
            CancelInvoke("checkFamilyApplicationStatus");
            this.removeDelegate();
            // The loading spinner is hidden here because, once unsubscribed and disabled, a later
            // join reply is no longer handled and would never hide it.
            if (loadingWidget != null) {
                loadingWidget.SetActive(false);
            }
            this.clearList();
        }

        /// <summary>
        /// 处理消息队列
        /// </summary>
        void Update() {
            // Handles at most one queued reply per frame, moving socket replies from dataCallback
            // into Unity's update loop.
            if (messageList.Count > 0) {
                YZSocket.Message msg = messageList[0];
                this.handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }

        /// <summary>
        /// 检查家族申请状态
        /// </summary>
        private void checkFamilyApplicationStatus() {
            if (btnJoinFamily != null) {
                // The button shows pending review and is disabled when the family already applied
                // to is this one; otherwise it offers confirm join and is enabled.
                if (applyFId == familyId) {
                    btnJoinFamily.transform.findComponent<UILabel>("text").text = "[b]等待审核[-]";
                    btnJoinFamily.isEnabled = false;
                } else {
                    btnJoinFamily.transform.findComponent<UILabel>("text").text = "[b]确认加入[-]";
                    btnJoinFamily.isEnabled = true;
                }
            }
        }

        /// <summary>
        /// 加入家族
        /// </summary>
        void joinFamily() {
            // Request 8001 carries the family ID and user ID; the spinner stays up until
            // handleUIMessage receives the 8001 reply or the widget is disabled.
            System.Collections.Hashtable data = new System.Collections.Hashtable();
            data.Add("fid", familyId);
            data.Add("uid", UserInfo.getInstance().getUserId());
            sclient.send(8001, data);
            if (loadingWidget != null) {
                loadingWidget.SetActive(true);
            }
        }

        /// <summary>
        ///  在UI上处理数据包
        /// </summary>
        /// <param name="msg">回应数据包</param>
        private void handleUIMessage(YZSocket.Message msg)
        {
            int cid = msg.cid;
            // Only the join reply is handled here, because dataCallback queues nothing else.
            if (cid == 8001) {
                YZDebug.Log("join family call back");
                this.joinFamilyCallback(msg.getJData());
                if (loadingWidget != null)
                {
                    loadingWidget.SetActive(false);
                }
                return;
            }
        }

        /// <summary>
        /// 加入家族回调
        /// </summary>
        /// <param name="data">后台返回数据</param>
        void joinFamilyCallback(LitJson.JsonData data) {
            // Code 1 means success and each listed failure code maps to a tip; any unlisted code
            // produces no feedback.
            if (data == null || data["code"] == null) {
                return;
            }
            int retCode = SYNEVAN.ConvertUtil.ToInt32(data["code"]);
            switch (retCode) {
                case 1:
                    // 更新用户数据
                    if (data["user"] != null) {
                        LitJson.JsonData jdUser = data["user"];
                        if (jdUser["gold"] != null) {
                            UserInfo.getInstance().setGoldCoinsCarry(SYNEVAN.ConvertUtil.ToInt64(jdUser["gold"]));
                        }
                        if (jdUser["crystal"] != null) {
                            UserInfo.getInstance().setCrystals(SYNEVAN.ConvertUtil.ToInt64(jdUser["crystal"]));
                        }
                        if (jdUser["score"] != null) {
                            UserInfo.getInstance().setPoints(SYNEVAN.ConvertUtil.ToInt64(jdUser["score"]));
                        }
                    }
                    tipsScript.show("申请提交成功", null);
                    if (eventListener != null) {
                        eventListener.GetComponent<FamilyRecruitWidget>().familyApplyStatusChangeEvent(familyId);
                    }
                    // On success the button switches directly to the pending-review state that
                    // checkFamilyApplicationStatus would show for this family.
                    btnJoinFamily.transform.findComponent<UILabel>("text").text = "[b]等待审核[-]";
                    btnJoinFamily.isEnabled = false;
                    break;
                case (int)FamilyError.kParam:
                    tipsScript.show("参数错误", null);
                    break;
                // -601 is the case where the player has already applied to another family.
                case -601:
                    tipsScript.show("您已经申请其他家族", null);
                    break;
                // The gold and VIP cases attach a button that opens the shop or the recharge
                // panel.
                case (int)FamilyError.kNoGold:
                    tipsScript.show("加入家族出事需要交付100000金币，购买1荣誉点数赠送给家族，您的金币数量不够！", "进入商城", ShowTheGoldShop);
                    break;
                    case YZConstant.VIP_LOW:
                    tipsScript.show("加入家族初始需要达到VIP1以上，充值6元获得VIP，首冲返双倍黄钻", "充值", ShowRecharge);
                    break;
                case (int)FamilyError.kFull:
                    tipsScript.show("家族已满", null);
                    break;
                case (int)FamilyError.kNoFamily:
                    tipsScript.show("家族不存在", null);
                    break;
            }
        }

        /// <summary>
        /// 显示金币商城
        /// </summary>
        private void ShowTheGoldShop()
        {
            // Opens the shop panel switched to index 0.
            shop_widget.GetComponent<SwitchWidget>().showAndSwitchTo(0);
        }

        /// <summary>
        /// 显示充值
        /// </summary>
        private void ShowRecharge()
        {
            recharge_widget.SetActive(true);
        }

        /// <summary>
        /// 解析成员数据
        /// </summary>
        /// <param name="data">传入数据</param>
        /// <param name="info">传出数据</param>
        void parseMemberListItem(LitJson.JsonData data, out MemberInfo info) {
            info = new MemberInfo();

            // A null or empty entry sets info to null.
            if (data == null || data.Count == 0) {
                info = null;
                return;
            }
            if (data["uid"] != null) {
                info.iUserID = SYNEVAN.ConvertUtil.ToInt32(data["uid"]);
            }
            if (data["sex"] != null) {
                info.iUserSex = SYNEVAN.ConvertUtil.ToInt32(data["sex"]);
            }
            if (data["nickname"] != null && data["color"] != null) {
                // The name is set only when both nickname and color exist, wrapped as
                // [color]nickname[-].
                info.sName= "[" + SYNEVAN.ConvertUtil.ToString(data["color"]) + "]" + SYNEVAN.ConvertUtil.ToString(data["nickname"]) + "[-]";
            }
            if (data["img"] != null) {
                info.sHeadPicUrl = SYNEVAN.ConvertUtil.ToString(data["img"]);
            }
            if (data["family"] != null) {
                info.iPosition = SYNEVAN.ConvertUtil.ToInt32(data["family"]);
            }
            if (data["viplevel"] != null) {
                info.iVipLevel = SYNEVAN.ConvertUtil.ToInt32(data["viplevel"]);
            }
            if (data["honor"] != null) {
                info.iContribution = SYNEVAN.ConvertUtil.ToInt32(data["honor"]);
            }
            if (data["online"] != null) {
                // online 0 stores the last-online time text and 1 stores the online label; any
                // other value, or a missing key, leaves sLastOnlineTime at its default.
                int online = SYNEVAN.ConvertUtil.ToInt32(data["online"]);
                if (online == 0) {
                    if (data["lasttime"] != null) {
                        info.sLastOnlineTime = SYNEVAN.ConvertUtil.ToString(data["lasttime"]);// "lasttime":"2014-08-14 11:39:50",
                    }
                } else if (online == 1) {
                    info.sLastOnlineTime = "在线";
                }
            }
        }

        /// <summary>
        /// 清除列表数据
        /// </summary>
        private void clearList() {
            if (grid != null) {
                // Destroy removes objects only at the end of the frame, so DetachChildren is
                // needed to empty grid at once and keep a reposition in the same frame from laying
                // out rows that are being destroyed.
                int count = grid.transform.childCount;
                for(int i=0; i<count; ++i)
                {
                    Transform t = grid.transform.GetChild(i);
                    Destroy(t.gameObject);
                }
                grid.transform.DetachChildren();
            }
        }

        /// <summary>
        /// 刷新家族排名
        /// </summary>
        private void flushRank() {
            // Refreshes layout, not data: repositions the grid, marks it dirty, updates the scroll
            // view three parents up, and scrolls back to the start by setting the bar to 0.
            grid.GetComponent<UIGrid>().Reposition();
            grid.GetComponent<UIGrid>().repositionNow = true;
            NGUITools.SetDirty(grid);
            grid.transform.parent.parent.parent.GetComponent<UIScrollView>().UpdateScrollbars();
            scrollbar.value = 0;
        }

        /// <summary>
        /// sclient回调
        /// </summary>
        /// <param name="msg">回应数据包</param>
        public void dataCallback(YZSocket.Message msg) {
            // Only 8001 replies are queued, so Update handles them outside the socket callback.
            int cid = msg.cid;
            if (cid == 8001) {
                messageList.Add(msg);
                return;
            }
        }

        /// <summary>
        /// netError, connectCallback and disconnectCallback have empty bodies; the last two are
        /// still subscribed in addDelegate.
        /// </summary>
        public override void netError() {
        }

        public void connectCallback(bool success, YZSocket.Erro_Socket error, string exception) {
        }

        public void disconnectCallback(bool success, YZSocket.Erro_Socket error, string exeption) {
        }

        public void viewMemberInfo(MemberInfo oInfo) {
            // Opens the player detail panel for the member's user ID, widened to long, passing
            // false as the first argument.
            if (playerInfoWidget != null) {
                long userID = oInfo.iUserID;
                playerInfoWidget.setPlayerInfo(false, userID);
                playerInfoWidget.gameObject.SetActive(true);
            }
        }
    }
}   
