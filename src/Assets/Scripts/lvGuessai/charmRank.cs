/*
 * Rank list component that runs createCharmRankItem once in Awake. It also has helpers that set
 * the label text or sprite of a named child under a given object.
 */
using UnityEngine;

public class charmRank : MonoBehaviour {

	public GameObject oGrid;
	public GameObject itemPre;
	private bool bHasInited = false;
	private int nRankID = 0;
	
	void Awake()
	{
		if(bHasInited == false)
		{
			createCharmRankItem();
			bHasInited = true;
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	private void createCharmRankItem()
	{
	}
	
	private void visableChild(GameObject oParent,string strChildName,bool bVisable)
	{
	}
	
	private void modifyChildLabelText(GameObject oParent,string strChildName,string strText)
	{
		// The named child must exist under oParent; the null check only catches a child that has
		// no UILabel.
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
