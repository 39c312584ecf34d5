/*
 * Fills oGrid with nine copies of itemPre on Awake. Each copy gets placeholder name, description
 * and count text, the market_tool_4 icon and the market_yuanbao sprite.
 */
using UnityEngine;

public class toolItem : MonoBehaviour {

	public GameObject oGrid;
	public GameObject itemPre;
	private bool bHasInited = false;
	
	void Awake()
	{
		if(bHasInited == false)
		{
			createToolItem();
			bHasInited = true;
		}
	}

	private void createToolItem()
	{
		// Index n gives texts such as "name 3" and "description 3"; the icon does not vary with
		// it.
		for(int nIndex = 0; nIndex < 9; nIndex ++)
			{
				GameObject oItem = NGUITools.AddChild(oGrid, itemPre);
				if(oItem != null)
				{
					modifyChildLabelText(oItem,"name","name " + nIndex);
					modifyChildLabelText(oItem,"description","description " + nIndex);
					modifyChildLabelText(oItem,"number","number" + "个");
					modifyChildSprite(oItem,"Sprite1","market_tool_" + 4);
					modifyChildSprite(oItem,"Sprite2","market_yuanbao");
				}
		    }
	}
	
	private void modifyChildLabelText(GameObject oParent,string strChildName,string strText)
	{
		// The named child must exist under the item; only a missing UILabel on it is skipped.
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
