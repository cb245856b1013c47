/*
 * Carries a target URI; LoadView catches it and loads that URI instead, unless the runtime is
 * shutting down.
 */
using System;


namespace Dranetec.Runtime
{
	internal class ViewRedirectionException : Exception
	{
		private string m_RedirectUri;
		
		public ViewRedirectionException(string redirectUri) 
			: base(null)
		{
			m_RedirectUri = redirectUri;
		}
		
		public string RedirectUri
		{
			get { return m_RedirectUri; }
		}
	}
}
