/*
 * Shows the pending requests to join the family as a scrollable NGUI list. The list is rebuilt
 * from the local family_apply SQLite table each time the object is enabled, and new requests are
 * appended live when a kFamilyApply push arrives. OnEnable wires the controls once, subscribes the
 * push handler and the 8009 reply handler, and then clears and rebuilds the rows; OnDisable undoes
 * all of this and hides the loading overlay. A row's accept/reject sends command 8009 and shows
 * the overlay until handleApplyCallback receives the reply. On success, or when the request has
 * expired, the reply's id removes both the local record and the row, whose GameObject name holds
 * that id.
 */
using System;
using System.Collections;
using UnityEngine;
using YZDedug;
using YZSocket;
using LitJson;
using Mono.Data.Sqlite;

namespace SYNEVAN
{
    /// <summary>
    /// 加入家族申请类
    /// </summary>
    public class MemberApplyWidget : MonoBehaviour
    {
        /// <summary>
        /// Parent of the row objects; each row is named after its request id so deleteApply can
        /// find it by name.
        /// </summary>
        private GameObject grid;             //列表
        private UIGrid uiGrid;
        /// <summary>
        /// Template row that NGUITools.AddChild clones for every request.
        /// </summary>
        private GameObject itemPrefab;       //列表的item
        private UIScrollBar scrollbar;
        private GameObject noDataTips;       //没有加入信息的提示
        private GameObject btnGoto;          //前往按钮
        /// <summary>
        /// Guards initControl so the lookups and the button handler are set up only on the first
        /// OnEnable.
        /// </summary>
        private bool bInitControl = false;

        public GameObject loadingWidget;                              //加载界面
        public PlayerInfoWidget playerInfoWidget;                     //玩家信息界面

        //初始化控件
        void initControl()
        {
            // Paths are relative to this widget; a missing object leaves its field null, and most
            // later code checks for null before use.
            grid = Extends.findGameObject(transform, "Scroll View/Grid");
            itemPrefab = Extends.findGameObject(transform, "Scroll View/item");
            scrollbar = Extends.findComponent<UIScrollBar>(transform, "scrollbar");
            uiGrid = Extends.findComponent<UIGrid>(transform, "Scroll View/Grid");
            noDataTips = Extends.findGameObject(transform, "Scroll View/no_data_tips");
            btnGoto = Extends.findGameObject(transform, "Scroll View/no_data_tips/btnGoto");

            if (btnGoto != null)
            {
                // The go-to button sits inside the empty-list hint, so it is only reachable when
                // there are no requests.
                UIEventListener.Get(btnGoto).onClick = (GameObject go) =>
                {
                    FamilyMineWidget.switchFamilyArea();
                };
            }
        }

        void OnEnable()
        {
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }

            // addFamilyApply doubles as the push handler, so requests pushed while the list is
            // open become rows too; OnDisable removes the same delegate.
            PushListener.addPushEventDelegate<AddFamilyApplyDelegate>(PushEvent.kFamilyApply, addFamilyApply);
            addNetworkDelegate();
            // Clearing before initList keeps a new query from stacking rows on top of any left
            // from an earlier opening.
            clearList();
            initList();
        }

        void OnDisable()
        {
            // Mirrors OnEnable so a hidden widget no longer reacts to 8009 replies or pushes.
            removeNetworkDelegate();
            PushListener.removePushEventDelegate<AddFamilyApplyDelegate>(PushEvent.kFamilyApply, addFamilyApply);
            clearList();

            // Covers the case where the widget closes while a request is still waiting for its
            // reply.
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }
        //添加网络连持续监听
        void addNetworkDelegate()
        {
            // Registers the reply handler for command 8009, the same command handleAppply sends.
            FamilyMineWidget.addNetworkDelegate(8009, handleApplyCallback);
        }

        //移除网络连持续监听
        void removeNetworkDelegate()
        {
            FamilyMineWidget.removeNetworkDelegate(8009, handleApplyCallback);
        }

