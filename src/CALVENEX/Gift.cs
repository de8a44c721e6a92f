/*
 * Serializable record of one gift: id, category, time, name, sprite link, prices in chips and
 * aziks, and sender; ToString prints every field on one bracketed line.
 */
using System;

namespace CALVENEX {
	[Serializable]
	public class Gift {
		public int id;
		public int categoryId;
		public int time;
		public string name = string.Empty;
		public string link = string.Empty;
		public long price;
		public int priceAziks;
		public string fromName = string.Empty;
		public int fromId;

		public Gift() { }

		public override string ToString()
		{
			return string.Format("[id:{0}, catId:{1}, name:{2}, time:{3}, price:{4}, priceAziks:{5}, link:{6}, from:{7}, fromId:{8}]", id, categoryId, name, time, price, priceAziks, link, fromName, fromId);
		}
	}
}
