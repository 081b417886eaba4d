/*
 * Sends game events to Google Analytics as tracking requests built from query parameters. Awake
 * stores the instance, sets the static account and server address through Settings, and logs a
 * start event. Every later LogEvent or LogPage call reads those statics, refills one shared static
 * parameter table, and issues a GET for __utm.gif on the stored address.
 */
using System;
using System.Collections;
using UnityEngine;

public sealed class GoogleAnalyticsHelper : MonoBehaviour {
	private static string accountid;
	public static GoogleAnalyticsHelper instance;
	public static string originalResolution;
	// Property id and address of the analytics server, set in the scene; LogEvent returns early
	// while the address is empty, so nothing is sent until one is set.
	public string propertyID = "";
	public string domainURL = "";
	
	public void Awake (){
		instance = this;
		DontDestroyOnLoad(transform.gameObject);
		
		Settings(propertyID, domainURL);
		LogEvent("Jogo_Iniciado", "Iniciado", 0);
	}
	
	public static GoogleAnalyticsHelper Instance {
		get{
		return instance;
		}
	}

	static string studio = "GalbeLor";
	static string gameName = "velleVanOJogo_Steam";
	static string domain = "";
	
	static Hashtable requestParams = new Hashtable();
	
	//Configuration of Google Analytics 
	public static void Settings ( string p_accountid, string p_domain ){
		domain = p_domain;
		accountid = p_accountid;
	}
	
	/// <summary>
	/// Sends only when the device reports a local area network connection. The arguments shift: the
	/// fixed studio and game name become page and category, so category and action here become the
	/// event's action and label.
	/// </summary>
	public static void LogEvent(string category, string action, int value)	{
		if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
			LogEvent(studio, gameName, category, action, value);
	}
	
	public static void LogPage(string page) {
		LogEvent(page, string.Empty, string.Empty, string.Empty, 0);
	}
	
	public static void LogEvent ( string page, string category, string action, string opt_label, int opt_value ) {		
		if(domain.Length == 0) {
			return;
		}
		// Random visitor and visit numbers are drawn on every call, so no visitor identity is
		// carried from one event to the next.
		long randomNum=UnityEngine.Random.Range(10000000,99999999);
		long randomVisitNum=UnityEngine.Random.Range(1000000000,2000000000);
		long epochTime=GetEpochTime();
		string equalNoEscape="%3D";
		string pipeNoEscape="%7C";
		string utmaVisitorStr=randomNum+"."+randomVisitNum+"."+epochTime+"."+epochTime+"."+epochTime+".2"+WWW.EscapeURL(";")+WWW.EscapeURL("+");
		string utmzVisitorStr="utmcsr"+equalNoEscape+"(direct)"+pipeNoEscape+"utmccn"+equalNoEscape+"(direct)"+pipeNoEscape+"utmcmd"+equalNoEscape+"(none)"+WWW.EscapeURL(";");
		string utmzValue=(randomNum)+"."+(epochTime)+"2"+".2.2."+utmzVisitorStr;
		if(page.Length == 0) {
			page = Application.loadedLevelName;
		}
		// The table is shared across calls, so it is cleared first. Its key order, and so the
		// query order, is not fixed.
		requestParams.Clear();
		requestParams.Add("utmwv", "4.6.5"); 
		requestParams.Add("utmn", randomVisitNum.ToString());
		requestParams.Add("utmhn", WWW.EscapeURL(domain));
		requestParams.Add("utmcs", "ISO-8859-1");
		requestParams.Add("utmsr", Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString());
		requestParams.Add("utmsc", "24-bit");
		requestParams.Add("utmul", "nl");
		requestParams.Add("utmje", "0");
		requestParams.Add("utmfl", "-");
		requestParams.Add("utmdt", WWW.EscapeURL(page));
		requestParams.Add("utmhid", randomVisitNum.ToString());
		requestParams.Add("utmr", "-");
		requestParams.Add("utmp", page);
		requestParams.Add("utmac", accountid);
		requestParams.Add("utmcc", "__utma" + equalNoEscape + utmaVisitorStr + "__utmz" + equalNoEscape	+ utmzValue);
		// Event fields are added only when category and action are both non-empty, so LogPage
		// sends none. Example: category A, action B, label L and value 3 give 5(A*B*L)(3). With no
		// label the result is 5(A*B) and the value is dropped.
		if(category.Length > 0 && action.Length > 0) {
			string utme = "5(" + category + "*" + action;
			if(opt_label.Length > 0) {
				utme += "*" + opt_label + ")(" + opt_value.ToString() + ")";
			}
			else {
				utme += ")";
			}
			requestParams.Add("utme", utme);
			requestParams.Add("utmt", "event");
		}
		ArrayList requestParamList = new ArrayList();
		foreach(string key in requestParams.Keys) {
			requestParamList.Add(key + "=" + requestParams[key]);
		}
		string getUrl = domain + "/__utm.gif?" + string.Join("&", (string[])requestParamList.ToArray(typeof(string)));
		WWW request = new WWW (getUrl);
		float timeOut=Time.realtimeSinceStartup+10;
		while (!request.isDone && Time.realtimeSinceStartup<timeOut){
			
		}
		
	}
	
	static long GetEpochTime()
	{
		DateTime curTime=DateTime.Now;
		DateTime epochTime=System.Convert.ToDateTime("1/1/1970 0:00:00 AM");
		TimeSpan epochSpan = curTime.Subtract(epochTime);
		// Adds up the span in seconds: 1 day, 2 hours, 3 minutes and 4 seconds gives
		// ((24+2)*60+3)*60+4 = 93784.
		long epochLong = ((((epochSpan.Days * 24) + epochSpan.Hours) * 60 + epochSpan.Minutes) * 60) + epochSpan.Seconds;
		return epochLong;
	}

}
