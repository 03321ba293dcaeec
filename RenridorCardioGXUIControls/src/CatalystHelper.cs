/*
 * Reports true when the running process's main executable is named Catalyst.exe, compared
 * case-insensitively.
 */
using System.Diagnostics;
using System.IO;

namespace Renridor.CardioGX.UI.Controls
{
	public class CatalystHelper
	{
        public static bool DesignMode
		{
			get
			{
				string moduleFileName = Process.GetCurrentProcess().MainModule.FileName;
				return 0 == string.Compare( Path.GetFileName( moduleFileName ), "Catalyst.exe", true );
			}
		}

	}
}
