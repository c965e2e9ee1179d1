// The example that does Unity's part: it starts the game and reads commands, one a line, until
// quit, the end of input, or Application.Quit().
using System;

namespace Player
{
    public static class Program
    {
        public static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var player = new GamePlayer(Console.Out);
            player.Start();
            string line;
            while (!player.HasQuit && (line = Console.ReadLine()) != null)
                player.Execute(line);
        }
    }
}
