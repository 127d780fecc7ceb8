using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(ODataClient))]
public class BarGenerator : MonoBehaviour
{
    List<GameObject> bars = new List<GameObject>();

    // One bar for each stat, in a row centred on the origin; the tallest count is 5 units high.
    public void Generate()
    {
        List<PropStat> stats = GetComponent<ODataClient>().StatsResult;
        int maxCount = stats.Max(s => s.Count);
        QueryBuilder query = GetComponent<QueryBuilder>();
        for (int i = 0; i < stats.Count; i++)
        {
            GameObject bar = GameObject.CreatePrimitive(PrimitiveType.Cube);
            bar.name = stats[i].ValueMin == stats[i].ValueMax ? stats[i].ValueMin : stats[i].ValueMin + " - " + stats[i].ValueMax;
            float height = 5f * stats[i].Count / maxCount;
            bar.transform.localScale = new Vector3(0.8f, height, 0.8f);
            bar.transform.position = new Vector3(i - (stats.Count - 1) / 2f, height / 2, 0);
            BarStat barStat = bar.AddComponent<BarStat>();
            barStat.Stat = stats[i];
            barStat.Query = query;
            bars.Add(bar);
        }
    }

    public void Clear()
    {
        foreach (GameObject bar in bars)
            Destroy(bar);
        bars.Clear();
    }
}

public class BarStat : MonoBehaviour
{
    public PropStat Stat;
    public QueryBuilder Query;

    // Unity calls this when the bar is clicked or tapped: the query is narrowed to the bar's value.
    void OnMouseUpAsButton()
    {
        Query.AddFilter(Stat.ValueMin, Stat.ValueMax);
    }
}
