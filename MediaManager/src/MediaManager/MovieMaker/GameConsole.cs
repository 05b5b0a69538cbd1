using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Ultraviolet.MovieMaker
{
    // The console of the running game (0: Enemy Territory, 1: Quake 3). The game takes one console
    // line a connection on its console port on this machine and answers "ok" once it took it.
    public class GameConsole
    {
        public const int ConsolePort = 27960;

        // Both games take their console lines on the same port here
        public GameConsole(int game)
        {
        }

        public bool IsGameRunning
        {
            // A null line only opens and closes a connection, so an open port counts as a running
            // game and nothing is sent.
            get { return Send(null); }
        }

        // Looks for the game's console again, giving a game that is starting a few seconds to open it
        public void ReScan()
        {
            // At most 30 tries 100 ms apart, about three seconds.
            for (int i = 0; i < 30 && !IsGameRunning; i++)
            {
                Thread.Sleep(100);
            }
        }

        public bool PrintConsole(string text)
        {
            return Send(text);
        }

        private bool Send(string text)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, ConsolePort);
                    if (text == null)
                    {
                        return true;
                    }
                    // An answer missing after three seconds throws and is reported as false.
                    client.ReceiveTimeout = 3000;
                    NetworkStream stream = client.GetStream();
                    StreamWriter writer = new StreamWriter(stream);
                    writer.WriteLine(text);
                    writer.Flush();
                    // Any other answer, or a closed connection, counts as not taken.
                    return "ok".Equals(new StreamReader(stream).ReadLine());
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
