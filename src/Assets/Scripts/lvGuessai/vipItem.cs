/*
 * Fills oGrid with three copies of itemPre on Awake, labelling each with placeholder text and
 * picking icon market_vip_0, _1 or _2 by index.
 */
using UnityEngine;

public class vipItem : MonoBehaviour {

	public GameObject oGrid;
	public GameObject itemPre;
	private bool bHasInited = false;
	
	void Awake()
	{
		if(bHasInited == false)
		{
			createVipItem();
			bHasInited = true;
		}
	}

	private void createVipItem()
	{
		// Index 1, for example, yields "item 1", "item_a 1", "item_b 1" and sprite market_vip_1.
		for(int nIndex = 0; nIndex < 3; nIndex ++)
			{
				GameObject oItem = NGUITools.AddChild(oGrid, itemPre);
				if(oItem != null)
				{
					modifyChildLabelText(oItem,"name","item " + nIndex);
					modifyChildLabelText(oItem,"description1","item_a " + nIndex);
					modifyChildLabelText(oItem,"description2","item_b " + nIndex);
					modifyChildLabelText(oItem,"number","number" + "个");
					modifyChildSprite(oItem,"Sprite1","market_vip_" + nIndex);
					modifyChildSprite(oItem,"Sprite2","market_yuanbao");
				}
		    }
	}
	
	private void modifyChildLabelText(GameObject oParent,string strChildName,string strText)
	{
		UILabel label = oParent.transform.FindChild(strChildName).GetComponent<UILabel>();
		if(label != null)
		{
			label.text = strText;
		}
	}
	
	private void modifyChildSprite(GameObject oParent,string strChildName,string strSpriteName)
	{
		// The named child must exist under the item; only a missing UISprite on it is skipped.
		UISprite s = oParent.transform.FindChild(strChildName).GetComponent<UISprite>();
		if(s != null)
		{
			s.spriteName = strSpriteName;
		}
	}
}
