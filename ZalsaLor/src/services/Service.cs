using System;
using System.Linq;

namespace ZalsaLor.services {
    /**
     * This class represents a relative service URL call 
     */
    public class Service {
        //Access URL path for Service class
        #region constant service call variables

        //This static variable represents the GET request that retrieves a list of templates available on the server.
        public static readonly Service GetTemplates
            = new Service("listTemplates", 0, 2, IOType.XML);

        //This static variable represents the GET request that retrieves a list of datasets available on the server.
        public static readonly Service GetDataSets
            = new Service("listDatasets", 0, 1, null);

        //This static variable represents the POST request that creates a document based on an existing template.
        public static readonly Service CreateDocument
            = new Service("createDocument", 0, 15, null);

        //This static variable represents the POST request that creates a document from a specified template combined with dataset(s) then prints it on a specified output.
        public static readonly Service CreateDocumentWithData
            = new Service("createDocumentWithData", 0, 13, IOType.XML);

        //This static variable represents the GET request that retrieves a document as a stream.
        //This should be used in the case that the dataset contains more than one row, in which case the given URL will respond with a document built on the first row of dataset sources.
        //For batching processes, given the dataset settings for the request were Create PDF document, Data Source: File, and Record number to: New Document, the documents will be packed into a single ZIP.
        public static readonly Service RetrieveDocumentAsStream 
            = new Service("retrieveDocument/{0}", 1, 0, null);


        //This static variable represents the GET request that retrieves a document as a Base64-encoded string.
        //This method can retrieve the first or more documents created from the given request ID.
        public static readonly Service RetrieveDocumentAsBase64String
            = new Service("retrieveDocumentAsMessage/{0}", 1, 0, null);

        //This service is used to check if the target document is finished.
        public static readonly Service IsDocumentFinished
            = new Service("retrieveCreateDocumentWithDataStatus/{0}", 1, 1, null);
        
        //This service fetches the list of printers in the printers.xml file
        public static readonly Service GetPrinters = new Service("getPrinterNames", 0, 1, null);

        //This service retrieves all languages from languages.xml in DataMerge/conf/ folder.
        public static readonly Service GetLanguages = new Service("listLanguages", 0, 1, null);

        //This service  retrieves all variants of a language from variants.xml in the DataMerge/conf/ folder.
        public static readonly Service GetVariants = new Service("listVariants", 0, 3, null);

        //This service  lists  all Dynamic fields in a template.
        public static readonly Service GetTemplateDynamicFields = new Service("listTemplateMetadata", 0, 3, null);

        //This service generates JPG for a requested Template with given query parameters.
        public static readonly Service GetTemplatePreviewAsJPG = new Service("getTemplatePreview", 0, 2, null);
        #endregion

        //Access URL path private fields
        #region data members

        /** 
         * This field represents a appendix URL of an REST API URL call.
         * If the service has resource ids, this should be written in the form of: UrlName/{n}/UrlName2/{n)
         */
        private string UrlName { get; set; }

        //This field represents the type of input the service consumes. It is null, if the service does not consume any input.
        public IOType InputType { get; private set; }
        /// <summary>
        /// This is derived from InputType, so whether a service takes input is fixed by the last
        /// constructor argument.
        /// </summary>
        public bool Consumes { get { return InputType != null; } }

        //This field represents an input that a service consumes. It is null, if the service does not consume any input.
        private string Input { get; set; }

        //This field represents the type of data the service produces from the input. It is null, if the service does not produce any output.
        public IOType OutputType { get; set; }

        /// <summary>
        /// OutputType has a public setter and is never set in the constructor, so this is false
        /// until a caller assigns it.
        /// </summary>
        public bool Produces { get { return OutputType != null; } }

        //This field represents the resource ids. It is null, if the service does not require any.
        //For example, in general, the some_service_name/{0}/some_service_name2/{1} has two resource ids, while some_service_name/{0} has only one.
        private string[] ResourceIds { get; set; }

        //This field represents the amount of resource ids the service requires.
        public int AmountOfResourceIds { get; private set; }

        //This field represents an array of query parameters. It is null, if the service does not require any query parameters.
        //If the service requires many query parameters, there are stored in this array.They are represented as following: ?param1=value1&param2=value2&param3=value3.
        //Values here are percent-encoded strings.
        private QueryParameter[] QueryParameters { get; set; }

        //This field represents the amount of query parameters the service requires.
        public int AmountOfQueryParameters { get; private set; }

        #endregion

        //Access URL path constructor
        #region constructor

        /**
         * The constructor creates an instance of a service.
         * 
         * @param urlName represents the appendix URL of an REST API URL call.
         *      If the service has resource ids, this should be written in the form of: UrlName/{n} - or UrlName/{n)/UrlName2/{n) for multiple resource ids.
         * @param amountOfResourceIds represents the number of resource ids required for the service.
         * @param amountOfQueryParameters represents the number of query parameters needed for the service. 
         * @param inputType represents the input type of the service.
         */
        public Service(string urlName, int amountOfResourceIds, int amountOfQueryParameters, IOType inputType) {
            // Only the counts and input type are fixed here. Ids, query parameters and input must
            // be set through their setters before the matching getters will succeed.
            UrlName = urlName;
            AmountOfResourceIds = amountOfResourceIds;
            AmountOfQueryParameters = amountOfQueryParameters;
            // A null inputType marks a service that takes no input, and SetInput and GetInput then
            // throw.
            InputType = inputType;

            //Input, query parameters and resource ids are null at this point.
            //This is not an acceptable state to call send the service if the service consumes input or requires any query parameters or resource ids.
        }

