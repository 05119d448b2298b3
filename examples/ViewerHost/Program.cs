// The example host's start: the engine is started with the program's link message on its command
// line, "-parentHWND <window> LinkMessage:...", which the viewer reads as the fourth command-line
// argument. Without it the viewer runs on its own (Boot.requestMode off) and builds its main scene
// at once. Ctrl+C stands for closing the engine's window.
using System;
using UnityEngine;

namespace LorviZa.ViewerHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                Application.Quit();
            };
            EngineHost.Start(requestMode: args.Length >= 3);
            EngineHost.Run();
            EngineHost.Quit();
        }
    }
}
