/*
 * Lazily builds one shared Settings instance on first read of Value, rechecking null inside the
 * lock so threads that waited there do not build another.
 */
namespace Dependency.Properties
{
	public class Settings : System.Configuration.ApplicationSettingsBase
	{
		private static Settings m_Value;
		private static object m_SyncObject = new object();

		public Settings()
		{
		}

		public static Settings Value
		{
			get
			{
				if (m_Value == null)
				{
					lock (m_SyncObject)
					{
						if (m_Value == null)
						{
							m_Value = new Settings();
						}
					}
				}
				return m_Value;
			}
		}
	}
}
