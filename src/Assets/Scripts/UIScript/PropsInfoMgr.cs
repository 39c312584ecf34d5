/*
 * Shows one purchasable entry, either a single prop or a gift bag, inside a scrolling list.
 * setPropsInfo stores the ids, type and price, then updateUI fills the icon, name, description and
 * price children, anchors the widget sideways to the list background and places it in its row. The
 * lookups pick a table by m_nType: type 4 uses the prop tables at index m_nResID-1, type 5 uses
 * the gift bag tables at index m_nResID-7, and any other type yields an empty string.
 * purchaseProps hands the chosen prop to the PropsList component three levels up.
 */
using System;
using UnityEngine;

namespace SYNEVAN
{
    public class PropsInfoMgr : MonoBehaviour
    {
        // 道具图标
        string[] strPropsIcon = 
        {
            "props1",
            "props2",
            "props3",
            "props4",
            "props5",
            "props6"
        };
        // 道具名称
        string[] strPropsName = 
        {
            "踢人卡",
            "换牌卡",
            "喇叭",
            "5倍卡",
            "10倍卡",
            "禁比卡"
        };
        /// <summary>
        /// The prop name, icon and description tables line up by index, as do the three gift bag
        /// tables.
        /// </summary>
        string[] strPropsDesc = 
        {
            "将玩家踢出房间",
            "可以换牌1次",
            "可以公开喊话",
            "其他玩家比牌时,需要下注金额的5倍",
            "其他玩家比牌时,需要下注金额的10倍",
            "10轮之内禁止比牌"
        };

        // 礼包名称
        string[] strGiftbagName = 
        {
            "大礼包",
            "豪华礼包",
            "富豪礼包"
        };

        string[] strGiftbagIcon = 
        {
            "prize_package",
            "prize_package",
            "prize_package"            
        };

       string[] strGifbagDesc = 
       {

            "踢人卡*10 换牌卡*5 小喇叭*10 禁比卡*1 翻5倍*5 翻10倍*2",
            "踢人卡*20 换牌卡*15 小喇叭*20 禁比卡*3 翻5倍*15 翻10倍*5",
            "踢人卡*50 换牌卡*30 小喇叭*50 禁比卡*6 翻5倍*30 翻10倍*10",
       };
        /// <summary>
        /// Besides identifying the entry, the control id sets its row position in updateUI.
        /// </summary>
        private int m_nControlID = 0;   // 控制ID
        private int m_nPropsID = 0;     // 道具ID       
        private Int64 m_nPrice = 0;     // 道具价格
        private int m_nResID = 0;       // 资源ID  
        private int m_nType = 0;        // 类型

        
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public int getControlID()
        {
            return m_nControlID;
        }

        public int getPropsID()
        {
            return m_nPropsID;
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

        // 设置道具信息
        public void setPropsInfo(int nControlId, int nPropsID, Int64 nPrice, int nResID, int nType)
        {
            m_nControlID = nControlId;
            m_nPropsID = nPropsID;
            m_nPrice = nPrice;
            m_nResID = nResID;
            m_nType = nType;
            
            updateUI();
        }

        void updateUI()
        {
            Transform label = transform.FindChild("props_icon");
            if (label != null)
            {
                label.GetComponent<UISprite>().spriteName = getPropsIcon();
            }
            label = transform.FindChild("props_name");
            if (label != null)
            {
                // 设置名称
                label.GetComponent<UILabel>().text = getPropsName();
            }
            label = transform.FindChild("props_desc");
            if (label != null)
            {
                // 设置描述
                label.GetComponent<UILabel>().text = getPropsDesc();
            }
            label = transform.FindChild("crystal_value");
            if (label != null)
            {
                label.GetComponent<UILabel>().text = m_nPrice.ToString() + "个";
            }            
            // 设置锚定
            UIWidget widget = gameObject.GetComponent<UIWidget>();
            // Expects the entry to sit three levels below the scroll view object that owns the
            // item_bg child.
            Transform ScrollView = gameObject.transform.parent.parent.parent;
            if (ScrollView != null)
            {
                Transform parent = ScrollView.FindChild("item_bg");
                if (parent != null)
                {                    
                    // SetAnchor ties all four edges to item_bg; the top and bottom targets are
                    // then cleared, so only the horizontal sides follow the background.
                    widget.SetAnchor(parent);
                    widget.bottomAnchor.target = null; ;
                    widget.topAnchor.target = null;
                }
            }
            // Rows are 135 units apart: control id 3 puts the entry at y = -405.
            transform.localPosition = new Vector3(0, -m_nControlID * 135, 0);
        }

        public string getPropsIcon()
        {
            string strRetPropsIcon = string.Empty;
            if(m_nType == 4)
            {
                // Example: type 4 with resource id 2 reads index 1, "props2".
                strRetPropsIcon = strPropsIcon[m_nResID - 1];
            }
            else if(m_nType == 5)
            {
                 // Gift bag resource ids start at 7: resource id 8 reads index 1.
                 strRetPropsIcon = strGiftbagIcon[m_nResID-7];
            }
            return strRetPropsIcon;
        }

        public string getPropsName()
        {
            string strRetPropsName = string.Empty;
            if (m_nType == 4)
            {
                strRetPropsName = strPropsName[m_nResID - 1];
            }
            else if (m_nType == 5)
            {
                strRetPropsName = strGiftbagName[m_nResID - 7];
            }
            return strRetPropsName;
        }
        public string getPropsDesc()
        {
            string strRetPropsDesc = string.Empty;

            if (m_nType == 4)
            {
                strRetPropsDesc = strPropsDesc[m_nResID - 1];
            }
            else if (m_nType == 5)
            {
                strRetPropsDesc = strGifbagDesc[m_nResID - 7];
            }
            return strRetPropsDesc;
        }

        // 购买道具
        public void purchaseProps()
        {
            // The same three-level walk as in updateUI finds the list object holding PropsList.
            Transform parent = transform.parent.parent.parent;
            if (parent != null)
            {
                // Passes the prop id, price and current icon name so the list can confirm the
                // purchase.
                parent.GetComponent<PropsList>().confirmPurchaseProps(getPropsID(), getPrice(), getPropsIcon());
            }
        }
    }
}
