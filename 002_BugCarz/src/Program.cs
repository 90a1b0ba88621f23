using System;

namespace BugCarz
{
    public static class Program
    {
        /// <summary>
        /// Starts the game. Content is read relative to the program's folder.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;

            using (var game = new BugCarzGame())
            {
                game.Run();
            }
        }
    }
}