        #endregion

        //Access URL path methods
        #region methods

        /**
         * This method sets an input to the service.
         * @param newInput is the new input for the service call.
         *      Must be of the right form. For example in general XML file.
         */
        public void SetInput(string newInput) {
            if (!Consumes)
                throw new InvalidOperationException("This service does not consume any input.");
            // A null input is rejected, but an empty string is accepted as it stands.
            if (newInput == null)
                throw new ArgumentNullException("newInput");

            // A later call replaces the earlier input.
            Input = newInput;
        }

        /**
         * This method gets the current input of the service, if any.
         * @return the current input or the service.
         */
        public string GetInput() {
            // Services built with a null input type cannot be asked for input.
            if (!Consumes)
                throw new InvalidOperationException("This service does not consume any input.");
            // Calling this before SetInput on a consuming service throws, so a missing input shows
            // up here and not in the request.
            if (Input == null)
                throw new InvalidOperationException("This type of service consumes input, but the input's current value is NULL.");

            // Reaching this point means the service consumes input and the input is not null.
            return this.Input;
        }

        /** 
         * This method sets resource ids.  A service call with resource ids most likely is in the form of: UrlName/{1}/UrlName2/{2}.
         * @param newResourceIds is an array of resource ids. The service has determined the amount of required resource ids in the constructor.
         *      This method requires that the length of this array is exactly the same as the amount of required resource ids by the service.
         */ 
        public void SetResourceIds(string[] newResourceIds) {
            // This rejects ids for services that declared zero, such as those without a {n}
            // placeholder.
            if (AmountOfResourceIds == 0)
                throw new InvalidOperationException("This service does not require any resource IDs.");
            if (newResourceIds == null)
                throw new ArgumentNullException("newResourceIds");
            // The length must match exactly, because each id fills one {n} placeholder in UrlName.
            if (newResourceIds.Length != AmountOfResourceIds)
                throw new ArgumentException("This service requires " + AmountOfResourceIds +
                    " resource IDs, but the given array contained " + newResourceIds.Length + ".");

            // The caller's array is kept as the same reference, not copied, so later changes to
            // its elements show up in GetUrlName.
            ResourceIds = newResourceIds;
        }

        /**
         * Gets the current resource ids of the service. 
         */
        public string[] GetResourceIds() {
            if (AmountOfResourceIds == 0)
                throw new InvalidOperationException("This service does not require any resource IDs.");
            if (ResourceIds == null)
                throw new InvalidOperationException("This service requires resource IDs, but resourceIds current value is NULL.");
            // SetResourceIds already rejects arrays of the wrong length, so this check only fails
            // if the count and the array get out of step some other way.
            if (ResourceIds.Length != AmountOfResourceIds)
                throw new InvalidOperationException("This service requires " + AmountOfResourceIds +
                    " resource IDs, but the given array contained " + ResourceIds.Length + ".");

            // The stored array itself is returned, so a caller can change the ids in place.
            return this.ResourceIds;
        }

        /**
         * This method sets the query parameters of this service.
         */
        public void SetQuery(QueryParameter[] newQueryParameters) {
            // Services that declared zero query parameters cannot be given any, not even an empty
            // array.
            if (AmountOfQueryParameters == 0)
                throw new InvalidOperationException("This service does not require any query parameters.");
            if (newQueryParameters == null)
                throw new ArgumentNullException("newQueryParameters");
            // Only an exact count is accepted, and both too few and too many parameters are
            // rejected.
            if (newQueryParameters.Length != AmountOfQueryParameters)
                throw new ArgumentException("This service requires " + AmountOfQueryParameters +
                    " query parameters, but the given array contained " + newQueryParameters.Length + ".");

            // This keeps the caller's array as the same reference, so changing an element
            // afterwards changes the query string.
            QueryParameters = newQueryParameters;
        }

        /**
         * Gets the query string built from the query parameters of this service.
         */
        public string GetQueryString() {
            if (AmountOfQueryParameters == 0)
                throw new InvalidOperationException("This service does not require any query parameters.");
            if (QueryParameters == null)
                throw new InvalidOperationException("This service requires parameters, but queryParameters is NULL.");
            // This repeats the length rule of SetQuery, so a query string is only built when the
            // stored array matches the count given in the constructor.
            if (QueryParameters.Length != AmountOfQueryParameters)
                throw new InvalidOperationException("This service requires " + AmountOfQueryParameters +
                    " parameters, but queryParameters contained " + QueryParameters.Length + ".");

            // The query string always starts with "?", so the result can be appended straight
            // after the value of GetUrlName.
            string queryString = "?";
            // The encoded strings are joined in the order of the array, so the order given to
            // SetQuery is the order sent.
            foreach(QueryParameter param in QueryParameters) {
                queryString += param.EncodedQueryParameterString + "&";
            }
            // Each parameter was followed by "&", so the last character is always a trailing "&"
            // and is cut off here. With two parameters "?a=1&b=2&" becomes "?a=1&b=2". The length
            // check above guarantees at least one parameter, so the string is never just "?" at
            // this point.
            queryString = queryString.Substring(0, queryString.Length - 1);
            return queryString;
        }

        /**
         * This method gets the full appendix URL of a service a Service object represents.
         */
        public string GetUrlName() {
            // Services without resource ids return UrlName as it stands, so any braces in it are
            // left unformatted.
            if (AmountOfResourceIds > 0)
                return String.Format(UrlName, (object[])ResourceIds);
            return UrlName;
        }
        #endregion
    }
}
