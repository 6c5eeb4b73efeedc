/*
 * Talks to a weighing scale over a serial port: Com_Init opens the port once at 9600 baud with 7
 * data bits, odd parity and one stop bit, and GetWeight sends a 'W' command, waits, and reads back
 * the reply. When lLogFile is set, each exchange is appended to a dated log file under a Log
 * folder at the root of the system drive. Status holds a text message about the last outcome.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.IO;
using System.Threading;

namespace NorlaLio.Scales
{
    class Scales
    {
        public string Com_Port = "COM1";
        public string Status = "Wait for an action";
        public string DestFile = "Scale.log";
        public string WinDir;
        
        public SerialPort sp;
        public FileStream fs;
        public StreamWriter sw;
        public bool lLogFile;

        /// <summary>
        /// Returns 0 when the port is open, including when an earlier call already opened it, and
        /// -1 on failure. WinDir is set here, so call it before any logging; e.g.
        /// 'C:\Windows\system32' gives 'C:\'.
        /// </summary>
        public Int32 Com_Init()
        {
            WinDir = Environment.SystemDirectory.Substring(0, 3);
            if (sp == null)
            {
                try
                {
                    sp = new SerialPort(this.Com_Port, 9600, Parity.Odd, 7, StopBits.One);
                    sp.ReadTimeout = 100;
                    sp.WriteTimeout = 100;
                    sp.DiscardNull = false;
                    sp.Open();
                    sp.DiscardInBuffer();
                    sp.DiscardOutBuffer();
                    this.Status = "Port com connected";
                    return 0;
                }
                catch (Exception ex)
                {
                    this.Status = " (" + ex.Message + ")" + "\n Portname : " + sp.PortName + ", Parity : " + sp.Parity + ", Stop bit : " + sp.StopBits + ", Data bits " + sp.DataBits;
                    sp = null;
                    return -1;
                }


            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns true when logging is off or the line was written. The folder is WinDir +
        /// 'Log\yyyyMMdd\', so each day gets its own folder, and each line holds the time, an
        /// '&amp;', then the text.
        /// </summary>
        private Boolean WriteToFile(string st)
        {
            if (lLogFile)
            {
                try
                {
                    string Directory = WinDir + "Log\\" + System.DateTime.Now.ToString("yyyyMMdd") + "\\";
                    if (!System.IO.Directory.Exists(Directory))
                    {
                        System.IO.Directory.CreateDirectory(Directory);
                    }
                    fs = new FileStream(Directory + this.DestFile, FileMode.Append, FileAccess.Write);
                    sw = new StreamWriter(fs);
                    sw.WriteLine(System.DateTime.Now + "&" + st);
                    sw.Close();
                }
                catch (Exception)
                {
                    return (false);
                }
            }
            return (true);
        }

        /// <summary>
        /// Returns false, with weightLB left at '0', when the port is not open, the reply is
        /// shorter than two characters, or the exchange throws.
        /// </summary>
        public bool GetWeight(out string weightLB)
        {

            weightLB = "0";

            if (sp == null)
            {
                return false;
            }

            try
            {
                this.sp.DiscardInBuffer();
                this.sp.DiscardOutBuffer();

                this.sp.Write("W");
                WriteToFile("Out --> W");
                // The fixed 200 ms pause is the only wait for the reply; ReadExisting returns
                // whatever has arrived by then.
                System.Threading.Thread.Sleep(200);

                string sRead;
                    sRead = sp.ReadExisting();
                    WriteToFile("In <-- " + sRead);

                if (sRead == null || sRead.Length < 2)
                {
                    return false;
                }

                // Drops the first and last characters of the reply, so a four-character reply
                // gives its middle two.
                weightLB = sRead.Substring(1, sRead.Length - 2);
            }
            catch (Exception e)
            {
                this.Status = e.Message;
                return false;
            }
            return true;
        }
    }
}
