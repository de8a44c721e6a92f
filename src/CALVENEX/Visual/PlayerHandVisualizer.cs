namespace CALVENEX.Visual {
	/// <summary>
	/// Another player's hand at the seat: only the number of cards is known, so backs are shown.
	/// </summary>
	public class PlayerHandVisualizer : HandVisualizer {
		private int _count;

		public int count {
			get {
				return _count;
			}
			set {
				_count = value;
				Refresh(value);
			}
		}
	}
}
