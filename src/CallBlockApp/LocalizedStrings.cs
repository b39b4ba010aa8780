/*
 * Gives data bindings one shared ResContainer instance through which to reach localized texts.
 */
using CallBlockApp.Res;

namespace CallBlockApp
{
    public class LocalizedStrings
	{
        private static ResContainer m_resContainer = new ResContainer();

		public LocalizedStrings()
		{
		}

		public ResContainer ResourceContainer
		{
			get { return m_resContainer; }
		}
	}
}
