/*
 * Implements ICashFlowFunction over Google in-app billing events. Init subscribes handlers to
 * GoogleIABManager events and starts billing with the public key. A billing-supported event
 * queries inventory for the product ids, and BuyPoint buys a product by position. Purchase events
 * reach Lua through the callbacks stored in CashFlowManager.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;
using LuaInterface;

public class GoogleIAP : ICashFlowFunction
{
	GameObject	pluginCallback;
	string[]	productName;

	public GoogleIAP(){}
	static GoogleIAP instance = null;
	/// <summary>
	/// Lazily creates one shared instance on first access.
	/// </summary>
	public static GoogleIAP Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new GoogleIAP();
			}
			return instance;
		}
	}
 
	public void Init(params object[] parameter)
	{
		// Expects the product id array first and the public key second; if the key or the array is
		// missing, it returns before subscribing or initializing billing.
		productName = parameter[0] as string[];
		string publicKey = parameter [1] as string;
		
		if( string.IsNullOrEmpty(publicKey) )
		{
			Debug.LogError( "Need valid public key." );
			return;
		}
		
		if( productName == null )
		{
			Debug.LogError( "Need product" );
			return;
		}
		
		// Listen to all events
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		
		GoogleIAB.init( publicKey );
	}

	public void BuyPoint(params object[] parameter)
	{
		// parameter[0] must be a boxed int and is a 1-based position: 1 buys productName[0], while
		// 0 or a value past the array length is logged and ignored.
		int index = (int)parameter[0] - 1;
		if(index < 0 || index >= productName.Length)
		{
			Debug.Log("No Index : " + index);
			return;
		}
		GoogleIAB.purchaseProduct( productName[index], string.Empty );
	}
	
	
	void billingSupportedEvent()
	{
		Debug.Log( "billingSupportedEvent");
		GoogleIAB.queryInventory( productName );
	}
	
	
	void billingNotSupportedEvent( string error )
	{
		Debug.LogError( "billingNotSupportedEvent: " + error );
	}
	
	
	void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		Debug.Log( "queryInventorySucceededEvent" );

	}
	
	
	void queryInventoryFailedEvent( string error )
	{
		Debug.LogError( "queryInventoryFailedEvent: " + error );
	}
	
	
	void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		
	}
	
	
	void purchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log( "purchaseSucceededEvent" );
		// Consuming the product lets the same id be bought again; Lua then receives the purchase
		// signature and original JSON.
		GoogleIAB.consumeProduct( purchase.productId );
		if(CashFlowManager.luaBuyPointSucceess != null)
		{
			CashFlowManager.luaBuyPointSucceess.Call(purchase.signature, purchase.originalJson);
		}
	}
	
	
	static void purchaseFailedEvent( string error, int response )
	{
		// Only the error text reaches Lua; the response code is not passed on.
		if(CashFlowManager.luaBuyPointFail != null)
		{
			CashFlowManager.luaBuyPointFail.Call(error);
		}
	}
	
	
	void consumePurchaseSucceededEvent( GooglePurchase purchase )
	{
		Debug.Log("consumePurchaseSucceededEvent");

	}
	
	
	static void consumePurchaseFailedEvent( string error )
	{
		Debug.Log( "consumePurchaseFailedEvent" + error );
	}
}
