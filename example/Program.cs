using System;
using System.IO;

namespace Example
{
    /// <summary>
    /// dotnet run --project example -- [DATA_DIR]: starts the game and answers typed commands.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var dataDir = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "CutTheBalloon");
            Directory.CreateDirectory(dataDir);
            Host.Start(dataDir);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                Console.WriteLine(Commands.Run(line));
            }
        }
    }
}
