/*
 * Requests the current user's bag from the server and shows the gift and prop counts it reports.
 * OnEnable subscribes the reply handler and sends an SC_BAG request carrying the user id.
 * dataCallback passes the reply to getAssetsInfoCallback, which loads each gift and prop entry
 * into the AssetsInfo singleton and then calls waitForUpdateAll. Update polls that singleton every
 * frame and, when it reports a pending update, writes the counts into the "num" labels under
 * giftGrid and propsGrid. The network reply and the label refresh meet only through AssetsInfo's
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using YZSocket;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SYNEVAN
{
    public class AssetsInfoMgr : YZSocket.AbstractNetCallback
    {
        /// <summary>
        /// Static, so every instance shares it: only an instance that finds it false subscribes,
        /// and the first instance to be disabled clears it.
        /// </summary>
        private static bool bInitDelegate = false;
        public GameObject giftGrid;
        public GameObject propsGrid;

        /// <summary>
        /// Child names under giftGrid; the array position plus one is the id passed to getGiftNum,
        /// so gift_car at index 4 reads id 5.
        /// </summary>
        private string[] giftName = new string[] {"gift_flower","gift_flowers","gift_egg","gift_eggs","gift_car","gift_ship","gift_copter","gift_plane"};//8 个
        /// <summary>
        /// Child names under propsGrid, mapped the same way: prop_speaker at index 2 reads
        /// getpropNum(3).
        /// </summary>
        private string[] propsName = new string[] {"prop_kicked","prop_change_card","prop_speaker","prop_5times","prop_10times","prop_forbid"};
        protected List<YZSocket.Message> messageList = new List<YZSocket.Message>();
        void Awake()
        {
        }

        void Start()
        {
        }

        void OnEnable()
        {
            // Handlers are attached before the request is sent, because the SC_BAG reply arrives
            // through CallBack_Assets_Event.
            addDelegate();

            getAssetsInfo();
        }

        void OnDisable()
        {
            removeDelegate();
        }

        private void addDelegate()
        {
            if (!bInitDelegate)
            {
                initNetWork();
                sclient.CallBack_Assets_Event += dataCallback;
                Constant.callBack_Connect += connectCallback;
                Constant.callBack_Disconnect += disconnetCallback;

                bInitDelegate = true;
            }
        }

        private void removeDelegate()
        {
            if (bInitDelegate)
            {
                sclient.CallBack_Assets_Event -= dataCallback;
                Constant.callBack_Connect -= connectCallback;
                Constant.callBack_Disconnect -= disconnetCallback;
                bInitDelegate = false;
            }
        }
        /// <summary>
        /// 获取用户的道具信息然后刷新索引
        /// </summary>
        private void getAssetsInfo()
        {
            Hashtable table = new Hashtable();
            table.Add("uid",UserInfo.getInstance().getUserId());
            sclient.send((int)REQ_COMMANDS.SC_BAG,table);
        }

        void Update()
        {
            AssetsInfo assetsInfo = AssetsInfo.getInstance();
            // Labels change only while AssetsInfo reports a pending update, and
            // finishUpdateInSenceOne runs right after, so each pending update triggers one
            // refresh.
            if(assetsInfo.isNeedUpdateInSenceOne())
            {
                updateAssetInfo();
                assetsInfo.finishUpdateInSenceOne();  
            }
        }

        private void updateAssetInfo ()
        {
            initPropsInfo();

            initGiftInfo();

        }

        private void initPropsInfo()
        {
            // Without a props grid the props are skipped, but initGiftInfo still runs.
            if(propsGrid == null)
                return;

            AssetsInfo assetsInfo = AssetsInfo.getInstance();
            for(int nIndex = 0; nIndex < propsName.Length; nIndex ++)
            {
                Transform propTf = propsGrid.transform.FindChild(propsName[nIndex]);
                // A missing prop child is skipped; a child that is found must contain a "num"
                // child, since only a missing UILabel on it is tolerated.
                if(propTf != null)
                {
                    UILabel lbl = propTf.FindChild("num").GetComponent<UILabel>();
                    if(lbl != null)
                    {
                        lbl.text = assetsInfo.getpropNum(nIndex + 1).ToString();
                    }
                }
            }
        }

        private void initGiftInfo()
        {
            if(giftGrid == null)
                return;
            AssetsInfo assetsInfo = AssetsInfo.getInstance();
            for(int nIndex = 0; nIndex < giftName.Length; nIndex ++)
            {
                Transform giftTf = giftGrid.transform.FindChild(giftName[nIndex]);
                if(giftTf != null)
                {
                    UILabel lbl = giftTf.FindChild("num").GetComponent<UILabel>();
                    if(lbl != null)
                    {
                        lbl.text = assetsInfo.getGiftNum(nIndex + 1).ToString();
                    }
                }
            }
        }

        public override void netError()
        {
        }

        public void connectCallback(bool success, Erro_Socket error, string exception)
        {
        }

        public void disconnetCallback(bool success, Erro_Socket error, string exception)
        {
        }

        public void dataCallback(YZSocket.Message msg)
        {
            int nCommand = msg.cid;
            // Only SC_BAG replies are handled; every other command id is ignored.
            switch (nCommand)
            {
                case (int)REQ_COMMANDS.SC_BAG:
                    {
                        getAssetsInfoCallback(msg.getJData());
                    }
                    break;
                default:
                    break;
            }
        }

        private void getAssetsInfoCallback(JObject data)
        {
            JToken jtoken = null;

            // Returns without touching AssetsInfo when the payload is null, lacks "code", or has a
            // code other than 1; int.Parse throws if code is not an integer.
            if (data == null || !data.TryGetValue("code",out jtoken))
            {
                return;
            }

            int nCode = int.Parse(jtoken.ToString());
            if (nCode != 1)
                return;
            AssetsInfo assetsInfo = AssetsInfo.getInstance();
            //资产信息
            if(data.TryGetValue("gifts", out jtoken))
            {
                // Each element is parsed again from its text into a JObject before it reaches
                // AssetsInfo; an element that is not an object makes JObject.Parse throw.
                JArray assets_info = JArray.Parse(jtoken.ToString());
                for(int nIndex = 0; nIndex < assets_info.Count; nIndex ++)
                {
                    JObject assets = JObject.Parse(assets_info[nIndex].ToString());
                    assetsInfo.addGiftInfoByJsonData(assets);
                }
            }
            //道具信息
            if(data.TryGetValue("props", out jtoken))
            {
                JArray props_info = JArray.Parse(jtoken.ToString());
                for(int nIndex = 0; nIndex < props_info.Count; nIndex ++)
                {
                    JObject props = JObject.Parse(props_info[nIndex].ToString());
                    assetsInfo.addPropsInfoByJsonData(props);
                }
            }
            // Runs after both lists are loaded, even when neither key was present.
            assetsInfo.waitForUpdateAll();
        }

    }
}
