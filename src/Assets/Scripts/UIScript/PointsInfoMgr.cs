/*
 * Shows one points-exchange entry. setPointsInfo stores the control, market, resource and type ids
 * and the price, then rewrites the price label. The getters return those stored values to callers.
 * getItemName picks a display name from a fixed table using the market id.
 */
using System;
using UnityEngine;

namespace SYNEVAN
{
    public class PointsInfoMgr : MonoBehaviour
    {
        private string[] strItemName =
        {
            "踢人卡",
            "换牌卡",
            "喇叭",
            "5倍卡",
            "10倍卡",
            "禁比卡",
            "宝马X5",
            "奥迪R8"
        };
        private int m_nControlID = 1;   // 控制ID
        private int m_nMarketID = 1;    // 兑换列表中的ID
        private Int64 m_nPrice = 1;     // 价格
        private int m_nResID = 1;       // 兑换物ID
        private int m_nType = 1;        // 资源类型
        // 获取物品名称
        public string getItemName()
        {
            // The market id is 1-based: id 1 gives the first of the eight names, and ids outside
            // 1..8 throw.
            return strItemName[m_nMarketID - 1];
        }
        // 设置物品信息
        public void setPointsInfo(int nControlID, int nExchangeID, Int64 nPrice, int nResID, int nType)
        {
            m_nControlID = nControlID;
            m_nMarketID = nExchangeID;
            m_nPrice = nPrice;
            m_nResID = nResID;
            m_nType = nType;
            updateUI();
        }
        // 外部获取信息
        public int getControlID()
        {
            return m_nControlID;
        }
        public int getMarketID()
        {
            return m_nMarketID;
        }
        public Int64 getPrice()
        {
            return m_nPrice;
        }
        public int getResID()
        {
            return m_nResID;
        }
        public int getType()
        {
            return m_nType;
        }
        
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        void updateUI()
        {
            Transform label = transform.FindChild("props_points");
            if (label != null)
            {
                // The price is shown followed by the points unit text.
                label.GetComponent<UILabel>().text = m_nPrice.ToString() + "积分";
            }
        }
    }
}
