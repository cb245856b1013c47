/*
 * Holds a request's location and referer, and parses the location's query string into the
 * Parameters dictionary again whenever Location is set.
 */
using System;

using System.Collections.Generic;

using Dranetec.Core;

namespace Dranetec.Runtime
{

	public class ApplicationRequest : IApplicationRequest
	{	
		private Uri m_Referer;		
		private Uri m_Location;
		private IDictionary<string, object> m_Parameters;

		public ApplicationRequest(Uri location, Uri referer) 
		{
			m_Location = location;
			m_Referer = referer;
			m_Parameters = new Dictionary<string, object>();
			
			Initialize();
		}
		
		public Uri Location
		{
			get { return m_Location; }
			// Clearing before Initialize drops the previous location's parameters, and also any
			// entries added by hand through Parameters.
			set { m_Location = value; m_Parameters.Clear(); Initialize(); } 
		}
		
		public Uri Referer
		{	
			get { return m_Referer; }
			set { m_Referer = value; } 
		}
		
		public IDictionary<string, object> Parameters
		{
			get { return m_Parameters; }
			set { m_Parameters = value; } 
		}
		
		/// <summary>
		/// Takes the text after the first '?' and splits it on '&amp;'. Each piece with exactly one
		/// '=' is URL-decoded and stored, and a later duplicate key overwrites an earlier one.
		/// Example: "?a=1&amp;a=2&amp;b&amp;c=x=y" yields only a = "2".
		/// </summary>
		private void Initialize() 
		{
			string queryString = null;
			
			string uri = m_Location == null ? "" : m_Location.AbsoluteUri;
			
			if (m_Location != null)
			{
				int pos = uri.IndexOf("?");

				if (pos > -1) queryString = uri.Substring(pos + 1);
				
				if (queryString != null) 
				{
					string[] queryVars = null;

					if (queryString.IndexOf('&') > 0) 
					{
						queryVars = queryString.Split('&');
					} 
					else 
					{
						queryVars = new String[] { queryString };
					}

					foreach (string queryVar in queryVars) 
					{
						string[] queryVarArray = queryVar.Split('=');
						
						if (queryVarArray.Length == 2) 
						{
							string key = UriUtils.UrlDecode(queryVarArray[0]);
							string value = UriUtils.UrlDecode(queryVarArray[1]);
							
							m_Parameters[key] = value;
						}
					}
				}
			}
		}
	}
}
