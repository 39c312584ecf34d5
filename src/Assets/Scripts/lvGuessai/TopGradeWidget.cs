using UnityEngine;

public class TopGradeWidget : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void no()
	{
		this.gameObject.SetActive(false);
	}
	
	public void yes()
	{
		this.gameObject.SetActive(false);
	}
}
