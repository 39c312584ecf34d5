/*
 * Switches a tab group. Awake resolves the configured button and content names into child
 * transforms, and changeToTab turns on the toggle and content widget at one index while turning
 * the rest off. setTabCheck sets the toggles under a UIGrid on this object, matched by GameObject
 * instead of by index.
 */
using UnityEngine;

public class changeTabState : MonoBehaviour
{
    public GameObject       buttonParent;   // 当前tab的所有选项按钮的根节点
    public GameObject       widgetParent;   // 当前tab的所有内容widget的根节点
    public string[]         tabButton = new string[4];  // 所有选项按钮的名字
    public string[]         tabWidget = new string[4];  // 所有内容widget的名字

    Transform[]             tfButton = new Transform[4];
    Transform[]             tfWidget = new Transform[4];

    void Awake()
    {
        for (int i = 0; i < tabButton.Length; i++)
        {
            // Names are read in order up to the first empty one; later entries are ignored even if
            // they are filled.
            if (string.IsNullOrEmpty(tabButton[i]))
            {
                break;
            }

            tfButton[i] = buttonParent.transform.FindChild(tabButton[i]);
        }

        for (int i = 0; i < tabWidget.Length; i++)
        {
            if (string.IsNullOrEmpty(tabWidget[i]))
            {
                break;
            }

            tfWidget[i] = widgetParent.transform.FindChild(tabWidget[i]);
        }
    }

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    public void setTabCheck(GameObject oDestTab)
    {
        UIGrid grid = transform.GetComponent<UIGrid>();
        if (grid == null)
        {
            return;
        }

        int i = 0;
        while (true)
        {
            // The loop stops when the grid returns no child at index i, so every grid child is
            // visited and each one must have a UIToggle.
            Transform child = grid.GetChild(i);
            if (child == null)
            {
                break;
            }

            bool state = (child.gameObject == oDestTab);
            child.GetComponent <UIToggle>().value = state;

            i++;
        }
    }

    public void changeToTab(int nIndex)
    {
        for (int i = 0; i < tfButton.Length; i++)
        {
            if (tfButton[i] == null)
            {
                continue;
            }

            // For nIndex 2, entry 2 is switched on and entries 0, 1 and 3 off; an index outside 0
            // to 3 switches all of them off.
            bool state = (i == nIndex);
            tfButton[i].GetComponent<UIToggle>().value = state;
        }

        for (int i = 0; i < tfWidget.Length; i++)
        {
            if (tfWidget[i] == null)
            {
                continue;
            }

            bool state = (i == nIndex);
            tfWidget[i].gameObject.SetActive(state);
        }
    }
}
