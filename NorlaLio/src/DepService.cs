/*
 * Wraps a DataExchange.DepService client to upload files from a local folder. UploadDocument maps
 * a type name to one of the client's custom type codes and logs in through GetToken. It then
 * uploads every file that matches each name pattern, closing the batch after each upload, and
 * closes the session at the end. The token, the last batch id and the last Result are kept in
 * public fields, so DeleteCurrentBatch and Disconnect act on whatever the previous calls left
 * there. Failures are reported through return values, out parameters or LastErrorMsg.
 */
using System;

namespace NorlaLio {
        using System.IO;

        /*
            DEP BRIDGE
        */
        public class DepService {
            public DataExchange.DepService oDataExchange;           // Object provided by API
            public DataExchange.Result Result;                      // Result object of DataExchange.Result which was provided 
            /// <summary>
            /// Only a successful GetToken sets this, and every later service call reuses it. A
            /// failed login does not clear it.
            /// </summary>
            public String tokenSession = "";
            public String Endpoint = "";
            /// <summary>
            /// Holds the id of the last successful upload. DeleteCurrentBatch reads it, and an
            /// empty value means there is nothing to delete.
            /// </summary>
            public String batchId = "";
            /// <summary>
            /// Only GetToken writes this, with the message of an exception it caught.
            /// </summary>
            public String LastErrorMsg = "";
            private String _version = "";                           // Application's version

            #region CONSTRUCTOR
            // Constructor
            public DepService() {
                oDataExchange = new DataExchange.DepService();
            }
            #endregion
            #region MEMBER FUNCTION

            /// <summary>
            /// Passing an empty string makes the next GetToken fall back to its default address.
            /// </summary>
            public void ChangeEndpointService(String pcEndPoint = "") {
                Endpoint = pcEndPoint;
            }

            /// <summary>
            /// Tries Endpoint first. If that login is refused, it switches Endpoint to the indexing
            /// address and tries once more. After such a fallback, the field keeps the new address,
            /// so later logins on this object start there.
            /// </summary>
            private Boolean GetToken(String pcLogin, String pcPassword) {
                try
                {
                    if (Endpoint == "")
                        Endpoint = "https://dep.dataexchange.example/2.0/DepService.svc";

                    // The connection is made secure when "https" appears anywhere in the address,
                    // not only at its start.
                    if (Endpoint.Contains("https"))
                        oDataExchange.SetSecureConnexion(true);
                    else
                        oDataExchange.SetSecureConnexion(false);

                    oDataExchange.SetEndPoint(Endpoint);
                    oDataExchange.SetApplication("Logistics");
                    Result = oDataExchange.GetTokenSession(pcLogin, pcPassword);
                    // Only a refused login gets the second attempt. An exception from either
                    // attempt goes straight to the catch and returns false.
                    if (!Result.IsSuccess) {
                        Endpoint = "https://dep-indexing.dataexchange.example/DepService.svc";
                        oDataExchange.SetEndPoint(Endpoint);
                        Result = oDataExchange.GetTokenSession(pcLogin, pcPassword);

                        // Check Status
                        if (!Result.IsSuccess)
                            return false;
                    }
                    tokenSession = Result.TokenSession;
                    return true;
                }
                catch (Exception e) {
                    LastErrorMsg = e.Message;
                    return false;
                }
            }
            #endregion

            #region GETTER AND SETTER

            /**
             * Version Getter
             * Application's version
             */
            public String Version {
                get { return _version; }
                set { _version = value; }
            }

            #endregion

