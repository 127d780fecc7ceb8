/*
 * Drives the player through Program.Step against a local data service and checks the GUI lines,
 * the transforms and the row counts that come back. The service starts once for the class. Each
 * test rebuilds the scene and waits for the table list, so it begins at the table menu. Commands
 * then pass through the same frame loop the player uses.
 */
using UnityEngine;
using Xunit;

// The scene is static: all tests stand in one class, which xunit runs a test at a time.
public class JobTests
{
    /// <summary>
    /// Runs once before the first test, so one listener on the port serves every test.
    /// </summary>
    static JobTests() => DataService.Start("http://localhost:28120/");

    ODataClient odata;

    public JobTests()
    {
        Program.BuildScene();
        // The empty step runs frames until the table list request and its callback are done.
        Program.Step("");
        odata = GameObject.Find("Main").GetComponent<ODataClient>();
    }

    /// <summary>
    /// Each matching row is counted in exactly one bar, so the sum is the number of rows the
    /// current filter keeps.
    /// </summary>
    int Rows() => odata.StatsResult.Sum(s => s.Count);

    [Fact]
    public void TwoFingerDragTurnsTheViewWithinItsLimitsAndScrollMovesTheCameraIn()
    {
        Transform pivot = GameObject.Find("Pivot").transform;
        Program.Step("drag -1000 -1000");
        // Rotations are compared as strings, which round to three decimals, so float noise cannot
        // fail the match.
        Assert.Equal((Quaternion.Euler(-90, 0, 0) * Quaternion.Euler(0, 90, 0)).ToString(), pivot.localRotation.ToString());
        Program.Step("drag 1000 1000");
        string held = Quaternion.Euler(0, -90, 0).ToString();
        Assert.Equal(held, pivot.localRotation.ToString());
        // A one-finger frame and then a drag while a GUI control holds the pointer must both leave
        // the held rotation alone.
        Input.touches = new[] { new Touch { deltaPosition = new Vector2(-100, -100) } };
        GameObject.RunFrame();
        GUIUtility.hotControl = 1;
        Program.Step("drag -100 -100");
        // Reset, since the static value would otherwise reach later tests.
        GUIUtility.hotControl = 0;
        Assert.Equal(held, pivot.localRotation.ToString());
        Program.Step("scroll 1");
        Assert.Equal("(0, 4.03, -16.12)", Camera.main.transform.position.ToString());
    }

    [Fact]
    public void StartListsTheTablesAndATableItsProperties()
    {
        Assert.Equal(new[] { "Select Table:", "[Cars]" }, GUILayout.drawn);
        Assert.StartsWith("Select Property:\n[Make]\n[Year]\n[Power]\n", Program.Step("Cars"));
    }

    [Fact]
    public void APropertyMakesOneBarPerValueInProportionToItsCount()
    {
        Program.Step("Cars");
        Program.Step("Make");
        // Skip(3) passes over Main, Pivot and Main Camera. With heights of 5 × count / largest
        // count, Kia holds the most rows and Audi half as many.
        Assert.Equal(new[] { "Audi 2.5", "Ford 3.75", "Kia 5" }, GameObject.all.Skip(3).Select(bar => bar.name + " " + bar.transform.localScale.y));
    }

    [Fact]
    public void TappingABarNarrowsTheNextPropertyAndAnotherBarReplacesIt()
    {
        Program.Step("Cars");
        Program.Step("Make");
        Program.Step("tap Ford");
        Program.Step("tap Kia");
        // Only Make=Kia shows, so the second tap replaced the first.
        Assert.StartsWith("Make=Kia → Year", Program.Step("Year"));
        Assert.Equal(20, Rows());
        Program.Step("tap 2018");
        // The header below shows Year=2018 alone, so this directly added range does not survive
        // the later tap on the same property.
        odata.GetComponent<QueryBuilder>().AddFilter("2016", "2019");
        Program.Step("tap 2018");
        Assert.StartsWith("Make=Kia and Year=2018 → Power", Program.Step("Power"));
        Assert.Equal(8, Rows());
    }

    [Fact]
    public void ManyNumbersGiveRangesThatHoldEveryRowAndClearStartsAgain()
    {
        Program.Step("Cars");
        Program.Step("Power");
        Assert.Equal(45, Rows());
        PropStat first = odata.StatsResult.First(), last = odata.StatsResult.Last();
        Program.Step("tap " + first.ValueMin + " - " + first.ValueMax);
        Program.Step("tap " + last.ValueMin + " - " + last.ValueMax);
        // Only the last range shows, written as a half-open interval.
        Assert.StartsWith($"Power>={last.ValueMin} and Power<{last.ValueMax} → Make", Program.Step("Make"));
        Assert.Equal(last.Count, Rows());
        Assert.StartsWith("Select Table:", Program.Step("Clear"));
        // Clear leaves just the three objects that BuildScene made.
        Assert.Equal(3, GameObject.all.Count);
        Program.Step("Cars");
        Assert.StartsWith(" → Year", Program.Step("Year"));
    }

    [Fact]
    public void AFailedOrBusyRequestIsLoggedAndDropsItsCallback()
    {
        StringWriter log = new StringWriter();
        Console.SetError(log);
        int calls = 0;
        // Listed but served by no file, so the service answers 404 and the menu stays on tables.
        odata.ApiMetaResult.Add("Trucks");
        Assert.StartsWith("Select Table:", Program.Step("Trucks"));
        Assert.Contains("404", log.ToString());
        odata.GetTableMetadata("Cars", () => calls += 10);
        odata.GetApiMetadata(() => calls += 100);
        Program.Step("");
        Assert.Contains("OData client is busy!", log.ToString());
        // The second request, made while the first is pending, is refused and logged, so only 10
        // is added, not 110.
        Assert.Equal(10, calls);
    }
}
