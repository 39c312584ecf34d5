/*
 * In Awake, fills oGrid with four copies of itemPre and gives each one a name, description, prize
 * label and sprite built from its index.
 */
using UnityEngine;

public class dayTaskItem : MonoBehaviour {

	public GameObject oGrid;
	public GameObject itemPre;
	private bool bHasInited = false;
	
	void Awake()
	{
		if(bHasInited == false)
		{
			createDayTaskItem();
			bHasInited = true;
		}
	}

	private void createDayTaskItem()
	{
		// For index 2 this gives "item 2", "task 2", a prize of 2*300 = 600 and sprite "task_2";
		// index 0 gets a prize of 0.
		for(int nIndex = 0; nIndex < 4; nIndex ++)
			{
				GameObject oItem = NGUITools.AddChild(oGrid, itemPre);
				if(oItem != null)
				{
					modifyChildLabelText(oItem,"name","item " + nIndex);
					modifyChildLabelText(oItem,"description","task " + nIndex);
					modifyChildLabelText(oItem,"prize","奖励: " + nIndex*300 + "金币" );
					modifyChildSprite(oItem,"Sprite","task_" + nIndex);
				}
		    }
	}
	
	private void modifyChildLabelText(GameObject oParent,string strChildName,string strText)
	{
		// Each item prefab must contain the named child, otherwise FindChild returns null before
		// the label check is reached.
		UILabel label = oParent.transform.FindChild(strChildName).GetComponent<UILabel>();
		if(label != null)
		{
			label.text = strText;
		}
	}
	
	private void modifyChildSprite(GameObject oParent,string strChildName,string strSpriteName)
	{
		UISprite s = oParent.transform.FindChild(strChildName).GetComponent<UISprite>();
		if(s != null)
		{
			s.spriteName = strSpriteName;
		}
	}
}
