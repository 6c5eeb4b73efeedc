// Stand-in for DataExchange, the client API of the document-exchange platform that NorlaLio.DepService calls; the
// platform and its server can't be had here. Only the members DepService calls, with no network: an endpoint that is a
// local folder (a path or a file: URI) is served and keeps what it receives; any other endpoint can't be reached.
using System;
using System.Collections.Generic;
using System.IO;

namespace DataExchange
{
    public class Result
    {
        public bool IsSuccess;
        public string ErrorMessage = "";
        public string TokenSession = "";
        public string Id = "";
    }

    public class DepService
    {
        public string CustomTypeApprobation = "Approbation";
        public string CustomTypeBabelwayEDIDelivery = "BabelwayEDIDelivery";
        public string CustomTypeBabelwayEDIInvoice = "BabelwayEDIInvoice";
        public string CustomTypeBabelwayEDIOrder = "BabelwayEDIOrder";
        public string CustomTypeBabelwayUBLInvoice = "BabelwayUBLInvoice";
        public string CustomTypeDashboard = "Dashboard";
        public string CustomTypeDisputeDoc = "DisputeDoc";
        public string CustomTypeScanDoc = "ScanDoc";
        public string CustomTypeUBL = "UBL";

        private bool secureConnexion;
        private string endPoint = "";
        private string application = "";
        // Open sessions, each with the batch it is filling ("" when none).
        private readonly Dictionary<string, string> openBatchOfToken = new Dictionary<string, string>();
        // Every batch received, with the folder that holds it.
        private readonly Dictionary<string, string> batchFolders = new Dictionary<string, string>();

        public void SetSecureConnexion(bool secure)
        {
            secureConnexion = secure;
        }

        public void SetEndPoint(string endpoint)
        {
            endPoint = endpoint;
        }

        public void SetApplication(string applicationName)
        {
            application = applicationName;
        }

        public Result GetTokenSession(string login, string password)
        {
            if (EndPointFolder() == null)
                return Failure("cannot reach " + endPoint);
            if (String.IsNullOrEmpty(login) || String.IsNullOrEmpty(password))
                return Failure("login and password are required");
            string token = Guid.NewGuid().ToString("N");
            openBatchOfToken[token] = "";
            return new Result { IsSuccess = true, TokenSession = token };
        }

        public Result UploadDocument(string token, string login, string fileName, string directory, string pdfName, string pdfDirectory,
            string folder, string vatNumber, string customType, string propertyNames, string propertyValues, uint scannerSheets,
            string[] lastBatchPropertyNames, string[] lastBatchPropertyValues, string pdfContent)
        {
            Result check = CheckToken(token);
            if (check != null)
                return check;
            string source = Path.Combine(directory, fileName);
            if (!File.Exists(source))
                return Failure("file not found: " + source);

            string batchId = openBatchOfToken[token];
            if (batchId == "")
            {
                batchId = Guid.NewGuid().ToString("N");
                openBatchOfToken[token] = batchId;
                batchFolders[batchId] = Path.Combine(EndPointFolder(), folder, batchId);
                Directory.CreateDirectory(batchFolders[batchId]);
            }
            File.Copy(source, Path.Combine(batchFolders[batchId], fileName), true);
            File.WriteAllLines(Path.Combine(batchFolders[batchId], fileName + ".txt"), new[] {
                "Application=" + application, "Login=" + login, "VatNumber=" + vatNumber, "CustomType=" + customType,
                "Secure=" + secureConnexion });
            return new Result { IsSuccess = true, Id = batchId };
        }

        public Result CloseBatch(string token, string batchId)
        {
            Result check = CheckToken(token) ?? CheckBatch(batchId);
            if (check != null)
                return check;
            if (openBatchOfToken[token] == batchId)
                openBatchOfToken[token] = "";
            return new Result { IsSuccess = true, Id = batchId };
        }

        public Result DeleteBatch(string token, string batchId)
        {
            Result check = CheckToken(token) ?? CheckBatch(batchId);
            if (check != null)
                return check;
            Directory.Delete(batchFolders[batchId], true);
            batchFolders.Remove(batchId);
            if (openBatchOfToken[token] == batchId)
                openBatchOfToken[token] = "";
            return new Result { IsSuccess = true, Id = batchId };
        }

        public Result CloseSession(string token)
        {
            Result check = CheckToken(token);
            if (check != null)
                return check;
            openBatchOfToken.Remove(token);
            return new Result { IsSuccess = true };
        }

        private string EndPointFolder()
        {
            Uri uri;
            string folder = Uri.TryCreate(endPoint, UriKind.Absolute, out uri) ? (uri.IsFile ? uri.LocalPath : null) : endPoint;
            return !String.IsNullOrEmpty(folder) && Directory.Exists(folder) ? folder : null;
        }

        private Result CheckToken(string token)
        {
            if (token == null || !openBatchOfToken.ContainsKey(token))
                return Failure("invalid session token");
            return EndPointFolder() == null ? Failure("cannot reach " + endPoint) : null;
        }

        private Result CheckBatch(string batchId)
        {
            return batchId != null && batchFolders.ContainsKey(batchId) ? null : Failure("unknown batch " + batchId);
        }

        private static Result Failure(string message)
        {
            return new Result { IsSuccess = false, ErrorMessage = message };
        }
    }
}
