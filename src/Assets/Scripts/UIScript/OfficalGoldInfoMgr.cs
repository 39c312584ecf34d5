/*
 * Displays one officially sold gold package as a list row and passes its buy click upward.
 * setGoldInfo stores the row's control ID, crystal price, gold amount and bonus gold, then
 * updateUI fills the child labels, anchors the row and offsets it vertically by control ID.
 * Purchase sends the stored gold amount up the hierarchy.
 */
using System;
using UnityEngine;

namespace SYNEVAN
{
    public class OfficalGoldInfoMgr : MonoBehaviour
    {
        private int m_nControlID = 0;
        private long m_nCrystal = 0;
        private long m_nGold = 0;
        private long m_nPreGold = 0;    // 预赠送金币数

        // 初始化官方金币出售信息
        public void setGoldInfo(int nControlID, long nCrystal, long nGold, long nPreGold)
        {
            m_nControlID = nControlID;
            m_nCrystal = nCrystal;
            m_nGold = nGold;
            m_nPreGold = nPreGold;
            updateUI();
        }
        // 获取控制ID
        public int getControlID()
        {
            return m_nControlID;
        }
        // 获取钻石
        public long getCrystal()
        {
            return m_nCrystal;
        }
        // 获取金币数
        public long getGold()
        {
            return m_nGold;
        }
        // 刷新UI
        private void updateUI()
        {
            // Each label is optional; a missing child is skipped, so the prefab can leave out any
            // of the three values.
            Transform labTransform = transform.FindChild("gold_coins_value");
            if (labTransform != null)
            {
                labTransform.GetComponent<UILabel>().text = m_nGold.addUnit();
            }
            labTransform = transform.FindChild("crystal_value");
            if (labTransform != null)
            {
                labTransform.GetComponent<UILabel>().text = m_nCrystal.ToString() + "个";
            }
            labTransform = transform.FindChild("pre_gold_value");
            if (labTransform != null)
            {
                labTransform.GetComponent<UILabel>().text = String.Format("赠送 {0}金币", m_nPreGold.addUnit());
            }
            // 设置锚定
            UIWidget widget = gameObject.GetComponent<UIWidget>();
            Transform ScrollView = gameObject.transform.parent.parent.parent;
            if (ScrollView != null)
            {
                Transform parent = ScrollView.FindChild("item_bg");
                if (parent != null)
                {
                    widget.SetAnchor(parent);
                    // SetAnchor binds all four edges to item_bg; clearing top and bottom keeps
                    // only horizontal anchoring, so the vertical position set below is not
                    // overridden.
                    widget.bottomAnchor.target = null;
                    widget.topAnchor.target = null;
                }
            }
            // Rows are spaced 135 units apart going down: control ID 2 gives y = -270.
            transform.localPosition = new Vector3(0, -m_nControlID * 135, 0);
        }
	    // Use this for initialization
	    void Start () 
        {
	
	    }
	
	    // Update is called once per frame
	    void Update () 
        {
	
	    }

        #region 购买
        // 购买
        public void Purchase()
        {            
            // SendMessageUpwards reaches purchaseOfficalGold(Int64) on an ancestor such as
            // OfficalGoldList, passing this row's gold amount.
            this.SendMessageUpwards("purchaseOfficalGold", getGold());
        }

        #endregion

    }
}
