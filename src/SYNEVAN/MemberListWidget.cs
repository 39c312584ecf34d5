/*
 * Shows the family's members in a scrollable list that is fetched with command 8004 each time the
 * object is enabled. It also gives the family head access to member management and to sending red
 * packets with command 8022. OnEnable sets up the controls once, clears the rows, hides the
 * head-only controls, registers both reply handlers and then sends the request.
 * getFamilyMemberListCallback parses each result into a FamilyMemberInfo and adds a row named by
 * uid. memberList mirrors those rows and is handed to the management widget, whose delete, status
 * and head-transfer callbacks update both the list and the rows by uid.
 */
using System;
using System.Collections;
using UnityEngine;
using YZSocket;
using LitJson;
using YZDedug;
using System.Collections.Generic;

namespace SYNEVAN
{
    //家族成员列表
    public class MemberListWidget : MonoBehaviour
    {
        /// <summary>
        /// Holds one entry per row created; it is cleared together with the rows, and the same list
        /// object is handed to FamilyMemberManagerWidget.
        /// </summary>
        public List<FamilyMemberInfo> memberList = new List<FamilyMemberInfo>();

        private GameObject grid;             //列表
        private GameObject itemPrefab;       //列表的item
        private UIScrollBar scrollbar;
        private UIGrid uiGrid;
        private GameObject btnManager;       //管理按钮
        private GameObject btnRedPacket;     //发送红包按钮
        /// <summary>
        /// Container for the head-only controls; the manager and red-packet buttons are its
        /// children.
        /// </summary>
        private GameObject shaikh;
        private UIPanel scrollPanel;
        private UIWidget scrollForeground;
        /// <summary>
        /// Family level from the last successful 8004 reply; shaikhChange reuses it to decide
        /// whether to show the red-packet button.
        /// </summary>
        private int m_nFamilyLevel = 0;
        private bool bInitControl = false;

        public GameObject loadingWidget;                              //加载界面
        public PlayerInfoWidget playerInfoWidget;                     //玩家信息界面

        private void initControl()
        {
            grid = Extends.findGameObject(transform, "Scroll View/Grid");
            itemPrefab = Extends.findGameObject(transform, "Scroll View/item");
            scrollbar = Extends.findComponent<UIScrollBar>(transform, "scrollbar");
            uiGrid = Extends.findComponent<UIGrid>(transform, "Scroll View/Grid");
            shaikh = Extends.findGameObject(transform, "shaikh");            
            scrollPanel = Extends.findComponent<UIPanel>(transform, "Scroll View");
            btnManager = Extends.findGameObject(transform, "shaikh/btnManager");
            btnRedPacket = Extends.findGameObject(transform, "shaikh/btnRedPacket");
            scrollForeground = Extends.findComponent<UIWidget>(transform, "scrollbar/foreground");
            if (btnManager != null)
            {
                // Button handlers are assigned here only, since initControl runs once.
                UIEventListener.Get(btnManager).onClick = manager;
            }
            if (btnRedPacket != null)
            {
                UIEventListener.Get(btnRedPacket).onClick = redPacket;
            }
        }

        //添加网络连接
        private void addNetworDelegate()
        {
            FamilyMineWidget.addNetworkDelegate(8004, getFamilyMemberListCallback);
            FamilyMineWidget.addNetworkDelegate(8022, sendRedPacketCallback);
        }

        private void removeNetworkDelegate()
        {
            FamilyMineWidget.removeNetworkDelegate(8004, getFamilyMemberListCallback);
            FamilyMineWidget.removeNetworkDelegate(8022, sendRedPacketCallback);
        }

        void OnEnable()
        {
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }

            clearList();
            // Head-only controls stay hidden until the reply shows the user's family status.
            initUIState(false, false);
            addNetworDelegate();
            // Sent after the handlers are registered, so the reply has a receiver.
            getFamilyMemberList();
        }

        void initUIState(bool bShaikh, bool bRedPacket)
        {
            UserInfo user = UserInfo.getInstance();
            int nFamilyStatus = user.getFamilyStatus();

            if (shaikh != null)
            {
                shaikh.SetActive(bShaikh);
            }
            if (btnRedPacket != null)
            {
                btnRedPacket.SetActive(bRedPacket);
            }

            if (scrollPanel != null)
            {
                // The scroll panel's bottom anchor is offset by 75 while the head bar is shown,
                // and by 0 otherwise.
                float yPos = bShaikh ? 75f : 0;
                scrollPanel.bottomAnchor.Set(0, yPos);
            }

            if (scrollForeground != null)
            {
                // The scrollbar foreground shrinks from 508 to 432 when the head bar takes space.
                int nHeight = bShaikh ? 432 : 508;
                scrollForeground.height = nHeight;
            }
        }

