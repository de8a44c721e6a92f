using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CALVENEX.Networking;
using CALVENEX.Visual;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Starts the game as the start does (Example.Scene) against one in-process server stand-in. Each
	/// test starts it afresh: the engine's objects are destroyed and the statics that a new process
	/// would have fresh (ClientManager's started cycles, handlers of destroyed objects) are cleared.
	/// </summary>
	public static class TestGame
	{
		static readonly List<string> serverLog = new List<string>();
		public static readonly GameServer.Server server = StartServer();

		static GameServer.Server StartServer()
		{
			Environment.SetEnvironmentVariable("AZI_DATA_PATH", Path.Combine(Path.GetTempPath(), "azi-tests-" + Environment.ProcessId));
			PlayerPrefs.Reload();
			var s = new GameServer.Server(0) { JoinDelay = 0.2f, BotDelay = 0.05f, TrickDelay = 0.1f, NewGameDelay = 0.3f };
			s.Log = line => { lock (serverLog) serverLog.Add(line); };
			s.Start();
			NetworkConfiguration.port = s.Port;
			return s;
		}

		public static bool ServerSaid(string text)
		{
			lock (serverLog) return serverLog.Exists(l => l.Contains(text));
		}

		/// <summary>Starts the game signed in as this id and runs it until the screen shows, tapping OK on notices
		/// (a new player's first achievement) on the way to another screen; the rooms screen counts once the
		/// achievements that come after sign-in have arrived.</summary>
		public static void Start(string userId, ScreenState until = ScreenState.rooms, float seconds = 15)
		{
			GameServer.Server s = server;
			Restart();
			Scene.Build(userId, userId);
			Run(() => {
				if (until != ScreenState.notification && Scene.state == ScreenState.notification) {
					Scene.ui.OkNotify();
				}
				return Scene.state == until && (until != ScreenState.rooms || CALVENEX.Achievements.AchievmentsManager.userAchieves.Count > 0);
			}, seconds);
		}

		/// <summary>Runs frames until the condition holds; fails the test with what the screen shows if it never does.</summary>
		public static void Run(Func<bool> condition, float seconds = 10)
		{
			Assert.True(Scene.RunUntil(condition, seconds), "the screen shows " + Scene.Describe());
		}

		static void Restart()
		{
			// The old game leaves its table and signs out; what its socket had queued goes with the process.
			while (CALVENEX.CoreManager.inTable || CALVENEX.CoreManager.inAccount) {
				CALVENEX.CoreManager.Leave("test restart");
			}
			ClientManager.Disconnect("test restart");
			var client = (Client)typeof(ClientManager).GetField("client", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			while (client.packets.Count > 0) client.packets.Dequeue();
			while (client.events.Count > 0) client.events.Dequeue();
			EngineLoop.Reset();
			CALVENEX.Achievements.AchievmentsManager.userAchieves.Clear();
			// Images still loading when the last game stopped would never finish: a new process has none cached.
			((System.Collections.IList)typeof(CALVENEX.AssetSystem.AssetManager).GetField("assets", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
			Fresh(typeof(ClientManager), "init");
			Fresh(typeof(CALVENEX.SocialManager), "_authenticated");
			Fresh(typeof(CALVENEX.SocialManager), "_authOnProcess");
			foreach (Type type in typeof(ClientManager).Assembly.GetTypes()) {
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !type.IsGenericTypeDefinition) {
						field.SetValue(null, WithoutDestroyed((Delegate)field.GetValue(null)));
					}
				}
			}
		}

		static void Fresh(Type type, string flag)
		{
			type.GetField(flag, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		}

		static Delegate WithoutDestroyed(Delegate handlers)
		{
			if (handlers == null) {
				return null;
			}
			Delegate kept = null;
			foreach (Delegate d in handlers.GetInvocationList()) {
				if (!(d.Target is UnityEngine.Object o) || o) {
					kept = Delegate.Combine(kept, d);
				}
			}
			return kept;
		}
	}
}
