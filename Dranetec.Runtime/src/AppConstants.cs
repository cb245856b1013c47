/*
 * Shared constants: Win32 key-down message codes, the window title, setting names that
 * GetAppSetting looks up in config and command-line flags, and a context key for HTML pages.
 */
namespace Dranetec.Runtime
{
	public static class AppConstants
	{
		public const int WM_KEYDOWN = 0x100;
		public const int WM_SYSKEYDOWN = 0x104;
		
		public const string ROOT_CONTEXT = "root@localhost";

		public const string APP_TITLE = "Dranetec Application Browser";

		public const string STARTUP_URL_PARAM = "startup";
		public const string NO_TITLE_PARAM = "notitle";
		public const string NO_MENU_PARAM = "nomenu";
		public const string NO_STATUS_PARAM = "nostatus";
		public const string NO_CACHE_PARAM = "nocache";
		
		public const string HTML_PAGE_PARAM = "html-page";

		public const string VIEW_DESCRIPTOR_XSD = "Dranetec-1.0.0.xsd"; 
	}
}
