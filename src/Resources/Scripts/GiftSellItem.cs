/*
 * Handles one sell row for a gift. Plus and minus buttons and a text field choose a count from 0
 * to m_nMaxNum, and the label shows what that count sells for. setGiftSellItem fills the row and
 * resets the count. Every change to the count goes through updateItemState, which enables the
 * buttons and reprices. The sell button passes the gift id and count to the supplied delegate.
 */
using System;
using UnityEngine;

namespace SYNEVAN
{
    public class GiftSellItem : MonoBehaviour
    {
        /// <summary>
        /// +
        /// </summary>
        private UIButton btnAdd;
        /// <summary>
        /// -
        /// </summary>
        private UIButton btnMinus;
        /// <summary>
        /// 出售
        /// </summary>
        private UIButton btnSell;
        /// <summary>
        /// 输入框
        /// </summary>
        private UIInput inputNum;
        /// <summary>
        /// 价格
        /// </summary>
        private UILabel labPrice;
        /// <summary>
        /// 物品图标
        /// </summary>
        private UISprite spriteGift;
        /// <summary>
        /// 物品ID
        /// </summary>
        private int m_nGiftID;
        /// <summary>
        /// 数量上限
        /// </summary>
        private int m_nMaxNum;
        /// <summary>
        /// 当前数量
        /// </summary>
        private int m_nGiftNum = 0;
        /// <summary>
        /// 回调函数
        /// </summary>
        private sellOffGiftDelegate callback = null;

        /// <summary>
        /// 是否第一次加载
        /// </summary>
        private bool bInitControl = false;

        /// <summary>
        /// 是否开始输入
        /// </summary>
        private bool bStartInput = false;

        /// <summary>
        /// 出售的物品比例
        /// </summary>
        private int m_nPrecent = 800;

        /// <summary>
        /// 出售物品的价格
        /// </summary>
        private long m_nprice = 60000;

        /// <summary>
        /// Activating the object first runs OnEnable, and with it the one-time control lookups,
        /// before inputNum and the buttons are used (when the parents are active).
        /// </summary>
        public void setGiftSellItem(int nGiftID, int nMaxNum, long nPrice, int nDetaPrecent, sellOffGiftDelegate sellCallback)
        {
            gameObject.SetActive(true);
            m_nGiftID = nGiftID;
            m_nMaxNum = nMaxNum;
            m_nprice = nPrice;
            m_nGiftNum = 0;
            // The rate is in per mille, with 800 as the base. Example: a delta of 50 gives 850,
            // which is 85% of the unit price.
            m_nPrecent = 800 + nDetaPrecent;
            callback = sellCallback;
            inputNum.value = "0";
            if (spriteGift != null)
            {
                spriteGift.spriteName = string.Format("gift{0}", m_nGiftID);
            }
            updateItemState();
        }

        private void OnEnable()
        {
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void initControl()
        {
            btnAdd = transform.findComponent<UIButton>("num_add");
            btnMinus = transform.findComponent<UIButton>("num_minus");
            btnSell = transform.findComponent<UIButton>("sell");
            inputNum = transform.findComponent<UIInput>("num");
            labPrice = transform.findComponent<UILabel>("prices");
            spriteGift = transform.findComponent<UISprite>("icon");

            addButtonListener();
        }

        /// <summary>
        /// There is no bound check here. updateItemState disables plus at m_nMaxNum and minus at 0,
        /// which keeps clicks within range.
        /// </summary>
        public void numAdd()
        {
            m_nGiftNum++;
            inputNum.value = m_nGiftNum.ToString();
            updateItemState();
        }

        public void numMinus()
        {
            m_nGiftNum--;
            inputNum.value = m_nGiftNum.ToString();
            updateItemState();
        }

        /// <summary>
        ///	添加回调的监听事件
        /// </summary>
        private void addButtonListener()
        {
            EventDelegate btnAddClick = new EventDelegate(this, "numAdd");
            btnAdd.onClick.Add(btnAddClick);
            EventDelegate btnMinusClick = new EventDelegate(this, "numMinus");
            btnMinus.onClick.Add(btnMinusClick);
            EventDelegate btnSellClick = new EventDelegate(this, "selloff");
            btnSell.onClick.Add(btnSellClick);
        }

        /// <summary>
        /// Validates typed input once the field loses focus. The flag is set while the field is
        /// selected; on the first frame it is not, the value is checked and the row refreshed.
        /// </summary>
        private void Update()
        {
            if (UICamera.selectedObject == inputNum.gameObject)
            {
                bStartInput = true;
            }
            else if (bStartInput)
            {
                bStartInput = false;
                verifyNum();
                updateItemState();
            }
        }

        /// <summary>
        /// Turns the field into a count within 0..m_nMaxNum and writes back any corrected value. A
        /// conversion that throws leaves num at -1, which is treated as invalid and becomes 0.
        /// Example: with a cap of 5, "9" becomes 5 and "-2" becomes 0.
        /// </summary>
        private void verifyNum()
        {
            string str_num = inputNum.value;

            if (string.IsNullOrEmpty(str_num))
            {
                inputNum.value = "0";
            }

            int num = -1;
            try
            {
                num = ConvertUtil.ToInt32(str_num);
            }
            catch (Exception exception)
            {
                YZDebug.Log(exception.ToString());
            }
            // 无效的值
            if (num < 0)
            {
                inputNum.value = "0";
                num = 0;
            }

            if (num > m_nMaxNum)
            {
                inputNum.value = m_nMaxNum.ToString();
                num = m_nMaxNum;
            }

            m_nGiftNum = num;

        }

        /// <summary>
        /// 根据当前的状态更新物品框状态
        /// </summary>
        private void updateItemState()
        {
            btnAdd.isEnabled = m_nGiftNum < m_nMaxNum;
            btnMinus.isEnabled = m_nGiftNum > 0;
            btnSell.isEnabled = m_nGiftNum > 0;
            // Price is count × unit price × per-mille rate / 1000, computed in long with integer
            // division. Example: 3 gifts at 60000 with rate 800 give 3 × 60000 × 800 / 1000 =
            // 144000.
            labPrice.text = string.Format("{0}", ((m_nGiftNum * m_nprice * m_nPrecent) / 1000).ToGold());
        }

        /// <summary>
        /// 出售
        /// </summary>
        private void selloff()
        {
            // Nothing happens if no delegate was supplied.
            if (callback != null)
            {
                callback(m_nGiftID, m_nGiftNum);
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void resetItem()
        {
            // Reloads the cap from AssetsInfo's current count for this gift and clears the chosen
            // count.
            m_nMaxNum = AssetsInfo.getInstance().getGiftNum(m_nGiftID);
            m_nGiftNum = 0;
            inputNum.value = "0";
            updateItemState();
        }
        
    }
}
