using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host, as `dotnet run --project host` does, and types commands.
static class Play
{
    public static void Start(string scene = null, params string[] bundles)
    {
        UnityEngine.PlayerPrefs.DeleteAll();
        Host.Start(scene, bundles);
    }

    // A second start: keeps what is saved in PlayerPrefs.
    public static void Restart()
    {
        Host.Start();
    }

    public static string Do(params string[] commands)
    {
        StringWriter output = new StringWriter();
        TextWriter console = System.Console.Out;
        System.Console.SetOut(output);
        try
        {
            foreach (string command in commands)
            {
                Host.Execute(command, output);
            }
        }
        finally
        {
            System.Console.SetOut(console);
        }
        return output.ToString();
    }
}
