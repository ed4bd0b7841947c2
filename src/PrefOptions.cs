using System.Drawing;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// The options set in the Preferences dialog.
	/// </summary>
	public class PrefOptions
	{
		public bool CheckUpdate = true;
		public bool LoadLibrary = true;

		/// <summary>
		/// File types searched for in a directory, such as ".mp3"; the search stops at the first
		/// empty entry.
		/// </summary>
		public string[] searchFileTypes = new string[OrgGlobals.SIZE_OF_SEARCH_ARRAY];

		public Color MissingTrackColor = Color.LightSalmon;
		public Color DeadTrackColor = Color.LightGray;
		public Color RowIndicatorColor = Color.AliceBlue;

		public PrefOptions()
		{
			string[] defaultTypes = { ".mp3", ".m4a", ".m4p", ".aac", ".wav", ".aif", ".aiff" };

			for(int i = 0; i < searchFileTypes.Length; i++)
				searchFileTypes[i] = i < defaultTypes.Length ? defaultTypes[i] : "";
		}//end constructor
	}//end class PrefOptions
}//end namespace
