/*
 * Counts down a per-user online-reward timer and swaps the timing button for the claim button when
 * it runs out. The remaining seconds are kept in PlayerPrefs under the user id plus "endSecond",
 * read in Awake and written on each tick, on disable, on resume and on reset. Time spent in the
 * background is subtracted on resume.
 */
using UnityEngine;

public class OnlineRewardScript : MonoBehaviour
{
    public UILabel timeLbl;
    public GameObject timingBtn;
    public GameObject getBtn;
    float second;

    // 进入后台时的时间点
    private float pauseTimes;

    private float fRewardTime = 60; // 领取在线奖励时间

    void Awake()
    {
        // With no saved value the full duration is used, and larger saved values are clamped to
        // it.
        second = PlayerPrefs.GetFloat(SYNEVAN.UserInfo.getInstance().getUserId() + "endSecond", fRewardTime);
        if (second > fRewardTime)
        {
            second = fRewardTime;
        }
        if (second < 0)
        {
            timingBtn.SetActive(false);
            getBtn.SetActive(true);
        }
    }

    void OnDisable()
    {
        saveTimes();
    }

    public void saveTimes()
    {
        PlayerPrefs.SetFloat(SYNEVAN.UserInfo.getInstance().getUserId() + "endSecond", second);
    }


    // Update is called once per frame
	void Update ()
	{
	    // Once second is negative, counting stops until resetToTimeing.
	    if (second >= 0)
	    {
	        float pre = second;
	        second -= Time.deltaTime;
	        updateTimeLabel(pre);
	    }
	}

    void updateTimeLabel(float pre)
    {
        if (second > 0)
        {
            // For example, 125.7 shows as "2:05".
            timeLbl.text = (int)second / 60 + ":" + (string.Format("{0:00}", (int)second % 60));
            PlayerPrefs.SetFloat(SYNEVAN.UserInfo.getInstance().getUserId() + "endSecond", second);
        }
        else if (pre >= 0)
        {
            // Only the frame that crosses zero still has pre at or above 0, so the swap runs once.
            timingBtn.SetActive(false);
            getBtn.SetActive(true);
            PlayerPrefs.SetFloat(SYNEVAN.UserInfo.getInstance().getUserId() + "endSecond", 0);
        }
    }

    /**
     * 继续计时
     */
    public void resetToTimeing()
    {
        second = fRewardTime;
        timingBtn.SetActive(true);
        getBtn.SetActive(false);
        PlayerPrefs.SetFloat(SYNEVAN.UserInfo.getInstance().getUserId() + "endSecond", second);
    }

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            pauseTimes = Time.realtimeSinceStartup;
        }
        else
        {
            float pre = second;
            // Real time since startup keeps counting while paused, so the whole background time is
            // subtracted.
            second -= (Time.realtimeSinceStartup - pauseTimes);
            updateTimeLabel(pre);
            PlayerPrefs.SetFloat(SYNEVAN.UserInfo.getInstance().getUserId() + "endSecond", second);
        }
    }
}
