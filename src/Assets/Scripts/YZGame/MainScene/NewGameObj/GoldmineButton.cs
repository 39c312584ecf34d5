/*
 * Shows the player's remaining gold-mine days from the shared UserInfo singleton, or an add icon
 * when none remain, and takes one day off the first time it starts on a new date.
 */
using UnityEngine;
using SYNEVAN;

public class GoldmineButton : MonoBehaviour {
	public UILabel dayLbl;
    public GameObject addIcon;
	// Use this for initialization

	void Awake () {
        updateState();
	}

    public void updateState()
    {
        int days = UserInfo.getInstance().Days;
        if (days > 0)
        {
            dayLbl.text = string.Empty + days;
            dayLbl.gameObject.SetActive(true);
            addIcon.gameObject.SetActive(false);
        }
        else
        {
            dayLbl.gameObject.SetActive(false);
            addIcon.SetActive(true);
        }
    }

	void Start () {
		string date = UserInfo.getDate();
		// The stored date makes the decrement happen once per date, and saving today's date
		// afterwards stops later starts that day from taking another day.
		if (UserInfo.getInstance().GetGoldMineDaysTime != date) {
			int days = SYNEVAN.UserInfo.getInstance().Days;
			UserInfo.getInstance().Days = days - 1;
			UserInfo.getInstance().GetGoldMineDaysTime = date;
			dayLbl.text = days-1 + string.Empty;
		}
	}

    void Update()
    {
    }
}
