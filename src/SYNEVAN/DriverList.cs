/*
 * Loads the user's drivers from the server and lets the user pick one up or put it off. On enable
 * it subscribes to network events, empties the grid and sends request 3011. dataCallback queues
 * the 3011 and 3012 replies, and Update handles them one per frame: a 3011 reply builds driver
 * cards, and a 3012 reply applies a driver change. Cards call setUserDriver to send 3012, and the
 * reply updates the affected cards, DriverInfo, UserInfo and the base-info panel. The loading
 * widget shows while a request is out and is hidden by each handled reply or on disable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using YZSocket;
using System;
using Newtonsoft.Json.Linq;

namespace SYNEVAN
{
    public class DriverList : AbstractNetCallback
    {
        // 司机信息预设
        public GameObject grid;
        public GameObject driverPrefabs;

        public GameObject loadingWidget;
        public GameObject crystalWidget;
        public GameObject baseInfoWidget;

        /// <summary>
        /// Keeps the handlers from being subscribed twice or removed when they were never added.
        /// </summary>
        private bool bInitDelegate = false;
        /// <summary>
        /// dataCallback fills this list and Update drains it, so replies are acted on in Unity's
        /// frame loop rather than inside the network callback.
        /// </summary>
        protected List<Message> messageList = new List<Message>();

        #region Unity

        // Use this for initialization
        private void Awake()
        {
            if (grid == null || driverPrefabs == null || loadingWidget == null || crystalWidget == null)
            {
                Debug.LogError("there are some object not to set");
            }
        }

        // Use this for initialization
        private void Start()
        {

        }

        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                initNetWork();
                sclient.CallBack_Get_Driver_Data_Event += dataCallback;
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnectCallback;
                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                sclient.CallBack_Get_Driver_Data_Event -= dataCallback;
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnectCallback;
                bInitDelegate = false;
            }
        }

        /// <summary>
        /// Handlers are attached before the 3011 request is sent, and the grid is emptied first so
        /// the reply rebuilds the list from scratch.
        /// </summary>
        private void OnEnable()
        {
            addDelegate();
            clearList();
            getDriverData();
        }

        /// <summary>
        /// Once unsubscribed, replies that arrive while the panel is disabled are not queued.
        /// </summary>
        private void OnDisable()
        {
            hideLoadingWidget();
            removeDelegate();
        }

        private void getDriverData()
        {
            Hashtable data = new Hashtable();
            sclient.send(3011, data);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Handles at most one queued message per frame, oldest first.
            if (messageList.Count > 0)
            {
                Message msg = messageList[0];
                handleUIMessage(msg);
                messageList.Remove(msg);
            }
        }

        private void handleUIMessage(Message msg)
        {
            switch (msg.cid)
            {
                case 3011:
                    {
                        getDriverDataCallback(msg.getJData());
                        hideLoadingWidget();
                    }
                    break;
                case 3012:
                    {
                        setDriverDataCallback(msg.getJData());
                        hideLoadingWidget();
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion


        private void getDriverDataCallback(JObject data)
        {
            JToken value = null;

            // A null reply, or one without "code", only hides the loading widget; the list view is
            // left as it was.
            if (data == null || !data.TryGetValue("code", out value))
            {
                hideLoadingWidget();
                return;
            }

            int code = Convert.ToInt16(value.ToString());

            // Code 1 means success; any other code hides the list view through the ListViewMgr on
            // the grid's parent.
            if (code == 1)
            {
                if (data.TryGetValue("results", out value))
                {
                    addDriverByJson(value.ToString());
                }
            }
            else
            {    // 失败
                if (grid != null)
                {
                    grid.transform.parent.GetComponent<ListViewMgr>().showListView(false);
                }
            }

            hideLoadingWidget();
        }

        private void setDriverDataCallback(JObject data)
        {
            JToken value = null;

            if (data == null || !data.TryGetValue("code", out value))
            {
                return;
            }

            DriverInfo di = DriverInfo.getInstance();
            int nCode = Convert.ToInt16(value.ToString());

            // Example: the current card shows driver 5 and the user picks 8, so the reply carries
            // drivid 8. Card 5 reverts to pick-up, card 8 shows put-off and becomes DriverInfo's
            // current driver, and UserInfo stores 8. After a put-off the reply carries 0, so the
            // operated card shows pick-up and no card is current.
            if (nCode == 1)
            {
                if (!data.TryGetValue("drivid", out value))
                {
                    return;
                }

                int nDriverID = Convert.ToInt16(value.ToString());

                GameObject currentDriver = di.getCurrentDriver();

                if (currentDriver != null)
                {
                    currentDriver.GetComponent<DriverInfoMgr>().setDriverState(false);
                }

                GameObject operateDriver = di.getOperateDriver();

                if (operateDriver != null)
                {
                    operateDriver.GetComponent<DriverInfoMgr>().setDriverState((nDriverID > 0));
                }

                // A null current driver records that no driver is in use.
                di.setCurrentDriver((nDriverID > 0) ? operateDriver : null);

                UserInfo.getInstance().setCurrentDriver(nDriverID);

                if (baseInfoWidget != null)
                {
                    baseInfoWidget.GetComponent<BaseInfoMgr>().setDriver(nDriverID);
                }
            }
        }

        private void clearList()
        {
            if (grid != null)
            {
                UIGrid uiGrid = grid.GetComponent<UIGrid>();

                BetterList<Transform> childList = uiGrid.GetChildList();

                for (int i = 0; i < childList.size; i++)
                {
                    // DestroyObject only takes effect at the end of the frame, so the old cards
                    // would still be children until then; DetachChildren removes them from the
                    // grid at once.
                    GameObject.DestroyObject(childList[i].gameObject);
                }

                grid.gameObject.transform.DetachChildren();
            }

            Transform parent = grid.transform.parent;

            if (parent != null)
            {
                // Resets the grid's parent to its local origin, so a rebuilt list starts from its
                // initial position.
                parent.localPosition = new Vector3(0, 0, 0);
            }
        }

        private void addDriverByJson(string strJson)
        {
            JToken value = null;

            JArray jArray = JArray.Parse(strJson);

            for (int i = 0; i < jArray.Count; ++i)
            {
                JObject jData = JObject.Parse(jArray[i].ToString());

                if (jData != null)
                {
                    // The values -1 and 0 mark missing fields, so an entry without "endday" or
                    // "id" gets no card.
                    int nEndDay = -1;
                    int nDriveID = 0;

                    if (jData.TryGetValue("endday", out value))
                    {
                        nEndDay = Convert.ToInt16(value.ToString());
                    }

                    if (jData.TryGetValue("id", out value))
                    {
                        nDriveID = Convert.ToInt16(value);
                    }

                    if (grid != null && driverPrefabs != null && nEndDay != -1 && nDriveID != 0)
                    {
                        GameObject driverPrefabsObj = NGUITools.AddChild(grid, driverPrefabs);

                        if (driverPrefabsObj != null)
                        {
                            driverPrefabsObj.GetComponent<DriverInfoMgr>().setDriverInfo(nDriveID, nEndDay);
                        }
                    }
                }
            }

            grid.GetComponent<UIGrid>().Reposition();

            // The list view is shown whenever the server returned at least one entry and hidden
            // for an empty array.
            bool bActivity = (jArray.Count == 0);

            grid.transform.parent.GetComponent<ListViewMgr>().showListView(!bActivity);
        }

        private void hideLoadingWidget()
        {
            if (loadingWidget != null)
            {
                loadingWidget.SetActive(false);
            }
        }

        public override void netError()
        {

        }

        public void connectCallback(bool success, Erro_Socket error, string exception)
        {

        }

        public void disconnectCallback(bool success, Erro_Socket error, string exception)
        {

        }

        /// <summary>
        /// Only 3011 and 3012 are queued; every other message ID is ignored here.
        /// </summary>
        public void dataCallback(Message msg)
        {
            switch (msg.cid)
            {
                case 3011:
                    {
                        messageList.Add(msg);
                    }
                    break;
                case 3012:
                    {
                        messageList.Add(msg);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Driver cards call this: a positive ID picks that driver up, and 0 puts the current
        /// driver off. The loading widget stays up until the 3012 reply is handled or the panel is
        /// disabled.
        /// </summary>
        public void setUserDriver(int nDriverID)
        {
            Hashtable data = new Hashtable();
            data.Add("drivid", nDriverID);
            sclient.send(3012, data);

            if (loadingWidget != null)
            {
                loadingWidget.SetActive(true);
            }
        }

        /// <summary>
        /// Only shows crystalWidget; nothing is sent to the server.
        /// </summary>
        public void takePartInCrystalGame()
        {
            if (crystalWidget != null)
            {
                crystalWidget.SetActive(true);
            }
        }
    }
}
