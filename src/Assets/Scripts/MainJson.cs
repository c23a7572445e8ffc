/*
 * Singleton that downloads JSON from OnlineJson, tracks the load state and hands the xcx list to
 * ADControl. init sets LOADING, and all three HTTP callbacks end in onOnlineJsonDone, which parses
 * the text and fires Callback on success. GetJson starts a new request only from NONE or FAIL, and
 * replays Callback when the data is already loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MyJson;
using Ucss;

//============
//载入json解析到类里
//============

public enum State{
	NONE,LOADING,SUCCESS,FAIL
};
public class MainJson{
	private static MainJson dj = new MainJson();
	private GameObject djControl;

	private MainJson downJsonInterface;

	private State state = State.NONE;

	private string filesdir = string.Empty;
	private string onlineJson = string.Empty;
	private string onlineJsonData = string.Empty;
	private MainJson(){
	}
	public delegate void callback(State s);
	public event callback Callback;
	public static MainJson getInstance(){
		return dj;
	}
	public void init(){
		state = State.LOADING;
		UCSS.HTTP.GetUTF8String (getInstance ().OnlineJson, delegate(string str,string transactionId) {
			onlineJsonData = str;
			onOnlineJsonDone ();
		}, delegate(string error,string transactionId) {
			onlineJsonData = string.Empty;
			onOnlineJsonDone ();
		}, delegate(string transactionId) {
			onlineJsonData = string.Empty;
			onOnlineJsonDone ();
		}, 5);
	}
	public void GetJson(){
		// A call made while LOADING does nothing; its listeners are notified by onOnlineJsonDone
		// when the request ends.
		if(this.state == State.FAIL || this.state == State.NONE){
			init ();
		}
		else if(this.state == State.SUCCESS && Callback != null && !onlineJsonData.Equals(string.Empty)){
			Callback (state);
		}
	}
	public string FilesDir{
		get{
			return this.filesdir;
		}
		set{
			// On iPhone the assigned value is kept; on other platforms the value is ignored and
			// persistentDataPath is stored instead.
			if(Application.platform == RuntimePlatform.IPhonePlayer){
				this.filesdir = value;
			}else{
				this.filesdir = Application.persistentDataPath;
			}
		}
	}
	public string OnlineJson{
		get{
			return this.onlineJson;
		}
		set{
			this.onlineJson = value;
		}
	}
	private void onOnlineJsonDone(){
		// The error and third callbacks clear the data first, so they always land here and mark
		// FAIL without parsing.
		if(onlineJsonData.Equals(string.Empty)){
			state = State.FAIL;
			return;
		}
		try{
			// A missing xcx key, a non-object root or bad JSON throws and is caught below as FAIL,
			// and Callback is not fired.
			JsonNode_Object jsonObject = MyJson.MyJson.Parse(onlineJsonData) as JsonNode_Object;
			IDictionary<string,IJsonNode> dict = jsonObject.asDict();
			IList<IJsonNode> wxList = dict["xcx"].AsList();
			ADControl.getInstance().setWX(wxList);

			state = State.SUCCESS;
			if(Callback != null){
				Callback(state);
			}
		}catch(Exception){
			state = State.FAIL;
		}
	}
}
