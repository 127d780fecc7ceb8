/*
 * Sends one HTTP GET at a time through Unity's WWW and polls it in Update until it is done. The
 * response is then parsed as JSON, and the "@odata.context" string decides which of three result
 * lists it fills. IsBusy guards the request: request refuses to start while it is set. The stored
 * callback runs in Update once IsBusy is clear, so callers read the result fields from inside
 * their callback. On an error the callback is dropped and the result lists keep their old values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ODataClient : MonoBehaviour
{
	private WWW www;

    string localEndpoint = "http://localhost:28120/";
    string remoteEndpoint = "http://data-service.example/";
    public bool UseLocalEndpoint;

    [HideInInspector]
    public volatile bool IsBusy;
    public SimpleJSON.JSONNode JsonResult;
    public List<string> ApiMetaResult;
    public List<PropInfo> TableMetaResult;
    public List<PropStat> StatsResult;
    public Action callback;

    string endpoint
    {
        get
        {
            return UseLocalEndpoint ? localEndpoint : remoteEndpoint;
        }
    }

    void Awake()
    {
    }

	private void Start () 
	{
	}

    void Update()
    {
        // Polling stands in for a completion event; the handler runs on the main thread and clears
        // IsBusy, so the block below fires the callback in the same frame.
        if (IsBusy && www.isDone)
            client_DownloadStringCompleted(www.error, www.text);
        if (!IsBusy && callback != null)
        {
            callback();
            // Cleared after the call so each callback runs only once.
            callback = null;
        }
    }


    public void GetApiMetadata(Action callback = null)
    {
        request(endpoint, callback);
    }

    public void GetTableMetadata(string controller, Action callback = null)
    {
        request(endpoint + controller + "?meta", callback);
    }

    public void GetStat(string controller, string propName, string filter = "", Action callback = null)
    {
        // Example: controller "Cars", propName "Speed" and filter "Speed ge 10" give
        // "Cars?prop=Speed&maxRes=40&$filter=Speed ge 10" after the endpoint.
        string query = "?prop=" + propName + "&maxRes=40";
        if (filter != string.Empty)
            query += "&$filter=" + filter;
        request(endpoint + controller + query, callback);
    }


    void request(string uri,Action callback)
    {
        if (IsBusy)
        {
            Debug.LogError("OData client is busy!");
            return;
        }
        IsBusy = true;
        this.callback = callback;
        // EscapeUriString escapes spaces but leaves '+' as is, so '+' is replaced with %2B
        // afterwards; doing it after escaping keeps the '%' from being escaped again.
        www = new WWW(Uri.EscapeUriString(uri).Replace("+", "%2B"));
    }

    void client_DownloadStringCompleted(string error, string result)
    {
        www.Dispose();
            if (error != null)
            {
                Debug.LogError(error);
                this.callback = null;
                IsBusy = false;
                return;
            }

            // The checks below are separate ifs; a context matching none of them leaves all three
            // lists unchanged, while JsonResult is still replaced.
            this.JsonResult = SimpleJSON.JSONNode.Parse(result);
            string context = this.JsonResult["@odata.context"].Value;
            if (context.EndsWith("$metadata"))
            {
                ApiMetaResult = JsonResult["value"].Childs.Select(jObj => jObj["url"].Value ).ToList();
            }
            if (context.Contains("PropInfo"))
            {
                TableMetaResult = JsonResult["value"].Childs.Select(jObj => new PropInfo { Name = jObj["Name"].Value, Type = jObj["Type"].Value }).ToList();
            }
            if (context.Contains("PropStat"))
            {
                // ValueMin and ValueMax keep the raw JSON text, while Count goes through AsInt.
                StatsResult = JsonResult["value"].Childs.Select(jObj => new PropStat { ValueMin = jObj["ValueMin"].Value, ValueMax = jObj["ValueMax"].Value, Count = jObj["Count"].AsInt }).ToList();
            }

            IsBusy = false;
    }
}
