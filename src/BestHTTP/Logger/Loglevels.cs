/*
 * Logging thresholds stored as a byte, ordered from All at 0 up to None at 5.
 */
using System;
namespace BestHTTP.Logger
{
		public enum Loglevels : byte
		{
				All,
				Information,
				Warning,
				Error,
				Exception,
				None
		}
}
