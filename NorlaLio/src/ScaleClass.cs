/*
 * Talks to a scale over a serial port, and Com_Init must succeed before GetWeight can return a
 * value. GetWeight sends "W", waits, reads whatever has arrived and trims the reply. When lLogFile
 * is set, every exchange is appended to a daily log on the system drive. Status holds the last
 * connection state or error message.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.IO.Ports;

namespace NorlaLio
{
	public class ScaleClass
	{
		public String Com_Port = "COM1";
		public string WinDir;
		public string Status = "Wait for an action";
		public SerialPort sp;
		public string DestFile = "Scale.log";
		public FileStream fs;
		public StreamWriter sw;
		public bool lLogFile = false;

		public int Com_Init()
		{
			// Keeps the first three characters of the system directory, so "C:\Windows\system32"
			// gives "C:\".
			WinDir = string.Concat(Environment.SystemDirectory.Take(3));

			// A port that is already open is kept, so repeated calls return 0 without reopening
			// it.
			if (sp == null)
			{
				try
				{
					sp = new SerialPort(Com_Port, 9600, Parity.Odd, 7, StopBits.One);
					sp.ReadTimeout = 100;
					sp.WriteTimeout = 100;

					sp.Close();
					sp.Open();
					sp.DiscardInBuffer();
					sp.DiscardOutBuffer();

					Status = "Port com connected";
				}
				catch (Exception e)
				{
					Status = " (" + e.Message + ")\n Portname : " + sp.PortName + ", Parity : " + sp.Parity + ", Stop bit : " + sp.StopBits + ", Data bits " + sp.DataBits;
					// The port that did not open is dropped, so the next call tries again.
					sp = null;
					return -1;
				}
			}
			return 0;
		}

		private bool WriteToFile(string st)
		{
			if (lLogFile)
			{
				try
				{
					// A new folder is started each day, named by the date in yyyyMMdd form. The
					// file inside it is opened in append mode on every call.
					string cPath = WinDir + "Log\\" + DateTime.Now.ToString("yyyyMMdd") + "\\";

					if (!Directory.Exists(cPath))
						Directory.CreateDirectory(cPath);
					fs = new FileStream(cPath + DestFile, FileMode.Append, FileAccess.Write);
					sw = new StreamWriter(fs);
					sw.WriteLine(DateTime.Now + "&" + st);
					sw.Close();
				}
				catch (Exception)
				{
					return false;
				}
			}
			return true;
		}
		#region FonctionOperation
		public bool GetWeight(out string weightLB)
		{
			weightLB = "0";
			if (sp == null)
				return false;

			try
			{
				sp.DiscardInBuffer();
				sp.DiscardOutBuffer();
				sp.Write("W");
				WriteToFile("Out --> W");
				// The pause gives the scale time to answer. A slower reply is cut short, because
				// ReadExisting returns only what is already buffered.
				Thread.Sleep(200);
				string reply = sp.ReadExisting();
				WriteToFile("In <-- " + reply);
				if (reply == null || reply.Length < 2)
					return false;
				// Drops the first and last characters, so a reply of "X123Y" gives "123". A
				// two-character reply gives an empty string and still counts as success.
				weightLB = reply.Substring(1, reply.Length - 2);
			}
			catch (Exception e)
			{
				Status = e.Message;
				return false;
			}
			return true;
		}
		#endregion

	}
}
