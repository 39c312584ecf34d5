/*
 * Implements a drop-down picker. A button toggles a popup that holds a scrollable grid of item
 * objects, and the chosen item's text plus a unit suffix is shown on a label. Awake empties the
 * grid, fills it from a numeric range or from valueString, and repositions it; Start then hooks
 * the button to popList. itemSelectChange updates the label, tracks the current item and notifies
 * eventListener through comboxValueChange. setValue selects an item by its object name, and
 * getValue reads the label back without its unit characters.
 */
using UnityEngine;
using System;

namespace SYNEVAN
{
    public class ComboxButton : MonoBehaviour
    {
        /// <summary>
        /// Decides in Awake whether items come from the minValue..maxValue range or from
        /// valueString.
        /// </summary>
        public enum ValueType { int_value, string_value }
        public ValueType valueType = ValueType.string_value;

        /// <summary>
        /// Inclusive bounds; when minValue is greater than maxValue, the range is built counting
        /// down.
        /// </summary>
        public int minValue;
        public int maxValue;
        /// <summary>
        /// Read in order until the first null or empty entry.
        /// </summary>
        public string[] valueString;
        public GameObject grid;
        public GameObject itemPrefabs;
        public GameObject yearPrefabs;
        public UIScrollBar scrollbar;
        public UIButton btnCombox;
        public UILabel labShow;
        /// <summary>
        /// startSelect divided by the number of items built, recomputed on each build; e.g.
        /// startSelect 3 of 6 items gives 0.5.
        /// </summary>
        private float m_fCurrPos;
        public GameObject popupList;
        /// <summary>
        /// Appended to every shown value; one specific value also switches item creation to
        /// yearPrefabs.
        /// </summary>
        public string strExtUnit = string.Empty;

        /// <summary>
        /// Item chosen through itemSelectChange; its highlight is cleared when another item is
        /// chosen.
        /// </summary>
        private ComboxButtonItem currSelect;
        // Use this for initialization
        void Start()
        {
            EventDelegate popDelegate = new EventDelegate(this, "popList");
            btnCombox.onClick.Add(popDelegate);
        }

        void Awake()
        {
            clearList();
            if (valueType == ValueType.int_value)
            {
                addNumberItem();
            }
            else
            {
                addStringItem();
            }
            flushList();
        }

        void addNumberItem()
        {
            GameObject item = itemPrefabs;
            if (strExtUnit.CompareTo("年") == 0)
            {
                item = yearPrefabs;
            }
            // Ascending branch; e.g. 1 to 12 creates 12 children named 1 to 12, so setValue finds
            // them by the number itself.
            if (minValue <= maxValue)
            {
                int iIndex = 0;
                for (int i = minValue; i <= maxValue; i++, iIndex++)
                {
                    GameObject newItem = NGUITools.AddChild(grid, item);
                    newItem.SetActive(true);
                    newItem.name = i.ToString();

                    if (newItem == null) continue;

                    ComboxButtonItem itemScrip = newItem.GetComponent<ComboxButtonItem>();
                    if (null != itemScrip)
                    {
                        itemScrip.setItemInfo(i.ToString(), this.gameObject);
                    }

                    Transform parent = grid.transform.parent;
                    UIWidget widget = newItem.GetComponent<UIWidget>();
                    if (null != widget)
                    {
                        widget.SetAnchor(parent);
                        widget.bottomAnchor.target = null;
                        widget.topAnchor.target = null;
                    }
                }
                m_fCurrPos = startSelect * 1.0f / iIndex;
            }
            else
            {
                int iIndex = 0;
                for (int i = minValue; i >= maxValue; i--, iIndex++)
                {
                    GameObject newItem = NGUITools.AddChild(grid, item);
                    newItem.SetActive(true);
                    newItem.name = i.ToString();

                    if (newItem == null) continue;

                    ComboxButtonItem itemScrip = newItem.GetComponent<ComboxButtonItem>();
                    if (null != itemScrip)
                    {
                        itemScrip.setItemInfo(i.ToString(), this.gameObject);
                    }

                    Transform parent = grid.transform.parent;
                    UIWidget widget = newItem.GetComponent<UIWidget>();
                    if (null != widget)
                    {
                        widget.SetAnchor(parent);
                        widget.bottomAnchor.target = null;
                        widget.topAnchor.target = null;
                    }
                }
                m_fCurrPos = startSelect * 1.0f / iIndex;
            }
        }

