/*
 * Serializable list of app ids that RefreshOtherApps treats as already held.
 */
using System;
using System.Collections.Generic;

namespace CALVENEX
{
	[Serializable]
	public class AppProfile
	{
		public List<int> apps = new List<int>();
	}
}
