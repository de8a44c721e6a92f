// Support for the plugin stand-ins (not a stand-in itself): a hidden MonoBehaviour that runs queued
// callbacks on the engine's main thread and ticks the tweens, once per frame of the engine stand-in.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace PluginSupport {
	internal class PluginRunner : MonoBehaviour {
		static PluginRunner instance;
		static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
		internal static event Action<float> onFrame;

		/// Creates the runner object; call it on the main thread before anything is posted. A new runner
		/// (first use, or after the engine's objects were reset) drops what was posted for the old one.
		internal static void Ensure() {
			if( instance == null ) {
				Action stale;
				while( queue.TryDequeue( out stale ) ) { }
				GameObject go = new GameObject( "PluginRunner" );
				DontDestroyOnLoad( go );
				instance = go.AddComponent<PluginRunner>();
			}
		}

		/// Runs the action on the main thread during the next frame (safe from any thread).
		internal static void Post( Action action ) {
			queue.Enqueue( action );
		}

		void Update() {
			int count = queue.Count;
			Action action;
			while( count-- > 0 && queue.TryDequeue( out action ) ) {
				try {
					action();
				} catch( Exception ex ) {
					Debug.LogException( ex );
				}
			}
			if( onFrame != null ) {
				onFrame( Time.deltaTime );
			}
		}
	}
}