        void OnDisable()
        {
            removeNetworkDelegate();
            clearList();

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }
        //清空列表
        void clearList()
        {
            if (grid != null)
            {
                // Destroy is deferred, so the children stay indexable in the loop; DetachChildren
                // then empties the grid at once.
                for (int i = 0, c = grid.transform.childCount; i < c; i++)
                {
                    Transform tfChild = grid.transform.GetChild(i);
                    Destroy(tfChild.gameObject);
                }
                grid.transform.DetachChildren();
            }

            // Cleared with the rows so memberList and the grid stay matched.
            memberList.Clear();
        }

        void getFamilyMemberList()
        {
            UserInfo user = UserInfo.getInstance();
            Hashtable hashtable = new Hashtable();
            // Only the family id is sent; the result is handled in getFamilyMemberListCallback.
            hashtable.Add("fid", user.getFamilyID());

            FamilyMineWidget.sendNetworkCmd(8004, hashtable);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        void getFamilyMemberListCallback(JsonData data)
        {
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }

            // A reply with no code is only logged; the head controls keep whatever state they had.
            if (data == null || data["code"] == null)
            {
                YZDebug.Log("get family member list error!");
                return;
            }

            // Codes other than kParam and kSuccess only hide the overlay.
            int nResult = ConvertUtil.ToInt32(data["code"]);
            switch (nResult)
            {
                case (int)FamilyError.kParam:
                    {
                        TipsWidget.showTip("参数错误,获取列表失败!");
                        initUIState(false, false);
                    } break;
                case (int)FamilyError.kSuccess:
                    {
                        // With no results, no rows are added, the head controls stay hidden and
                        // the list is not refreshed.
                        if (data["results"] == null)
                        {
                            initUIState(false, false);
                            return;
                        }

                        // A missing level counts as 0, which keeps the red-packet button hidden.
                        int nLevel = 0;
                        if (data["level"] != null)
                        {
                            nLevel = ConvertUtil.ToInt32(data["level"]);
                        }
                        m_nFamilyLevel = nLevel;

                        JsonData jsResults = data["results"];
                        for (int i = 0; i < jsResults.Count; i++)
                        {
                            JsonData jsInfo = jsResults[i];
                            FamilyMemberInfo oInfo = null;
                            parserMemberJson(jsInfo, out oInfo);
                            // Entries that parse to null, or a missing grid or template, are
                            // skipped and never reach memberList.
                            if (grid == null || itemPrefab == null || oInfo == null)
                            {
                                continue;
                            }
                            GameObject goItem = NGUITools.AddChild(grid, itemPrefab);
                            if (goItem != null)
                            {
                                // deleteMember, statusChange and shaikhChange find rows by this
                                // uid name.
                                goItem.name = oInfo.m_strUID;
                                memberList.Add(oInfo);
                                FamilyMemberItem script = goItem.GetComponent<FamilyMemberItem>();
                                if(script!=null)
                                {
                                    script.setItemInfo(oInfo, viewMemberInfo);
                                }
                            }
                        }

                        UserInfo user = UserInfo.getInstance();
                        int nFamilyStatus = user.getFamilyStatus();
                        // Any status above zero counts as head rights; e.g. status 2 with level 0
                        // shows the bar but hides the red-packet button.
                        bool bShaikh = nFamilyStatus > 0;
                        bool bRedPacket = bShaikh && nLevel > 0;
                        initUIState(bShaikh, bRedPacket);

                        refreshList();
                    }
                    break;
            }
        }

        void refreshList()
        {
            // Needs uiGrid, grid, scrollbar and a UIScrollView on the grid's parent; if any is
            // null this throws.
            uiGrid.Reposition();
            uiGrid.repositionNow = true;
            NGUITools.SetDirty(grid);
            grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
            scrollbar.value = 0;
        }

        //查看玩家信息
        void viewMemberInfo(FamilyMemberInfo oInfo)
        {
            if (playerInfoWidget != null)
            {
                // The string uid is parsed into a number for setPlayerInfo; a non-numeric uid
                // throws here.
                long uid = Convert.ToInt32(oInfo.m_strUID);
                playerInfoWidget.setPlayerInfo(false, uid);
                playerInfoWidget.gameObject.SetActive(true);
            }
        }

