using System;

namespace Player
{
    /// <summary>The start: loads the title and plays typed commands from standard input.</summary>
    public static class Program
    {
        public static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var player = new GamePlayer();
            player.Start();
            string line;
            while ((line = Console.ReadLine()) != null && player.Execute(line)) { }
        }
    }
}
