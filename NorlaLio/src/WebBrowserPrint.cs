/*
 * Prints a file or URL by loading it in a WebBrowser, pumping messages with DoEvents until loading
 * completes.
 */
using System.Windows.Forms;
using System.Web;

namespace NorlaLio {
	public class WebBrowserPrint {
		public static void Print(string pcFile) {
			WebBrowser wb = new WebBrowser();

			wb.Navigate(pcFile);	
			while(wb.ReadyState !=WebBrowserReadyState.Complete) {
				Application.DoEvents();
			}	
			wb.Print();			
		}
	}
}
