/*
 * One row of a drop-down list that keeps its own selected state and reports clicks to its owner.
 * setItemContent must run before anything else: it finds the label and marker on first use, names
 * the object with the row's index string, paints the selected or normal look, and installs the
 * click handler. The owner reads the index back from the object name and clears the old row
 * through cancelSelect.
 */
using UnityEngine;

namespace SYNEVAN
{
    /**
	 * UI下拉列表的单项控件
	 * */
    public class UIComboxItem : MonoBehaviour
    {
        UILabel labContent = null;  //每一项的名字

        GameObject spriteSelect = null;    //选中的标记
        private bool bInitControl = false;
        /// <summary>
        /// Tracks whether this row is currently selected. The click handler reads it to decide
        /// whether a click is a change.
        /// </summary>
        private bool m_bSelect = false;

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
            labContent = Extends.findComponent<UILabel>(transform, "content");
            spriteSelect = Extends.findGameObject(transform, "select");
        }

        public void setItemContent(string strIndex, string strContent, bool bSelect, ItemSelect selectCallback)
        {
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }

            if (!string.IsNullOrEmpty(strIndex))
            {
                // The name becomes the index that getItemIndex returns. If strIndex is empty, the
                // object keeps whatever name it already had.
                gameObject.name = strIndex;
            }

            if (labContent != null)
            {
                labContent.text = strContent;

                UIWidget widget = labContent.GetComponent<UIWidget>();
                if (bSelect)
                {
                    // Selected rows use a dark brown text colour and unselected rows use white;
                    // select and cancelSelect apply the same pair.
                    widget.color = new Color(0.31f, 0.14f, 0.02f);
                }
                else
                {
                    widget.color = new Color(1, 1, 1);
                }
            }

            if (spriteSelect != null)
            {
                spriteSelect.SetActive(bSelect);
            }

            // Assigning onClick replaces any earlier handler, so calling this method again on the
            // same row does not stack callbacks.
            UIEventListener.Get(gameObject).onClick = delegate(GameObject go)
            {
                bool bChange = false;
                // Clicking a row that is already selected reports bChange as false and leaves the
                // visual state alone. The owner uses that false value to simply close the list.
                if (!m_bSelect)
                {
                    bChange = true;
                    select();
                }

                if (selectCallback != null)
                {
                    UIComboxItem item = GetComponent<UIComboxItem>();
                    selectCallback(item, bChange);

                }
            };

            // This is set after the handler is built, but the handler reads it only when clicked,
            // so it always sees the value current at that moment.
            m_bSelect = bSelect;

            gameObject.SetActive(true);
        }

        /**
		 * 获取内容
		 * */
        public string getItemContent()
        {
            string strContent = string.Empty;
            if (labContent != null)
            {
                strContent = labContent.text;
            }

            return strContent;
        }

        /**
		 * 获取Item的Index
		 * */
        public string getItemIndex()
        {
            return gameObject.name;
        }

        /**
		 * 取消选中状态
		 * */
        public void cancelSelect()
        {
            if (labContent != null)
            {
                UIWidget widget = labContent.GetComponent<UIWidget>();
                widget.color = new Color(1, 1, 1);
            }

            if (spriteSelect != null)
            {
                spriteSelect.SetActive(false);
            }

            m_bSelect = false;
        }

        /**
		 * 选中
		 * */
        private void select()
        {
            if (labContent != null)
            {
                UIWidget widget = labContent.GetComponent<UIWidget>();
                widget.color = new Color(0.31f, 0.14f, 0.02f);
            }
            if (spriteSelect != null)
            {
                spriteSelect.SetActive(true);
            }

            m_bSelect = true;
        }
    }
}
