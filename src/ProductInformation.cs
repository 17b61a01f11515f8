/*
 * Holds one store product's text fields; Currency is the text after the first '=' in currencyInfo,
 * and Locale the text before its first '@'.
 */
using System;
using UnityEngine ;

public class ProductInformation
{
	public string productID;
	public string title ;
	public string description ;
	public string price ;
	public string currencyInfo ;
	public string Currency
	{
		get
		{
			string[] strs = currencyInfo.Split('=') ;
			return strs[1];
		}
	}
	public string Locale
	{
		get
		{
			string[] strs = currencyInfo.Split('@') ;
			return strs[0];
		}
	}
}
