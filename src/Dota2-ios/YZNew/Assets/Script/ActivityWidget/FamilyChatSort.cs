/*
 * Gives the parent UITable a custom sort that orders chat, broadcast and split rows by their item
 * time, oldest first.
 */
using System;
using UnityEngine;

namespace SYNEVAN
{
    public class FamilyChatSort : MonoBehaviour
    {
        void Start()
        {
            UITable table = transform.GetComponent<UITable>();
            if(null != table)
            {
                table.onCustomSort = sortList;
            }
        }

        void Update()
        {
        }

        int sortList(Transform left, Transform right)
        {
            DateTime timeLeft = getItemTime(left);
            DateTime timeRight = getItemTime(right);
            // Returns a negative value when left is earlier, which places older rows first.
            return timeLeft.CompareTo(timeRight);
        }
        DateTime getItemTime(Transform tf)
        {
            FamilyChatItem chatItem = tf.GetComponent<FamilyChatItem>();
            if(null != chatItem)
            {
                return chatItem.getItemTime();
            }

            FamilyBroadcastItem broadcastItem = tf.GetComponent<FamilyBroadcastItem>();
            if(null != broadcastItem)
            {
                return broadcastItem.getItemTime();
            }

            FamilySplitItem splitItem = tf.GetComponent<FamilySplitItem>();
            if(null != splitItem)
            {
                return splitItem.getItemTime();
            }

            // A row without any of the three components counts as the current time, so it sorts
            // after the timed rows.
            return DateTime.Now;
        }
    }
}
