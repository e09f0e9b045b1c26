/*
 * Receives payment results as JSON on a persistent GameObject, copies the recognised fields into
 * an sFridayReturnData and picks the FridayCashFlow callback from the parsed status.
 * HandleActivityResult drives the flow: deserialize into a dictionary, fill the struct, then
 * switch on Status. PayCompleted, PayBack and PayFail each log and forward to FridayCashFlow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public struct sFridayReturnData
{
	public eFridayStatus Status;
	public string ProductId;
	public int Amount;
	public string CustId;
	public string Sn;
	public string ErrorCode;

	/// <summary>
	/// The bool parameter is not read; the constructor only sets every field to its empty default,
	/// the same state Clear restores.
	/// </summary>
	public sFridayReturnData(bool bol)
	{
		Status = eFridayStatus.None;
		ProductId = string.Empty;
		Amount = 0;
		CustId = string.Empty;
		Sn = string.Empty;
		ErrorCode = string.Empty;
	}

	public void Clear()
	{
		Status = eFridayStatus.None;
		ProductId = string.Empty;
		Amount = 0;
		CustId = string.Empty;
		Sn = string.Empty;
		ErrorCode = string.Empty;
	}
}

public class FridayReceiver : MonoBehaviour
{
	const string DATAKEY_Status = "Status";
	const string DATAKEY_ProductId = "ProductId";
	const string DATAKEY_Amount = "Amount";
	const string DATAKEY_CustId = "CustId";
	const string DATAKEY_Sn = "Sn";
	const string DATAKEY_ErrorCode = "ErrorCode";

	public sFridayReturnData mFridayReturnData = new sFridayReturnData(true);

	Dictionary<string, object> data = new Dictionary<string, object>();

	void Start()
	{
		// Keeps the receiver alive across scene loads, so results still arrive after the scene
		// changes.
		DontDestroyOnLoad(gameObject);
	}

	public void PayCompleted(string sn_data)
	{
		FridayCashFlow.PayCompleted(sn_data);
		DebugLog(string.Format("PayCompleted {0}",sn_data));
	}

	public void PayBack(string result)
	{
		FridayCashFlow.PayBack(result);
		DebugLog(string.Format("PayBack {0}",result));
	}

	public void PayFail(string result)
	{
		FridayCashFlow.PayFail(result);
		DebugLog(string.Format("PayFail {0}",result));
	}

	public void DebugLog(string log)
	{
		Debug.LogWarning (log);
	}

	//回傳支付結果
	public void HandleActivityResult(string json)
	{
		Debug.Log(json);
		data.Clear();
		data = JsonConvert.DeserializeObject<Dictionary<string, object>> (json);
		JsonDataToFridayReturnData();
		SwichPayResult();
	}

	private void JsonDataToFridayReturnData()
	{
		// Fields are reset first so values from an earlier result never carry over; keys outside
		// the six constants are ignored.
		mFridayReturnData.Clear();
		foreach(string key in data.Keys)
		{
			try
			{
				switch(key)
				{
				case DATAKEY_Status:
					// Status arrives as a number and is cast to eFridayStatus.
					mFridayReturnData.Status = (eFridayStatus)int.Parse(data[DATAKEY_Status].ToString());
					break;
				case DATAKEY_ProductId:
					mFridayReturnData.ProductId = data[DATAKEY_ProductId].ToString();
					break;
				case DATAKEY_Amount:
					mFridayReturnData.Amount = int.Parse(data[DATAKEY_Amount].ToString());
					break;
				case DATAKEY_CustId:
					mFridayReturnData.CustId = data[DATAKEY_CustId].ToString();
					break;
				case DATAKEY_Sn:
					mFridayReturnData.Sn = data[DATAKEY_Sn].ToString();
					break;
				case DATAKEY_ErrorCode:
					mFridayReturnData.ErrorCode = data[DATAKEY_ErrorCode].ToString();
					break;
				}
			}
			catch(Exception exp)
			{
				Debug.LogError("JsonDataToFridayReturnData Error:" + exp.Message);
				PayFail("Convert Error");
			}
		}
	}

	private void SwichPayResult()
	{
		// A missing Status stays None and falls to the default branch, so it reports PayFail and
		// logs the status and error code.
		switch(mFridayReturnData.Status)
		{
			case eFridayStatus.Success:
				PayCompleted (mFridayReturnData.Sn);
				break;
			case eFridayStatus.Fail:
				PayFail(mFridayReturnData.Status.ToString());
				break;
			case eFridayStatus.Cancel:
				PayBack(mFridayReturnData.Status.ToString());
				break;
			case eFridayStatus.Error:
			default:
				PayFail(mFridayReturnData.Status.ToString());
				ShowFridayError();
				break;
		}
	}

	private void ShowFridayError()
	{
		string msg = "[Friday] Status Error={0} Friday resultCode= {1}";
		Debug.LogError(
			string.Format(msg, mFridayReturnData.Status, mFridayReturnData.ErrorCode)
		);
	}

	private object GetDateValue(string Key)
	{
		if(data.ContainsKey(Key))
		{
			return data[Key];
		}
		return string.Empty;
	}
}
