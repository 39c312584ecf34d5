/*
 * Builds a scrollable list of every driver in the driver table each time the panel is enabled, and
 * empties it when disabled. On the first enable it finds the grid, item template and scrollbar. It
 * then queries id, level and name, ordered by level and id, and clones the template under the grid
 * once per row. Each clone's DriverDescInfo gets the id, level, colored name and a callback that
 * opens DriverIntroductionWidget. Afterwards the grid is repositioned and the scroll view's
 * scrollbars are refreshed.
 */
using System;
using Mono.Data.Sqlite;
using UnityEngine;

namespace SYNEVAN
{
    public class DriverDescList : MonoBehaviour
    {
        public DriverIntroductionWidget driverDescWidget;

        GameObject grid;
        GameObject itemPrefabs;
        UIScrollBar scrollbar;

        /// <summary>
        /// Guards the transform lookups so they run on the first enable only; later enables reuse
        /// the found objects.
        /// </summary>
        bool bInitControl = false;

        void Awake()
        {
            clearList();
        }

        void OnEnable()
        {
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }

            // The list is rebuilt on every enable; OnDisable's clearList keeps rows from piling up
            // across enables.
            initUI();
        }

        void OnDisable()
        {
            clearList();
        }

        void initControl()
        {
            grid = gameObject.transform.findGameObject("Scroll View/Grid");
            itemPrefabs = gameObject.transform.findGameObject("Scroll View/driver_desc_item");
            scrollbar = gameObject.transform.findComponent<UIScrollBar>("scrollbar");
        }

        void initUI()
        {
            SYNEVAN.DriverInfo di = SYNEVAN.DriverInfo.getInstance();

            //read from db
            string strSQL = string.Format("select id,level,name from driver order by level,id");
            YZAccessDB.QueryTask(strSQL, (sdr) =>
            {
                while (sdr != null && sdr.Read())
                {
                    try
                    {
                        int id = sdr.GetInt32(0);
                        int level = sdr.GetInt32(1);
                        // The name is fetched again through DriverInfo, one extra query per row,
                        // to get color markup, or null for an empty name.
                        string name = di.getDriverNameWithColor(id);

                        // Rows with id 0 or below get no list item.
                        if (id > 0)
                        {
                            GameObject objItem = NGUITools.AddChild(grid, itemPrefabs);
                            DriverDescInfo desc = objItem.GetComponent<DriverDescInfo>();
                            if (desc == null)
                            {
                                // If the template lacks DriverDescInfo, the whole loop stops and
                                // no later rows are added.
                                break;
                            }
                            desc.setDriverInfo(id, level, name, showDriverDescWidget);
                        }
                    }
                    catch (Exception err)
                    {
                        // A failure on one row is logged and the loop moves on to the next row.
                        YZDebug.Log("query drive failed!\n" + err.ToString());
                    }
                }

                GameObject gridObject = grid;
                gridObject.GetComponent<UIGrid>().repositionNow = true;

            });

            // Runs right after QueryTask returns, so it lays out whatever items exist at that
            // point. The callback's repositionNow also requests another layout pass.
            flushDriverList();
        }

        void clearList()
        {
            if (grid != null)
            {
                // The count is taken once. Destroy is deferred to the end of the frame, so the
                // children stay in place while the loop indexes them.
                int nCount = grid.transform.childCount;

                for (int i = 0; i < nCount; i++)
                {
                    Transform tr = grid.transform.GetChild(i);
                    UnityEngine.Object.Destroy(tr.gameObject);
                }

                // Detaching immediately takes the dying children out of the grid, so a rebuild in
                // the same frame does not lay them out.
                grid.transform.DetachChildren();
            }
        }

        void flushDriverList()
        {
            GameObject gridObj = grid;
            gridObj.GetComponent<UIGrid>().Reposition();
            gridObj.GetComponent<UIGrid>().repositionNow = true;
            NGUITools.SetDirty(gridObj);

            gridObj.transform.parent.gameObject.GetComponent<UIScrollView>().UpdateScrollbars();
            // Resets the scrollbar to 0 after every rebuild.
            scrollbar.value = 0.0f;
        }

        void showDriverDescWidget(int nID, int nLevel, string strName)
        {
            if (driverDescWidget != null)
            {
                driverDescWidget.showDriverDescWidget(nID, nLevel, strName);
            }
        }
    }
}
