using UnityEngine;

public class ItemUnlock : MonoBehaviour {
	public int id;
	public int costCoins;
	public bool statusUnlocked;
	public bool statusSelected;
	public GameObject UnlockManager;

	// Use this for initialization
	void Start () {
		UnlockManager = GameObject.Find("UnlockManager");	
	}

	public void HideLock() {
				
		if (transform.FindChild("Lock")) {
				GameObject LockToHide = transform.FindChild ("Lock").gameObject;
				Destroy (LockToHide);

		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
