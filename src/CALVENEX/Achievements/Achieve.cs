using System;

namespace CALVENEX.Achievements
{
	/// <summary>
	/// One achievement from the server's list: its reward, texts and, for partner apps, the store
	/// links and bundle id.
	/// </summary>
	[Serializable]
	public class Achieve
	{
		public int id;
		public AchieveType type;
		public long aziks;
		public long chips;
		public string link = string.Empty;
		public string descriptionEng = string.Empty;
		public string descriptionRus = string.Empty;
		public string androidId = string.Empty;
		public string appStoreLink = string.Empty;
		public string googlePlayLink = string.Empty;
		public string appImageLink = string.Empty;

		public Achieve(int id)
		{
			this.id = id;
		}

		/// <summary>
		/// Takes the type's name ("site", "app", ...) in any case, or its number; anything else is
		/// a plain achievement.
		/// </summary>
		public void ParseType(string str)
		{
			AchieveType parsed;
			if (!string.IsNullOrEmpty(str) && Enum.TryParse(str.Trim(), true, out parsed) && Enum.IsDefined(typeof(AchieveType), parsed))
				type = parsed;
			else
				type = AchieveType.achieve;
		}
	}
}
