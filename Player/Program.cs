// The player: builds the scene that Unity would load and runs its frames, a line of input a step.
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        BuildScene();
        for (string line = ""; line != null; line = Console.ReadLine())
            Console.WriteLine(Step(line));
    }

    public static void BuildScene()
    {
        GameObject.all.Clear();
        GameObject main = new GameObject("Main");
        main.AddComponent<ODataClient>().UseLocalEndpoint = true;
        main.AddComponent<BarGenerator>();
        main.AddComponent<QueryBuilder>();
        new GameObject("Pivot").AddComponent<ThirdPersonRot>();
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 5, -20);
    }

    // Does what the line says in one frame, runs frames until no request or callback is pending, then
    // tells what the GUI drew and where each object stands.
    public static string Step(string line)
    {
        string[] words = line.Split(' ');
        if (words[0] == "tap")
            GameObject.Find(line.Substring(4))?.SendMessage("OnMouseUpAsButton");
        else if (words[0] == "drag")
            Input.touches = new[] { new Touch { deltaPosition = new Vector2(float.Parse(words[1]), float.Parse(words[2])) }, new Touch() };
        else if (words[0] == "scroll")
            Input.scroll = float.Parse(words[1]);
        else
            GUILayout.pressed = line;
        GameObject.RunFrame();
        Input.touches = new Touch[0];
        Input.scroll = 0;
        ODataClient odata = GameObject.Find("Main").GetComponent<ODataClient>();
        do
        {
            Thread.Sleep(10);
            GameObject.RunFrame();
        } while (odata.IsBusy || odata.callback != null);
        return string.Join("\n", GUILayout.drawn.Concat(GameObject.all.Select(g =>
            $"{g.name} {g.transform.position} {g.transform.localRotation} {g.transform.localScale}")));
    }
}
