/*
 * Holds the settings for calling a REST document service and for handling the documents it
 * returns: server and login, template and data-set names for each way of requesting a document,
 * and language, save, mail and print options. BaseUrl and Data are computed from the other
 * properties on each read, so changing a property changes later results. UserWin is a shared,
 * prefilled instance whose HTTPS port, server alias and certificate path come from the application
 * settings when the type is initialised.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ZalsaLor.inputObjects;
using ZalsaLor.outputObjects;
using ZalsaLor.services;
using Constants = ZalsaLor.services.Constants;

namespace NorlaLio
{
    internal class FentatraParam
    {

        /// <summary>
        /// Only replaces the user name and password; Data reads UserName, so call this before
        /// building request data.
        /// </summary>
        public void SetLogin(string pstrUser, string pstrPassword)
        {
           
                UserName = pstrUser;
                Password = pstrPassword;
          
        }

        /**
        * Declarations of variables for server
        */
        public string UserName { get; set; }

        public string Password { get; set; }

        public int HttpPort { get; set; }

        public int HttpsPort { get; set; }

        public string ServerAlias { get; set; }

        public string ServerName { get; set; }

        /// <summary>
        /// True makes BaseUrl use https with HttpsPort; false gives http with HttpPort.
        /// </summary>
        public bool SecuredConnection { get; set; }

        public string AdditionalCertificatePath { get; set; }

        /// <summary>
        /// The port is always written, so SecuredConnection false with HttpPort 80 still puts ':80'
        /// after the host, followed by the fixed REST path.
        /// </summary>
        public string BaseUrl
        {
            get
            {
                // SecuredConnection picks the scheme and port and UseHostAlias picks the host name,
                // independently of each other.
                int port = SecuredConnection ? HttpsPort : HttpPort;
                string serverName = UseHostAlias ? ServerAlias : ServerName;

                

                return string.Format("{0}://{1}:{2}/xbi/rest/renralin/", SecuredConnection ? "https" : "http", serverName, port);
            }
        }

        public bool IgnoreHostnameVerification { get; set; }

        /// <summary>
        /// When true, BaseUrl uses ServerAlias instead of ServerName.
        /// </summary>
        public bool UseHostAlias { get; set; }


        /**
         * Declarations of variables for retrieving a document
         */

        public string ExtString { get; set; }


        public Filter Filter { get; set; }

        public bool includeThumbnails { get; set; }


        /**
         * Declarations of variables for retrieving document with DbLink
         */

        public string TemplateNameDbLink { get; set; }

        public TemplateItemType TemplateItemTypeDbLink { get; set; }

        public string DataSetNameDbLink { get; set; }

        public string QueryName { get; set; }

        public string QueryParameters { get; set; }


        /**
         * Declarations of variables for retrieving document with xsd
         */
        public string TemplateNameXsd { get; set; }

        public TemplateItemType TemplateItemTypeXsd { get; set; }

        public string DataSetNameXsd { get; set; }

        public string DataString { get; set; }

        /// <summary>
        /// Builds a new request object on each read from UserName, DataSetNameXsd and DataString,
        /// so two reads give two separate objects.
        /// </summary>
        public CreateDocumentData Data
        {
            get
            {
                CreateDocumentData data = new CreateDocumentData(UserName);

                data.setInputData(DataSetNameXsd, DataString);

                return data;
            }
        }


        /**
         * Declarations of variables for retrieving a document with dynamic fields
         */
        public string TemplateNameDynamicFields { get; set; }

        public TemplateItemType TemplateItemTypeDynamicFields { get; set; }

        /**
         * Declarations of common variables
         */
        public string Language { get; set; }

        public string Variant { get; set; }

        public string SaveLocation { get; set; }

        public string SaveName { get; set; }

        public FileNameSuffix SaveNameSuffix { get; set; }

        public FileExtension SaveFormat { get; set; }


        // Email
        public string MailTo { get; set; }

        public string MailSubject { get; set; }

        /**
         * Declarations of variables for printing 
         */
        public string PrinterName { get; set; }

        public string PrintCopies { get; set; }





		/**
		 * Declarations of variables to support batch processing
		*/
		public string RequestIDCreateDoc { get; set; }


        /**
		 * Declarations of variables for retrieving all types of documents apart from preview and distributed document
		 */
		
        public string RetrieveDocumentSaveFilePath { get; set; }

        public string PreviewSaveFilePath { get; set; }




        /// <summary>
        /// Builds a two-level filter whose outer OR joins an OR group of two entries and an AND
        /// group of three entries, all of them the same Condition instance that Finance equals B2B.
        /// </summary>
        private static Filter GetCustomFilterObdalin()
        {
            Condition financeIsB2B = new Condition
            {
                Field = "Finance",
                ConditionOperator = ConditionOperator.Equal,
                Value = "B2B"
            };

            Filter orGroup = new Filter
            {
                FilterOperator = FilterOperator.Or,
                ConditionList = new List<Condition>()
                        {
                            financeIsB2B, financeIsB2B
                        }
            };

            Filter andGroup = new Filter
            {
                FilterOperator = FilterOperator.And,
                ConditionList = new List<Condition>()
                        {
                         financeIsB2B,financeIsB2B, financeIsB2B
                        }
            };

            return new Filter
            {
                FilterOperator = FilterOperator.Or,
                FilterList = new List<Filter>()
                        {
                         orGroup,andGroup      
                        }
            };
        }

        /**
        * User declarations for server and and file retreiving
        */
        public static FentatraParam UserWin = new FentatraParam
        {
            UserName = "",
            Password = "",
            HttpPort = 80,
            HttpsPort = NorlaLio.Properties.Settings.Default.RenraLinHttpsPort,
			ServerAlias = NorlaLio.Properties.Settings.Default.RenraLinServerAlias,
			ServerName = "virgo.cloudapp.net",
			SecuredConnection = true,
            UseHostAlias = true,
            // An empty setting means no additional certificate.
            AdditionalCertificatePath = string.IsNullOrEmpty(NorlaLio.Properties.Settings.Default.RenraLinAdditionalCertificatePath) ? null : NorlaLio.Properties.Settings.Default.RenraLinAdditionalCertificatePath,
            IgnoreHostnameVerification = false,

            ExtString = "Pdf",

            Filter = GetCustomFilterObdalin(),

            DataSetNameDbLink = "",
            QueryName = Constants.QueryNameAllData,
            QueryParameters = "",

            TemplateNameXsd = "",
            TemplateItemTypeXsd = TemplateItemType.TEMPLATE_ITEM_V4,

            TemplateNameDbLink = "",
            TemplateItemTypeDbLink = TemplateItemType.TEMPLATE_ITEM_V4,

            TemplateItemTypeDynamicFields = TemplateItemType.TEMPLATE_ITEM_V4,

            Language = "nl_BE",
            Variant = "",

            SaveLocation = @"C:/temp/xdbase",
            SaveName = "MyFirstDocument",
            SaveNameSuffix = FileNameSuffix.timestamp_date_time,
            SaveFormat = FileExtension.Tiff,


            MailTo = "",
            MailSubject = "Your document, sir",

            PrinterName = "",
            PrintCopies = "1"
        };
    }
}
