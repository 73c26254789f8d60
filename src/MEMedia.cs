using UnityEngine;

[System.Serializable]
public class MEMedia : MonoBehaviour {
	
	// Use this for initialization
    public static void Init()
    {

    }
		
	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
