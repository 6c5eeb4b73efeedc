/*
 * Wraps FtpWebRequest to upload, download, delete and rename files, create directories and list
 * directory contents on one FTP host, catching failures into a last-error field. Init sets the
 * host and credentials, and each operation builds its request through InitFTPRequest, which
 * applies the shared connection flags. Batch uploads work in stages: SetNewFileToUpload queues
 * pairs of remote and local paths, UploadFilesList splits the queue across up to four
 * FTPThreadClass workers that each run on their own thread, and GetUploadAchievement reports
 * percent done from a counter the workers raise. GetErrorInfo merges this class's last error with
 * every worker's error list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Threading;

namespace NorlaLio
{
    public class FTPClass
    {

        #region Variables / Properties
        //The host where the ftp is
        public string strHost;

        //The user name of the ftp
        public string strUser;

        //The password of the ftp
        public string strPassword;

        //The last error that has occured (if any)
        private Exception LastError;

        //Use binary rather than ascii mode
        public bool bUseBinary;

        //Use passive rather than active mode
        public bool bUsePassive;

        //Use SSL to make the connection
        public bool bEnableSsl;

        //Keep connections alive after command
        public bool bKeepAlive;

        //On error try to continue
        public bool bContinueOnError;

        //Auto Create Directory when the ftp path does not exist
        public bool bAutoCreateDirectory;

        //Buffersize used for sending file
        public int BufferSize = 2048;

        //List of files to upload
        private List<string[]> UploadFileList;

        //Theards
        private List<FTPThreadClass> FTPThreadList;

        //Theards
        private List<Thread> FTPProcessing;

        /// <summary>
        /// Number of worker threads UploadFilesList starts; SetMaxThread keeps it between 1 and 4,
        /// and the constructor sets it to 1.
        /// </summary>
        private int MaxThread;

        /// <summary>
        /// Count of files the workers have handled, whether or not the upload succeeded; raised
        /// through Interlocked by IncrementUploadAchievement and reset to zero by
        /// EraseFileListToUpload and UploadFilesList.
        /// </summary>
        private int _intUploadAchievement;

        #endregion

        #region Constructor

        /// <summary>
        /// Defaults to binary, active-mode, non-SSL transfers with keep-alive; UploadFileList stays
        /// null until SetNewFileToUpload or EraseFileListToUpload creates it.
        /// </summary>
        public FTPClass()
        {
            bUseBinary = true;
            bUsePassive = false;
            bEnableSsl = false;
            bKeepAlive = true;
            FTPThreadList = new List<FTPThreadClass>();
            MaxThread = 1;
        }
        #endregion

        #region Method

        /// <summary>
        /// Returns the percent of queued files the workers have handled, e.g. 3 handled of 4 queued
        /// gives 75. UploadFileList must already exist, because its Count is read without a null
        /// check.
        /// </summary>
        public float GetUploadAchievement()
        {
            float Achievement = 0;

            // Any error text, from this class or from a worker, aborts every worker thread and
            // returns -1, unless bContinueOnError is set.
            if (!string.IsNullOrEmpty(GetErrorInfo()) && !this.bContinueOnError)
            {
                this.Abort();
                return -1;
            }

            // With an empty queue the result stays 0 instead of dividing by zero.
            if (this.UploadFileList.Count > 0)
            {
                Achievement = ((float)_intUploadAchievement / this.UploadFileList.Count) * 100;
            }
            return Achievement;
        }

        /// <summary>
        /// Called from several worker threads at once, so the count is raised atomically.
        /// </summary>
        internal void IncrementUploadAchievement()
        {
            Interlocked.Increment(ref _intUploadAchievement);
        }

        /// <summary>
        /// Clamps the worker count: 1 to 3 are kept, 4 or more become 4, and zero or negative
        /// become 1; so 6 gives 4 and -2 gives 1.
        /// </summary>
        public void SetMaxThread(int piMaxThread)
        {
            if (piMaxThread > 0)
            {
                if (piMaxThread < 4)
                {
                    MaxThread = piMaxThread;
                }
                else
                {
                    MaxThread = 4;
                }
            }
            else
            {
                MaxThread = 1;
            }
        }

        /// <summary>
        /// Reports 0 when no queue has been created yet.
        /// </summary>
        public int GetCountOftheFileListToUpload()
        {
            if (UploadFileList == null)
            {
                return 0;
            }
            return UploadFileList.Count;
        }

        /// <summary>
        /// Aborts the workers that UploadFilesList started, if any.
        /// </summary>
        public void Abort()
        {
            if (FTPProcessing == null)
                return;
            foreach (Thread iThread in FTPProcessing)
            {
                iThread.Abort();
            }
        }

        /// <summary>
        /// Sets the connection values and resets the error and option flags; bAutoCreateDirectory
        /// and bContinueOnError go back to false on every call, so set them after Init.
        /// </summary>
        public void Init(string pstrHost, string pstrUser, string pstrPassword, bool pbPassiveMode)
        {
 
                LastError = null;
          
            if (pstrHost.Length < 6)
            {
                pstrHost = "ftp://" + pstrHost;
            }
            else
            {
                if (pstrHost.Substring(0, 6).ToLower() != "ftp://")
                {
                    pstrHost = "ftp://" + pstrHost;
                }
            }

            strHost = pstrHost;
            strUser = pstrUser;
            strPassword = pstrPassword;
            bUsePassive = pbPassiveMode;

            //Binary Should Always Be True
            bUseBinary = true;
            bAutoCreateDirectory = false;
            LastError = null;
            bContinueOnError = false;
          
        }

        /// <summary>
        /// Builds the URI as strHost plus a path that is forced to start with '/' and, for a
        /// directory (pbRemoteFile false), to end with '/'. For example, 'in/day' as a directory
        /// gives strHost + '/in/day/'. Credentials and the binary, passive, keep-alive and SSL
        /// flags are read from the fields at call time.
        /// </summary>
        internal FtpWebRequest InitFTPRequest(string pstrRemote, bool pbRemoteFile)
        {
            if (string.IsNullOrEmpty(pstrRemote) || pstrRemote[0] != '/')
            {
                pstrRemote = '/' + pstrRemote.Trim();
            }

            if (!pbRemoteFile && pstrRemote[pstrRemote.Length - 1] != '/')
            {
                pstrRemote = pstrRemote.Trim() + "/";
            }

            FtpWebRequest req = (FtpWebRequest)FtpWebRequest.Create(strHost + pstrRemote);

            req.Credentials = new NetworkCredential(strUser, strPassword);
            req.UseBinary = bUseBinary;
            req.UsePassive = bUsePassive;
            req.KeepAlive = bKeepAlive;
            req.EnableSsl = bEnableSsl;

            return req;
        }

        /// <summary>
        /// Disposes every worker object and aborts the upload threads, leaving both lists empty.
        /// </summary>
        public void Dispose()
        {
            foreach (FTPThreadClass item in FTPThreadList)
            {
                item.Dispose();
            }
            FTPThreadList.Clear();

            if (FTPProcessing != null)
            {
                foreach (Thread iThread in FTPProcessing)
                {
                    iThread.Abort();
                }
                FTPProcessing.Clear();
            }

        }

        /// <summary>
        /// Sends a make-directory request for the path, treated as a directory; any failure only
        /// lands in LastError.
        /// </summary>
        public void CreateDirectory(string pstrNewDirectory)
        {
            try
            {
                FtpWebRequest req = this.InitFTPRequest(pstrNewDirectory, false);
                req.Method = WebRequestMethods.Ftp.MakeDirectory;

                FtpWebResponse response = (FtpWebResponse)req.GetResponse();
                response.Close();

            }
            catch (Exception ex)
            {
                this.LastError = ex;
                
            }
        }

        /// <summary>
        /// Walks the path from the root and creates each missing directory in turn; e.g.
        /// '/a/b/file.txt' checks '/a' and then '/a/b'. Any segment containing a dot is taken as a
        /// file name and skipped, so a directory whose name has a dot is never created here.
        /// </summary>
        public void CreatePath(string pstrRemoteFile)
        {
            //Check
            if (string.IsNullOrEmpty(pstrRemoteFile) || pstrRemoteFile[0] != '/')
            {
                pstrRemoteFile = '/' + pstrRemoteFile.Trim();
            }

            string[] paths = pstrRemoteFile.Split('/');
            string _RemoteFile = "";

            foreach (string iPath in paths)
            {
                if (!iPath.Contains('.') && !string.IsNullOrEmpty(iPath))
                {
                    _RemoteFile += '/' + iPath;

                    // ListDirectory returns null only when the listing request fails, which is
                    // read as a missing directory; LastError is cleared so that this expected
                    // failure is not reported.
                    if (ListDirectory(_RemoteFile) == null)
                    {
                        this.LastError = null;
                        this.CreateDirectory(_RemoteFile);
                    }
                }
            }
 
        }

        /// <summary>
        /// Same-thread upload of one file: it builds the remote path first if bAutoCreateDirectory
        /// is set, then streams the local file in BufferSize chunks. Errors go to LastError, and
        /// there is no retry, unlike the worker upload.
        /// </summary>
        public void Upload(string pstrRemoteFile, string pstrLocalFile)
        {
            System.IO.Stream sStream = null;

            try
            {
                if (this.bAutoCreateDirectory)
                {
                    this.CreatePath(pstrRemoteFile);
                }

                FtpWebRequest req = this.InitFTPRequest(pstrRemoteFile, true);
                req.Method = WebRequestMethods.Ftp.UploadFile;

                sStream = req.GetRequestStream();

                FileStream iFile = new FileStream(pstrLocalFile,
                                                     FileMode.Open);

                Byte[] buffer = new Byte[this.BufferSize];
                // Priming read before the loop; a read of 0 bytes marks the end of the file, so an
                // empty file writes nothing.
                int bytesRead = iFile.Read(buffer, 0, this.BufferSize);

                try
                {

                    while (bytesRead != 0)
                    {
                        sStream.Write(buffer, 0, bytesRead);
                        bytesRead = iFile.Read(buffer, 0, this.BufferSize);
                    }
                }
                catch (Exception ex)
                {
                    this.LastError = ex;
                }

                // Close streams
                iFile.Close();
                sStream.Close();
            }
            catch (Exception ex)
            {
                this.LastError = ex;
                if (sStream != null) sStream.Close();
            }
        }

        /// <summary>
        /// Copies the response stream to the local file in BufferSize chunks until a read returns
        /// 0; FileMode.Create overwrites an existing local file.
        /// </summary>
        public void Download(string pstrRemoteFile, string pstrLocalFile)
        {
            System.IO.Stream sStream = null;
            try
            {
                FtpWebRequest req = this.InitFTPRequest(pstrRemoteFile, true);
                req.Method = WebRequestMethods.Ftp.DownloadFile;

                FtpWebResponse response = (FtpWebResponse)req.GetResponse();

                sStream = response.GetResponseStream();

                FileStream iFile = new FileStream(pstrLocalFile,
                                            FileMode.Create);

                Byte[] buffer = new Byte[this.BufferSize];
                int bytesRead = sStream.Read(buffer, 0, this.BufferSize);
                try
                {
                    while (bytesRead > 0)
                    {
                        iFile.Write(buffer, 0, bytesRead);
                        bytesRead = sStream.Read(buffer, 0, this.BufferSize);
                    }
                }
                catch (Exception ex)
                {
                    this.LastError = ex;
                }

                // Close streams
                iFile.Close();
				sStream.Close();
				response.Close();

				req = null;

			}
            catch (Exception ex)
            {
                this.LastError = ex;
                if (sStream != null) sStream.Close();
            }
        }

        /// <summary>
        /// Sends a delete request for the path, treated as a file; a failure only sets LastError.
        /// </summary>
        public void DeleteFile(string pstrRemoteFile)
        {
            try
            {
                FtpWebRequest req = this.InitFTPRequest(pstrRemoteFile, true);
                req.Method = WebRequestMethods.Ftp.DeleteFile;

                FtpWebResponse response = (FtpWebResponse)req.GetResponse();
                response.Close();
            }
            catch (Exception ex)
            {
                this.LastError = ex;
            }
        }

        /// <summary>
        /// NewFileName is passed to RenameTo as given, without the '/' normalisation that the
        /// current path gets.
        /// </summary>
        public void RenameFile(string CurrentFileNameAndPath, string NewFileName)
        {
            try
            {
                FtpWebRequest req = this.InitFTPRequest(CurrentFileNameAndPath, true);
                req.Method = WebRequestMethods.Ftp.Rename;
                req.RenameTo = NewFileName;

                FtpWebResponse response = (FtpWebResponse)req.GetResponse();
                response.Close();

                req = null;

            }
            catch (Exception ex)
            {
                this.LastError = ex;
            }
        }


        /// <summary>
        /// Queues a pair ordered remote path first and local path second, the order the workers
        /// read. A local file that does not exist at queue time is dropped without notice, and the
        /// same pair queued twice is uploaded twice.
        /// </summary>
        public void SetNewFileToUpload(string pstrRemoteFile, string pstrLocalFile)
        {
            if (UploadFileList == null)
            {
                this.UploadFileList = new List<string[]>();
            }
            if (File.Exists(pstrLocalFile))
            {
                this.UploadFileList.Add(new string[] { pstrRemoteFile, pstrLocalFile });
            }
        }

        /// <summary>
        /// Empties the queue and resets the progress count; it also creates the queue if needed, so
        /// GetUploadAchievement can be called afterwards.
        /// </summary>
        public void EraseFileListToUpload()
        {
            if (UploadFileList == null)
            {
                this.UploadFileList = new List<string[]>();
            }
            else
            {
                this.UploadFileList.Clear();
            }
            _intUploadAchievement = 0;
        }

        /// <summary>
        /// Splits the queue into MaxThread contiguous slices of Count / MaxThread files, with the
        /// last worker taking the remainder, then starts one thread per worker and returns at once.
        /// For example, 10 files on 3 threads gives slices of 3, 3 and 4, and 2 files on 4 threads
        /// leaves the first three empty and gives both files to the last. Workers are appended to
        /// FTPThreadList, which only Dispose clears, so GetErrorInfo also reads workers from
        /// earlier runs.
        /// </summary>
        public void UploadFilesList()
        {
            FTPProcessing = new List<Thread>();

            this._intUploadAchievement = 0;
            // Integer division; the files left over go to the last worker.
            int iData = UploadFileList.Count / MaxThread;
            int j = 0;
            for (int i = 0; i < this.MaxThread; i++)
            {
                FTPThreadList.Add(new FTPThreadClass(this));
                if (i == MaxThread - 1)
                {
                    for (; j < UploadFileList.Count; j++)
                    {
                        FTPThreadList[i].UploadFileList.Add(UploadFileList[j]);
                    }
                }
                else
                {
                    for (int k = 0; j < UploadFileList.Count & k < iData; k++)
                    {
                        FTPThreadList[i].UploadFileList.Add(UploadFileList[j]);
                
                        j++;
                    }
                }

                // Each thread runs its worker's Processing, which uploads that worker's slice in
                // order.
                FTPProcessing.Add(new Thread(FTPThreadList[i].Processing));

                FTPProcessing[i].Start();
            }
        }

        /// <summary>
        /// Returns the server's name listing split on '|', or null when the request fails; since
        /// each line gets a trailing '|', the array ends with an empty entry (an empty directory
        /// gives just that entry).
        /// </summary>
        public string[] ListDirectory(string pstrDirectory)
        {
            string[] Result = null;

                
                    System.IO.Stream sStream = null;
                    try
                {
                        FtpWebRequest req = this.InitFTPRequest(pstrDirectory, false);
                        req.Method = WebRequestMethods.Ftp.ListDirectory;

                        FtpWebResponse response = (FtpWebResponse)req.GetResponse();

                        sStream = response.GetResponseStream();

                        StreamReader sr = new StreamReader(sStream);

                        string strList = "";
                        try
                        {
                            while (sr.Peek() != -1)
                            {
                                strList = strList + sr.ReadLine() + "|";
                            }
                        }
                        catch (Exception ex)
                        {
                            // A read failure keeps the lines read so far and still returns a
                            // listing, so the directory still counts as existing.
                            this.LastError = ex;
                        }

                        // Close Streams
                        sr.Close();
                        sStream.Close();
                        response.Close();

                        req = null;

                        try
                        {
                            // An empty listing gives a single empty entry, not null, so the
                            // directory still counts as existing.
                            Result = strList.Split("|".ToCharArray());
                        }
                        catch (Exception ex)
                        {
                            this.LastError = ex;
                        }
                       
                        return Result;
                     }
                    catch (Exception ex)
                    {
                        this.LastError = ex;
                    }
                // Reached only when the request or the stream setup fails, and then returns null.
                return Result;
         
           
        }

		/// <summary>
		/// Joins this class's last error message and every worker's messages, one per line; an
		/// empty string means no error anywhere, which GetUploadAchievement relies on.
		/// </summary>
		public string GetErrorInfo()
		{
			StringBuilder oBuilder = new StringBuilder();

			if (LastError != null)
			{
				oBuilder.Append(LastError.Message + "\n");
			}

			foreach (FTPThreadClass iThread in FTPThreadList)
			{
				// A worker may be adding to its list meanwhile: it locks the list to do so.
				lock (iThread.ErrorList)
				foreach (string iErrorMessage in iThread.ErrorList)
				{
					oBuilder.Append(iErrorMessage + "\n");
				}
			}
			return oBuilder.ToString();
		}

		#endregion




	}
}



/// <summary>
/// One upload worker: it holds its slice of the queue, runs it on its own thread through
/// Processing, and records failures in ErrorList, which GetErrorInfo reads from another thread.
/// </summary>
internal class FTPThreadClass
{
    /// <summary>
    /// Filled by UploadFilesList before the thread starts; each entry is the remote path, then the
    /// local path.
    /// </summary>
    public List<string[]> UploadFileList;
    private NorlaLio.FTPClass Parent;
    private FtpWebRequest FTPRequest;
    public List<string> ErrorList;
    private string strLastFtpDir;


    /// <summary>
    /// Called by FTPClass.Dispose; afterwards Parent and UploadFileList are null, so Processing
    /// must not run again.
    /// </summary>
    public void Dispose()
    {
        Parent = null;
        FTPRequest = null;
        ErrorList.Clear();
        UploadFileList = null;
    }

    public FTPThreadClass(NorlaLio.FTPClass pParent)
    {
        Parent = pParent;
        UploadFileList = new List<string[]>();
        ErrorList = new List<string>();
    }

    /// <summary>
    /// Clears errors from an earlier run, then uploads each pair in order and counts it toward
    /// progress whether it succeeded or not. The slice is emptied at the end.
    /// </summary>
    public void Processing()
    {
        lock (ErrorList)
            ErrorList.Clear();
        foreach (string[] iFile in UploadFileList)
        {
            Upload(iFile[0], iFile[1]);
            Parent.IncrementUploadAchievement();
        }

        UploadFileList.Clear();
        FTPRequest = null;
    }

    /// <summary>
    /// Tries each file up to three times and records only the third failure, so a file that
    /// succeeds on a retry leaves no error.
    /// </summary>
    private void Upload(string pstrRemoteFile, string pstrLocalFile)
    {
        System.IO.Stream sStream = null;
        int iExecutionNumber = 0;
        bool bIsComplete = false;

        while (iExecutionNumber < 3 && bIsComplete == false)
        {
            try
            {
                if (string.IsNullOrEmpty(pstrRemoteFile) || pstrRemoteFile[0] != '/')
                {
                    pstrRemoteFile = '/' + pstrRemoteFile.Trim();
                }

                if (this.Parent.bAutoCreateDirectory)
                {
                    // One worker at a time creates what is missing, so two never race for the
                    // same directory.
                    lock (this.Parent)
                        this.Parent.CreatePath(pstrRemoteFile);
                }

                FTPRequest = this.Parent.InitFTPRequest(pstrRemoteFile, true);
                FTPRequest.Method = WebRequestMethods.Ftp.UploadFile;

                sStream = FTPRequest.GetRequestStream();

                FileStream iFile = new FileStream(pstrLocalFile, FileMode.Open);

                Byte[] buffer = new Byte[this.Parent.BufferSize];
                int bytesRead = iFile.Read(buffer, 0, this.Parent.BufferSize);

                try
                {

                    while (bytesRead != 0)
                    {
                        sStream.Write(buffer, 0, bytesRead);
                        bytesRead = iFile.Read(buffer, 0, this.Parent.BufferSize);
                    }

                    iFile.Close();
                    sStream.Close();
                    FTPRequest = null;
                    bIsComplete = true;
                }
                catch (Exception ex)
                {
                    bIsComplete = false;
                    iExecutionNumber++;
                    if (iExecutionNumber >= 3)
                    {
                        lock (ErrorList)
                            this.ErrorList.Add(pstrLocalFile + " : " + ex.Message);
                    }
                    iFile.Close();
                    sStream.Close();
                    FTPRequest = null;
                }

            }
            catch (Exception ex)
            {
                if (sStream != null) sStream.Close();
                bIsComplete = false;
                iExecutionNumber++;
                if (iExecutionNumber >= 3)
                {
                    lock (ErrorList)
                        ErrorList.Add(pstrLocalFile + " ==> " + Parent.strHost + pstrRemoteFile + " \n\n " + ex.Message);
                }
            }
        }
    }
}
