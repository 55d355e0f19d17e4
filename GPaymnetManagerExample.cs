using UnityEngine;

public class GPaymnetManagerExample {

	public const string NO_ADDS = "add.free.new.tunnels";

	public static bool isInited = false;

	// Listens to billing once, however many levels call it.
	public static void init() {
		if (isInited) {
			return;
		}
		AndroidInAppPurchaseManager.instance.ActionProductPurchased += OnProductPurchased;
		isInited = true;
	}

	// A refused purchase changes nothing; the other product is the points pack.
	static void OnProductPurchased(string sku, bool success) {
		if (!success) {
			return;
		}
		if (sku == NO_ADDS) {
			GameObject.Find("GamePlayGlobal").GetComponent<GamePlayGlobal>().PurchasedNoAdds();
		} else {
			GameObject.Find("UnlockManager").GetComponent<UnlockManager>().AddMorePoints();
		}
	}
}
