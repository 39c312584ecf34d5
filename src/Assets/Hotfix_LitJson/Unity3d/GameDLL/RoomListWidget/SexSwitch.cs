/*
 * Shows a sex icon and label for isBoy, which Start, setSex and SwitchSex all apply through
 * updateSexInfo.
 */
using UnityEngine;
using System;

namespace SYNEVAN
{
public class SexSwitch : MonoBehaviour {

    public UISprite sexIcon;
    public UILabel sexName;
    public bool isBoy = true;

    private string[] strSexDesc = { "女生", "男生" };
    private string[] strSexIcon = { "sex_girl", "sex_boy" };



	void Start () {
        updateSexInfo();
	}
	
	public void setSex(bool bBoy)
    {
        isBoy = bBoy;
        updateSexInfo();
    }

    public void SwitchSex()
    {
        isBoy = !isBoy;
        updateSexInfo();
    }

    void updateSexInfo()
    {
        // false gives index 0 (the girl entries) and true gives 1 (the boy entries) in both
        // parallel arrays.
        int nIndex = Convert.ToInt32(isBoy);
        if (sexIcon != null)
        {
            sexIcon.spriteName = strSexIcon[nIndex];
        }

        if (sexName != null)
        {
            sexName.text = strSexDesc[nIndex];
        }
    }

}
}
