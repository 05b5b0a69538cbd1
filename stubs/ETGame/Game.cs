// Stand-in for Enemy Territory (ET.exe), which this machine lacks. It opens the game console that
// MediaManager's GameConsole talks to (one line a connection on 127.0.0.1:27960, answered "ok") and writes
// each command to console.log beside it; for `demo "<name>"` also the demo file the game would play and
// whether that file is in its demos folder. `quit` ends it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

internal static class Game
{
    private static int Main(string[] args)
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        string mod = "etmain";
        for (int i = 0; i + 2 < args.Length; i++)
        {
            if (args[i] == "+set" && args[i + 1] == "fs_game" && args[i + 2].Trim('"').Length > 0)
                mod = args[i + 2].Trim('"');
        }

        TcpListener console = new TcpListener(IPAddress.Loopback, 27960);
        try
        {
            console.Start();
        }
        catch (SocketException)
        {
            Console.Error.WriteLine("The game's console is already open");
            return 1;
        }
        Log(folder, "started, fs_game " + mod);

        while (true)
        {
            using (TcpClient client = console.AcceptTcpClient())
            using (StreamReader reader = new StreamReader(client.GetStream()))
            {
                string line = reader.ReadLine();
                if (line == null)
                    continue;
                Log(folder, "] " + line);
                if (line.StartsWith("demo "))
                {
                    string demo = Path.Combine(Path.Combine(Path.Combine(folder, mod), "demos"), line.Substring(5).Trim().Trim('"') + ".dm_84");
                    Log(folder, "demo file " + demo + (File.Exists(demo) ? " (found)" : " (missing)"));
                }
                StreamWriter writer = new StreamWriter(client.GetStream());
                writer.WriteLine("ok");
                writer.Flush();
                if (line == "quit")
                    return 0;
            }
        }
    }

    private static void Log(string folder, string text)
    {
        File.AppendAllText(Path.Combine(folder, "console.log"), text + Environment.NewLine);
    }
}
