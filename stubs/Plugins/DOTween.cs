// Stand-in for DG.Tweening (DOTween.Sequence, Sequence, Tweener, Transform.DOLocalMoveY, loops,
// delay, kill); tweens advance on the engine stand-in's frames through the plugin runner (see README).
using System;
using System.Collections.Generic;
using PluginSupport;
using UnityEngine;

namespace DG.Tweening {
	public enum LoopType {
		Restart,
		Yoyo,
		Incremental
	}

	public static class DOTween {
		static readonly List<Tween> playing = new List<Tween>();
		static bool hooked;

		public static Sequence Sequence() {
			Sequence s = new Sequence();
			s.Play();
			return s;
		}

		internal static void Track( Tween t ) {
			PluginRunner.Ensure();
			if( !hooked ) {
				hooked = true;
				PluginRunner.onFrame += Tick;
			}
			if( !playing.Contains( t ) ) {
				playing.Add( t );
			}
		}

		internal static void Untrack( Tween t ) {
			playing.Remove( t );
		}

		static void Tick( float dt ) {
			Tween[] now = playing.ToArray();
			for( int i = 0; i < now.Length; i++ ) {
				if( now[i].isPlaying && now[i].owner == null ) {
					now[i].Advance( dt );
				}
			}
			playing.RemoveAll( t => !t.isPlaying || t.owner != null );
		}
	}

	/// A tween that plays after its delay for loops cycles (-1: forever), each cycle Duration seconds long.
	public abstract class Tween {
		internal Sequence owner;
		internal bool isPlaying;
		internal bool started;
		float elapsed;
		float delay;
		int loops = 1;
		LoopType loopType = LoopType.Restart;

		internal abstract float Duration { get; }
		/// Captures the start values; called when the tween first plays past its delay.
		internal virtual void Startup() { }
		/// Sets the target to the tween's state at pos seconds into a cycle.
		internal abstract void Apply( float pos );

		public Tween SetLoops( int loops, LoopType loopType ) {
			this.loops = loops;
			this.loopType = loopType;
			return this;
		}

		public Tween SetDelay( float delay ) {
			this.delay = delay;
			return this;
		}

		public void Play() {
			isPlaying = true;
			if( owner == null ) {
				DOTween.Track( this );
			}
		}

		public void Pause() {
			isPlaying = false;
		}

		/// Stops the tween for good.
		public void Kill() {
			isPlaying = false;
			DOTween.Untrack( this );
		}

		/// Back to the start (and its delay), then plays.
		public void Restart() {
			Rewind();
			Play();
		}

		/// Back to the start values, paused.
		public void Rewind() {
			if( started ) {
				Apply( 0f );
			}
			elapsed = 0f;
			isPlaying = false;
		}

		internal void EnsureStarted() {
			if( !started ) {
				started = true;
				Startup();
			}
		}

		internal void Advance( float dt ) {
			elapsed += dt;
			if( elapsed < delay ) {
				return;
			}
			EnsureStarted();
			float d = Math.Max( Duration, 0.0001f );
			float t = elapsed - delay;
			int cycle = (int)( t / d );
			if( loops >= 0 && cycle >= Math.Max( 1, loops ) ) {
				cycle = Math.Max( 1, loops ) - 1;
				Apply( loopType == LoopType.Yoyo && cycle % 2 == 1 ? 0f : Duration );
				isPlaying = false;
				return;
			}
			float pos = t - cycle * d;
			Apply( loopType == LoopType.Yoyo && cycle % 2 == 1 ? d - pos : pos );
		}
	}

	/// Tweens one float from its value at start-up to an end value, easing out (quad).
	public class Tweener : Tween {
		readonly Func<float> getter;
		readonly Action<float> setter;
		readonly float endValue;
		readonly float duration;
		float startValue;

		internal Tweener( Func<float> getter, Action<float> setter, float endValue, float duration ) {
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
		}

		internal override float Duration { get { return duration; } }

		internal override void Startup() {
			startValue = getter();
		}

		internal override void Apply( float pos ) {
			float x = duration > 0f ? Mathf.Clamp01( pos / duration ) : 1f;
			x = 1f - ( 1f - x ) * ( 1f - x );
			setter( startValue + ( endValue - startValue ) * x );
		}
	}

	/// Plays the appended tweens one after another.
	public class Sequence : Tween {
		readonly List<Tween> items = new List<Tween>();
		readonly List<float> offsets = new List<float>();
		float duration;

		internal Sequence() { }

		internal override float Duration { get { return duration; } }

		public Sequence Append( Tween t ) {
			DOTween.Untrack( t );
			t.owner = this;
			items.Add( t );
			offsets.Add( duration );
			duration += t.Duration;
			return this;
		}

		internal override void Apply( float pos ) {
			for( int i = items.Count - 1; i >= 0; i-- ) {
				if( pos < offsets[i] && items[i].started ) {
					items[i].Apply( 0f );
				}
			}
			for( int i = 0; i < items.Count; i++ ) {
				if( pos >= offsets[i] ) {
					items[i].EnsureStarted();
					items[i].Apply( Math.Min( pos - offsets[i], items[i].Duration ) );
				}
			}
		}
	}

	public static class ShortcutExtensions {
		/// Moves the transform's local y to endValue over duration seconds; stops if the transform is destroyed.
		public static Tweener DOLocalMoveY( this Transform target, float endValue, float duration ) {
			Tweener t = null;
			t = new Tweener( () => target.localPosition.y, y => {
				if( target == null ) {
					t.Pause();
					return;
				}
				Vector3 p = target.localPosition;
				p.y = y;
				target.localPosition = p;
			}, endValue, duration );
			t.Play();
			return t;
		}
	}
}
