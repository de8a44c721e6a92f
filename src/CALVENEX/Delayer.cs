/*
 * Runs an action once after a delay, or repeatedly every period, on a new GameObject that is kept
 * across scene loads. Each static factory creates the object, adds this component and starts a
 * coroutine. The object destroys itself when that coroutine ends or when Stop is called.
 */
using UnityEngine;
using System;
using System.Collections;

namespace CALVENEX {
	public class Delayer : MonoBehaviour {

		/// <summary>
		/// Handle to the running coroutine, kept so Stop can halt it.
		/// </summary>
		Coroutine cor;
		/// <summary>
		/// Cleared by Stop. The cycle loop reads it only after each wait and call.
		/// </summary>
		bool work = true;


		/// <summary>
		/// Delay the specified delay and action.
		/// </summary>
		public static Delayer Delay(float delay, Action action) {
			// The method name is used only for the object's name and the log line, e.g. "Delay
			// OnTimeout".
			string nm = action.Method.Name;

			var obj = new GameObject("Delay " + nm);
			DontDestroyOnLoad(obj);
			Delayer del = obj.AddComponent<Delayer>();

			Logger.Log("Delayer: setting action " + nm + " for " + delay + "s action.");
			del.SetAction(delay, action);

			return del;
		}

		/// <summary>
		/// Cycle the specified period and action.
		/// </summary>
		public static Delayer Cycle(float period, Action action) {
			string nm = action.Method.Name;
			
			var obj = new GameObject("Cycle " + nm);
			DontDestroyOnLoad(obj);
			Delayer del = obj.AddComponent<Delayer>();
			
			Logger.Log("Delayer: setting action for  " + nm + " for " + period + "s cycle.");
			del.SetCycle(period, action);
			
			return del;
		}

		void SetAction(float delay, Action action) {
			this.cor = StartCoroutine(DelayCor(delay, action));
		}

		void SetCycle(float delay, Action action) {
			this.cor = StartCoroutine(CycleCor(delay, action));
		}

		/// <summary>
		/// Sets work to false, then stops the coroutine, then destroys the object.
		/// </summary>
		public void Stop() {
			work = false;

			if(cor != null) {
				StopCoroutine(cor);
			}
			
			Destroy(gameObject);
		}

		/// <summary>
		/// The first call comes after one full period, not at once. A period of 1 calls at about
		/// 1s, 2s, 3s and so on, until work is false.
		/// </summary>
		IEnumerator CycleCor(float delay, Action action) {
			while(work) {
				yield return new WaitForSeconds(delay);
				
				if(action != null) {
					action();
				}
			}
			
			Destroy(gameObject);
		}

		IEnumerator DelayCor(float delay, Action action) {
			yield return new WaitForSeconds(delay);
			
			if(action != null) {
				action();
			}
			
			Destroy(gameObject);
		}
	}
}
