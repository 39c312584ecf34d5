/*
 * Shows a scrolling list of rewards from a JSON array and plays a coin burst when a gold reward is
 * listed. showWithJson stores the array and then activates the object. OnEnable looks up the
 * controls the first time, clears old rows and builds one row per entry, so the data has to be set
 * before activation. The coin animation runs in stages: goldAnimation spawns ten delayed coins,
 * onGlodEnd removes each finished coin, and after the last one onFinished shows a "+amount" label
 * that tipsTweenOver removes. isOverAnimation is false from the spawn until that label is gone or
 * clearAnimation runs, and OnDisable clears rows, data and animation together.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace SYNEVAN
{
    public class ExchangeRewardScript : MonoBehaviour
    {
        GameObject grid;
        GameObject itemPrefabs;
        UIGrid uiGrid;
        UIScrollBar scrollbar;
        UIScrollView scrollview;

        bool bInitControl;

        /// <summary>
        /// Array of reward entries; each entry is read for "type", "val" and "resid".
        /// </summary>
        JsonData jsData;
        List<GameObject> goldList;	//存储金币列表
        private long goldNum;	//获取金币的数量
        private bool isOverAnimation;	//是否播放完动画
        private GameObject goTips;	//提示金币的对象

        void initControl()
        {
            grid = transform.findGameObject("ctx/Scroll View/Grid");
            itemPrefabs = transform.findGameObject("ctx/Scroll View/item");
            uiGrid = transform.findComponent<UIGrid>("ctx/Scroll View/Grid");
            scrollbar = transform.findComponent<UIScrollBar>("ctx/scrollbar");
            scrollview = transform.findComponent<UIScrollView>("ctx/Scroll View");
            // Starts true so the first gold entry is allowed to start the animation.
            isOverAnimation = true;
            goldList = new List<GameObject>();
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnEnable()
        {
            // Lookups run only on the first enable; later enables reuse the cached references.
            if (!bInitControl)
            {
                initControl();
                bInitControl = true;
            }
            // Clearing before building stops rows from piling up each time the panel is reopened.
            clearList();
            initUI();
        }

        void initUI()
        {
            if (jsData == null)
            {
                return;
            }
            // Null entries are skipped, and refreshList still runs, so an empty array gives an
            // empty list scrolled to the start.
            for (int i = 0; i < jsData.Count; i++)
            {
                JsonData json = jsData[i];
                if (json == null)
                    continue;
                addItem(json);
            }
            refreshList();
        }

        void clearList()
        {
            if (grid != null)
            {
                int childCount = grid.transform.childCount;
                // childCount is read once; Destroy only takes effect at the end of the frame, so
                // the children are still there while indexing.
                for (int i = 0; i < childCount; i++)
                {
                    Transform child = grid.transform.GetChild(i);
                    Destroy(child.gameObject);
                }
                // Unparenting the rows that are about to be destroyed keeps them out of the grid's
                // Reposition in this same frame.
                grid.transform.DetachChildren();
            }
        }

        void refreshList()
        {
            if (scrollview != null)
                scrollview.UpdatePosition();
            if (uiGrid != null)
            {
                uiGrid.Reposition();
                // Setting repositionNow makes the grid lay out again on its own next update as
                // well.
                uiGrid.repositionNow = true;
            }
            if (scrollbar != null)
                scrollbar.value = 0;
        }

        void OnDisable()
        {
            clearList();
            // With the data dropped, re-enabling without showWithJson builds an empty list.
            jsData = null;
            clearAnimation();
        }

        //清除金币动画
        public void clearAnimation()
        {
            // Destroys coins still in flight; the flag reset and the new list let the next gold
            // reward animate from scratch.
            for (int i = 0; i < goldList.Count; ++i)
            {
                DestroyObject(goldList[i]);
            }
            if (goTips != null)
                DestroyObject(goTips);
            isOverAnimation = true;
            goTips = null;
            goldList = new List<GameObject>();
        }

        /// <summary>
        /// 播放金币动画
        /// </summary>
        /// <param name="goldNums"></param>
        void goldAnimation(long goldNums)
        {
            // A second gold reward while an animation is running is skipped and goldNum keeps the
            // first amount; with gold entries of 100 and 200, only 100 animates.
            if (!isOverAnimation)
            {
                return;
            }
            isOverAnimation = false;
            goldNum = goldNums;
            GameObject goGold = transform.findGameObject("gold");
            UserInfoMgr userInfoMgr = transform.root.findComponent<UserInfoMgr>("_UIContainer/bottom/user_info");
            GameObject newObj;
            Vector3 myPos;
            myPos = new Vector3();
            // Ten coins over 0.5 s gives cTime 0.05. Each coin draws tTime in [0.025, 0.05] and
            // waits index * tTime, so coin 9 starts between 0.225 and 0.45 s.
            int maxCount = 10;
            float maxTime = 0.5f;
            float cTime = maxTime / maxCount;
            float tTime;	//每个金币的播放时间
            for (int index = 0; index < maxCount; ++index)
            {
                newObj = Instantiate(goGold) as GameObject;
                Transform newTransform = newObj.transform;
                newTransform.parent = transform;
                newObj.SetActive(true);
                newObj.GetComponent<UISprite>().MakePixelPerfect();
                // Each clone is moved to a random point within ±100 units on x and y of its local
                // position after reparenting.
                myPos.x = Random.Range(newTransform.localPosition.x - 100, newTransform.localPosition.x + 100);
                myPos.y = Random.Range(newTransform.localPosition.y - 100, newTransform.localPosition.y + 100);
                newTransform.localPosition = myPos;
                TweenPosition tweenPosition = newObj.GetComponent<TweenPosition>();
                tTime = Random.Range(cTime / 2, cTime);
                tweenPosition.delay = index * tTime;
                goldList.Add(newObj);
            }
        }

        public void onGlodEnd(GameObject go)
        {
            goldList.Remove(go);
            Destroy(go);
            // The count reaches zero only when the last of the ten coins ends, and that is when
            // the total label is shown.
            if (goldList.Count == 0)
            {
                onFinished();
            }
        }

        /// <summary>
        /// 动画播放完成
        /// </summary>
        void onFinished()
        {
            GameObject goTemp = transform.findGameObject("tips");
            goTips = Instantiate(goTemp) as GameObject;
            goTips.transform.parent = transform;
            goTips.SetActive(true);
            // The raw amount is shown without addUnit, so 5000 shows as "+5000".
            goTips.GetComponent<UILabel>().text = "+" + goldNum;
            goTips.GetComponent<UILabel>().MakePixelPerfect();
        }

        /// <summary>
        /// 动画播放完成
        /// </summary>
        /// <param name="go"></param>
        public void tipsTweenOver(GameObject go)
        {
            DestroyObject(goTips);
            goTips = null;
            // The flag is reset only here, so another gold reward can animate only after the label
            // is gone.
            isOverAnimation = true;
        }

        public void showWithJson(JsonData data)
        {
            jsData = data;
            // If the object is already active, SetActive(true) does not call OnEnable again, so
            // the list is not rebuilt with the new data.
            gameObject.SetActive(true);
        }

        void addItem(JsonData data)
        {
            int type = ConvertUtil.ToInt32(data["type"]);
            long val = ConvertUtil.ToInt64(data["val"]);
            string id = ConvertUtil.ToString(data["resid"]);
            // An empty or missing resid leaves nID at 0; otherwise the string is parsed as an
            // integer.
            int nID = 0;
            if (!string.IsNullOrEmpty(id))
            {
                nID = int.Parse(id);
            }

            GameObject go = NGUITools.AddChild(grid, itemPrefabs);
            go.SetActive(true);
            // Types 1–3 set an icon and an amount with a unit. Type 4 shows a title and "+amount",
            // type 5 a driver, and type 6 a prop. Any other type leaves the cloned row unchanged.
            switch (type)
            {
                case 1:
                    {
                        UISprite uisIcon = go.transform.findComponent<UISprite>("icon");
                        if (uisIcon != null)
                        {
                            uisIcon.gameObject.SetActive(true);
                            uisIcon.spriteName = "gold";
                        }
                        UILabel uilName = go.transform.findComponent<UILabel>("name");
                        if (uilName != null)
                        {
                            uilName.text = string.Format("{0}金币", val.addUnit());
                        }
                        // Only gold rewards start the coin burst, and they pass the raw amount.
                        goldAnimation(val);
                        break;
                    }
                case 2:
                    {
                        UISprite uisIcon = go.transform.findComponent<UISprite>("icon");
                        if (uisIcon != null)
                        {
                            uisIcon.gameObject.SetActive(true);
                            uisIcon.spriteName = "score";
                        }
                        UILabel uilName = go.transform.findComponent<UILabel>("name");
                        if (uilName != null)
                        {
                            uilName.text = string.Format("{0}积分", val.addUnit());
                        }

                        break;
                    }
                case 3:
                    {
                        UISprite uisIcon = go.transform.findComponent<UISprite>("icon");
                        if (uisIcon != null)
                        {
                            uisIcon.gameObject.SetActive(true);
                            uisIcon.spriteName = "crystal";
                        }
                        UILabel uilName = go.transform.findComponent<UILabel>("name");
                        if (uilName != null)
                        {
                            uilName.text = string.Format("{0}黄钻", val.addUnit());
                        }

                        break;
                    }
                case 4:
                    {
                        UILabel uilTitle = go.transform.findComponent<UILabel>("title");
                        if (uilTitle != null)
                        {
                            uilTitle.gameObject.SetActive(true);
                            uilTitle.text = string.Format("魅力");
                        }
                        UILabel uilName = go.transform.findComponent<UILabel>("name");
                        if (uilName != null)
                        {
                            uilName.text = string.Format("+{0}", val.addUnit());
                        }

                        break;
                    }
                case 5:
                    {
                        UISprite uisDetBg = go.transform.findComponent<UISprite>("driver_bg");
                        if (uisDetBg != null)
                        {
                            uisDetBg.gameObject.SetActive(true);
                            uisDetBg.spriteName = string.Format("driver_bg{0}", "");
                        }
                        DriverInfo driverInfo = DriverInfo.getInstance();
                        UISprite uisDriverBg = go.transform.findComponent<UISprite>("driver_bg/driver");
                        if (uisDriverBg != null)
                        {
                            int nLevel = driverInfo.GetDriverLevel(nID);
                            // The inner sprite adds the driver level to the base name; level 3
                            // gives "driver_bg3".
                            uisDriverBg.spriteName = string.Format("driver_bg{0}", nLevel);
                        }
                        UILabel uilName = go.transform.findComponent<UILabel>("name");
                        if (uilName != null)
                        {
                            uilName.text = driverInfo.getDriverColorName(nID);
                        }

                        break;
                    }
                case 6:
                    {
                        UISprite uisProps = go.transform.findComponent<UISprite>("props");
                        if (uisProps != null)
                        {
                            uisProps.gameObject.SetActive(true);
                            // With resid "7" and val 3, this shows sprite "props7" and the text
                            // "<prop name> x 3".
                            uisProps.spriteName = string.Format("props{0}", nID);
                        }
                        UILabel uilName = go.transform.findComponent<UILabel>("name");
                        if (uilName != null)
                        {
                            string propName = AssetsInfo.getInstance().getPropName(nID);
                            uilName.text = string.Format("{0} x {1}", propName, val);
                        }

                        break;
                    }
                default: break;
            }
        }
    }
}
