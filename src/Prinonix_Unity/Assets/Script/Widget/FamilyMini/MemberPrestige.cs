/*
 * Shows a family member ranking list fetched from the server and lets the player open a member's
 * profile from it. Each time the object is enabled, it registers a handler for command 8017 with
 * FamilyMineWidget, clears old rows and sends a request; the handler then builds one row per
 * returned member. Disabling it unregisters the handler and tears the rows down, so the handler
 * only runs while the panel is visible. The grid, prefab and tip references are looked up once and
 * reused by every later enable.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;

namespace SYNEVAN
{
    /*
	 *家族守护，荣耀排行榜成员
	 */
    public class MemberPrestige : MonoBehaviour
    {
        private GameObject grid = null;
        private UIGrid uiGrid = null;
        private GameObject itemPrefab = null;
        private UIScrollBar scrollbar = null;

        /// <summary>
        /// Sent as the "state" field of the 8017 request, so it chooses which ranking the server
        /// returns. It is public so each instance can be set in the inspector.
        /// </summary>
        public int nPrestigeType = 1;
        /// <summary>
        /// Guards initControl so child lookups and the button listener are set up only on the first
        /// OnEnable.
        /// </summary>
        private bool bInitControl = false;

        private GameObject noDataTips = null;
        private GameObject btnGoto = null;

        //////////////////////////////////////////////////////////////////////////
        public GameObject loadingWidget = null;                                 //loading
        /// <summary>
        /// Opened when a member row is clicked; if it is left unset, clicking a row does nothing.
        /// </summary>
        public PlayerInfoWidget playerInfoWidget = null;
        //////////////////////////////////////////////////////////////////////////
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        private void initControl()
        {
            grid = Extends.findGameObject(transform, "Scroll View/Grid");
            itemPrefab = Extends.findGameObject(transform, "Scroll View/item");
            scrollbar = Extends.findComponent<UIScrollBar>(transform, "scrollbar");
            uiGrid = Extends.findComponent<UIGrid>(transform, "Scroll View/Grid");
            noDataTips = Extends.findGameObject(transform, "Scroll View/no_data_tips");
            btnGoto = Extends.findGameObject(transform, "Scroll View/no_data_tips/btnGoto");

            if (btnGoto != null)
            {
                // This listener is attached once, during the first initControl, so it is never
                // stacked.
                UIEventListener.Get(btnGoto).onClick = delegate(GameObject go)
                {
                    FamilyMineWidget.switchTo(0);
                };
            }
        }

        private void OnEnable()
        {
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            // Registering before sending the request ensures the reply cannot arrive before a
            // handler exists.
            this.addNetworkDelegate();
            this.clearList();
            this.getPrestigeList();
        }

        private void OnDisable()
        {
            // Unregistering here keeps a late reply from building rows on a hidden panel.
            this.removeNetworkDelegate();
            this.clearList();
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }

        private void addNetworkDelegate()
        {
            FamilyMineWidget.addNetworkDelegate(8017, getPrestigeListCallback);
        }

        private void removeNetworkDelegate()
        {
            FamilyMineWidget.removeNetworkDelegate(8017, getPrestigeListCallback);
        }

        /**
		 * 清空列表
		 * */
        private void clearList()
        {
            if (grid != null)
            {
                int length = grid.transform.childCount;
                // Destroy only takes effect at the end of the frame, so the children are also
                // detached below. That empties the grid right away, and a reposition in the same
                // frame will not lay out dead rows.
                for (int i = 0; i < length; i++)
                {
                    Transform item = grid.transform.GetChild(i);
                    Destroy(item.gameObject);
                }
                grid.transform.DetachChildren();
            }
        }

        /**
		 * 刷新列表
		 * */
        private void refreshList()
        {
            if (uiGrid != null)
            {
                uiGrid.Reposition();
                // Sets the grid to lay itself out again on its next update as well, in case rows
                // are still being added this frame.
                uiGrid.repositionNow = true;
            }
            if (grid != null)
            {
                grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
            }
            if (scrollbar != null)
            {
                // Sets the scroll bar to 0 so that every freshly loaded list opens from the same
                // end.
                scrollbar.value = 0;
            }
        }

        /**
		 * 获取荣耀排行榜和贡献排行榜
		 * */
        private void getPrestigeList()
        {
            UserInfo userInfo = UserInfo.getInstance();

            Hashtable ht = new Hashtable();
            ht.Add("state", this.nPrestigeType);
            ht.Add("fid", userInfo.getFamilyID());
            FamilyMineWidget.sendNetworkCmd(8017, ht);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        /**
		 * 获取荣耀排行榜和贡献排行榜
		 * */
        private void getPrestigeListCallback(JsonData data)
        {

            // The spinner is hidden before validation so that it also goes away when the reply is
            // malformed.
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }

            if (data == null || data["code"] == null || data["results"] == null)
            {
                YZDebug.Log("get prestige list error!");
                return;
            }

            int nCode = ConvertUtil.ToInt32(data["code"]);
            JsonData memberArray = data["results"];
            int memberCount = 0;

            // The rank comes from the array position, which means the server order is taken as the
            // ranking. Index 0 becomes rank 1, index 1 becomes rank 2, and so on.
            for (int i = 0; i < memberArray.Count; i++)
            {
                JsonData memberInfo = memberArray[i];
                FamilyMemberInfo oInfo = null;

                parserMemberJson(memberInfo, out oInfo);
                if (oInfo != null)
                {
                    oInfo.m_nRankID = i + 1;
                }

                // A missing grid or prefab skips every row. memberCount then stays 0 and the
                // no-data tip is shown, even when the server returned members.
                if (grid == null || itemPrefab == null || oInfo == null)
                {
                    continue;
                }

                GameObject memberItemGo = NGUITools.AddChild(grid, itemPrefab);
                if (memberItemGo == null)
                {
                    continue;
                }

                // The row is named after the member's uid, which makes each row identifiable in
                // the hierarchy.
                memberItemGo.name = oInfo.m_strUID;
                FamilyMemberItem memberItem = memberItemGo.GetComponent<FamilyMemberItem>();
                if (memberItem != null)
                {
                    memberItem.setItemInfo(oInfo, viewMemberInfo);
                }

                memberCount++;
            }

            // The count includes only rows that were actually created, not entries received, so a
            // reply of entries that all fail to parse still shows the tip.
            bool bHasMembers = memberCount > 0 ? true : false;
            if (noDataTips != null)
            {
                noDataTips.SetActive(!bHasMembers);
            }

            refreshList();
        }

        /// <summary>
        /// The object is created before the null check and then replaced by null, so callers must
        /// test for null. Any key missing from the JSON leaves that field at the default value of
        /// FamilyMemberInfo.
        /// </summary>
        private void parserMemberJson(JsonData data, out FamilyMemberInfo info)
        {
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

            if (data["viplevel"] != null)
            {
                info.m_nVipLevel = ConvertUtil.ToInt32(data["viplevel"]);
            }

            if (data["prestige"] != null)
            {
                info.m_nPrestige = ConvertUtil.ToInt32(data["prestige"]);
            }
        }



        private void viewMemberInfo(FamilyMemberInfo oInfo)
        {
            if (playerInfoWidget != null)
            {
                // The uid is held as a string and converted to a long here. The profile widget is
                // configured before it is activated, so it shows this member's data from its first
                // frame.
                long nUid = Convert.ToInt64(oInfo.m_strUID);
                playerInfoWidget.setPlayerInfo(false, nUid);
                playerInfoWidget.gameObject.SetActive(true);
            }
        }
    }
}
