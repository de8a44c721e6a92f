using UnityEngine;
using CALVENEX.Visual;

namespace CALVENEX
{
	/// <summary>
	/// The table's seat layout. The scene gives one dummy per seat (eight, the largest table),
	/// dummy 0 being the local player's place; server seat indexes are turned so that the local
	/// player's own seat lands on dummy 0 and the others follow it in order.
	/// </summary>
	public class AziPlayerPlacement : MonoBehaviour
	{
		[SerializeField]
		private PlayerDummy[] _dummies;

		private static AziPlayerPlacement instance;

		/// <summary>
		/// Server seat index of the local player, set by AziPlayer.SetPos.
		/// </summary>
		public static int localServerIndex = 0;

		public static PlayerDummy[] dummies
		{
			get { return instance._dummies; }
		}

		void Awake()
		{
			instance = this;
		}

		/// <summary>
		/// For eight dummies and the local player at seat 3: seat 3 gives 0, seat 4 gives 1 and
		/// seat 2 gives 7.
		/// </summary>
		public static int TransformIndex(int serverIndex)
		{
			int count = dummies.Length;
			return ((serverIndex - localServerIndex) % count + count) % count;
		}
	}
}
