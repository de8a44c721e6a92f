// The start (host code, not a stand-in): `dotnet run --project example [userId] [userName]` signs in
// that user through the sign-in stand-in, builds the scene and runs the frame loop until Ctrl+C, or
// for AZI_RUN_SECONDS seconds when that is set. The game's log (Logger's file) goes to the console, with a line for
// what the screen shows whenever that changes; Escape is the phone's back button, Enter its return.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Example {
	public static class Program {
		public static int Main(string[] args) {
			string userId = args.Length > 0 ? args[0] : "player1";
			string userName = args.Length > 1 ? args[1] : "Player";
			double seconds = double.TryParse(Environment.GetEnvironmentVariable("AZI_RUN_SECONDS"), out double s) ? s : double.PositiveInfinity;
			DateTime end = double.IsInfinity(seconds) ? DateTime.MaxValue : DateTime.UtcNow.AddSeconds(seconds);

			bool stop = false;
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop = true; };

			string shown = null;
			Action show = () => { string screen = Scene.Describe(); if (screen != shown) Console.WriteLine(shown = screen); };
			CALVENEX.Visual.UIManager.onStateChanged += state => show();
			Scene.Build(userId, userName);
			while (!stop && DateTime.UtcNow < end) {
				while (!Console.IsInputRedirected && Console.KeyAvailable) {
					ConsoleKey key = Console.ReadKey(true).Key;
					if (key == ConsoleKey.Escape || key == ConsoleKey.Backspace) Input.PressKey(KeyCode.Escape);
					if (key == ConsoleKey.Enter) Input.PressKey(KeyCode.Return);
				}
				EngineLoop.RunFrame();
				EchoLog();
				show();
				Thread.Sleep(33);
			}
			EngineLoop.ApplicationQuit();
			EchoLog();
			return 0;
		}

		static string logFile;
		static long logRead;

		/// Prints what the game's Logger has added to its newest file since the last call.
		static void EchoLog() {
			string dir = Path.Combine(Application.persistentDataPath, "Logs");
			string newest = Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(File.GetLastWriteTimeUtc).LastOrDefault() : null;
			if (newest == null) return;
			if (newest != logFile) { logFile = newest; logRead = 0; }
			using (var stream = new FileStream(newest, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)) {
				stream.Seek(logRead, SeekOrigin.Begin);
				string text = new StreamReader(stream).ReadToEnd();
				logRead = stream.Position;
				Console.Write(text);
			}
		}
	}
}
