using System;
using UnityEngine;

namespace CALVENEX
{
	/// <summary>
	/// Turns the hardware keys into game events: Escape (the phone's back button) and Return.
	/// </summary>
	public class InputManager : MonoBehaviour
	{
		public static Action OnEscapeButton;
		public static Action OnReturnButton;

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Logger.Log("InputManager: escape.");
				if (OnEscapeButton != null) OnEscapeButton();
			}

			if (Input.GetKeyDown(KeyCode.Return))
			{
				if (OnReturnButton != null) OnReturnButton();
			}
		}
	}
}
