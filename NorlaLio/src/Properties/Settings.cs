using System;
using System.Configuration;
using System.Windows.Forms;
using System.Diagnostics;

namespace NorlaLio.Properties
{
	[System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
	internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase {
		
		private static Settings defaultInstance = ((Settings)(System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
		
		public static Settings Default {
			get {
				return defaultInstance;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("http://ec.europa.eu/taxation_customs/vies/services/checkVatService")]
		public string NorlaLio_eu_europa_ec_checkVatService {
			get {
				return ((string)(this["NorlaLio_eu_europa_ec_checkVatService"]));
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("https://www.googleapis.com/calendar/v3/")]
		public string GoogleCalendarApiUrl {
			get {
				return ((string)(this["GoogleCalendarApiUrl"]));
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("virgo.renralin.com")]
		public string RenraLinServerAlias {
			get {
				return ((string)(this["RenraLinServerAlias"]));
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("443")]
		public int RenraLinHttpsPort {
			get {
				return ((int)(this["RenraLinHttpsPort"]));
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.ApplicationScopedSettingAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string RenraLinAdditionalCertificatePath {
			get {
				return ((string)(this["RenraLinAdditionalCertificatePath"]));
			}
		}
	}
}
namespace NorlaLio {
	// OBJECT List
    using System;
    using System.Collections.Generic;
    
    public class List
    {
        public List<object> Value = new List<object>();

        // Add a value
        public void AddValue(object poValue) {
            Value.Add(poValue);
        }

        // Searche the value
        public object GetValue(Int32 piIndex) {
            if (piIndex < Value.Count)
            {
                return Value[piIndex];
            }
            else
                return null;
        }

        // Remove the Value
        public void RemoveValueAt(Int32 piIndex)
        {
            if (piIndex < Value.Count)
                Value.RemoveAt(piIndex); ;
        }

        // Remove the Value
        public void RemoveValue(object poValue)
        {
            Value.Remove(poValue);
        }

        // Get List's Size
        public Int32 Size() {
            return Value.Count;
        }

        public List SearchAllValue(object poValue)
        {
            return new List { Value = Value.FindAll(oVal => Equals(oVal, poValue)) };
        }
    }
}
namespace NorlaLio.JsonClass {
    // OBJECT JsonValueClass
    public class JsonValueClass : JsonElementClass
    {
        public String strValue;         // Value in Json
        public String strTypeOfValue;   // Type Of Value
        /**
         * Contructor
         * @name : Name of element 
         * @value : Value 
         * @parent : Parent element
         * Determine the type of value 
         */
        public JsonValueClass(String pstrName, 
                            String pstrValue, 
                            JsonElementClass pParent) : base(pstrName, "VALUE", pParent) 
        {
            strValue = pstrValue;
            if (String.IsNullOrEmpty(pstrValue))
            {
                strValue = "";
                strTypeOfValue = "TEXT";
            }
            else if (pstrValue[0] == '"' && pstrValue[pstrValue.Length - 1] == '"')
            {
                strValue = pstrValue.Trim('"');
                strTypeOfValue = "TEXT";
            }
            else if (pstrValue.ToUpper() == "TRUE" || pstrValue.ToUpper() == "FALSE") 
            {
                strValue = pstrValue;
                strTypeOfValue = "LOGICAL";
            }
            else strTypeOfValue = "NUMERIC";
        }

        // Constructor: @strTypeOfValue is manual passed
        public JsonValueClass(String pstrName,
                     String pstrValue,
                     String pstrTypeOfValue,
                     JsonElementClass pParent) : base(pstrName, "VALUE", pParent)
        {
            strValue = pstrValue;
            strTypeOfValue = pstrTypeOfValue;
        }

        // Override : ToJson
        public override String ToJson()
         {
            String lcJson = "\"" + strElementName + "\":";
            switch (strTypeOfValue.ToUpper())
            {
                case "NUMERIC":
                    lcJson += " " + strValue;
                    break;
                case "LOGICAL":
                    lcJson += " " + strValue;
                    break;
                case "TEXT":
                    // A quote in the text is escaped; text read by Load holds none.
                    lcJson += " \"" + strValue.Replace("\"", "\\\"") + "\"";
                    break;
                default: break;
            }

            return lcJson;
        }

        /**
         * Function : SetValue
         * @pstrVal Value to be set
         * @pstrType Type of value to be set
         * Set the value and its type
         */
        public void SetValue(String pstrVal, String pstrType)
        {
            strTypeOfValue = pstrType;
            strValue = pstrVal;
        }
    }
}
namespace NorlaLio {
        using System.IO;

        /*
            DEP BRIDGE
        */
        public class DepService {
            public DataExchange.DepService oDataExchange;           // Object provided by API
            public DataExchange.Result Result;                      // Result object of DataExchange.Result which was provided 
            public String tokenSession = "";
            public String Endpoint = "";
            public String batchId = "";
            public String LastErrorMsg = "";
            private String _version = "";                           // Application's version

            #region CONSTRUCTOR
            // Constructor
            public DepService() {
                oDataExchange = new DataExchange.DepService();
            }
            #endregion
            #region MEMBER FUNCTION

            public void ChangeEndpointService(String pcEndPoint = "") {
                Endpoint = pcEndPoint;
            }

            private Boolean GetToken(String pcLogin, String pcPassword) {
                try
                {
                    if (Endpoint == "")
                        Endpoint = "https://dep.dataexchange.example/2.0/DepService.svc";

                    if (Endpoint.Contains("https"))
                        oDataExchange.SetSecureConnexion(true);
                    else
                        oDataExchange.SetSecureConnexion(false);

                    oDataExchange.SetEndPoint(Endpoint);
                    oDataExchange.SetApplication("Logistics");
                    Result = oDataExchange.GetTokenSession(pcLogin, pcPassword);
                    if (!Result.IsSuccess) {
                        Endpoint = "https://dep-indexing.dataexchange.example/DepService.svc";
                        oDataExchange.SetEndPoint(Endpoint);
                        Result = oDataExchange.GetTokenSession(pcLogin, pcPassword);

                        // Check Status
                        if (!Result.IsSuccess)
                            return Boolean.Parse("False");
                    }
                    tokenSession = Result.TokenSession;
                    return Boolean.Parse("True");
                }
                catch (Exception e) {
                    LastErrorMsg = e.Message;
                    return Boolean.Parse("False");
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

            public Boolean UploadDocument(string pcLicenseCode, string pcLogin, string pcPassword, String pcFolder, String pcDirectory, String pcFileArray, String pcVatNumber, String pcCustomType, out String pcErrorMsg, out Int32 pnErrorNum) {
                pcErrorMsg = "";
                pnErrorNum = 0;
                String lcCodeType = "";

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
                if (!GetToken(pcLogin, pcPassword)) {
                    pcErrorMsg = "Connexion error : "+LastErrorMsg;
                    return Boolean.Parse("False");
                }

                // Check folder
                DirectoryInfo loDirectoryInfo = new DirectoryInfo(pcDirectory);
                if (!loDirectoryInfo.Exists)
                {
                    pcErrorMsg = "Folder doesn't exist";
                    return Boolean.Parse("False");
                }

                String[] loFileArray = pcFileArray.Split(';');
                foreach (String lcFile in loFileArray) {
                    FileInfo[] loFile = loDirectoryInfo.GetFiles(lcFile + ".*");
                    foreach (FileInfo lcSingleFile in loFile) {
                        try
                        {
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
                                                                Convert.ToUInt32(0), // Scanner sheet number => not use
                                                                null, // property name array for the last batch
                                                                null, // property value array for the last batch
                                                                "" // PdfContent
                                    );
                        }
                        catch (Exception e)
                        {
                            pcErrorMsg = e.Message;
                            return Boolean.Parse("False");
                        }
                        if (!Result.IsSuccess)
                        {
                            pcErrorMsg = Result.ErrorMessage;
                            if (batchId != "")
                                DeleteCurrentBatch("");
                            return Boolean.Parse("False");
                        }
                        else
                        { // Update the batchId
                            batchId = Result.Id;
                            // Close Batch
                            Result = oDataExchange.CloseBatch(tokenSession, batchId);
                        }
                    }
                }
                // Close Session
                Result = oDataExchange.CloseSession(tokenSession);
                if (Result.IsSuccess)
                    return Boolean.Parse("True");
                else
                {
                    pcErrorMsg = Result.ErrorMessage;
                    return Boolean.Parse("False");
                }
            }

            public Boolean DeleteCurrentBatch(String lcError) {
                if (batchId == "") {
                    lcError = "BatchId empty";
                    return Boolean.Parse("False");
                }
                if (tokenSession == "")
                {
                    lcError = "tokenSession empty";
                    return Boolean.Parse("False");
                }
                Result = oDataExchange.DeleteBatch(tokenSession, batchId);
                    if (Result.IsSuccess)
                        return Boolean.Parse("True");
                else {
                    lcError = Result.ErrorMessage;
                    return Boolean.Parse("False");
                }
            }

            // Close session
            public void Disconnect() {
                oDataExchange.CloseSession(tokenSession);
            }
        }
}
namespace NorlaLio.GoogleClass.Task {
    using System;
    using System.Collections.Generic;
    /**
     *  OBJECT GoogleTaskClass
     */
    public class GoogleTaskClass: GoogleJsonRequestClass {

    }
}
