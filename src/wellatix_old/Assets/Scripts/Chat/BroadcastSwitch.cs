/*
 * Switches a chat panel between a system list and a world list. Child widgets are found by path on
 * the first OnEnable, which Unity runs before Start, so Start can set the default system page.
 * Each tab's check child is shown while the other tab is selected. The widget/top panel appears
 * only on the world page.
 */
using UnityEngine;

public class BroadcastSwitch : MonoBehaviour {
	
	private UIButton switch_system;
	private UIButton switch_world;
	
	private GameObject switch_system_check;
	private GameObject switch_world_check;
	
	private GameObject system_panel;
	private GameObject world_panel;
	
	private GameObject bottom_panel;
	
	private bool bInitControl = false;

	private void initControl()
	{
		// Paths are relative to this object's transform and must match the child hierarchy.
		switch_system = Extends.findComponent<UIButton>(transform, "widget/system_page");
		switch_world = Extends.findComponent<UIButton>(transform, "widget/world_page");
		switch_system_check = Extends.findGameObject(transform,"widget/system_page/check");
		switch_world_check = Extends.findGameObject(transform,"widget/world_page/check");
		system_panel = Extends.findGameObject(transform,"widget/systemlist");
		world_panel = Extends.findGameObject(transform,"widget/worldlist");
		bottom_panel = Extends.findGameObject(transform,"widget/top");
	}

	void OnEnable()
	{
		if (!bInitControl)
		{
			initControl();
			bInitControl = true;
		}
	}

	// Use this for initialization
	void Start () 
	{
		initSwitchButton();
	}

	private void initSwitchButton()
	{
		// Same state as ClickSystemPanel, applied once at start.
		switch_system_check.SetActive(false);
		switch_world_check.SetActive(true);
		system_panel.SetActive(true);
		world_panel.SetActive(false);
		bottom_panel.SetActive(false);
	}
	
	public void ClickSystemPanel()
	{
		switch_system_check.SetActive(false);
		switch_world_check.SetActive(true);
		system_panel.SetActive(true);
		world_panel.SetActive(false);
		bottom_panel.SetActive(false);
	}
	
	public void ClickWorldPanel()
	{
		switch_system_check.SetActive(true);
		switch_world_check.SetActive(false);
		world_panel.SetActive(true);
		system_panel.SetActive(false);
		bottom_panel.SetActive(true);
	}
}