        //解析列表信息
        void parserMemberJson(JsonData data, out FamilyMemberInfo info)
        {
            // Keys missing from the JSON leave their fields at default values; a null entry yields
            // null, which the caller skips.
            info = new FamilyMemberInfo();
            if (data == null)
            {
                info = null;
                return;
            }

            if (data["uid"] != null)
            {
                info.m_strUID = ConvertUtil.ToString(data["uid"]);
            }
            if (data["sex"] != null)
            {
                info.m_nSex = ConvertUtil.ToInt32(data["sex"]);
            }
            if (data["nickname"] != null)
            {
                info.m_strName = ConvertUtil.ToString(data["nickname"]);
            }
            if (data["img"] != null)
            {
                info.m_strIconUrl = ConvertUtil.ToString(data["img"]);
            }
            if (data["family"] != null)
            {
                // The "family" key fills m_nStatus, the field that statusChange and shaikhChange
                // later rewrite; "online" goes to the separate m_nState.
                info.m_nStatus = ConvertUtil.ToInt32(data["family"]);
            }
            if (data["online"] != null)
            {
                info.m_nState = ConvertUtil.ToInt32(data["online"]);
            }
            if (data["viplevel"] != null)
            {
                info.m_nVipLevel = ConvertUtil.ToInt32(data["viplevel"]);
            }
            if (data["honor"] != null)
            {
                info.m_nHonour = ConvertUtil.ToInt32(data["honor"]);
            }
            if (data["hisor"] != null)
            {
                // The "hisor" key fills the history honour.
                info.m_nHistoryHonour = ConvertUtil.ToInt32(data["hisor"]);
            }
            if (data["prestige"] != null)
            {
                info.m_nPrestige = ConvertUtil.ToInt32(data["prestige"]);
            }
            if (data["lasttime"] != null)
            {
                info.m_strLastTime = ConvertUtil.ToString(data["lasttime"]);
            }
        }

        void manager(GameObject go)
        {
            // The management widget gets the shared memberList and three callbacks that keep rows
            // and list in step with its changes.
            FamilyMemberManagerWidget.showWidget(memberList, deleteMember, statusChange, shaikhChange);
        }

        void redPacket(GameObject go)
        {           
            // sendRedPacket is called with the amount chosen in the red-packet widget.
            FamilyRedPacketWidget.showWidget(sendRedPacket);
        }

        void deleteMember(string strUID)
        {
            // Rows are touched only while the widget is active, since OnDisable has already
            // cleared them; memberList is updated either way.
            if (uiGrid != null && gameObject.activeInHierarchy)
            {
                GameObject goChild = Extends.findGameObject(uiGrid.transform, strUID);
                if (goChild != null)
                {
                    Destroy(goChild);
                }
                refreshList();
            }

            // Removes only the first entry with a matching uid.
            for (int i = 0; i < memberList.Count; i++)
            {
                FamilyMemberInfo oInfo = memberList[i];
                if (oInfo.m_strUID == strUID)
                {
                    memberList.RemoveAt(i);
                    break;
                }
            }
        }

        void statusChange(string strUID, int nStatus)
        {
            // The row and list update by uid; unlike deleteMember, this runs whether or not the
            // widget is active.
            if (uiGrid != null)
            {
                FamilyMemberItem script = Extends.findScript<FamilyMemberItem>(uiGrid.transform, strUID);
                if (script != null)
                {
                    script.updateStatus(nStatus);
                }
                refreshList();
            }

            for (int i = 0; i < memberList.Count; i++)
            {
                FamilyMemberInfo oInfo = memberList[i];
                if (oInfo.m_strUID == strUID)
                {
                    oInfo.m_nStatus = nStatus;
                    break;
                }
            }
        }

