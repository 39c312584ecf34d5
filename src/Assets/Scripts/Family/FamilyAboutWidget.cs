/*
 * Builds a scrolling list of level descriptions once, on the first enable. initControl finds the
 * item parent and the item prefab under the scroll view. addItem then reads the rows of
 * family_about_level and fills one prefab copy per row. Each content label is pinned by NGUI
 * anchors: the first goes below the title6 node, and each later one goes below the previous item,
 * so the stack grows downward as text lengths vary. The static changeAnchor helper makes every
 * anchor change by mapping side names to an anchor, a relative position and a pixel offset.
 */
using System;
using UnityEngine;
using Mono.Data.Sqlite;

/// <summary>
/// 说明界面
/// </summary>
public class FamilyAboutWidget : MonoBehaviour
{
    /// <summary>
    /// 是否已经初始化控件
    /// </summary>
    private bool bInitControl = false;

    /// <summary>
    /// 父节点
    /// </summary>
    private GameObject tabulationItemParent = null;

    /// <summary>
    /// 单条数据预设
    /// </summary>
    private GameObject tabulationItemPrefab = null;

    /// <summary>
    /// 向下延伸
    /// </summary>
    private GameObject grid = null;

    /// <summary>
    /// 初始化控件
    /// </summary>
    private void initControl()
    {
        // Items are added as children of desc6, whose own bottom anchor is later tied to the last
        // item so that the parent spans the whole list.
        tabulationItemParent = this.transform.findGameObject("Scroll View/drag_widget/desc6");
        tabulationItemPrefab = this.transform.findGameObject("Scroll View/tabulationItem");
        grid = this.transform.findGameObject("Scroll View/drag_widget");
    }
   

    /// <summary>
    /// 从数据库读取等级说明，逐条添加并依次向下对齐
    /// </summary>
    private void addItem()
    {
        // The parent's UIWidget stays disabled while items are added and re-anchored, and it is
        // enabled again at the end of addItem.
        tabulationItemParent.GetComponent<UIWidget>().enabled = false;
        // This first copy is created before the query and is filled by the row whose level is L1;
        // every other row creates its own copy in the else branch.
        GameObject uiItem = NGUITools.AddChild(tabulationItemParent, tabulationItemPrefab);
        // Column 0 is read as the level text and column 1 as the content text, both with
        // GetString.
        string sql = string.Format("select level,content from family_about_level");
        string sLevel = string.Empty;
        string sContent = string.Empty;
        YZAccessDB.QueryTask(sql, (SqliteDataReader sdr) =>
            {
                // A null reader skips the loop, leaving only the unfilled copy made above; rows
                // are handled in the order the reader returns them, and a row that throws is
                // logged by the catch before the next row is read.
                while (null != sdr && sdr.Read())
                {
                    try
                    {
                        sLevel = sdr.GetString(0);
                        sContent = sdr.GetString(1);
                        if (sLevel == "L1")
                        {
                            //第一个Item的处理略微区别于第二个Item，因为前者需要和标题对齐，而后者需要和前者对齐，因为他们的初始位置一样，故gameObject不能用一个变量来接收，否则赋值语句会覆盖
                            uiItem.transform.FindChild("Lable_level").GetComponent<UILabel>().text = sLevel;
                            uiItem.transform.FindChild("Label_content").GetComponent<UILabel>().text = sContent;
                            //先和标题对齐
                            changeAnchor(uiItem.transform.FindChild("Label_content"), tabulationItemParent.transform.parent.transform.FindChild("title6"), "top", "bottom", -20);
                            // The top anchor is first placed 20 pixels below title6's bottom, and
                            // the activate/deactivate pass happens before the label height is read
                            // for the bottom anchor.
                            uiItem.SetActive(true);
                            //给一个当前状态下需要的固定高度
                            uiItem.SetActive(false);
                            //再修改对齐目标，UI才能正确适应内容变化
                            changeAnchor(uiItem.transform.FindChild("Label_content"), tabulationItemParent.transform.parent.transform.FindChild("title6"), "bottom", "bottom", -20 - uiItem.transform.FindChild("Label_content").GetComponent<UILabel>().height);
                            // By now the label's top anchor sits 20 pixels below title6's bottom
                            // and its bottom anchor sits 20 plus its height below it, for example
                            // 20 + 60 = 80 pixels for a 60-pixel label, so both edges are pinned
                            // and the label keeps that height.
                            uiItem.SetActive(true);
                        }
                        else
                        {
                            //对齐前一个Item
                            GameObject neighborItem = uiItem;
                            // The previous item is kept in neighborItem before uiItem is replaced,
                            // so the new copy can anchor to the old one, and uiItem then refers to
                            // the newest item.
                            uiItem = NGUITools.AddChild(tabulationItemParent, tabulationItemPrefab);
                            uiItem.transform.FindChild("Lable_level").GetComponent<UILabel>().text = sLevel;
                            uiItem.transform.FindChild("Label_content").GetComponent<UILabel>().text = sContent;
                            // Later items sit 40 pixels below the previous content label, twice
                            // the 20-pixel gap used under the title.
                            changeAnchor(uiItem.transform.FindChild("Label_content"), neighborItem.transform.FindChild("Label_content"), "top", "bottom", -40);
                            uiItem.SetActive(true);
                            uiItem.SetActive(false);
                            // Same two-step pinning as the L1 branch: with a 50-pixel label, the
                            // bottom anchor becomes -40 - 50 = -90 from the previous label's
                            // bottom, while the top stays at -40.
                            changeAnchor(uiItem.transform.FindChild("Label_content"), neighborItem.transform.FindChild("Label_content"), "bottom", "bottom", -40 - uiItem.transform.FindChild("Label_content").GetComponent<UILabel>().height);
                            uiItem.SetActive(true);                   
                        }
                    }
                    catch (System.Exception e)
                    {
                        YZDebug.Log("query family_about_level failed!\n" + e.ToString());
                    }
                }
            });

        //设置父节点对齐
        changeAnchor(tabulationItemParent.transform, uiItem.transform.FindChild("Label_content"), "bottom", "bottom", 0);

        // This runs only after the parent's bottom anchor has been set, with no offset, to the
        // bottom of uiItem's content label.
        tabulationItemParent.GetComponent<UIWidget>().enabled = true;
    }

