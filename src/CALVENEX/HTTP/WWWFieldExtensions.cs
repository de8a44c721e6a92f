namespace CALVENEX.HTTP
{
	public static class WWWFieldExtensions
	{
		/// <summary>
		/// Form fields as "variable=value" pairs joined by '&', for the request logs.
		/// </summary>
		public static string FieldsToString(this WWWField[] fields)
		{
			if (fields == null) {
				return string.Empty;
			}
			string[] pairs = new string[fields.Length];
			for (int i = 0; i < fields.Length; i++) {
				pairs[i] = fields[i].variable + "=" + fields[i].value;
			}
			return string.Join("&", pairs);
		}
	}
}
