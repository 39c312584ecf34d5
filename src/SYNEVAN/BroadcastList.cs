/*
 * Builds a vertical stack of broadcast labels under context from a prefab, taking either all
 * broadcasts (type 1) or world broadcasts (type 2) from the BroadcastInfo singleton. The stack is
 * rebuilt on each enable and cleared on disable. receiveBroadcast puts new arrivals on top and
 * keeps at most ten, and updatePos recomputes every label's position after each change.
 */
using System;
using SYNEVAN;
using UnityEngine;
using System.Collections.Generic;

namespace SYNEVAN
{	
	/// <summary>
	/// 广播列表显示类
	/// </summary>
	public class BroadcastList : MonoBehaviour
	{
        public GameObject context;
        public GameObject broadcastPrefabs;
        public int mBrocastType; //广播类型  1 公共广播 2 世界广播 
        /// <summary>
        /// Set in Start, which Unity runs after the first OnEnable, so that first OnEnable skips
        /// initList and Start builds the list instead, avoiding a double build.
        /// </summary>
        private bool bStart = false;
        private bool bInitFinished = false;
		private List<UILabel> list = new List<UILabel>(); //消息列表
		// Use this for initialization
        void Start()
        {
            bStart = true;
            initList();
        }

        void Awake()
        {
            if (context == null || broadcastPrefabs == null)
            {
                Debug.LogError("the grid or prefabs in system msg list didn't set");
            }
        }

		// Update is called once per frame
		void Update () {
		}
        /// <summary>
        /// 清除列表
        /// </summary>
        private void clearList()
        {
            if (context != null)
            {
                int childNum = context.transform.childCount;
                for (int i = 0; i < childNum; i++)
                {
                    Transform item = context.transform.GetChild(i);
                    Destroy(item.gameObject);
                }
                // Destroy only takes effect later in the frame, so the children are also detached
                // here to drop them from context at once.
                context.transform.DetachChildren();
            }
			list.Clear ();
        }
        void OnEnable()
        {
            bInitFinished = false;
            clearList();
            if (bStart)
            {
                initList();
            }
            bInitFinished = true;
            
        }
        void OnDisable()
        {
            clearList();
        }
		//初始化
		private void initList()
		{
			if (context == null || broadcastPrefabs == null) { 
				return; 
			}
            // If mBrocastType is neither 1 nor 2, this stays empty and nothing is shown.
            List<BroadcastItem> inFo = new List<BroadcastItem>();
            if (mBrocastType == 1)
            {
                inFo = BroadcastInfo.getInstance().getTotalBroadcastItemList();
            }
            if (mBrocastType == 2)
            {
                inFo = BroadcastInfo.getInstance().getWorldBroadcastItemList();
            }
            YZDebug.Log("广播数据量" + inFo.Count);
            for (int i = 0; i < inFo.Count; i++)
            {
                BroadcastItem info = inFo[i];
                GameObject item = NGUITools.AddChild(this.context, this.broadcastPrefabs);
                UILabel lb = item.GetComponent<UILabel>();
                lb.text = info.m_strContent;
                // Inserting at index 0 reverses the source order, so the source's last item ends
                // up at the top.
                list.Insert(0, lb);
            }
            updatePos();
		}
        /// <summary>
        /// 刷新位置
        /// </summary>
        private void updatePos() {
            // While context is inactive, positions are left as they are.
            if (this.context.activeInHierarchy) {
                float height = 0;
                for (int i = 0, count = list.Count; i < count; ++i)
                {

                    UILabel cur = list[i];

                    height += -30;
                    cur.transform.localPosition = new Vector3(0, height, 0);

                    // Each label gets 30 units above it and 32 below. Example: the first label
                    // sits at y = -30; if it is 40 high, height becomes -102, so the next label
                    // sits at -132.
                    height += (-cur.height - 32);
                }
            }            
        }
        /// <summary>
        /// 收到新的广播需要刷新显示
        /// </summary>
        /// <param name="item"></param>
		public void receiveBroadcast(BroadcastItem item){
            //If the systemList is initialized and Active
            if (bInitFinished && NGUITools.GetActive(this))
            {
                int num = list.Count;
                //num 大于等于10时，删除广播列表尾部的，最早收到的广播
                if (num >= 10)
                {
                    // The last index holds the oldest label, since new ones go in at index 0. Only
                    // one is removed per arrival, and initList does not cap its count.
                    UILabel item_lb = list[num - 1];
                    list.Remove(item_lb);

                    Destroy(item_lb.gameObject);
                }

                GameObject item_go = NGUITools.AddChild(this.context, this.broadcastPrefabs);
                UILabel lb = item_go.GetComponent<UILabel>();
                lb.text = item.m_strContent;
                list.Insert(0, lb);
                updatePos();
            }
        }

	}


}
