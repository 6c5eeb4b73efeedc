namespace ZalsaLor.services
{
    using System;
    using System.Text;
    using ZalsaLor.outputObjects;

    /// <summary>
    /// Sometimes it is required that a data transfer between client and server may be possible if only GET request
    /// URLs can be sent. To make this work, we offer an abstraction for query parameters that are necessary for at
    /// least one of the available data transfer methods of the service plus an easy way to embed these parameters into
    /// the URL of a GET request. See also
    /// <see cref="WebserviceInvocation.SendMultipartGetRequest" />.
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    public class QueryParameter
    {
        /// <summary>
        /// Name of the query parameter.
        /// </summary>
        private readonly String _parameterName;

        /// <summary>
        /// Value of the query parameter.
        /// </summary>
        private readonly String _parameterValue;

        /// <summary>
        /// Private constructor to force the user to use the factory methods.
        /// </summary>
        private QueryParameter(String name, String value)
        {
            // No validation or escaping is done here; the builders below decide which values reach
            // this constructor.
            _parameterName = name;
            _parameterValue = value;
        }

        /// <summary>
        /// Returns a representation of this parameter that can be wrapped into a URL.
        /// NOTE: The returned String is NOT UTF-8 encoded to allow further request processing.
        /// </summary>
        public String EncodedQueryParameterString
        {
            get
            {
                // Name and value are joined raw, with no URL encoding, so '&', '=' or spaces in a
                // value pass through unchanged.
                String queryParameterString = _parameterName + "=" + _parameterValue;
                // Encoded and decoded with the same character set, so non-ASCII text comes back as
                // it was given.
                Byte[] queryParameterBytes = Constants.Charset.GetBytes(queryParameterString);
                return Constants.Charset.GetString(queryParameterBytes);
            }
        }

        /// <summary>
        /// Returns a QueryParameter that may be used to define the data transfer IO type. Will throw an
        /// ArgumentNullException, if the parameter is <code>null</code>.
        /// </summary>
        ///
        /// <param name="outputType">
        /// The output IO type that is supposed to be used.
        /// </param>
        ///
        /// <returns>
        /// The QueryParameter that, when set with a request, will tell the server that you are requesting the
        /// supplied output type.
        /// </returns>
        internal static QueryParameter[] GetQueryParameterArrayOutputType(IOType outputType)
        {
            // Allocated before validation; this has no effect because a null argument throws
            // before the array is used.
            QueryParameter[] queryParameters = new QueryParameter[1];
            if (outputType == null)
            {
                throw new ArgumentNullException("outputType");
            }
            // The server selects its reply format from the IO type's short name, for example
            // "xml".
            queryParameters[0] = new QueryParameter("replyFormat", outputType.GetName());
            return queryParameters;
        }

        /// <summary>
        /// Returns a QueryParameter that may be used to define the data transfer IO type and other call
        /// parameters for getting templates. Will throw an ArgumentNullException if the given parameter is
        /// <code>null</code>.
        /// </summary>
        /// <param name="outputType">The output IO type that is supposed to be used.</param>
        /// <param name="includeThumbnails">Boolean value: should the template thumbnails be included in every language.</param>
        /// <returns>The QueryParameter Array that, when set with a request, will tell the server that you are
        /// requesting the supplied output type.</returns>
        internal static QueryParameter[] GetQueryParameterArrayForGetTemplates(IOType outputType, Boolean includeThumbnails)
        {
            // Fixed order: replyFormat first, then includePreview.
            QueryParameter[] queryParameters = new QueryParameter[2];

            // Output type
            if (outputType == null)
            {
                throw new ArgumentNullException("outputType");
            }
            queryParameters[0] = new QueryParameter("replyFormat",
                    outputType.GetName());

            // Thumbnails?
            // We want to include thumbnails from all languages. For this, we need to tell the server
            // which thumbnails to include.
            queryParameters[1] = new QueryParameter("includePreview", Convert.ToString(includeThumbnails));
            return queryParameters;
        }

        /// <summary>
        /// Adds the response type (was streamed or returned)
        /// </summary>
        /// <param name="incompleteQueryParameters"> The query parameters that have not yet including the iotype</param>
        /// <param name="responseType"> IOType the response has should be </param>
        /// <returns>Complete query parameters list</returns>
        internal static QueryParameter[] AddResponseType(QueryParameter[] incompleteQueryParameters, IOType responseType)
        {
            // Both arguments are checked before allocation, so on failure nothing is built.
            if (incompleteQueryParameters == null)
            {
                throw new ArgumentNullException("incompleteQueryParameters");
            }
            if (responseType == null)
            {
                throw new ArgumentNullException("responseType");
            }
            // We allocate a new array that can hold both the incomplete parameters and the response type.
            QueryParameter[] filledQueryParameters = new QueryParameter[incompleteQueryParameters.Length + 1];
            // The input array is not modified; a new array one element longer holds a copy of the
            // entries.
            for (Int32 i = 0; i < incompleteQueryParameters.Length; i++)
            {
                filledQueryParameters[i] = incompleteQueryParameters[i];
            }
            // Always appended as a new entry even if a replyFormat parameter is already present,
            // so the parameter can appear twice.
            filledQueryParameters[incompleteQueryParameters.Length] = new QueryParameter("replyFormat",
                    responseType.GetName());
            return filledQueryParameters;
        }

        /// <summary>
        /// Builds three parameters in the order templateName, metaData, replyFormat.
        /// </summary>
        internal static QueryParameter[] GetQueryParameterArrayForGetDynamicFields(String templateName,
                                                                                   IOType outputType)
        {
            QueryParameter[] queryParameters = new QueryParameter[3];

            // Template name
            if (String.IsNullOrWhiteSpace(templateName))
            {
                throw new ArgumentException("Parameter templateName cannot be null, empty or whitepace.");
            }
            // "/Templates/" is prepended, so the caller passes a bare name: "Invoice" is sent as
            // "/Templates/Invoice".
            queryParameters[0] = new QueryParameter("templateName", "/Templates/" + templateName);

            // Metadata
            // We only want the dynamic fields information as a result in the XML
            queryParameters[1] = new QueryParameter("metaData", "dynamicfields");

            // Output type
            if (outputType == null)
            {
                // Throws ArgumentException rather than ArgumentNullException, unlike the other
                // builders, and only after the first two entries were built.
                throw new ArgumentException("Parameter outputType cannot be null");
            }
            queryParameters[2] = new QueryParameter("replyFormat", outputType.GetName());
            return queryParameters;
        }

        /// <summary>
        /// Returns a <code>QueryParameter[]</code> that may be used to create a document.
        /// </summary>
        ///
        /// <param name="templateName">
        /// is the name of the template as retrieved by calling <code>getTemplates()</code>.
        /// </param>
        /// <param name="templateItemType">
        /// <para>is the templateItemType for the <code>templateName</code> as retrieved by calling
        /// <code>getTemplates()</code>.</para>
        /// Example:
        /// <p><code>templates.get(index).getTemplateItemType().getName()</code></p>
        /// <p>Can be <code>null</code> or "" if the template item type is unknown. However, this might result
        /// in a wrong document, since there may be changes in the result depending on the item type that is
        /// given.</p>
        /// </param>
        /// <param name="dataSetQueryName">
        /// specifies the name of the stored query used to select the appropriate data object. If
        /// <code>null</code> or "" is given, the query name defaults to <code>all</code>.
        /// </param>
        /// <param name="dataSetQueryParameters">
        /// A Query parameter definition like "<code>Index=1;Name=&quot;John&quot;</code>". Optional: if the
        /// name/value parameter pair is not given, the query will simply ignore them and not constrain the
        /// results.
        /// </param>
        /// <param name="documentLanguage">
        /// Specifies the document language (may be <code>null</code> or "").
        /// </param>
        /// <param name="documentVariant">
        /// Specifies the document variant (may be <code>null</code> or "").
        /// </param>
        /// <param name="documentFileLocation">
        /// Specifies the server directory where the created document is supposed to be stored (must not be
        /// <code>null</code> and not "").
        /// </param>
        /// <param name="documentFileName">
        /// the name of the file that is supposed to be stored on the server (must not be <code>null</code> and
        /// not "").
        /// </param>
        /// <param name="documentFileNameSuffix">
        /// can be "CreateNewFile", "RenameFile" or "FileReplace" - determines whether the file name is tried
        /// to be kept if the file already exists, or if it should be replaced.
        /// </param>
        /// <param name="documentFileExtension">
        /// Specifies the document's file extension. Only used if the document's global language setting is
        /// not used. Does not need to be set although it defaults to PDF when not set.
        /// </param>
        /// <param name="mailToAddress">
        /// can be <code>null</code> or "" if the generated document is not supposed to be sent via EMail.
        /// Otherwise, set this to the desired EMail recipient address.
        /// </param>
        /// <param name="mailSubject">
        /// Email subject to be used. Does not need to be set - EMail will have empty subject if either not
        /// set here or not sent by mail at all.
        /// </param>
        /// <param name="printerName">
        /// In contrast to the Administration Client, the machine this client runs on will not be used to print
        /// from (since this has no access to a client printer. We need a printer name that is available on the
        /// server. This printer does not need to be installed on server level - any of the printers names listed
        /// here can be used: http://host:port/nucleusrestservices/reports/resources/Printers , element
        /// Printer.name
        /// </param>
        /// <param name="printerCopies">
        /// Number of copies that are supposed to be printed when using the print function.
        /// </param>
        /// <returns>
        /// The QueryParameter array that, when set with a request, will tell the service how to create the document.
        /// </returns>
        public static QueryParameter[] GetQueryParameterArrayForCreateDocumentByDataSetQuery(String templateName,
                                                                                             TemplateItemType
                                                                                                 templateItemType,
                                                                                             String dataSetQueryName,
                                                                                             String dataSetQueryParameters,
                                                                                             String documentLanguage,
                                                                                             String documentVariant,
                                                                                             String documentFileLocation,
                                                                                             String documentFileName,
                                                                                             FileNameSuffix
                                                                                                 documentFileNameSuffix,
                                                                                             FileExtension
                                                                                                 documentFileExtension,
                                                                                             String mailToAddress,
                                                                                             String mailSubject,
                                                                                             String printerName,
                                                                                             String printerCopies)
        {
            // Fourteen fixed slots; each index below is filled exactly once, so the order of
            // parameters in the URL is fixed.
            QueryParameter[] queryParameters = new QueryParameter[14];
            #region Mandatory parameters

            // Check mandatory parameters before building them in, otherwise throw
            // ArgumentExceptions.
            if (String.IsNullOrWhiteSpace(templateName))
            {
                throw new ArgumentException("Parameter templateName cannot be null, empty or whitepace.");
            }

            // Fill array
            queryParameters[0] = new QueryParameter("template", templateName);
            // A null item type is still sent, as an empty value, instead of leaving the parameter
            // out.
            if (templateItemType == null)
            {
                queryParameters[1] = new QueryParameter("templateItemType", "");
            }
            else
            {
                queryParameters[1] = new QueryParameter("templateItemType", templateItemType.Name);
            }
            if (String.IsNullOrWhiteSpace(dataSetQueryName))
            {
                // Blank or whitespace query names fall back to "all".
                queryParameters[2] = new QueryParameter("query", Constants.QueryNameAllData);
            }
            else
            {
                queryParameters[2] = new QueryParameter("query", dataSetQueryName);
            }
            if (String.IsNullOrWhiteSpace(dataSetQueryParameters))
            {
                // Optional strings are normalised to "" when blank, so every parameter name is
                // always present.
                queryParameters[3] = new QueryParameter("key", "");
            }
            else
            {
                queryParameters[3] = new QueryParameter("key", dataSetQueryParameters);
            }
            if (String.IsNullOrWhiteSpace(documentLanguage))
            {
                queryParameters[4] = new QueryParameter("language", "");
            }
            else
            {
                queryParameters[4] = new QueryParameter("language", documentLanguage);
            }
            if (String.IsNullOrWhiteSpace(documentVariant))
            {
                queryParameters[5] = new QueryParameter("variant", "");
            }
            else
            {
                queryParameters[5] = new QueryParameter("variant", documentVariant);
            }
            // Mandatory checks come between optional ones, so the earlier slots are already filled
            // when this throws; the array is discarded anyway.
            if (String.IsNullOrWhiteSpace(documentFileLocation))
            {
                throw new ArgumentException("Parameter documentFileLocation cannot be null, empty or whitepace.");
            }
            queryParameters[6] = new QueryParameter("saveLocation", documentFileLocation);
            if (String.IsNullOrWhiteSpace(documentFileName))
            {
                throw new ArgumentException("Parameter documentFileName cannot be null, empty or whitepace.");
            }
            queryParameters[7] = new QueryParameter("saveName", documentFileName);
            // Enum names are sent through ToString, so renaming an enum member changes the value
            // sent to the server.
            queryParameters[8] = new QueryParameter("saveNamingMode", documentFileNameSuffix.ToString());
            queryParameters[9] = new QueryParameter("saveFormat", documentFileExtension.ToString());

            #endregion

            #region Optional parameters

            if (String.IsNullOrWhiteSpace(mailToAddress))
            {
                queryParameters[10] = new QueryParameter("mailTo", "");
            }
            else
            {
                queryParameters[10] = new QueryParameter("mailTo", mailToAddress);
            }
            if (String.IsNullOrWhiteSpace(mailSubject))
            {
                queryParameters[11] = new QueryParameter("mailSubject", "");
            }
            else
            {
                queryParameters[11] = new QueryParameter("mailSubject", mailSubject);
            }
            if (String.IsNullOrWhiteSpace(printerName))
            {
                queryParameters[12] = new QueryParameter("printPrinter", "");
            }
            else
            {
                queryParameters[12] = new QueryParameter("printPrinter", printerName);
            }
            // Anything that is not a positive Int32 becomes "1": null, "0", "-2", "abc" and "3.5"
            // all give "1".
            if (IsPositiveNumber(printerCopies))
            {
                // The caller's original text is sent, so "+5" or " 7" (both accepted by TryParse)
                // go through unchanged.
                queryParameters[13] = new QueryParameter("printCopies", printerCopies);
            }
            else
            {
                queryParameters[13] = new QueryParameter("printCopies", "1");
            }
            #endregion

            return queryParameters;
        }

        /// <summary>
        /// Returns a QueryParameter[] that may be used to create a document (as of now it uses octet-stream by default).
        /// </summary>
        ///
        /// <param name="templateName">
        /// The name of the template as retrieved by calling <code>getTemplates()</code> (must not be
        /// <code>null</code> and not "").
        /// </param>
        /// <param name="templateItemType">
        /// <para>is the templateItemType for the <code>templateName</code> as retrieved by calling
        /// <code>getTemplates()</code>.</para>
        /// Example:
        /// <p><code>templates.get(index).getTemplateItemType().getName()</code></p>
        /// <p>Can be <code>null</code> or "" if the template item type is unknown. However, this might result
        /// in a wrong document, since there may be changes in the result depending on the item type that is
        /// given.</p>
        /// </param>
        /// <param name="documentLanguage">
        /// is the document language (may be <code>null</code> or "").
        /// </param>
        /// <param name="documentVariant">
        /// is the document variant (may be <code>null</code> or "").
        /// </param>
        /// <param name="documentFileLocation">
        /// is the server directory where created document is supposed to be stored (must not be
        /// <code>null</code> and not "").
        /// </param>
        /// <param name="documentFileName">
        /// the name of the file that is supposed to be stored on the server (must not be <code>null</code> and
        /// not "").
        /// </param>
        /// <param name="documentFileNameSuffix">
        /// can be "CreateNewFile", "RenameFile" or "FileReplace" - determines whether the file name is tried
        /// to be kept if the file already exists, or if it should be replaced.
        /// </param>
        /// <param name="documentFileExtension">
        /// Specifies the document's file extension. Only used if the document's global language setting is
        /// not used. Does not need to be set although it defaults to PDF when not set.
        /// </param>
        /// <param name="mailToAddress">
        /// can be <code>null</code> or "" if the generated document is not supposed to be sent via EMail.
        /// Otherwise, set this to the desired EMail recipient address.
        /// </param>
        /// <param name="mailSubject">
        /// Email subject to be used. Does not need to be set - EMail will have empty subject if either not
        /// set here or not sent by mail at all.
        /// </param>
        /// <param name="printerName">
        /// In contrast to the Administration Client, the machine this client runs on will not be used to print
        /// from (since this has no access to a client printer. We need a printer name that is available on the
        /// server. This printer does not need to be installed on server level - any of the printers names listed
        /// here can be used: http://host:port/nucleusrestservices/reports/resources/Printers , element
        /// Printer.name
        /// </param>
        /// <param name="printerCopies">
        /// Number of copies that are supposed to be printed when using the print function.
        /// </param>
        /// <returns>
        /// The QueryParameter[] that, when set with a request, will tell the service how to create the
        /// document.
        /// </returns>
        public static QueryParameter[] GetQueryParameterArrayForCreateDocumentByXMLData(String templateName,
                                                                                        TemplateItemType
                                                                                            templateItemType,
                                                                                        String documentLanguage,
                                                                                        String documentVariant,
                                                                                        String documentFileLocation,
                                                                                        String documentFileName,
                                                                                        FileNameSuffix
                                                                                            documentFileNameSuffix,
                                                                                        FileExtension
                                                                                            documentFileExtension,
                                                                                        String mailToAddress,
                                                                                        String mailSubject,
                                                                                        String printerName,
                                                                                        String printerCopies)
        {
            // Twelve slots; the same as the data-set-query builder without the query and key
            // parameters, so all later indices are shifted down by two.
            QueryParameter[] queryParameters = new QueryParameter[12];
            #region Mandatory parameters

            // Check mandatory parameters before building them in, otherwise throw
            // ArgumentExceptions.
            if (String.IsNullOrWhiteSpace(templateName))
            {
                throw new ArgumentException("Parameter templateName cannot be null, empty or whitepace.");
            }

            // Fill array
            queryParameters[0] = new QueryParameter("template", templateName);
            if (templateItemType == null)
            {
                queryParameters[1] = new QueryParameter("templateItemType", "");
            }
            else
            {
                queryParameters[1] = new QueryParameter("templateItemType", templateItemType.Name);
            }
            if (String.IsNullOrWhiteSpace(documentLanguage))
            {
                queryParameters[2] = new QueryParameter("language", "");
            }
            else
            {
                queryParameters[2] = new QueryParameter("language", documentLanguage);
            }
            if (String.IsNullOrWhiteSpace(documentVariant))
            {
                queryParameters[3] = new QueryParameter("variant", "");
            }
            else
            {
                queryParameters[3] = new QueryParameter("variant", documentVariant);
            }
            if (String.IsNullOrWhiteSpace(documentFileLocation))
            {
                // The message names saveFileLocation although the parameter is
                // documentFileLocation.
                throw new ArgumentException("Parameter saveFileLocation cannot be null, empty or whitepace.");
            }
            queryParameters[4] = new QueryParameter("saveLocation", documentFileLocation);
            if (String.IsNullOrWhiteSpace(documentFileName))
            {
                throw new ArgumentException("Parameter saveFileName cannot be null, empty or whitepace.");
            }
            queryParameters[5] = new QueryParameter("saveName", documentFileName);
            // Same enum-to-string mapping as in the data-set-query builder.
            queryParameters[6] = new QueryParameter("saveNamingMode", documentFileNameSuffix.ToString());
            queryParameters[7] = new QueryParameter("saveFormat", documentFileExtension.ToString());

            #endregion

            #region Optional parameters

            if (String.IsNullOrWhiteSpace(mailToAddress))
            {
                queryParameters[8] = new QueryParameter("mailTo", "");
            }
            else
            {
                queryParameters[8] = new QueryParameter("mailTo", mailToAddress);
            }
            if (String.IsNullOrWhiteSpace(mailSubject))
            {
                queryParameters[9] = new QueryParameter("mailSubject", "");
            }
            else
            {
                queryParameters[9] = new QueryParameter("mailSubject", mailSubject);
            }
            if (String.IsNullOrWhiteSpace(printerName))
            {
                queryParameters[10] = new QueryParameter("printPrinter", "");
            }
            else
            {
                queryParameters[10] = new QueryParameter("printPrinter", printerName);
            }
            // Same rule: a non-positive or unparsable count is sent as "1".
            if (IsPositiveNumber(printerCopies))
            {
                queryParameters[11] = new QueryParameter("printCopies", printerCopies);
            }
            else
            {
                queryParameters[11] = new QueryParameter("printCopies", "1");
            }
            #endregion

            return queryParameters;
        }

        /// <summary>
        /// Parsing uses the current culture; a null string returns false.
        /// </summary>
        private static Boolean IsPositiveNumber(String s)
        {
            Int32 value = 0;
            Boolean couldBeConverted = Int32.TryParse(s, out value);
            // Zero is rejected; int.MaxValue is accepted, and values beyond the Int32 range fail
            // to parse and count as not positive.
            return couldBeConverted && (value > 0);
        }
    }
}