        #region 列表
        //清空列表
        void clearList()
        {
            if (grid != null)
            {
                // The count is read once before the loop; Destroy is deferred to the end of the
                // frame, so every child can still be indexed while iterating.
                for (int i = 0, c = grid.transform.childCount; i < c; i++)
                {
                    Transform tfChild = grid.transform.GetChild(i);
                    Destroy(tfChild.gameObject);
                }
                // Detaching empties the grid right away instead of after the deferred destroy, so
                // rows added straight after start from an empty grid and childCount reads zero.
                grid.transform.DetachChildren();
            }
        }

        void refreshList()
        {
            if (uiGrid != null)
            {
                // Lays the rows out now; repositionNow also asks the grid to lay them out again on
                // its next update.
                uiGrid.Reposition();
                uiGrid.repositionNow = true;
            }
            if (grid != null)
            {
                // The grid's parent is the Scroll View object; its UIScrollView recomputes the
                // scrollbar after the row count changes.
                grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
            }            
            if (scrollbar != null)
            {
                // Puts the scrollbar back to its start position after every rebuild or removal.
                scrollbar.value = 0;
            }
        }
        #endregion

        #region 家族申请相关
        //初始化家族列表
        void initList()
        {
            // Columns are read by index below: 0 id, 1 uid, 2 name, 3 icon, 4 sex, 5 level, 6
            // time; level and time are bracketed as identifiers.
            string strSQL = string.Format("select id,uid,name,icon,sex,[level],[time] from family_apply");
            YZAccessDB.QueryConfig(strSQL, (SqliteDataReader sdr) =>
            {
                int count = 0;
                // A null reader is treated like an empty table, so the no-data hint is shown.
                while(sdr != null && sdr.Read())
                {
                    // Each row has its own try, so a bad row is logged and skipped; e.g. 3 rows
                    // with an unreadable time in the second give count 2.
                    try
                    {
                        FamilyApplyInfo oInfo = new FamilyApplyInfo();
                        oInfo.m_nID = sdr.GetInt64(0);
                        oInfo.m_strUID = sdr.GetString(1);
                        oInfo.m_strName = sdr.GetString(2);
                        oInfo.m_strIcon = sdr.GetString(3);
                        oInfo.m_nSex = sdr.GetInt32(4);
                        oInfo.m_nVipLevel = sdr.GetInt32(5);
                        oInfo.m_strTime = sdr.GetDateTime(6).ToString();
                        // Passing false defers layout to the single refreshList after the loop
                        // instead of running it once per row.
                        addFamilyApply(oInfo, false);

                        count++;
                    }
                    catch (Exception ex)
                    {
                        YZDebug.Log("query family apply failed!\n" + ex.ToString());
                    }
                }

                // The hint is shown only when no row was added successfully.
                bool bExist = count > 0;
                if (noDataTips != null)
                {
                    noDataTips.SetActive(!bExist);
                }
                refreshList();
            });
        }
        //添加一条申请
        void addFamilyApply(FamilyApplyInfo oInfo, bool brefresh)
        {
            // With no grid or template the request cannot be shown and is dropped without a
            // message.
            if (grid == null || itemPrefab == null)
            {
                return;
            }

            GameObject goItem = NGUITools.AddChild(grid, itemPrefab);
            // The row name carries the request id that deleteApply and handleApplyCallback use to
            // match it.
            goItem.name = oInfo.m_nID.ToString();

            if (goItem == null)
            {
                return;
            }
            FamilyApplyItem script = goItem.GetComponent<FamilyApplyItem>();
            if (script != null)
            {
                // handleAppply is passed as the row's callback; its (state, id) arguments go
                // straight into the 8009 request.
                script.setItemInfo(oInfo, handleAppply);

                // Clicking the row body opens this applicant's player info; the lambda captures
                // this request's info.
                UIEventListener.Get(script.gameObject).onClick = (GameObject go) =>
                {
                    viewMemberInfo(oInfo);
                };
            }

            // Push-added rows pass true, so the layout and the empty hint update immediately.
            if (brefresh)
            {
                refreshList();
                if (noDataTips != null)
                {
                    noDataTips.SetActive(false);
                }
            }
        }
        //响应申请
        void handleAppply(int nState, long nID)
        {
            // The request carries the acting user's id, their family id, the request id and the
            // chosen state; the answer arrives in handleApplyCallback.
            UserInfo oLocalUser = UserInfo.getInstance();

            Hashtable oJsHashtable = new Hashtable();
            oJsHashtable.Add("uid", oLocalUser.getUserId());
            oJsHashtable.Add("fid", oLocalUser.getFamilyID());
            oJsHashtable.Add("id", nID);
            oJsHashtable.Add("state", nState);
            FamilyMineWidget.sendNetworkCmd(8009, oJsHashtable);
            if (loadingWidget != null)
            {
                // The overlay stays up until handleApplyCallback or OnDisable hides it.
                loadingWidget.SetActive(true);
            }
        }
        //响应申请回复
        void handleApplyCallback(JsonData data)
        {
            // Hidden first, so every reply, even a malformed one, clears the overlay.
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }

