/*
 * Stores values by integer key in a dictionary created on first use. Adding a duplicate key
 * throws. getData returns default(T) for a missing key and throws when the stored value cannot be
 * cast to T.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class ETSaveDataList{
	
	// Basic Setting Function
	private Dictionary<int, object> configData;
	private bool configDataObjectAvailable{
		get{
			if(this.configData == null){
				this.configData = new Dictionary<int, object>();
			}
			return true;
		}
	}
	
	public void addData(int key, object data){
		if(!this.configDataObjectAvailable){ return; }
		this.configData.Add(key,data);
	}
	
	public T getData<T>(int key){
		if(this.configDataObjectAvailable && this.configData.ContainsKey(key)){
			return (T)this.configData[key];
		}
		return default(T);
	}
}