        void shaikhChange(string strHeadUID, string strTargetUID)
        {
            // i counts how many of the two uids were updated, so the scan stops once both are
            // found; e.g. the head at index 0 and the target at index 3 end it after j is 3.
            for (int i = 0, j = 0; i < 2 && j < memberList.Count; j++)
            {
                FamilyMemberInfo oInfo = memberList[j];
                if (oInfo.m_strUID == strHeadUID)
                {
                    // The old head becomes an ordinary member and the target becomes head, using
                    // FamilyPosition values in m_nStatus.
                    oInfo.m_nStatus = (int)FamilyPosition.kFamilyPosMember;
                    i++;
                }
                else if (oInfo.m_strUID == strTargetUID)
                {
                    oInfo.m_nStatus = (int)FamilyPosition.kFamilyPosCap;
                    i++;
                }
            }

            UserInfo oUser = UserInfo.getInstance();
            string sUserID = oUser.getUserId().ToString();
            // Looks for FamilyMemberWidget two levels up; a null result is tolerated below.
            FamilyMemberWidget scriptMarkWidget = transform.parent.parent.GetComponent<FamilyMemberWidget>();
            // If the local user gave up the head role, the head bar is hidden; if the user
            // received it, the bar is shown, with the red-packet button when the stored level is
            // above 0.
            if (sUserID == strHeadUID)
            {
                oUser.setFamilyStatus((int)FamilyPosition.kFamilyPosMember);
                initUIState(false, false);
                if(scriptMarkWidget != null)
                {
                    scriptMarkWidget.setApplyState(false);
                }
            }
            else if(strTargetUID == sUserID)
            {
                oUser.setFamilyStatus((int)FamilyPosition.kFamilyPosCap);
                initUIState(true, m_nFamilyLevel > 0);
                if (scriptMarkWidget != null)
                {
                    scriptMarkWidget.setApplyState(false);
                }
            }

            // Then the two rows are updated by uid name; this needs uiGrid to be set.
            FamilyMemberItem script = Extends.findScript<FamilyMemberItem>(uiGrid.transform, strHeadUID);
            if (script != null)
            {
                script.updateStatus((int)FamilyPosition.kFamilyPosMember);
            }
            script = Extends.findScript<FamilyMemberItem>(uiGrid.transform, strTargetUID);
            if (script != null)
            {
                script.updateStatus((int)FamilyPosition.kFamilyPosCap);
            }
            refreshList();
        }

        //发放红包
        void sendRedPacket(long nGold)
        {
            UserInfo oLocalUser = UserInfo.getInstance();
            Hashtable oJsHashtable = new Hashtable();
            oJsHashtable.Add("uid", oLocalUser.getUserId());
            oJsHashtable.Add("fid", oLocalUser.getFamilyID());
            oJsHashtable.Add("gold", nGold);

            // Amounts below 1000 get a confirm message and no request; e.g. 999 stops here and
            // 1000 is sent.
            if (nGold < 1000)
            {
                ConfirmWidget.confirm("族长,您的红包数额小于1000,不够弟兄们分呀!");
                return;
            }

            // The reply is handled in sendRedPacketCallback, which hides the overlay.
            FamilyMineWidget.sendNetworkCmd(8022, oJsHashtable);
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        //发放红包回调
        void sendRedPacketCallback(JsonData data)
        {
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }

            if (data == null || data["code"] == null)
            {
                YZDebug.Log("send red packet error!");
                return;
            }

            // Failures about family, permission, level or membership close the red-packet widget;
            // parameter, gold, minimum and daily-limit failures leave it open.
            int nResult = ConvertUtil.ToInt32(data["code"]);
            switch (nResult)
            {
                case (int)FamilyError.kParam:
                    {
                        TipsWidget.showTip("参数错误,发送红包失败!");
                    }
                    break;
                case (int)FamilyError.kNoFamily:
                    {
                        FamilyRedPacketWidget.hideWidget();
                        TipsWidget.showTip("家族不存在,发送红包失败!");
                    }
                    break;
                case (int)FamilyError.kNoGold:
                    {
                        TipsWidget.showTip("您的金币不足,红包发送失败!");
                    }
                    break;
                case (int)FamilyError.kSuccess:
                    {
                        FamilyRedPacketWidget.hideWidget();
                        TipsWidget.showTip("红包发放成功!");
                        if (data["user"] != null)
                        {
                            // The reply's user data is applied to the shared UserInfo.
                            UserInfo.getInstance().updateUserInfoByJson(data["user"]);
                        }
                    }
                    break;
                case (int)FamilyError.kNoPermission:
                    {
                        FamilyRedPacketWidget.hideWidget();
                        TipsWidget.showTip("您没有发红包的权限!");
                    }
                    break;
                case (int)FamilyError.kNoBelong:
                    {
                        FamilyRedPacketWidget.hideWidget();
                        TipsWidget.showTip("对不起,您还没有家族!");
                    }
                    break;
                case (int)FamilyError.kNotOpen:
                    {
                        FamilyRedPacketWidget.hideWidget();
                        TipsWidget.showTip("对不起,您的家族等级不够,暂未开通红包功能!");
                    }
                    break;
                case (int)FamilyError.kNobody:
                    {
                        FamilyRedPacketWidget.hideWidget();
                        TipsWidget.showTip("您的家族还没有其他成员,红包发送失败!");
                    }
                    break;
                case (int)FamilyError.kLeaderOnly1000:
                    {
                        TipsWidget.showTip("族长的红包数额小于1000,不够弟兄们分呀,发送失败!");
                    }
                    break;
                case (int)FamilyError.KFamilyisForbiddenRed:
                    {
                        TipsWidget.showTip("今日发红包已超过限额!");
                    }
                    break;
            }
        }
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
