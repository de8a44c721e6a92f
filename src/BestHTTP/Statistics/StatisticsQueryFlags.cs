/*
 * Bit flags that choose which statistics to query; All is 255 and so covers every defined bit.
 */
using System;

namespace BestHTTP.Statistics
{
	[Flags]
	public enum StatisticsQueryFlags : byte
	{
		Connections = 1,
		Cache = 2,
		Cookies = 4,
		All = 255
	}
}
