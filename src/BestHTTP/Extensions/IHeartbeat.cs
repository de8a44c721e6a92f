/*
 * Receives a periodic update that carries a TimeSpan.
 */
using System;

namespace BestHTTP.Extensions
{
	public interface IHeartbeat
	{
		void OnHeartbeatUpdate(TimeSpan dif);
	}
}
