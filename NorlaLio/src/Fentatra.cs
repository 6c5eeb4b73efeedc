/*
 * Drives a remote document service. Login stores credentials on a static FentatraParam shared by
 * every instance and opens a service client. A template is then picked by name or by position, and
 * CreateDocumentByString or CreateDocumentByFile sends XML data to build a document and saves it
 * to disk. Action turns a service number and the fixed output type into one service call, keeps
 * the result in response and hands it to PrintResponse, which writes the file for the stream
 * service. The template must be chosen first, because the data set and template names it stores on
 * user go into the create request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZalsaLor.services;
using ZalsaLor.outputObjects;

namespace NorlaLio
{
    public class Fentatra
    {

        /// <summary>
        /// Static, so every Fentatra instance reads and writes the same login, template choice,
        /// file paths and request ID, and calls made through two instances affect each other.
        /// </summary>
        private static readonly FentatraParam user = FentatraParam.UserWin; // carefull with user


        /// <summary>
        /// Action reads this to pick the JSON, XML or typed overload, and PrintResponse reads it
        /// too; with 2, PrintResponse writes nothing except for the stream service.
        /// </summary>
        private static readonly int ServiceOutputType = 2; // carefull with ServiceOutputType
        //0 - none
        //1 - JSON
        //2 - XML
        //3 - Other (usually a Java/Flex object/List)



        public int GetTemplates = 1;
        /// <summary>
        /// These numbers, with GetTemplates above, are what Action takes; Action's formula lands on
        /// its cases 1 to 33 only for values 1 to 11.
        /// </summary>
        public int GetTemplatesByMarkerQuery = 2;
        public int GetDataSets = 3;
        public int CreateDocumentByDataSetQuery = 4;
        public int CreateDocumentByXMLData = 5;
        public int RetrieveDocumentAsStream = 6;
        public int RetrieveDocumentAsBase64 = 7;
        public int GetPrinters = 8;
        public int IsDocumentFinished = 9;
        public int GetLanguages = 10;
        public int GetTemplateDynamicFields = 11;


        /// <summary>
        /// Template cache filled by InitVar and indexed by TemplateIndex; once it holds any entry
        /// it is not reloaded.
        /// </summary>
        List<Template> TemplateList;
        /// <summary>
        /// Action sets this before each call, and PrintResponse reads it instead of a parameter, so
        /// PrintResponse must run after Action has set it.
        /// </summary>
        private int ServiceToRun = 1;

        /// <summary>
        /// Result of the last Action call, whose text CreateDocumentByString searches for the
        /// request ID.
        /// </summary>
        private object response;

        private List<Template> myTemplate;

        /// <summary>
        /// Client built by Login; InitVar needs it to load templates, while Action builds a fresh
        /// client from user for each call.
        /// </summary>
        private RenraLinNucleusServices services;

        /// <summary>
        /// Position in TemplateList of the chosen template, set by SetTemplateByName and
        /// SetTemplateByPosition.
        /// </summary>
        public int TemplateIndex = 1;

        public void Init(string pstrUser, string pstrPassword)
        {
            Login(pstrUser, pstrPassword);
        }


        /// <summary>
        /// Credentials go onto the shared user first, because the client is then built from the
        /// BaseUrl, UserName and Password that user holds.
        /// </summary>
        public void Login( string pstrUser, string pstrPassword)
        {
            
            user.SetLogin(pstrUser, pstrPassword);

            this.services = new RenraLinNucleusServices(user.BaseUrl, user.UserName, user.Password, user.IgnoreHostnameVerification, user.AdditionalCertificatePath);


         }

        public string GetExtensionString()
        {
            
            string strResult = "";

           
            // Each FileExtension name is followed by a semicolon, the last one included, unlike
            // GetAllTemplatesString, which drops the final one.
            foreach (FileExtension extension in Enum.GetValues(typeof(FileExtension)))
            {
               
                    strResult += extension.ToString() + ";";
               
            }
           
            return strResult ;
 
        }

        public string GetAllTemplatesString()
        {
            string strResult = "";
            // Before Login there is no list, and no name to give.
            if (!InitVar())
                return strResult;

            foreach (Template template in TemplateList)
            {
                strResult += template.Name + ";";
            }

            // Removes ".xta" wherever it appears: for templates "a.xta" and "b.xta" the string
            // goes from "a.xta;b.xta;" to "a;b;", and then to "a;b" once the trailing semicolon is
            // cut.
            strResult = strResult.Replace(".xta", "");

            if (strResult.Length > 0 && strResult.Substring(strResult.Length - 1, 1) == ";") {
                strResult = strResult.Substring(0, strResult.Length - 1);
            }
 

            return strResult;

        }

        /// <summary>
        /// Returns true only when Login has run and a template list is loaded.
        /// </summary>
        private bool InitVar()
        {
            if (this.services == null)
            {
                return false;
            }

            // Loads only when the cache is missing or empty, so templates added on the service
            // later are not seen while the list has entries.
            if (TemplateList == null || (TemplateList != null && TemplateList.Count == 0))
            {
                TemplateList = this.services.GetAllTemplates(user.includeThumbnails);
            }
            // A null list from GetAllTemplates is reported the same way as a missing login.
            if (TemplateList == null)
            {
                return false;
            }

            return true;
        }


        public string SetTemplateByName(string TemplateName)
        {
            try
            {
                // inti the connexion if not existing
                if (!InitVar()) {
                    return "Error initialisation";
                }

                for (int i = 0; i < TemplateList.Count; i++)
                {
                    // Exact, case-sensitive match against the stored name, with any ".xta" still
                    // in it; the first match wins.
                    if (string.Compare(TemplateList[i].Name, TemplateName, false) == 0)
                    {

                        TemplateIndex = i;

                        user.DataSetNameXsd = TemplateList[i].DataSetName;
                        user.TemplateNameXsd = TemplateList[i].Name;
                        

                        return ""; // we cannot dispose of the list to loop on documents but lets keep it in memory for the wd
                    }
                }

                // A name that is not found also returns an empty string and leaves the previous
                // template choice in place.
                return "";
            }

            catch (Exception ex)
            {
                // Errors come back as text, the message followed by the stack trace, instead of
                // being thrown.
                return ex.Message + "\n" + ex.StackTrace;
            }


        }


        /// <summary>
        /// There is no bounds check, and the list must already be loaded by InitVar. Besides the
        /// XSD template and data set that SetTemplateByName sets, this sets the DbLink template name.
        /// </summary>
        public void SetTemplateByPosition(int pnPosition)
        {

            TemplateIndex = pnPosition;
            user.DataSetNameXsd = TemplateList[pnPosition].DataSetName;
            user.TemplateNameDbLink = TemplateList[pnPosition].Name;
            user.TemplateNameXsd = TemplateList[pnPosition].Name;

            // SetTemplateByName leaves the item type as it was; this sets TEMPLATE_ITEM_V4.
            user.TemplateItemTypeXsd = TemplateItemType.TEMPLATE_ITEM_V4;

 
        }

        /// <summary>
        /// Takes the text between the first FirstString and the first LastString: for
        /// "&lt;a&gt;12&lt;/a&gt;" with "&lt;a&gt;" and "&lt;/a&gt;", Pos1 is 0 + 3 = 3 and Pos2 is
        /// 5, giving "12". LastString is searched from the start of Text, so its first occurrence
        /// must come after FirstString.
        /// </summary>
        public string Between(string Text, string FirstString, string LastString)
        {
            int Pos1 = Text.IndexOf(FirstString) + FirstString.Length;
            int Pos2 = Text.IndexOf(LastString);

            return Text.Substring(Pos1, Pos2 - Pos1);

        }


        /// <summary>
        /// A missing source file gives an empty string from FileToStr, and that empty string is
        /// then sent as the data.
        /// </summary>
        public string CreateDocumentByFile(string pstrXml, string pstrPath, string pstrFileType)
        {

            // we need to have the source file content

            string strXmlToCreateDocFile = FileToStr(pstrXml);

            return CreateDocumentByString(strXmlToCreateDocFile, pstrPath, pstrFileType);


        }

    

        public string CreateDocumentByString(string pstrXml, string pstrPath, string pstrFileType)
        {
            
            // The extension of pstrPath is dropped and replaced by the one for pstrFileType, so
            // "report.txt" with " PDF" becomes report.pdf in the same folder once the type is
            // lowercased and trimmed.
            string strFinalPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(pstrPath), System.IO.Path.GetFileNameWithoutExtension(pstrPath));


            switch (pstrFileType.ToLower().Trim())
            {
                case "pdf":
                    user.ExtString = "pdf" ;
                    user.SaveFormat = FileExtension.Pdf;
                    break;
                case "jpeg":
                    user.ExtString = "jpg" ;
                    user.SaveFormat = FileExtension.Jpeg;
                    break;
                case "doc":
                    user.ExtString = "doc";
                    user.SaveFormat = FileExtension.Doc;
                    break;
                case "docx":
                    user.ExtString = "docx";
                    user.SaveFormat = FileExtension.Docx;
                    break;
                case "wordml":
                    user.ExtString = "wordml";
                    user.SaveFormat = FileExtension.WordMl;
                    break;
                // Any other type, including "jpg", falls back to PDF.
                default:
                    user.ExtString = "pdf";
                    user.SaveFormat = FileExtension.Pdf;
                    break;
            }

         
            var directoryPath = Path.GetDirectoryName(pstrPath);

            
            // The target folder must exist before the document stream is written with File.Create;
            // a bare file name is written in the current folder.
            if (directoryPath != "" && !Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }


            // These paths are set before Action runs because PrintResponse writes the stream to
            // RetrieveDocumentSaveFilePath.
            user.RetrieveDocumentSaveFilePath = strFinalPath + "." + user.ExtString;
            user.PreviewSaveFilePath = strFinalPath + ".jpg";

            user.DataString = pstrXml;
            
            // DataSetNameXsd comes from the chosen template, so SetTemplateByName or
            // SetTemplateByPosition must run before this.
            user.Data.setInputData(user.DataSetNameXsd, user.DataString);

            
            // Action returns -1 when the service call fails, so no stale response is parsed.
            if (this.Action(CreateDocumentByXMLData) != 0)
            {
                return "Is there a problem";
            }

            // The create reply is read as text and the ID is taken from between its RequestId
            // tags; the stream request that follows uses that ID through user.
            string strRequestId = Between(this.response.ToString(), "<RequestId>", "</RequestId>");


            user.RequestIDCreateDoc = strRequestId;

            
            // Fetching the stream after creation is what saves the file. PrintResponse writes it
            // to RetrieveDocumentSaveFilePath; no path is given for a file that was not written.
            if (this.Action(RetrieveDocumentAsStream) != 0)
            {
                return "Is there a problem";
            }

            System.Console.WriteLine("user.RequestIDCreateDoc : " + user.RequestIDCreateDoc);

            // The returned path carries the extension chosen above.
            return user.RetrieveDocumentSaveFilePath;

        }


        //  1 = GetTemplates()
        // 2 = GetTemplatesByMarkerQuery()
        //3 = GetDataSets()
        //4 = CreateDocumentByDataSetQuery()
        // 5 = CreateDocumentByXMLData()
        //6 = RetrieveDocumentAsStream()
        // 7 = RetrieveDocumentAsBase64String()
        //8 = GetPrinters()
        // 9 = IsDocumentFinished()
        //10 = GetLanguages()
        //11 = GetTemplateDynamicFields()




        private string FileToStr(string pstrFile)
        {

            // Reads the whole file as text with StreamReader's default encoding detection; a
            // missing file gives an empty string.
            string strResult = "";

            if (File.Exists(pstrFile))
            {

                StreamReader sr = new StreamReader(pstrFile);
                strResult = sr.ReadToEnd();
                sr.Close();
            }

            return strResult;


        }



        /// <summary>
        /// Maps the service number and output type to one case, as (service - 1) * 3 + type. For
        /// example, service 5 with XML (2) gives 14. Returns 0, or -1 when the service fails.
        /// </summary>
        public int Action(int pServiceToRun)
        {
            
            // Stored in the field so that PrintResponse, called below, knows which service
            // produced response.
            ServiceToRun = pServiceToRun;

            // A new client is built from user on every call, so the credentials set by Login apply
            // rather than this.services.
            RenraLinNucleusServices services = new RenraLinNucleusServices(user.BaseUrl, user.UserName, user.Password, user.IgnoreHostnameVerification, user.AdditionalCertificatePath);


            try
            {

                // For service 6 (RetrieveDocumentAsStream) with XML, (6 - 1) * 3 + 2 = 17, which
                // is the stream case.
                int serviceAndType = (((ServiceToRun - 1) * 3) + ServiceOutputType);
                

                switch (serviceAndType)
                {
                    case 1: response = services.GetAllTemplatesAsJSON(user.includeThumbnails); break;
                    case 2: response = services.GetAllTemplatesAsXML(user.includeThumbnails); break;
                    case 3: response = services.GetAllTemplates(user.includeThumbnails); break;

                    case 4: response = services.GetTemplatesByMarkerQueryAsJSON(user.Filter, user.includeThumbnails); break;
                    case 5: response = services.GetTemplatesByMarkerQueryAsXML(user.Filter, user.includeThumbnails); break;
                    case 6: response = services.GetTemplatesByMarkerQuery(user.Filter, user.includeThumbnails); break;

                    case 7: response = services.GetAllDataSetsAsJSON(); break;
                    case 8: response = services.GetAllDataSetsAsXML(); break;
                    case 9: response = services.GetAllDataSets(); break;

                    case 10: response = services.CreateDocumentByDataSetQueryAsJSON(GetCustomQueryForCreateDoc()); break;
                    case 11: response = services.CreateDocumentByDataSetQueryAsXML(GetCustomQueryForCreateDoc()); break;
                    case 12: response = services.CreateDocumentByDataSetQuery(GetCustomQueryForCreateDoc()); break;

                    case 13: response = services.CreateDocumentByXMLDataAsJSON(GetCustomQueryForCreateDocWithData(), user.Data); break;
                    case 14: response = services.CreateDocumentByXMLDataAsXML(GetCustomQueryForCreateDocWithData(), user.Data); break;
                    case 15: response = services.CreateDocumentByXMLData(GetCustomQueryForCreateDocWithData(), user.Data); break;

                    // Services 6, 7 and 9 have only one overload, so all three output types lead
                    // to the same call.
                    case 16:
                    case 17:
                    case 18: response = services.RetrieveDocumentAsStream(user.RequestIDCreateDoc); break;

                    case 19:
                    case 20:
                    case 21: response = services.RetrieveDocumentAsBase64String(user.RequestIDCreateDoc); break;

                    case 22: response = services.GetPrintersAsJSON(); break;
                    case 23: response = services.GetPrintersAsXML(); break;
                    case 24: response = services.GetPrinters(); break;

                    case 25:
                    case 26:
                    case 27: response = services.IsDocumentFinished(user.RequestIDCreateDoc); break;

                    case 28: response = services.GetLanguagesAsJSON(); break;
                    case 29: response = services.GetLanguagesAsXML(); break;
                    case 30: response = services.GetLanguages(); break;

                    case 31: response = services.GetTemplateDynamicFieldsAsJSON(user.TemplateNameDynamicFields); break;
                    case 32: response = services.GetTemplateDynamicFieldsAsXML(user.TemplateNameDynamicFields); break;
                    case 33: response = services.GetTemplateDynamicFields(user.TemplateNameDynamicFields); break;

                    // An unknown number throws nothing: response becomes this message and Action
                    // still returns 0.
                    default: response = "Something is wrong with the numbering (ServiceToRun was " + ServiceToRun + " and ServiceOutputType was " + ServiceOutputType + "), because the choose-service switch had to fall back on the default case"; break;
                }
                // Errors while PrintResponse writes the file are caught below as well, so they
                // also give -1.
                PrintResponse(response);

            }
            catch (Exception)
            {
                return -1;
            }

            return 0;


        }



        /// <summary>
        /// The stream service is handled first, whatever the output type: its stream is copied to
        /// RetrieveDocumentSaveFilePath in 8192-byte chunks, and both streams are disposed.
        /// </summary>
        public void PrintResponse(object response)
        {

            if (ServiceToRun == RetrieveDocumentAsStream)
            {
                using (System.IO.Stream responseStream = (System.IO.Stream)response)
                {
                    // File.Create overwrites any file already at the path.
                    using (Stream output = File.Create(user.RetrieveDocumentSaveFilePath))
                    {
                        byte[] buffer = new byte[8192];
                        int bytesRead;
                        while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, bytesRead);
                        }
                    }
                }
                
            }
            else if (ServiceOutputType == 1)
            {
                // JSON
            }
            else if (ServiceOutputType == 2)
            {
                // XML
                return;
            }
            else
            {

                #region XML PARSE

                // Reached only when ServiceOutputType is 0 or 3; each case casts response to the
                // list or object type expected for that service and walks it.
                switch (ServiceToRun)
                {
                    //GenerateService 1 - GetTemplates()
                    case 1:
                    case 2:
                        foreach (Template template in (List<Template>)response)
                        {
                        }
                        break;

                    //GenerateService 3 - GetDataSets()
                    case 3:
                        foreach (DataSet dataSet in (List<DataSet>)response)
                        {
                        }
                        break;

                    //GenerateService 4 - CreateDocumentByDataSetQuery()
                    //GenerateService 5 - CreateDocumentByXMLData()
                    case 4:
                    case 5:
                        DocumentInfo documentInfo = (DocumentInfo)response;
                        break;

                    case 6:
                    case 7:
                    case 9:
                        break;

                    case 8:
                        foreach (string printer in (List<string>)response)
                        {
                        }
                        break;

                    //GenerateService 10 - GetLanguages()
                    case 10:
                        foreach (Language language in (List<Language>)response)
                        {
                        }
                        break;

                    //GenerateService 11 - GetTemplateDynamicFields()
                    case 11:
                        foreach (DynamicField dynamicField in (List<DynamicField>)response)
                        {
                            foreach (string defaultValue in dynamicField.Defaults)
                            {
                            }
                            foreach (string value in dynamicField.Values)
                            {
                            }
                        }
                        break;

                }
                #endregion
                
            }
        }


        /// <summary>
        /// Used for service 4; it reads TemplateNameDbLink, which among this class's methods only
        /// SetTemplateByPosition sets.
        /// </summary>
        private static QueryParameter[] GetCustomQueryForCreateDoc()
        {
            return QueryParameter.GetQueryParameterArrayForCreateDocumentByDataSetQuery(user.TemplateNameDbLink, user.TemplateItemTypeDbLink, user.QueryName, user.QueryParameters, user.Language, user.Variant, user.SaveLocation, user.SaveName, user.SaveNameSuffix, user.SaveFormat, user.MailTo, user.MailSubject, user.PrinterName, user.PrintCopies);
        }

        /// <summary>
        /// Used for service 5; it reads TemplateNameXsd and TemplateItemTypeXsd, the latter set in
        /// this class only by SetTemplateByPosition, plus the SaveFormat chosen in
        /// CreateDocumentByString.
        /// </summary>
        private static QueryParameter[] GetCustomQueryForCreateDocWithData()
        {
            return QueryParameter.GetQueryParameterArrayForCreateDocumentByXMLData(user.TemplateNameXsd, user.TemplateItemTypeXsd, user.Language, user.Variant, user.SaveLocation, user.SaveName, user.SaveNameSuffix, user.SaveFormat, user.MailTo, user.MailSubject, user.PrinterName, user.PrintCopies);
        }
    
    }

}