            // A reply with no code is only logged; the user sees no tip.
            if (data == null || data["code"] == null)
            {
                YZDebug.Log("handle family apply error!");
                return;
            }

            // Codes not listed in the switch show nothing.
            int nResult = ConvertUtil.ToInt32(data["code"]);
            switch (nResult)
            {
                case (int)FamilyError.kSystemError:
                    {
                        TipsWidget.showTip("处理失败,请稍后再试!");
                    }
                    break;
                case (int)FamilyError.kParam:
                    {
                        TipsWidget.showTip("参数错误,处理失败!");
                    }
                    break;
                case (int)FamilyError.kFull:
                    {
                        TipsWidget.showTip("您的家族人数己满,处理失败!");
                    }
                    break;
                // An expired request no longer exists on the server, so the local record and row
                // are removed as on success.
                case (int)FamilyError.kApplyOut:
                    {
                        if (data["id"] != null)
                        {
                            // The reply's id is matched against the table's id column and the row
                            // name.
                            long nID = ConvertUtil.ToInt32(data["id"]);
                            deleteApply(nID);
                        }
                        TipsWidget.showTip("该申请己过期!");
                    }
                    break;
                case (int)FamilyError.kNoPermission:
                    {
                        TipsWidget.showTip("对不起,您没有处理权限!");
                    }
                    break;
                case (int)FamilyError.kNoBelong:
                    {
                        TipsWidget.showTip("对不起,您还没有家族!");
                    }
                    break;
                case (int)FamilyError.kSuccess:
                    {
                        if (data["id"] != null)
                        {
                            long nID = ConvertUtil.ToInt32(data["id"]);
                            deleteApply(nID);
                        }

                        TipsWidget.showTip("处理成功!");

                        UserInfo user = UserInfo.getInstance();
                        // Resets the stored family application status on the shared UserInfo to 0
                        // once a request is handled.
                        user.setFamilyApplicationStatus(0);
                    }
                    break;
            }
        }

        //删除一条申请记录
        void deleteApply(long nID)
        {
            // The delete only matches records whose ownid is the current user.
            long ownID = UserInfo.getInstance().getUserId();
            string strSQL = string.Format("delete from family_apply where id={0} and ownid={1}", nID, ownID);
            // With a null callback the delete result is not read, and nothing is reported whether
            // or not a record matched.
            YZAccessDB.QueryConfig(strSQL, null);

            if (grid == null)
            {
                return;
            }
            // The row is found by the name addFamilyApply gave it; FindChild looks only at direct
            // children of the grid.
            Transform tfChild = grid.transform.FindChild(nID.ToString());
            if (tfChild != null)
            {
                // Destroy takes effect at frame end; once the grid has no children, Update shows
                // the empty hint again.
                Destroy(tfChild.gameObject);
            }
            refreshList();
        }
        //查看玩家信息
        void viewMemberInfo(FamilyApplyInfo oInfo)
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
        #endregion
        #region 生命周期
        // Use this for initialization
        void Start()
        {
                        
        }

        // Update is called once per frame
        void Update()
        {
            // Runs only while the hint is hidden and shows it once the grid is empty, covering
            // rows removed by deleteApply after the list was built.
            if ( noDataTips != null && NGUITools.GetActive(noDataTips) == false)
            {
                if(grid.transform.childCount == 0)
                {
                    noDataTips.SetActive(true);
                }
            }
        }
        #endregion
    }
}