            /// <summary>
            /// pcFileArray lists base names separated by ';', and each is matched as name.* in
            /// pcDirectory. For example, "a;b" uploads every a.* and b.* file. The method returns
            /// true only when every upload succeeds and the session then closes.
            /// </summary>
            public Boolean UploadDocument(string pcLicenseCode, string pcLogin, string pcPassword, String pcFolder, String pcDirectory, String pcFileArray, String pcVatNumber, String pcCustomType, out String pcErrorMsg, out Int32 pnErrorNum) {
                pcErrorMsg = "";
                pnErrorNum = 0;
                String lcCodeType = "";

                // The match ignores case, and any unknown name, including an empty one, falls back
                // to the UBL type. A null pcCustomType throws here, before any login.
                switch (pcCustomType.ToLower())
                {
                    case "approbation":
                        lcCodeType = oDataExchange.CustomTypeApprobation;
                        break;
                    case "babelwayedidelivery":
                        lcCodeType = oDataExchange.CustomTypeBabelwayEDIDelivery;
                        break;
                    case "babelwayediinvoice":
                        lcCodeType = oDataExchange.CustomTypeBabelwayEDIInvoice;
                        break;
                    case "babelwayediorder":
                        lcCodeType = oDataExchange.CustomTypeBabelwayEDIOrder;
                        break;
                    case "babelwayublinvoice":
                        lcCodeType = oDataExchange.CustomTypeBabelwayUBLInvoice;
                        break;
                    case "dashboard":
                        lcCodeType = oDataExchange.CustomTypeDashboard;
                        break;
                    case "disputedoc":
                        lcCodeType = oDataExchange.CustomTypeDisputeDoc;
                        break;
                    case "scandoc":
                        lcCodeType = oDataExchange.CustomTypeScanDoc;
                        break;
                    default: 
                        lcCodeType = oDataExchange.CustomTypeUBL;
                        break;
                }
                // The login happens before the folder check, so a missing folder is only reported
                // after a successful login.
                if (!GetToken(pcLogin, pcPassword)) {
                    pcErrorMsg = "Connexion error : "+LastErrorMsg;
                    return false;
                }

                // Check folder
                DirectoryInfo loDirectoryInfo = new DirectoryInfo(pcDirectory);
                if (!loDirectoryInfo.Exists)
                {
                    pcErrorMsg = "Folder doesn't exist";
                    return false;
                }

                String[] loFileArray = pcFileArray.Split(';');
                // Files go up one at a time, each with its batch closed, so a failure part way
                // through leaves the earlier files already sent.
                foreach (String lcFile in loFileArray) {
                    FileInfo[] loFile = loDirectoryInfo.GetFiles(lcFile + ".*");
                    foreach (FileInfo lcSingleFile in loFile) {
                        try
                        {
                            // pcLogin doubles as the sender identification. The PDF and property
                            // arguments stay empty because only the file itself is sent.
                            Result = oDataExchange.UploadDocument(tokenSession,
                                                                pcLogin, // File sending identification
                                                                lcSingleFile.Name, // FileName
                                                                pcDirectory, // Fullname file
                                                                "", // PdfName
                                                                "", // PdfDirectory
                                                                pcFolder,
                                                                pcVatNumber,
                                                                lcCodeType, // CustomType 
                                                                "", // property name array
                                                                "", // property value array
                                                                0, // Scanner sheet number => not use
                                                                null, // property name array for the last batch
                                                                null, // property value array for the last batch
                                                                "" // PdfContent
                                    );
                        }
                        catch (Exception e)
                        {
                            pcErrorMsg = e.Message;
                            return false;
                        }
                        if (!Result.IsSuccess)
                        {
                            pcErrorMsg = Result.ErrorMessage;
                            // batchId is updated only on success, so at this point it still names
                            // the previous file's batch, and that batch is the one deleted.
                            if (batchId != "")
                                DeleteCurrentBatch("");
                            return false;
                        }
                        else
                        { // Update the batchId
                            // batchId moves to this upload's id before its batch is closed, so
                            // DeleteCurrentBatch later targets the most recent upload.
                            batchId = Result.Id;
                            // Close Batch
                            Result = oDataExchange.CloseBatch(tokenSession, batchId);
                        }
                    }
                }
                // Close Session
                Result = oDataExchange.CloseSession(tokenSession);
                // The overall result depends only on closing the session, because each CloseBatch
                // result was overwritten without being checked.
                if (Result.IsSuccess)
                    return true;
                else
                {
                    pcErrorMsg = Result.ErrorMessage;
                    return false;
                }
            }

            /// <summary>
            /// Needs both a batch id and a token left by an earlier UploadDocument. If either is
            /// missing, it returns false without calling the service.
            /// </summary>
            public Boolean DeleteCurrentBatch(String lcError) {
                if (batchId == "") {
                    lcError = "BatchId empty";
                    return false;
                }
                if (tokenSession == "")
                {
                    lcError = "tokenSession empty";
                    return false;
                }
                Result = oDataExchange.DeleteBatch(tokenSession, batchId);
                    if (Result.IsSuccess)
                        return true;
                else {
                    lcError = Result.ErrorMessage;
                    return false;
                }
            }

            // Close session
            public void Disconnect() {
                // Closes the session for whatever token the last successful login stored, and
                // ignores the result.
                oDataExchange.CloseSession(tokenSession);
            }
        }
}