    /// <summary>
    /// UI的Anchor重定位
    /// </summary>
    /// <param name="go">需要重定位的控制</param>
    /// <param name="target">对齐的目标gameObject控件</param>
    /// <param name="direction">需要改变的方位</param> 接口受限，只能选择静态值string
    /// <param name="targetDirection">工作目标控制的方位</param>
    public static void changeAnchor(Transform go, Transform target, string direction, string targetDirection, int absolute)
    {
        // A null go only logs and returns, while a null target is passed straight to the anchor.
        if (go == null)
        {
            Debug.Log("GameObject is null");
            return;
        }
 
        // go is expected to carry a UIWidget; direction chooses which of the four anchors is
        // changed, and any value other than left, right, bottom or top changes nothing.
        UIWidget uiWidgetNode1 = go.GetComponent<UIWidget>();
        switch (direction)
        {
            case "left":
                {
                    // Horizontal anchors take left, center or right as the target side, mapped to
                    // relative 0, 0.5 and 1 across the target; the target is set before that
                    // match, so an unknown target side still changes the target but keeps the old
                    // relative and absolute values.
                    uiWidgetNode1.leftAnchor.target = target;
                    switch (targetDirection)
                    {
                        case "left":
                            {
                                uiWidgetNode1.leftAnchor.relative = 0;
                                uiWidgetNode1.leftAnchor.absolute = absolute;
                            }
                            break;
                        case "center":
                            {
                                uiWidgetNode1.leftAnchor.relative = 0.5f;
                                uiWidgetNode1.leftAnchor.absolute = absolute;
                            }
                            break;
                        case "right":
                            {
                                uiWidgetNode1.leftAnchor.relative = 1;
                                uiWidgetNode1.leftAnchor.absolute = absolute;
                            }
                            break;
                    }
                }
                break;
            case "right":
                {
                    uiWidgetNode1.rightAnchor.target = target;
                    switch (targetDirection)
                    {
                        case "left":
                            {
                                uiWidgetNode1.rightAnchor.relative = 0;
                                uiWidgetNode1.rightAnchor.absolute = absolute;
                            }
                            break;
                        case "center":
                            {
                                uiWidgetNode1.rightAnchor.relative = 0.5f;
                                uiWidgetNode1.rightAnchor.absolute = absolute;
                            }
                            break;
                        case "right":
                            {
                                uiWidgetNode1.rightAnchor.relative = 1;
                                uiWidgetNode1.rightAnchor.absolute = absolute;
                            }
                            break;
                    }
                }
                break;
            case "bottom":
                {
                    // Vertical anchors take bottom, center or top, mapped to relative 0, 0.5 and 1
                    // from the target's bottom upward; absolute is the pixel offset added to that
                    // point.
                    uiWidgetNode1.bottomAnchor.target = target;
                    switch (targetDirection)
                    {
                        case "bottom":
                            {
                                uiWidgetNode1.bottomAnchor.relative = 0;
                                uiWidgetNode1.bottomAnchor.absolute = absolute;
                            }
                            break;
                        case "center":
                            {
                                uiWidgetNode1.bottomAnchor.relative = 0.5f;
                                uiWidgetNode1.bottomAnchor.absolute = absolute;
                            }
                            break;
                        case "top":
                            {
                                uiWidgetNode1.bottomAnchor.relative = 1;
                                uiWidgetNode1.bottomAnchor.absolute = absolute;
                            }
                            break;
                    }
                }
                break;
            case "top":
                {
                    uiWidgetNode1.topAnchor.target = target;
                    switch (targetDirection)
                    {
                        case "bottom":
                            {
                                uiWidgetNode1.topAnchor.relative = 0;
                                uiWidgetNode1.topAnchor.absolute = absolute;
                            }
                            break;
                        case "center":
                            {
                                uiWidgetNode1.topAnchor.relative = 0.5f;
                                uiWidgetNode1.topAnchor.absolute = absolute;
                            }
                            break;
                        case "top":
                            {
                                uiWidgetNode1.topAnchor.relative = 1;
                                uiWidgetNode1.topAnchor.absolute = absolute;
                            }
                            break;
                    }
                }
                break;
        }
    }
    #region StanderDelegate

    /// <summary>
    /// 开启时调用
    /// </summary>
    void OnEnable()
    {
        // Controls are looked up and the list is built only on the first enable, so the table is
        // read once per component instance.
        if (!bInitControl)
        {
            initControl();
            addItem();
            bInitControl = true;
        }
    }

    void OnDisable()
    {
    }
    
    // Update is called once per frame
    void Update()
	{

	}
    #endregion

}
