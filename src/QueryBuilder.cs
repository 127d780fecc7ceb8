/*
 * Draws an IMGUI screen with three states: pick a table from the API metadata, pick a property of
 * that table, then view the filter chain while BarGenerator draws bars from the stats. The state
 * lives in apiMetadata, tableName and showPropSelector. A chosen table takes effect only inside
 * the ODataClient callback, so its property list is read only after the request filling it has
 * finished. The public AddFilter appends OData comparisons for the last property and reopens the
 * property selector, so repeated choices narrow the query; Clear returns to table selection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

[RequireComponent(typeof(ODataClient))]
public class QueryBuilder : MonoBehaviour 
{
    ODataClient odata;

    List<string> apiMetadata;
    List<PropInfo> tableMetadata;

    List<string> filters;
    PropInfo lastProp;

    string tableName;
    bool showPropSelector;

    Vector2 scrollPos;

    BarGenerator barGen;
	// Use this for initialization
	void Start () 
    {
        odata = GetComponent<ODataClient>();

        filters = new List<string>();
        barGen = GetComponent<BarGenerator>();

        odata.GetApiMetadata(() => { 
            apiMetadata = odata.ApiMetaResult;
            scrollPos = Vector2.zero;
            });
	}


	// Update is called once per frame
	void Update ()
    {
	}

    void OnGUI()
    {
		// Sizes scale with screen height; at 1080 px the label font is 36 and the scrollbar 60 px
		// wide.
		GUI.skin.label.fontSize = (int)(0.033333335f * Screen.height);
        GUI.skin.label.fixedWidth = Screen.width;
		GUI.skin.button.fontSize = (int)(0.03888889f * Screen.height);
		GUI.skin.verticalScrollbar.fixedWidth = 0.055555556f * Screen.height;
		GUI.skin.verticalScrollbarThumb.fixedWidth = 0.055555556f * Screen.height;
		GUI.skin.scrollView.padding.right = (int) (0.06111111f * Screen.height);

		// Nothing is drawn until the first metadata request completes.
		if (apiMetadata == null)
			return;
		
		GUI.skin.button.stretchWidth = true;
		if (tableName == null)
		{
            GUI.skin.label.fixedWidth = 0f;
			GUILayout.Label("Select Table:");
			scrollPos = GUILayout.BeginScrollView(scrollPos, GUIStyle.none, GUI.skin.verticalScrollbar);
			for (int i = 0; i < apiMetadata.Count; i++)
			{
				if (GUILayout.Button(apiMetadata[i]))
				{
					// Copied to a local so the lambda captures this button's table and not the
					// loop index, which equals Count by the time the callback runs.
					string table = apiMetadata[i];
					tableMetadata = null;
					odata.GetTableMetadata(table, () =>
					{
						tableName = table;
						tableMetadata = odata.TableMetaResult;
						showPropSelector = true;
						scrollPos = Vector2.zero;
					});
				}
			}
			GUILayout.EndScrollView ();
		}
        else
            if (showPropSelector)
            {
                GUI.skin.label.fixedWidth = 0f;
                GUILayout.Label("Select Property:");
                scrollPos = GUILayout.BeginScrollView(scrollPos, GUIStyle.none, GUI.skin.verticalScrollbar);
                for (int i = 0; i < tableMetadata.Count; i++)
                {
                    if (GUILayout.Button(tableMetadata[i].Name))
                    {
                        lastProp = tableMetadata[i];
                        barGen.Clear();

                        // Filters are joined into one $filter; ["Speed ge 10", "Speed lt 20"]
                        // becomes "Speed ge 10 and Speed lt 20", and an empty list gives an empty
                        // string, which GetStat leaves out of the URL.
                        string filter = filters.Any() ? filters.Aggregate((s1, s2) => s1 + " and " + s2) : string.Empty;
                        odata.GetStat(tableName, tableMetadata[i].Name, filter, () =>
                                {
                                    barGen.Generate();
                                });
                        // The summary view shows at once; the bars appear later, when the stats
                        // callback runs.
                        showPropSelector = false;
                    }
                }
                GUILayout.EndScrollView();
            }
            else
            {
                string selected = filters.Any() ? filters.Aggregate((s1, s2) => s1 + " and " + s2) : string.Empty;
                // Operators are shown as symbols, so "Speed ge 10 and Speed lt 20" reads
                // "Speed>=10 and Speed<20".
                selected = selected.Replace(" eq ", "=").Replace(" ge ", ">=").Replace(" lt ", "<");
                if(lastProp != null)
                    selected += " → " + lastProp.Name;

                GUILayout.BeginVertical();
                GUILayout.Label(selected);
				GUI.skin.button.stretchWidth = false;
                if (lastProp != null)
                {
                    if (GUILayout.Button("Clear"))
                    {
                        barGen.Clear();
                        filters.Clear();
                        lastProp = null;
                        // A null tableName sends the next frame back to table selection, and
                        // emptied filters let the next table start unfiltered.
                        tableName = null;
                        showPropSelector = false;
						scrollPos= Vector2.zero;
                    }
                }
                GUILayout.EndVertical();
            }
    }

    public void AddFilter(string valMin, string valMax)
    {
        if (showPropSelector)
        {
            // While the selector is open, the entries just added for lastProp have not been used
            // by a stats request, so they are replaced: two entries if the last one starts with
            // "Name lt " (a ge/lt range), otherwise one eq entry.
            int last = filters.Last().StartsWith(lastProp.Name + " lt ") ? 2 : 1;
            filters.RemoveRange(filters.Count - last, last);
        }
        // ("5","5") adds "Name eq 5", while ("5","10") adds "Name ge 5" and "Name lt 10".
        if (valMin == valMax)
        {
            addFilter(valMin, "eq");
        }
        else
        {
            addFilter(valMin, "ge");
            addFilter(valMax, "lt");
        }
    }

    void addFilter(string val, string op) {
        // Setting showPropSelector shows the property list on the next frame, so the user can
        // refine by another property.
        filters.Add(lastProp.Name + " " + op + " " + val);
        showPropSelector = true;
        scrollPos= Vector2.zero;
    }
}
