using UnityEngine;

public class Test : MonoBehaviour {

	// Use this for initialization
	void Start () {

        // The data must be loaded before the test runs on it.
        DataManager.LoadData();
        DataManager.Test();
	}
	
	// Update is called once per frame
	void Update () {

	}
}
