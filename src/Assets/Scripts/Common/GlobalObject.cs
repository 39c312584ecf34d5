using UnityEngine;

public class GlobalObject : MonoBehaviour {
	// Use this for initialization
	private void Awake() {
        Object.DontDestroyOnLoad( gameObject );
	}
}
