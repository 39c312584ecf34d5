using UnityEngine;
using LitJson;

public class FamilyNoneWidget : MonoBehaviour
{
	// Use this for initialization

	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
