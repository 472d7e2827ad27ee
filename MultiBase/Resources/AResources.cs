using System.Globalization;
using System.Resources;

namespace MultiBase.Resources
{
	/// <summary>
	/// The programs' texts, looked up by their IDS_ keys in the string table of the selected language.
	/// </summary>
	public class AResources
	{
		private static ResourceManager mResourceManager = new ResourceManager("MultiBase.Resources.Strings", typeof(AResources).Assembly);
		private static CultureInfo mCulture = CultureInfo.CurrentUICulture;

		public static void selectLanguage(string language)
		{
			mCulture = new CultureInfo(language);
		}

		public static string GetString(string id)
		{
			return mResourceManager.GetString(id, mCulture);
		}

		public static void release()
		{
			mResourceManager.ReleaseAllResources();
		}
	}
}
