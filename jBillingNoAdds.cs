/*
 * Starts the payment manager on Awake and turns the two button handlers into purchase requests for
 * fixed product ids. A request goes out only once GPaymnetManagerExample reports it is
 * initialised; otherwise an error dialog is shown.
 */
using UnityEngine;

public class jBillingNoAdds : BaseIOSFeaturePreview 
{
	
	void Awake() 
	{
        GPaymnetManagerExample.init();
	}

    public void BuyPoints()
    {
        PurchasePoints();
    }

    //main simple no adds button
    public void RemoveAds()
    {
        PurchaseAdds();
    }
    

    public void PurchaseAdds()
    {
        if(GPaymnetManagerExample.isInited) {
            AndroidInAppPurchaseManager.instance.purchase("add.free.new.tunnels");
		} else {
			AndroidMessage.Create("Error", "PaymnetManagerExample not yet inited");
		}
    }
    public void PurchasePoints()
    {
        if(GPaymnetManagerExample.isInited) {
            AndroidInAppPurchaseManager.instance.purchase("tunneltrouble.points1");
		} else {
			AndroidMessage.Create("Error", "PaymnetManagerExample not yet inited");
		}
    }
}