        void addStringItem()
        {
            GameObject item = itemPrefabs;
            if (strExtUnit.CompareTo("年") == 0)
            {
                item = yearPrefabs;
            }
            int iIndex = 0;
            for (; iIndex < valueString.Length; iIndex++)
            {
                if (string.IsNullOrEmpty(valueString[iIndex]))
                {
                    break;
                }
                GameObject newItem = NGUITools.AddChild(grid, item);
                newItem.SetActive(true);
                // String items are named by index, not by text, so setValue on such a list takes a
                // position, e.g. 0 for the first entry.
                newItem.name = iIndex.ToString();

                if (newItem == null) continue;

                ComboxButtonItem itemScrip = newItem.GetComponent<ComboxButtonItem>();
                if (null != itemScrip)
                {
                    itemScrip.setItemInfo(valueString[iIndex], this.gameObject);
                }

                Transform parent = grid.transform.parent;
                UIWidget widget = newItem.GetComponent<UIWidget>();
                if (null != widget)
                {
                    widget.SetAnchor(parent);
                    widget.bottomAnchor.target = null;
                    widget.topAnchor.target = null;
                }
            }
            m_fCurrPos = startSelect * 1.0f / iIndex;
        }

        void flushList()
        {
            // Needs a UIGrid on grid and a UIScrollView on its parent; the scrollbar returns to 0
            // after every rebuild or toggle.
            grid.GetComponent<UIGrid>().Reposition();
            grid.GetComponent<UIGrid>().repositionNow = true;
            NGUITools.SetDirty(grid);
            grid.transform.parent.GetComponent<UIScrollView>().UpdatePosition();
            scrollbar.value = 0;
        }

        void clearList()
        {
            // popupList must be assigned here; it is left inactive afterwards, so a rebuilt list
            // starts closed.
            popupList.gameObject.SetActive(true);
            if (null != grid)
            {
                int iSize = grid.transform.childCount;
                for (int i = 0; i < iSize; i++)
                {
                    Transform child = grid.transform.GetChild(i);
                    GameObject.Destroy(child.gameObject);
                }
                // Destroy only takes effect at the end of the frame, so the children are also
                // detached, leaving childCount at zero for the items added next.
                grid.transform.DetachChildren();
            }
            popupList.gameObject.SetActive(false);
        }

        void popList()
        {
            if (null != popupList)
            {
                bool bOpen = NGUITools.GetActive(popupList);
                popupList.SetActive(!bOpen);
                flushList();
            }
        }

        void itemSelectChange(ComboxButtonItem itemSelect)
        {
            if (null != popupList)
            {
                popupList.SetActive(false);
            }
            if (null != currSelect)
            {
                currSelect.cancleSelect();
            }
            if (null != labShow)
            {
                labShow.text = string.Format("{0}{1}", itemSelect.getItemContent(), strExtUnit);
            }
            currSelect = itemSelect;
            // The message carries no argument, so a receiver has to read the choice through
            // getValue.
            if (null != eventListener)
            {
                eventListener.SendMessage("comboxValueChange", null, SendMessageOptions.DontRequireReceiver);
            }
        }

        public string getValue()
        {
            string strValue = string.Empty;
            if (null != labShow)
            {
                strValue = labShow.text;
                // Strips the unit characters, so a label of 12 followed by one of these units
                // returns 12.
                strValue = strValue.Replace("年", string.Empty);
                strValue = strValue.Replace("月", string.Empty);
                strValue = strValue.Replace("号", string.Empty);
            }
            return strValue;
        }

        /// <summary>
        /// Always rebuilds as a numeric range, even when valueType is string_value.
        /// </summary>
        public void resetList(int nMin, int nMax)
        {
            minValue = nMin;
            maxValue = nMax;
            clearList();
            addNumberItem();
            flushList();
        }

        public void setValue(string strName)
        {
            // Looks up a direct child by object name, and nothing changes when no child matches.
            // Unlike itemSelectChange, it sends no comboxValueChange.
            Transform itemTran = grid.transform.FindChild(strName);
            if (null != itemTran)
            {
                if (null != currSelect)
                {
                    currSelect.cancleSelect();
                }
                ComboxButtonItem itemScript = itemTran.GetComponent<ComboxButtonItem>();
                if (null != itemScript)
                {
                    itemScript.select();
                }
                if (null != labShow)
                {
                    labShow.text = string.Format("{0}{1}", itemScript.getItemContent(), strExtUnit);
                }
            }
        }

        public GameObject eventListener;
        /// <summary>
        /// Only used by the add methods to compute m_fCurrPos.
        /// </summary>
        public int startSelect = 0;
    }
}
