/*
 * A drop-down list that shows its choices only when its button is pressed. initList stores the
 * strings, the selected index and a change callback, and it clears the shown text. Each button
 * press then destroys and rebuilds the popup rows from the stored strings. Each row is named with
 * its position, and the shared currSelect and m_nSelect fields track which row is chosen. Picking
 * a different row clears the old highlight, updates the button text, closes the popup and passes
 * the new text to the callback.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SYNEVAN
{
    /**
	 * 一个简单的下拉列表
	 * */
    public class UICombox : MonoBehaviour
    {
        /** 列表中的每一项 */
        private GameObject grid = null;
        private UIGrid uiGrid = null;
        private GameObject itemPrefab = null;
        private UIScrollBar scrollbar = null;

        private GameObject btnCombox = null;
        private GameObject comboxList = null;

        private UILabel labCurrSelect = null;


        private bool bInitControl = false;

        /// <summary>
        /// The row that currently shows as selected, so that the next choice can call cancelSelect
        /// on it.
        /// </summary>
        private UIComboxItem currSelect = null;

        List<string> itemList = new List<string>();

        /** 当前选中的项 */
        int m_nSelect = 0;

        SelectChangeDelegate callback = null;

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
            grid = Extends.findGameObject(transform, "popup_list/Scroll View/Grid");
            uiGrid = Extends.findComponent<UIGrid>(transform, "popup_list/Scroll View/Grid");
            itemPrefab = Extends.findGameObject(transform, "popup_list/Scroll View/item");
            scrollbar = Extends.findComponent<UIScrollBar>(transform, "popup_list/scrollbar");
            btnCombox = Extends.findGameObject(transform, "button");
            comboxList = Extends.findGameObject(transform, "popup_list");

            labCurrSelect = Extends.findComponent<UILabel>(transform, "button/content");

            if (btnCombox != null)
            {
                //按钮点击弹出下拉列表
                UIEventListener.Get(btnCombox).onClick = delegate(GameObject go)
                {
                    if (comboxList != null)
                    {
                        comboxList.SetActive(true);
                    }

                    // The rows are rebuilt on every press, so they always reflect the most recent
                    // initList.
                    initPopupList();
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
            // No rows exist until the button is pressed, even after initList.
            clearList();
        }

        private void OnDisable()
        {
            clearList();
        }

        /**
		 * 刷新列表
		 * */
        private void refreshList()
        {
            if (uiGrid != null)
            {
                uiGrid.Reposition();
                uiGrid.repositionNow = true;
            }
            if (grid != null)
            {
                grid.transform.parent.GetComponent<UIScrollView>().UpdateScrollbars();
            }
            if (scrollbar != null)
            {
                scrollbar.value = 0;
            }
        }

        public void clearList()
        {
            if (grid != null)
            {
                int length = grid.transform.childCount;
                for (int i = 0; i < length; i++)
                {
                    Transform item = grid.transform.GetChild(i);
                    Destroy(item.gameObject);
                }
                grid.transform.DetachChildren();
            }
        }

        public void initList(string[] contentList, int nSelect, SelectChangeDelegate selectChange)
        {
            itemList.Clear();
            for (int i = 0; i < contentList.Length; i++)
            {
                itemList.Add(contentList[i]);
            }

            callback = selectChange;

            m_nSelect = nSelect;
            if (labCurrSelect != null)
            {
                // The button text stays empty until the popup is first opened, because the
                // preselected row is applied only while rows are built.
                labCurrSelect.text = string.Empty;
            }
        }

        private void initPopupList()
        {
            clearList();

            for (int i = 0; i < itemList.Count; i++)
            {
                string strContent = itemList[i];

                // Empty strings are skipped, but i still advances. Row names therefore stay equal
                // to positions in the original array.
                if (string.IsNullOrEmpty(strContent) || grid == null || itemPrefab == null)
                {
                    continue;
                }

                //实例化一个Item
                GameObject itemGo = NGUITools.AddChild(grid, itemPrefab);
                if (itemGo == null)
                {
                    continue;
                }

                itemGo.SetActive(true);

                bool bSelect = false;
                if (i == m_nSelect)
                {
                    bSelect = true;
                }

                UIComboxItem item = itemGo.GetComponent<UIComboxItem>();
                if (item != null)
                {
                    item.setItemContent(i.ToString(), strContent, bSelect, delegate(UIComboxItem uiSelect, bool bChange)
                    {
                        // A click on the row that is already selected only closes the popup.
                        if (!bChange)
                        {
                            if (comboxList != null)
                            {
                                comboxList.SetActive(false);
                            }

                            return;
                        }

                        if (currSelect != null)
                        {
                            currSelect.cancelSelect();
                        }
                        currSelect = uiSelect;

                        if (labCurrSelect != null)
                        {
                            labCurrSelect.text = strContent;
                        }

                        if (comboxList != null)
                        {
                            comboxList.SetActive(false);
                        }

                        // The index is read back from the row name set by setItemContent, for
                        // example "3" becomes 3.
                        m_nSelect = System.Convert.ToInt32(currSelect.name);
                        if (callback != null)
                        {
                            callback(strContent);
                        }
                    });
                }


                // The preselected row sets the button text and fires the callback while the list
                // is being built. The callback therefore runs each time the popup opens, even
                // without a user choice. If m_nSelect is out of range, nothing is preselected.
                if (bSelect)
                {
                    currSelect = item;

                    if (labCurrSelect != null)
                    {
                        labCurrSelect.text = item.getItemContent();
                    }

                    if (callback != null)
                    {
                        callback(labCurrSelect.text);
                    }
                }
            }

            //刷新列表
            refreshList();
        }

        public string getCurrContent()
        {
            string strContent = string.Empty;

            if (labCurrSelect != null)
            {
                strContent = labCurrSelect.text;
            }

            return strContent;
        }

        public int getCurrIndex()
        {
            // Returns 0 when no row has been selected yet, the same value as the first row.
            int nIndex = 0;
            if (currSelect != null)
            {
                nIndex = System.Convert.ToInt32(currSelect.name);
            }

            return nIndex;
        }
    }
}
