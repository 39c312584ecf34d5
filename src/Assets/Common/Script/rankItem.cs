using UnityEngine;
using YZSocket;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class rankItem : MonoBehaviour
{
	public GameObject rankIcon;
	public GameObject rankLabel;
	public GameObject infoSecond;
    public GameObject trendIcon;

	public int rankID;
	// Use this for initialization
	void Start ()
	{
		rankLabel.SetActive (false);
		infoSecond.SetActive (false);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
