// Stand-in for the game's server: packs a plain content folder into the folder it serves, then
// serves it on 127.0.0.1 until it is stopped.
// Usage: GameServer <port> <plain content folder> <folder to serve>
using System;
using System.Threading;

namespace GameServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            ContentPacker.Pack(args[1], args[2]);
            using (new Server(int.Parse(args[0]), args[2]))
            {
                Console.WriteLine("GameServer: serving " + args[2] + " on 127.0.0.1:" + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
