/*
 * Counts down on a UILabel once per second using MonoBehaviour.Invoke, showing days, hours,
 * minutes and seconds. When time runs out, it shows a zero reading and sends acutionOutOfDate to
 * eventListener if one is set.
 */
using UnityEngine;

public class TimeCountDown : MonoBehaviour
{
    public GameObject eventListener = null;

    private UILabel uiTime;
    private long fixedTime = 60;


    void Awake()
    {
        uiTime = GetComponent<UILabel>();
    }

    void OnDisable()
    {
        // Drops any pending tick; re-enabling does not resume the count, so beginCountDown must be
        // called again.
        CancelInvoke("countDown");
    }

    /// <summary>
    /// 倒计时开始
    /// </summary>
    public void beginCountDown(long nDays,long nHours,long nMinutes,long nSeconds)
    {
        CancelInvoke("countDown");
        if (uiTime!=null)
        {
            uiTime.text = string.Empty;
        }
        // Example: 1 day, 2 hours, 3 minutes and 4 seconds gives 93784 seconds.
        fixedTime = (nDays * 60 * 60 * 24) + (nHours * 60 * 60) + (nMinutes * 60) + nSeconds;
        // The first tick runs at once, and countDown decrements before it displays, so the first
        // reading is one second below the requested time.
        Invoke("countDown", 0.0f);
    }

    /// <summary>
    /// 倒计时执行，并显示出结果
    /// </summary>
    private void countDown()
    {
        fixedTime--;
        // A start of 1 second or less goes straight to the finished branch on the first tick.
        if (fixedTime > 0)
        {
            // Example: 93783 gives 1 day, 2 hours, 3 minutes and 3 seconds.
            long nSec = (fixedTime) % 60;
            long nMinutes = (fixedTime % 3600) / 60;
            long nHours = (fixedTime % 86400) / 3600;
            long nDays = fixedTime / 86400;
            
            if (uiTime != null)
            {
                uiTime.text = string.Format("[512605]{0}天{1}小时{2}分{3}秒[-]",nDays,nHours,nMinutes,nSec);
            }
            Invoke("countDown", 1.0f);
        }
        else
        {
            CancelInvoke("countDown");
            if (uiTime != null)
            {
                uiTime.text = "[ff0000]0天0时0分0秒[-]";
            }
            if(eventListener!=null)
            {
                eventListener.SendMessage("acutionOutOfDate",null,SendMessageOptions.DontRequireReceiver);
            }
        }
    }


}
