/*
 * Holds a private file-existence check that wraps File.Exists.
 */
using System.IO;

namespace NorlaLio
{
	internal class IOClass 
	{
		private static bool FileExist(string pstrFile)
		{

			return File.Exists(pstrFile);

		}

    }
    
    
}
