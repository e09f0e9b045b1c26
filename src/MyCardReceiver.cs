/*
 * Survives scene loads and passes each SDK result string unchanged to MyCardCashFlow.
 */
using UnityEngine;

public class MyCardReceiver : MonoBehaviour
{
	void Start()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void PayCompleted(string result)
	{
		MyCardCashFlow.PayCompleted(result);
	}
	
	public void PayCancel(string result)
	{
		MyCardCashFlow.PayCancel(result);
	}
}
