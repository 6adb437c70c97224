namespace Utility.Configuration
{
	/// <summary>
	/// Holds a default IConfig configuration object for use by other
	/// Utility.Configuration classes.
	/// </summary>
	internal static class ConfigHelper
	{
		/// <summary>
		/// Stays null until assigned, so readers must handle a missing default configuration.
		/// </summary>
		static IConfig mAppConfig = null;
		/// <summary>
		/// Stored implementation of <see cref="Utility.Configuration.IConfig"/> for use as
		/// a default configuration by Utility.Configuration.
		/// </summary>
		public static IConfig AppConfig
		{
			get { return mAppConfig; }
			set { mAppConfig = value; }
		}

	}
}
