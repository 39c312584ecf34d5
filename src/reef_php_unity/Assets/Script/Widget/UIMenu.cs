/*
 * Shows a pop-up menu of text entries next to a given object and reports which entry was clicked.
 * A single instance registers itself in Awake, and the static showMenu forwards to it. Each call
 * stores the caller's callback, sizes and anchors the background to the entry count, then destroys
 * and rebuilds the entry rows. Clicking a row hides the panel and passes the row's index, which is
 * parsed from its name. Only one callback is held, so a newer showMenu replaces the earlier
 * caller's.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SYNEVAN
{
    /**
	 * Unity下通用的菜单控件
	 * */
    public class UIMenu : MonoBehaviour
    {
        private GameObject panel = null;
        private GameObject grid = null;
        private GameObject itemPrefab = null;
        private UIGrid uiGrid = null;
        private UISprite listBg = null;

        private bool bInitControl = false;

        private MenuSelectDelegate callback = null;

        List<string> menuList = new List<string>();

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        void Awake()
        {
            _instance = transform.GetComponent<UIMenu>();
        }

        /// <summary>
        /// This is set by the most recently awakened UIMenu. showMenu silently does nothing until
        /// one has awakened.
        /// </summary>
        static private UIMenu _instance;

        /**
		 * 显示一个菜单项
		 * @param strMenu			内容
		 * @param anchor			锚点参照
		 * @param nX				以这个transform的左上角为基准,该参数是X坐标
		 * @param nY				以这个transform的左上角为基准,该参数是Y坐标
		 * */
        static public void showMenu(string[] strMenu, GameObject anchor, int nX, int nY, MenuSelectDelegate callback)
        {
            if (_instance != null)
            {
                _instance.showPanel(strMenu, anchor, nX, nY, callback);
            }
        }

        private void showPanel(string[] strMenu, GameObject anchor, int nX, int nY, MenuSelectDelegate callback)
        {
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            menuList.Clear();
            for (int i = 0; i < strMenu.Length; i++)
            {
                menuList.Add(strMenu[i]);
            }

            // The background is one cell wide and one cell tall per entry. Example: 40-pixel cells
            // with 3 entries give a 120-pixel tall background.
            int menuWidth = (int)uiGrid.cellWidth;
            int menuHeight = (int)uiGrid.cellHeight * menuList.Count;

            if (listBg != null)     //拉伸背景
            {
                listBg.SetAnchor(anchor);
                // Relative 0.5 measures horizontally from the anchor's centre, and relative 0
                // measures vertically from its bottom edge. The background therefore spans from nX
                // to nX plus width, and from nY down to nY minus height.
                listBg.leftAnchor.Set(0.5f, nX);
                listBg.rightAnchor.Set(0.5f, nX + menuWidth);
                listBg.topAnchor.Set(0, nY);
                listBg.bottomAnchor.Set(0, nY - menuHeight);
            }

            this.callback = callback;

            if (panel != null)
            {
                panel.SetActive(true);
            }

            // The list is rebuilt on every call, so entries from the previous menu never remain.
            clearList();
            initList();
            refreshList();
        }


        private void initControl()
        {
            panel = Extends.findGameObject(transform, "panel");
            grid = Extends.findGameObject(transform, "panel/Scroll View/Grid");
            itemPrefab = Extends.findGameObject(transform, "panel/Scroll View/item");
            uiGrid = Extends.findComponent<UIGrid>(transform, "panel/Scroll View/Grid");
            listBg = Extends.findComponent<UISprite>(transform, "panel/list_bg");
        }


        private void OnDisable()
        {
            clearList();
        }

        /**
		 * 清空列表
		 * */
        private void clearList()
        {
            if (grid != null)
            {
                int length = grid.transform.childCount;
                for (int i = 0; i < length; i++)
                {
                    Transform item = grid.transform.GetChild(i);
                    Destroy(item.gameObject);
                }
                // Destroy is deferred to the end of the frame, so the children are detached to
                // empty the grid immediately before the new rows are added.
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
                uiGrid.repositionNow = true;
            }

            NGUITools.SetDirty(grid);
        }

        private void initList()
        {
            if (grid == null || itemPrefab == null)
            {
                return;
            }

            for (int i = 0; i < menuList.Count; i++)
            {
                GameObject itemInsGo = NGUITools.AddChild(grid, itemPrefab);
                itemInsGo.SetActive(true);
                if (itemInsGo == null)
                {
                    continue;
                }

                // The index is encoded in the name, for example "menu2", and the click handler
                // reads it back by stripping "menu". The callback receives 2.
                itemInsGo.name = string.Format("menu{0}", i);
                UILabel labContent = Extends.findComponent<UILabel>(itemInsGo.transform, "Label");
                if (labContent != null)
                {
                    labContent.text = menuList[i];
                }

                UIEventListener.Get(itemInsGo).onClick = delegate(GameObject go)
                {
                    // The panel is hidden before the callback runs, so a callback that opens
                    // another menu will show it.
                    if (panel != null)
                    {
                        panel.SetActive(false);
                    }

                    if (callback != null)
                    {
                        int nIndex = System.Convert.ToInt32(go.name.Replace("menu", string.Empty));
                        callback(nIndex);
                    }
                };
            }
        }
    }
}
