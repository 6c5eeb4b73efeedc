/*
 * Wraps the HTTP web services of a document add-on server in one client class that returns
 * templates, data sets, document-creation results, job status, printers, languages and template
 * dynamic fields. Each public method configures a Service value (output type, query parameters,
 * input body or resource ids) and passes it to InitializeAndRunService, which builds an
 * HttpWebRequest with Basic credentials and optional custom certificate checks; the reply is then
 * read as a string or a stream. Most results come in three forms: a JSON string reshaped with
 * Newtonsoft.Json, an XML string rewritten node by node with XmlReader and XmlWriter, and a typed
 * list or object made by deserializing that XML string. The only state is the connection settings
 * fixed in the constructor, which every call shares.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

using ZalsaLor.xmlHelpers;
using ZalsaLor.inputObjects;
using ZalsaLor.outputObjects;

namespace ZalsaLor.services
{
    /// <summary>
    /// The Services class contains the methods that can run a web service 
    /// call to the add-on.
    /// </summary>
    public class RenraLinNucleusServices
    {
        /// <summary>
        /// Sent, together with password, as Basic credentials on every request that
        /// InitializeAndRunService builds.
        /// </summary>
        private string username { get; set; }
        private string password { get; set; }
        /// <summary>
        /// Read by CustomCertificateValidation whenever a hostname mismatch is reported; when true,
        /// it alone is enough for that callback to be installed on each request.
        /// </summary>
        private Boolean ignoreHostnameVerification { get; set; }
        /// <summary>
        /// Stays null unless a certificate path was given to the constructor; when set, a server
        /// certificate equal to it is accepted despite chain errors or a missing remote
        /// certificate.
        /// </summary>
        private X509Certificate additionalCertificate { get; set; }
        /// <summary>
        /// Prefix of every request URL; the service's URL name is appended directly, with no
        /// separator inserted between them.
        /// </summary>
        private string serviceBaseURL { get; set; }

        /// <summary>
        /// The constructor for the RenraLinNucleusServices.
        /// Initializes web service calls for the RenraLinNucleus.
        /// </summary>
        /// <param name="serviceBaseURL"></param> 
        /// The base URL for the web services to be called. Represents the protocol 
        /// and host of the server, as well as the path for accessing the Nucleus web services.
        /// This argument cannot be null, empty or singleton whitespace.
        /// This argument cannot end with a '/'.
        /// <param name="username"></param>
        /// The username for authenticating with the server.
        /// <param name="password"></param>
        /// The password for authenticating with the server.
        /// <param name="ignoreHostnameVerification"></param>
        /// Whether hostname verification of the server's certificate should be ignored or not.
        /// When ignored, server certificates whose hostname does not match are accepted, since the Hostname of the certificate is not checked.
        /// If the ignoreHostnameVerification argument is set to false, and no additionalCertificatePath argument is given,
        /// then hostname verification will be performed against the local certificate store.
        /// If the ignoreHostnameVerification argument is set to false and the additionalCertificatePath argument is also given,
        /// then hostname verification will be performed against the local certificate store and the additional certificate.
        /// <param name="additionalCertificatePath"></param>
        /// The path to an additional server certificate, which should also be accepted.
        /// If given, and the ignoreHostnameVerification argument is set to false,
        /// then hostname verification will be performed against the local certificate store and the additional certificate.
        /// If the additional certificate is not present at the path location, an exception will be thrown.
        public RenraLinNucleusServices(string serviceBaseURL, string username, string password, Boolean ignoreHostnameVerification, string additionalCertificatePath)
        {
            // The values are stored as given, with no checks; a malformed base URL only shows up
            // later, as a WebException from the first service call.
            this.username = username;
            this.password = password;
            this.serviceBaseURL = serviceBaseURL;
            this.ignoreHostnameVerification = ignoreHostnameVerification;

            // The certificate file is read once, here, so a missing or unreadable file fails at
            // construction rather than during a request; a null path leaves additionalCertificate
            // null and the extra-certificate cases of the validation callback always reject.
            if (additionalCertificatePath != null)
                this.additionalCertificate = X509Certificate.CreateFromCertFile(additionalCertificatePath);
        }

        /// <summary>
        /// Initializes and runs the URL and request parameters of the given 
        /// Services enum constant. Assumes that if the service Consumes,
        /// then the input is already correctly set for the service.
        /// </summary>
        /// <param name="service"></param>
        /// The service variable containing the URL, input and request parameters. 
        /// This argument cannot be null.
        /// <returns>The response of the web service call.</returns>
        private HttpWebResponse InitializeAndRunService(Service service)
        {
            // Builds, secures, sends and returns one request. Each phase has its own try block, so
            // a failure is rethrown as a WebException whose message names the phase and includes
            // the original exception type and message.
            HttpWebRequest request;
            Uri uri;
            string URL;

            //Initialize the Web Service URL.
            try
            {
                // URL name and base URL are joined as plain strings, and a query string is
                // appended only when the service reports at least one query parameter; with zero
                // parameters the URL is the bare path.
                URL = serviceBaseURL + service.GetUrlName();

                if (service.AmountOfQueryParameters > 0)
                {
                    URL += service.GetQueryString();
                }

                // Constructing the Uri throws for malformed text; that exception is caught below
                // and reaches the caller as a WebException saying the request could not be
                // initialized.
                uri = new Uri(URL);
                request = (HttpWebRequest)WebRequest.Create(uri);

                // This assumes we have no proxy on the machine that is running the library.
                request.Proxy = null;

                // This turns off keep-alive.
                request.KeepAlive = false;
            }
            catch (Exception e)
            {
                throw new WebException("The webrequest could not be initialized. This was caused by exception:" + e.GetType() + " (" + e.Message + ").");
            }

            //Initialize webrequest security.
            try
            {
                // If we are using an "https" service (TLS/SSL), then we continue by letting the system choose the SecurityProtocol for outgoing HTTPS connections.
                if (uri.Scheme == Uri.UriSchemeHttps)
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

                // The custom certificate check applies to this client's own requests, not to every HTTPS connection of the process.
                if (additionalCertificate != null || ignoreHostnameVerification)
                    request.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CustomCertificateValidation);

                // The CredentialCache binds the credentials to this URI and to the Basic scheme,
                // so they are offered only for a Basic challenge from this address and not for
                // other schemes.
                request.Credentials = new CredentialCache() { { uri, "Basic", new NetworkCredential(username,password) } };
            }
            catch (Exception e)
            {
                // Security setup failures get their own message, separate from URL failures, so
                // the text shows which phase failed.
                throw new WebException("The security for the webrequest could not be set. This was caused by exception:" + e.GetType() + " (" + e.Message + ").");
            }

            //set the request method and web service content
            try
            {
                // Services that consume input are sent as POST with the serialized input as the
                // body; all others are sent as GET with no body.
                if (service.Consumes)
                {
                    request.Method = "POST";
                    // The content type comes from the service's input type, so that type has to
                    // describe the text that GetInput returns.
                    request.ContentType = service.InputType.GetMimeType();

                    // ContentLength is the byte count after encoding with Constants.Charset, not
                    // the character count, so multibyte characters make it larger than the string
                    // length.
                    byte[] bytes = Constants.Charset.GetBytes(service.GetInput());
                    request.ContentLength = bytes.Length;

                    // Disposing the request stream completes the body before GetResponse is called
                    // below; the body has to be fully written first.
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                else
                {
                    // GET requests carry no ContentLength or content type; the request is fully
                    // described by URL and query.
                    request.Method = "GET";
                }
            }
            catch (Exception e)
            {
                throw new WebException("The webrequest method and/or content could not be set. This was caused by exception: " + e.GetType() + " (" + e.Message + ").");
            }

            //run the web service and get the response
            if (service.Produces)
            {
                try
                {
                    // GetResponse also throws for error status codes such as 401 or 500, so those
                    // arrive here and leave as a WebException carrying the original message.
                    return request.GetResponse() as HttpWebResponse;
                }
                catch (Exception e)
                {
                    throw new WebException("Unable to fetch the response from the the webrequest. This was caused by exception: " + e.GetType() + " (" + e.Message + ").");
                }
            }
            // A service that produces no output yields null; both response helpers treat null as
            // an error, so only producing services should be routed through them.
            return null;
        }

        /// <summary>
        /// Converts the service response to a string.
        /// </summary>
        /// <param name="service"></param>
        /// The service variable containing the URL, input and request parameters.
        /// <returns>The service response converted to a string.</returns>
        private string GetServiceResponseAsString(Service service)
        {
            // The using block disposes the response after the text has been read, so nothing tied
            // to the connection is handed back to the caller.
            using (HttpWebResponse response = InitializeAndRunService(service))
            {
                // Check that something actually came as a response.
                if (response == null)
                    throw new WebException("The service ran but returned null as a response.");

                // Extract the character set of the response stream.
                string characterSet = response.CharacterSet;

                //return the result from the response
                Stream responseStream = response.GetResponseStream();
                // A null stream is reported as a WebException before any decoding is attempted.
                if (responseStream == null)
                    throw new WebException("The service ran and returned a response, but it could not be converted to a string because the response stream was null");

                // An unknown charset name makes Encoding.GetEncoding throw; that, like any read
                // failure, is rewrapped here as an IOException.
                try
                {
                    // If there are an issue finding out the character set we use the Default Constants.Charset of the add-on.
                    StreamReader reader = String.IsNullOrWhiteSpace(characterSet)
                        ? new StreamReader(responseStream, Constants.Charset)
                        : new StreamReader(responseStream, Encoding.GetEncoding(characterSet));

                    // Reads the whole body into memory and trims leading and trailing whitespace
                    // before the JSON parsers in this class receive it.
                    return reader.ReadToEnd().Trim();
                }
                catch (Exception e)
                {
                    throw new IOException("The service ran and returned a response stream, but it could not be converted to a string. This was caused by exception:" + e.GetType() + " (" + e.Message + ").");
                }
            }
        }

        /// <summary>
        /// Converts the service response to a Stream. The Stream needs to be closed manually afterwards.
        /// </summary>
        /// <param name="service"></param>
        /// The service variable containing the URL, input and request parameters. 
        /// This argument cannot be null.
        /// <returns>The service response converted to a Stream. This has to be manually shutdown by the caller of the method.</returns>
        private Stream GetServiceResponseAsStream(Service service)
        {
            // Unlike GetServiceResponseAsString, this does not dispose the response; the returned
            // stream stays open and the caller owns it.
            HttpWebResponse response = InitializeAndRunService(service);

            // Check that something actually came as a response.
            if (response == null)
                throw new WebException("The service ran but returned null as a response.");

            //return the result from the response
            Stream responseStream = response.GetResponseStream();
            // Uses the same null checks as the string variant, so both entry points fail the same
            // way on an empty reply.
            if (responseStream == null)
                throw new WebException("The service ran and returned a response, but the response stream was null");

            // Every XML method below wraps this stream in an XmlReader created with CloseInput
            // set, so disposing that reader closes the stream.
            return responseStream;
        }

        /// <summary>
        /// The custom method for performing the server certificate validation.
        /// </summary>
        /// <param name="sender"></param>
        /// The sender of the validation callback
        /// <param name="cert"></param>
        /// The server certificate being checked.
        /// <param name="chain"></param>
        /// The certificate chain.
        /// <param name="error"></param>
        /// The policy errors. This is an indication of why the server certificate may be invalid.
        /// <returns>Whether the server certificate should be accepted or not as valid.</returns>
        private Boolean CustomCertificateValidation(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
        {
            // SslPolicyErrors is a flags value and each case lists one exact combination. Example:
            // chain errors alone pass only if additionalCertificate equals the presented
            // certificate; a name mismatch alone passes only if ignoreHostnameVerification is
            // true; a name mismatch together with chain errors needs both conditions.
            switch (error)
            {
                case SslPolicyErrors.None:                 //no SslPolicyErrors - the server certificate is accepted.
                    // Anything the platform itself found valid is accepted, whatever the two
                    // settings are.
                    return true;

                case SslPolicyErrors.RemoteCertificateNotAvailable: //Server does not have a certificate.
                case SslPolicyErrors.RemoteCertificateChainErrors: //Some problem with the certificate chain.
                case (SslPolicyErrors.RemoteCertificateNotAvailable | SslPolicyErrors.RemoteCertificateChainErrors):
                    // With no hostname problem, only the configured extra certificate can make
                    // these cases pass; without one, they are rejected.
                    return this.additionalCertificate != null && this.additionalCertificate.Equals(cert);

                case SslPolicyErrors.RemoteCertificateNameMismatch: //Name mismatch between certificate CN/CA and the server name of the machine.
                    // The chain was fine in this case, so the hostname setting alone decides the
                    // outcome.
                    return this.ignoreHostnameVerification;

                case (SslPolicyErrors.RemoteCertificateNotAvailable | SslPolicyErrors.RemoteCertificateNameMismatch):
                case (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateChainErrors):
                case (SslPolicyErrors.RemoteCertificateNotAvailable | SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateChainErrors):
                    // A name mismatch combined with any other error needs both the matching extra
                    // certificate and ignoreHostnameVerification set to true.
                    return this.additionalCertificate != null && this.additionalCertificate.Equals(cert) && this.ignoreHostnameVerification;

                default:
                    // Any combination not listed above is rejected.
                    return false;
            }
        }

        /// <summary>
        /// The ListTemplates web service return format is not the same for an XML and JSON query.
        /// This method reformats it to a unified way for XML queries.
        /// </summary>
        /// <param name="responseStream"></param>
        /// The StreamReader variable to be manipulated.
        /// <returns>All templates in an XML format.</returns>
        private string reformatXMLListTemplatesResponse(Stream responseStream)
        {
            // Copies the XML ListTemplates reply node by node into a StringBuilder and renames
            // elements on the way, producing the Templates-rooted shape that GetAllTemplates and
            // GetTemplatesByMarkerQuery deserialize.
            StringBuilder document = new StringBuilder();
            // CloseInput makes disposal of the reader close the service stream, so callers passing
            // a stream in do not close it themselves.
            using (XmlReader reader = XmlReader.Create(new StreamReader(responseStream, Constants.Charset), new XmlReaderSettings() { CloseInput = true }))
            using (XmlWriter writer = XmlWriter.Create(document, new XmlWriterSettings() { Indent = Constants.IndentXML, OmitXmlDeclaration = true }))
                while (reader.Read())
                {
                    // Only elements, text and end tags are copied; other node types, such as
                    // whitespace, comments or the XML declaration, are left out of the output.
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Renames: ListTemplatesResponse to Templates, each Templates entry to
                            // Template, PreviewList to Thumbnails, Object to Base64, MarkerList to
                            // Markers, MarkerAndMarkerValues to Marker, marker to MarkerName,
                            // markerValueList to MarkerValueName; any other element keeps its
                            // name. Attributes are never copied.
                            switch (reader.Name)
                            {
                                case "ListTemplatesResponse":
                                    writer.WriteStartElement("Templates");
                                    break;
                                case "Templates":
                                    writer.WriteStartElement("Template");
                                    break;
                                case "FullQueryName":
                                    // Moves onto the text child to read the full name. This case
                                    // writes DataSetName as a complete element but only opens
                                    // FullDataSetName, which the EndElement of FullQueryName
                                    // closes on a later pass of the loop.
                                    reader.Read();
                                    string fullQueryName = reader.Value;
                                    // Keeps the part after the last slash: for "a/b/Invoice" the
                                    // last slash is at index 3, so the name is "Invoice"; with no
                                    // slash LastIndexOf gives -1, the start index becomes 0 and
                                    // the whole string is kept.
                                    string queryName = fullQueryName.Substring(fullQueryName.LastIndexOf('/') + 1);

                                    writer.WriteStartElement("DataSetName");
                                    writer.WriteString(queryName);
                                    writer.WriteFullEndElement();

                                    writer.WriteStartElement("FullDataSetName");
                                    writer.WriteString(fullQueryName);

                                    break;
                                case "PreviewList":
                                    writer.WriteStartElement("Thumbnails");
                                    break;
                                case "Preview":
                                    // An empty Preview has no EndElement, so skipping it with
                                    // continue writes nothing and keeps open and closed elements
                                    // balanced.
                                    if (reader.IsEmptyElement)
                                        continue;

                                    // The language and variant attributes become child elements
                                    // because attributes are otherwise dropped; a missing
                                    // attribute gives null and so an empty child element.
                                    string language = reader.GetAttribute("language");
                                    string variant = reader.GetAttribute("variant");

                                    // Thumbnail is left open so the Preview's content lands inside
                                    // it; the matching Preview end tag closes it.
                                    writer.WriteStartElement("Thumbnail");

                                    writer.WriteStartElement("Language");
                                    writer.WriteString(language);
                                    writer.WriteFullEndElement();

                                    writer.WriteStartElement("Variant");
                                    writer.WriteString(variant);
                                    writer.WriteFullEndElement();

                                    break;
                                case "Object":
                                    writer.WriteStartElement("Base64");
                                    break;
                                case "MarkerList":
                                    writer.WriteStartElement("Markers");
                                    break;
                                case "MarkerAndMarkerValues":
                                    writer.WriteStartElement("Marker");
                                    break;
                                case "marker":
                                    writer.WriteStartElement("MarkerName");
                                    break;
                                case "markerValueList":
                                    writer.WriteStartElement("MarkerValueName");
                                    break;
                                default:
                                    writer.WriteStartElement(reader.Name);
                                    break;
                            }

                            // A self-closing source tag such as <Templates/> yields no EndElement
                            // node, so the output element opened for it is closed at once; without
                            // this later elements would nest inside it.
                            if (reader.IsEmptyElement)
                                writer.WriteFullEndElement();
                            break;
                        case XmlNodeType.Text:
                            // The writer escapes the text again, so entity references in the reply
                            // come out as equivalent escaped text.
                            writer.WriteString(reader.Value);
                            break;
                        case XmlNodeType.EndElement:
                            // Every end tag closes the most recently opened output element; this
                            // holds because each source element leaves exactly one output element
                            // open (FullQueryName and Preview close their extra children
                            // themselves).
                            writer.WriteFullEndElement();
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }

            // The result has no XML declaration, and its indentation depends on
            // Constants.IndentXML.
            return document.ToString();
        }

        /// <summary>
        /// The ListTemplates web service return format is not the same for an XML and JSON query.
        /// This method reformats it to a unified way for JSON queries.
        /// </summary>
        /// <param name="responseString"></param>
        /// The string variable to be manipulated.
        /// <returns>All templates in a JSON format.</returns>
        private string reformatJSONListTemplatesResponse(string responseString)
        {
            //parse the ListTemplatesResponse - there would normally be something else, before the property.
            JToken templatesValue = JObject.Parse(responseString).GetValue("ListTemplatesResponse");

            // Check the value of the main field.
            if (templatesValue.Type != JTokenType.Object)
                return new JArray().ToString(); // We cannot work on non-objects.

            // Take the 'Templates' (singular) property, as they are what we need to operate on.
            JToken templateValue = (templatesValue as JObject).GetValue("Templates");

            // Handle the special case.
            if (templateValue.Type == JTokenType.Object)
            {
                // Operate on a single JObject
                JObject template = templateValue as JObject;
                // FullQueryName is read before it is replaced; its string value supplies both the
                // full name and the short name.
                JProperty fullQueryName = template.Property("FullQueryName");
                string fullQueryNameValue = fullQueryName.Value.ToString();
                // Same last-slash rule as the XML rewriter: "x/Report" gives "Report".
                string queryName = fullQueryNameValue.Substring(fullQueryNameValue.LastIndexOf('/') + 1);

                // Reposition the 'FullQueryName' property to 'FullDataSetName'
                fullQueryName.Replace(new JProperty("FullDataSetName", fullQueryNameValue));

                // Add a new "DataSetName" property.
                template.Add(new JProperty("DataSetName", queryName));

                // Return the modified value as an array.
                JArray modifiedTemplateValue = new JArray();
                // A single template comes back as an object rather than a one-element array, so it
                // is wrapped to give callers an array in both cases; the object now holds
                // FullDataSetName and DataSetName instead of FullQueryName.
                modifiedTemplateValue.Add(templateValue);

                return modifiedTemplateValue.ToString();
            }

            // Operate on the standard array of templates (multiple templates)
            if (templateValue.Type == JTokenType.Array)
            {
                // Each template object is changed in place, so templateValue already holds the
                // renamed and added properties when it is serialized below.
                foreach (JToken templateArrayElement in (templateValue as JArray))
                {
                    // Every element is treated as an object carrying a FullQueryName property.
                    JObject template = templateArrayElement as JObject;
                    JProperty fullQueryName = template.Property("FullQueryName");
                    string fullQueryNameValue = fullQueryName.Value.ToString();
                    string queryName = fullQueryNameValue.Substring(fullQueryNameValue.LastIndexOf('/') + 1);

                    // Reposition the 'FullQueryName' property to 'FullDataSetName'
                    fullQueryName.Replace(new JProperty("FullDataSetName", fullQueryNameValue));

                    // Add a new "DataSetName" property.
                    template.Add(new JProperty("DataSetName", queryName));
                }
                // Serialized with Newtonsoft's default indented formatting, like the other JSON
                // results in this class.
                return templateValue.ToString();
            }

            // Edge-case: Check that we have an array to work with.
            return new JArray().ToString(); // We cannot work on non-objects.
        }

        /// <summary>
        /// Returns all templates as a JSON string.
        /// </summary>
        /// <param name="includeThumbnails"></param>
        /// Whether to include thumbnails for the templates or not.
        /// <returns>All templates as a JSON string.</returns>
        public string GetAllTemplatesAsJSON(Boolean includeThumbnails)
        {
            // Set up service with InputType and OutputType as JSON and diffuse the thumbnails.
            Service service = Service.GetTemplates;
            // The input is set to an empty string here, whereas the marker-query variants set a
            // serialized SimpleQuery on the same Service.GetTemplates member before their call.
            service.SetInput("");
            service.OutputType = IOType.JSON;
            // The query parameters come from QueryParameter with the JSON type and the thumbnail
            // flag; the parsing that follows expects a JSON object reply.
            service.SetQuery(QueryParameter.GetQueryParameterArrayForGetTemplates(IOType.JSON, includeThumbnails));

            // The whole body is read as a string because JObject.Parse needs the complete text
            // before reshaping.
            return reformatJSONListTemplatesResponse(GetServiceResponseAsString(service));
        }

        /// <summary>
        /// Returns all templates as an XML string.
        /// </summary>
        /// <param name="includeThumbnails"></param>
        /// Whether to include thumbnails for the templates or not.
        /// <returns>All templates as an XML string.</returns>
        public string GetAllTemplatesAsXML(Boolean includeThumbnails)
        {
            // Set up service with InputType and OutputType as XML and diffuse the thumbnails.
            Service service = Service.GetTemplates;
            service.SetInput("");
            service.OutputType = IOType.XML;
            // Same setup as the JSON variant with the XML type in both the output type and the
            // query parameters.
            service.SetQuery(QueryParameter.GetQueryParameterArrayForGetTemplates(IOType.XML, includeThumbnails));

            // The response stream goes straight into the XML rewriter, which closes it when it
            // finishes.
            return reformatXMLListTemplatesResponse(GetServiceResponseAsStream(service));
        }

        /// <summary>
        /// Returns a list of all templates.
        /// </summary>
        /// <param name="includeThumbnails"></param>
        /// Whether to include thumbnails for the templates or not.
        /// <returns>A list of all templates.</returns>
        public List<Template> GetAllTemplates(Boolean includeThumbnails)
        {
            // Deserializes the rewritten XML, whose root is Templates, rather than the raw reply,
            // so the element names chosen by reformatXMLListTemplatesResponse are the ones the
            // Templates type reads.
            Templates output = XMLSerializer<Templates>.Deserialize(GetAllTemplatesAsXML(includeThumbnails));
            return output.TemplateList;
        }

        /// <summary>
        /// Returns all templates matching the given marker query as a JSON string.
        /// </summary>
        /// <param name="filter"></param>
        /// The filter values to query by. 
        /// This argument cannot be null and must contain at least one filter value.
        /// <param name="includeThumbnails"></param>
        /// Whether to include thumbnails for the templates or not.
        /// <returns>All templates matching the given criteria as a JSON string.</returns>
        public string GetTemplatesByMarkerQueryAsJSON(Filter filter, Boolean includeThumbnails)
        {
            //construct and serialize query
            if (filter == null) throw new ArgumentNullException("filter");
            // The filter is wrapped in a SimpleQuery and serialized to XML; that text becomes the
            // POST body when InitializeAndRunService finds that the service consumes input.
            SimpleQuery query = new SimpleQuery { Filter = filter };
            string input = XMLSerializer<SimpleQuery>.Serialize(query);

            //set up service with InputType and OutputType as JSON and diffuse the thumbnails.
            Service service = Service.GetTemplates;
            // The body is the XML query while the output type and query parameters ask for JSON,
            // so request and reply formats differ in this call.
            service.SetInput(input);
            service.OutputType = IOType.JSON;
            service.SetQuery(QueryParameter.GetQueryParameterArrayForGetTemplates(IOType.JSON, includeThumbnails));

            return reformatJSONListTemplatesResponse(GetServiceResponseAsString(service));
        }

        /// <summary>
        /// Returns all templates matching the given marker query as an XML string.
        /// </summary>
        /// <param name="filter"></param>
        /// The filter values to query by. 
        /// This argument cannot be null and must contain at least one filter value.
        /// <param name="includeThumbnails"></param>
        /// Whether to include thumbnails for the templates or not.
        /// <returns>All templates matching the given criteria as an XML string.</returns>
        public string GetTemplatesByMarkerQueryAsXML(Filter filter, Boolean includeThumbnails)
        {
            //construct and serialize query
            if (filter == null) throw new ArgumentNullException("filter");
            SimpleQuery query = new SimpleQuery { Filter = filter };
            // Same query construction as the JSON variant; only output type and reply handling
            // change below.
            string input = XMLSerializer<SimpleQuery>.Serialize(query);

            //set up service with InputType and OutputType as XML and diffuse the thumbnails
            Service service = Service.GetTemplates;
            service.SetInput(input);
            service.OutputType = IOType.XML;
            service.SetQuery(QueryParameter.GetQueryParameterArrayForGetTemplates(IOType.XML, includeThumbnails));

            // The reply stream is rewritten exactly as for GetAllTemplatesAsXML, so both XML
            // methods return the same shape.
            return reformatXMLListTemplatesResponse(GetServiceResponseAsStream(service));
        }

        /// <summary>
        /// Returns all templates matching the given marker query.
        /// </summary>
        /// <param name="filter"></param>
        /// The filter values to query by. 
        /// This argument cannot be null and must contain at least one filter value.
        /// <param name="includeThumbnails"></param>
        /// Whether to include thumbnails for the templates or not.
        /// <returns>All templates matching the given criteria.</returns>
        public List<Template> GetTemplatesByMarkerQuery(Filter filter, Boolean includeThumbnails)
        {
            // Checked here too, so a null filter fails with ArgumentNullException before any
            // request is built.
            if (filter == null) throw new ArgumentNullException("filter");
            Templates output = XMLSerializer<Templates>.Deserialize(GetTemplatesByMarkerQueryAsXML(filter, includeThumbnails));
            return output.TemplateList;
        }

        /// <summary>
        /// Returns all distinct data sets involved in all templates as a JSON string.
        /// </summary>
        /// <returns>All data sets as a JSON string.</returns>
        public string GetAllDataSetsAsJSON()
        {
            //set up service with OutputType as JSON.
            Service service = Service.GetDataSets;
            // Data sets take no input; only the output type and its matching query parameter are
            // set.
            service.OutputType = IOType.JSON;
            service.SetQuery(QueryParameter.GetQueryParameterArrayOutputType(IOType.JSON));

            // We get a scenario where we need to reformat the services data slightly (Replacement of ListDataSetsResponse -> DataSets).
            string response = GetServiceResponseAsString(service);

            // Unwraps ListDataSetsResponse; if its value is not an object, the method returns an
            // empty array "[]".
            JToken dataSetsValue = JObject.Parse(response).GetValue("ListDataSetsResponse");

            // Check the value of the main field.
            if (dataSetsValue.Type != JTokenType.Object)
                return new JArray().ToString(); // We cannot work on non-objects.

            // Take the 'DataSets' property, as they are what we need to operate on.
            JToken dataSetValue = (dataSetsValue as JObject).GetValue("DataSets");

            // Handle the special case.
            if (dataSetValue.Type == JTokenType.Object)
            {
                // Return the modified value as an array.
                JArray modifiedDataSetValue = new JArray();
                // A lone data set arrives as an object, so it is wrapped into a one-element array
                // to match the multi-set case.
                modifiedDataSetValue.Add(dataSetValue);
                return modifiedDataSetValue.ToString();
            }

            // Operate on the standard array of datasets (multiple datasets)
            if (dataSetValue.Type == JTokenType.Array)
            {
                // Several data sets already form an array and are returned unchanged.
                return dataSetValue.ToString();
            }

            // Edge-case: Check that we have an array to work with.
            return new JArray().ToString(); // We cannot work on non-objects.
        }

        /// <summary>
        /// Returns all distinct data sets involved in all templates as an XML string.
        /// </summary>
        /// <returns>All data sets as an XML string.</returns>
        public string GetAllDataSetsAsXML()
        {
            //set up service with OutputType as XML
            Service service = Service.GetDataSets;
            service.OutputType = IOType.XML;
            service.SetQuery(QueryParameter.GetQueryParameterArrayOutputType(IOType.XML));

            StringBuilder document = new StringBuilder();
            // The stream returned by GetServiceResponseAsStream is closed when this reader is
            // disposed, since CloseInput is set.
            using (XmlReader reader = XmlReader.Create(new StreamReader(GetServiceResponseAsStream(service), Constants.Charset), new XmlReaderSettings() { CloseInput = true }))
            using (XmlWriter writer = XmlWriter.Create(document, new XmlWriterSettings() { Indent = Constants.IndentXML, OmitXmlDeclaration = true }))
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Example:
                            // <ListDataSetsResponse><DataSets>…</DataSets><DataSets>…</DataSets></ListDataSetsResponse>
                            // becomes
                            // <DataSets><DataSet>…</DataSet><DataSet>…</DataSet></DataSets>; all
                            // other elements keep their names and their attributes are dropped.
                            switch (reader.Name)
                            {
                                case "ListDataSetsResponse":
                                    writer.WriteStartElement("DataSets");
                                    break;
                                case "DataSets":
                                    writer.WriteStartElement("DataSet");
                                    break;
                                default:
                                    writer.WriteStartElement(reader.Name);
                                    break;
                            }

                            // An empty element has no end tag of its own to close what was started.
                            if (reader.IsEmptyElement)
                                writer.WriteFullEndElement();
                            break;
                        case XmlNodeType.Text:
                            writer.WriteString(reader.Value);
                            break;
                        case XmlNodeType.EndElement:
                            // Each source element opened exactly one output element, so each end
                            // tag closes one.
                            writer.WriteFullEndElement();
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }

            return document.ToString();
        }

        /// <summary>
        /// Returns a list of all distinct data sets involved in a template.
        /// </summary>
        /// <returns>All data sets involved in a template.</returns>
        public List<DataSet> GetAllDataSets()
        {
            // Deserializes the rewritten DataSets XML, not the raw reply.
            DataSets output = XMLSerializer<DataSets>.Deserialize(GetAllDataSetsAsXML());
            return output.DataSetList;
        }

        /// <summary>
        /// Returns the DocumentInfo for a job corresponding to the query parameters to query the server with
        /// as a JSON string. At least the query parameters of QueryParameter.DataSet and QueryParameter.TemplateName
        /// must be specified. The rest of the query parameters are optional.
        /// </summary>
        /// <param name="queryParameters"></param>
        /// The valid query parameters for this web service call.
        /// The query parameters QueryParameter.DataSet and QueryParameter.TemplateName must be given as input for this method to work.
        /// <returns>The DocumentInfo for a job corresponding to the query parameters given. JSON formatet.</returns>
        public string CreateDocumentByDataSetQueryAsJSON(QueryParameter[] queryParameters)
        {
            //set up service with InputType and OutputType as JSON.
            Service service = Service.CreateDocument;
            service.OutputType = IOType.JSON;
            // The caller's parameters pass through QueryParameter.AddResponseType with the JSON
            // type, and the result becomes the query; no input body is set for this service.
            service.SetQuery(QueryParameter.AddResponseType(queryParameters, IOType.JSON));

            string response = GetServiceResponseAsString(service);
            
            //construct a JSON object containing the DocumentInfo (needed because of inner properties with just whitespace in them).
            JObject output = new JObject();
            // Only selected fields are copied into a new flat object under new names: requestId to
            // RequestId, finished to IsFinished, document.path to FileLocation, document.mimeType
            // to FileExtension. If CreateDocumentResponse is not an object, the result is "{}".
            JToken createDocumentResponse = JObject.Parse(response).GetValue("CreateDocumentResponse");
            if (createDocumentResponse is JObject)
            {
                JObject createDocumentResponseJOBJ = createDocumentResponse as JObject;

                output.Add("RequestId", createDocumentResponseJOBJ.GetValue("requestId"));
                output.Add("IsFinished", createDocumentResponseJOBJ.GetValue("finished"));

                JToken document = createDocumentResponseJOBJ.GetValue("document");
                // The two file properties are added only when document is an object; otherwise the
                // output holds just RequestId and IsFinished.
                if (document is JObject)
                {
                    JObject documentJOBJ = document as JObject;

                    output.Add("FileLocation", documentJOBJ.GetValue("path"));
                    output.Add("FileExtension", documentJOBJ.GetValue("mimeType"));
                }
            }

            return output.ToString();
        }

        /// <summary>
        /// Returns the DocumentInfo for a job corresponding to the query parameters to query the server with
        /// as an XML string. At least the query parameters of QueryParameter.DataSet and QueryParameter.TemplateName
        /// must be specified. The rest of the query parameters are optional.
        /// </summary>
        /// <param name="queryParameters"></param>
        /// The valid query parameters for this web service call.
        /// The query parameters QueryParameter.DataSet and QueryParameter.TemplateName must be given as input for this method to work.
        /// <returns>The DocumentInfo for a job corresponding to the query parameters given. XML formatet.</returns>
        public string CreateDocumentByDataSetQueryAsXML(QueryParameter[] queryParameters)
        {
            //set up service with InputType and OutputType as XML.
            Service service = Service.CreateDocument;
            service.OutputType = IOType.XML;
            // Same parameter handling as the JSON variant, with the XML response type.
            service.SetQuery(QueryParameter.AddResponseType(queryParameters, IOType.XML));

            StringBuilder document = new StringBuilder();
            // Unlike the other XML rewriters, this one copies only the fields named in the switch
            // and drops every other element.
            using (XmlReader reader = XmlReader.Create(new StreamReader(GetServiceResponseAsStream(service), Constants.Charset), new XmlReaderSettings() { CloseInput = true }))
            using (XmlWriter writer = XmlWriter.Create(document, new XmlWriterSettings() { Indent = Constants.IndentXML, OmitXmlDeclaration = true }))
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Example: CreateDocumentResponse containing requestId, finished and a
                            // document holding path and mimeType becomes DocumentInfo containing
                            // RequestId, IsFinished, FileLocation and FileExtension, with the
                            // document wrapper flattened away.
                            switch (reader.Name)
                            {
                                case "CreateDocumentResponse":
                                    writer.WriteStartElement("DocumentInfo");
                                    break;
                                case "requestId":
                                    writer.WriteStartElement("RequestId");
                                    break;
                                case "finished":
                                    writer.WriteStartElement("IsFinished");
                                    break;
                                case "path":
                                    writer.WriteStartElement("FileLocation");
                                    break;
                                case "mimeType":
                                    writer.WriteStartElement("FileExtension");
                                    break;
                                default:
                                    // For unlisted elements nothing is written, and continue also
                                    // skips the empty-element check, since no output element was
                                    // opened for them.
                                    continue;
                            }

                            // An empty element has no end tag of its own to close what was started.
                            if (reader.IsEmptyElement)
                                writer.WriteFullEndElement();
                            break;
                        case XmlNodeType.Text:
                            writer.WriteString(reader.Value);
                            break;
                        case XmlNodeType.EndElement:
                            // The document and data wrappers were skipped at their start tags, so
                            // their end tags must not close anything; an extra close here would
                            // end DocumentInfo too early.
                            if (reader.Name != "document" && reader.Name != "data")
                                writer.WriteFullEndElement();
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }

            return document.ToString();
        }

        /// <summary>
        /// Returns the DocumentInfo for a job corresponding to the query parameters to query the server with.
        /// At least the query parameters of QueryParameter.DataSet and QueryParameter.TemplateName
        /// must be specified. The rest of the query parameters are optional.
        /// </summary>
        /// <param name="queryParameters"></param>
        /// The valid query parameters for this web service call.
        /// The query parameters QueryParameter.DataSet and QueryParameter.TemplateName must be given as input for this method to work.
        /// <returns>The DocumentInfo for a job corresponding to the query parameters given.</returns>
        public DocumentInfo CreateDocumentByDataSetQuery(QueryParameter[] queryParameters)
        {
            // Deserializes the flattened DocumentInfo XML produced by the method above.
            return XMLSerializer<DocumentInfo>.Deserialize(CreateDocumentByDataSetQueryAsXML(queryParameters));
        }

        /// <summary>
        /// Returns the DocumentInfo for a job corresponding to the json create document data parsed in as data to query the server with.
        /// as a JSON string. Note: This method can include files in the data-section. 
        /// At least the query parameters of QueryParameter.DataSet and QueryParameter.TemplateName must be specified. 
        /// The rest of the query parameters are optional.
        /// </summary>
        /// <param name="queryParameters"></param>
        /// The valid query parameters for this web service call.
        ///The query parameters QueryParameter.DataSet and QueryParameter.TemplateName must be given as input for this method to work.
        /// <param name="data"></param>
        /// The data for the query call to the add-on.
        /// <returns>The DocumentInfo for a job corresponding to the json create document data parsed in as data. JSON formatet</returns>
        public string CreateDocumentByXMLDataAsJSON(QueryParameter[] queryParameters, CreateDocumentData data)
        {
            //set up service with InputType and OutputType as JSON.
            Service service = Service.CreateDocumentWithData;
            // The body is the XML returned by data.GetFinalXML(); a null data argument throws a
            // NullReferenceException before any request is built.
            service.SetInput(data.GetFinalXML());
            service.OutputType = IOType.JSON;
            service.SetQuery(QueryParameter.AddResponseType(queryParameters, IOType.JSON));

            string response = GetServiceResponseAsString(service);

            //construct a JSON object containing the DocumentInfo (needed because of inner properties with just whitespace in them).
            JObject output = new JObject();
            // Same field mapping and "{}" fallback as CreateDocumentByDataSetQueryAsJSON; only the
            // service and its input body differ.
            JToken createDocumentResponse = JObject.Parse(response).GetValue("CreateDocumentResponse");
            if (createDocumentResponse is JObject)
            {
                JObject createDocumentResponseJOBJ = createDocumentResponse as JObject;

                output.Add("RequestId", createDocumentResponseJOBJ.GetValue("requestId"));
                output.Add("IsFinished", createDocumentResponseJOBJ.GetValue("finished"));

                JToken document = createDocumentResponseJOBJ.GetValue("document");
                if (document is JObject)
                {
                    JObject documentJOBJ = document as JObject;
                    
                    output.Add("FileLocation", documentJOBJ.GetValue("path"));
                    output.Add("FileExtension", documentJOBJ.GetValue("mimeType"));
                }
            }

            return output.ToString();
        }

        /// <summary>
        /// Returns the DocumentInfo for a job corresponding to the json create document data parsed in as data to query the server with.
        /// as a JSON string. Note: This method can include files in the data-section. 
        /// At least the query parameters of QueryParameter.DataSet and QueryParameter.TemplateName must be specified. 
        /// The rest of the query parameters are optional.
        /// </summary>
        /// <param name="queryParameters"></param>
        /// The valid query parameters for this web service call.
        ///The query parameters QueryParameter.DataSet and QueryParameter.TemplateName must be given as input for this method to work.
        /// <param name="data"></param>
        /// The data for the query call to the add-on.
        /// <returns></returns>
        public string CreateDocumentByXMLDataAsXML(QueryParameter[] queryParameters, CreateDocumentData data)
        {
            //set up service with InputType and OutputType as XML, and set its input.
            Service service = Service.CreateDocumentWithData;
            service.SetInput(data.GetFinalXML());
            service.OutputType = IOType.XML;
            // Uses the XML response type, with the data body set just above.
            service.SetQuery(QueryParameter.AddResponseType(queryParameters, IOType.XML));

            StringBuilder document = new StringBuilder();
            // Same element mapping and wrapper handling as CreateDocumentByDataSetQueryAsXML,
            // applied to the reply of the data-carrying service.
            using (XmlReader reader = XmlReader.Create(new StreamReader(GetServiceResponseAsStream(service), Constants.Charset), new XmlReaderSettings() { CloseInput = true }))
            using (XmlWriter writer = XmlWriter.Create(document, new XmlWriterSettings() { Indent = Constants.IndentXML, OmitXmlDeclaration = true }))
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (reader.Name)
                            {
                                case "CreateDocumentResponse":
                                    writer.WriteStartElement("DocumentInfo");
                                    break;
                                case "requestId":
                                    writer.WriteStartElement("RequestId");
                                    break;
                                case "finished":
                                    writer.WriteStartElement("IsFinished");
                                    break;
                                case "path":
                                    writer.WriteStartElement("FileLocation");
                                    break;
                                case "mimeType":
                                    writer.WriteStartElement("FileExtension");
                                    break;
                                default:
                                    continue;
                            }

                            // An empty element has no end tag of its own to close what was started.
                            if (reader.IsEmptyElement)
                                writer.WriteFullEndElement();
                            break;
                        case XmlNodeType.Text:
                            writer.WriteString(reader.Value);
                            break;
                        case XmlNodeType.EndElement:
                            // As in the other DocumentInfo rewriter, end tags of the skipped
                            // document and data wrappers close nothing.
                            if (reader.Name != "document" && reader.Name != "data")
                                writer.WriteFullEndElement();
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }

            return document.ToString();
        }

        /// <summary>
        /// Returns the DocumentInfo for a job corresponding to the json create document data parsed in as data to query the server with.
        /// Note: This method can include files in the data-section. 
        /// At least the query parameters of QueryParameter.DataSet and QueryParameter.TemplateName must be specified. 
        /// The rest of the query parameters are optional.
        /// </summary>
        /// <param name="queryParameters"></param>
        /// The valid query parameters for this web service call.
        ///The query parameters QueryParameter.DataSet and QueryParameter.TemplateName must be given as input for this method to work.
        /// <param name="data"></param>
        /// The data for the query call to the add-on.
        /// <returns>The DocumentInfo for a job corresponding to the json create document data parsed in as data.</returns>
        public DocumentInfo CreateDocumentByXMLData(QueryParameter[] queryParameters, CreateDocumentData data)
        {
            // Deserializes the flattened XML into a DocumentInfo.
            return XMLSerializer<DocumentInfo>.Deserialize(CreateDocumentByXMLDataAsXML(queryParameters, data));
        }

        /// <summary>
        /// Retrieves the document asynchronously from the server if the document exists. 
        /// The document information can be retrieved by the CreateDocument web services.
        /// The response retrieved from this methods always returns the document in octet-stream format.
        /// Note: One should avoid storing//converting this retrieved stream into a string as it may cause it to corrupt.
        /// </summary>
        /// <param name="requestID"></param>
        /// The request id of the document to retrieve.
        /// <returns>The retrieved document.</returns>
        public Stream RetrieveDocumentAsStream(string requestID)
        {
            Service service = Service.RetrieveDocumentAsStream;
            // Only the request id is set, as the single resource id; no query parameters are added
            // here.
            service.SetResourceIds(new string[] { requestID });
            service.OutputType = IOType.OCTETSTREAM;

            // The raw response stream is returned undisposed; the caller must close it.
            return GetServiceResponseAsStream(service);
        }

        /// <summary>
        /// Converts the Stream of the retrieved document asynchronously from the server to a Base64 string representation.
        /// If the document exists. The document information can be retrieved by the CreateDocument web services.
        /// The response retrieved from this methods always returns the document in octet-stream format.
        /// </summary>
        /// <param name="requestID"></param>
        /// The request id of the document to retrieve.
        /// <returns>The Base64 encoded document.</returns>
        public string RetrieveDocumentAsBase64String(string requestID)
        {
            // Fixed 16,384-byte copy buffer, reused for every read.
            byte[] bytes = new byte[16384];

            using (Stream documentStream = RetrieveDocumentAsStream(requestID))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                int readBytes;

                // Example: a 40,000-byte document may arrive in reads of 16,384, 16,384 and 7,232
                // bytes before Read returns 0; shorter reads are also handled, since only
                // readBytes bytes are written each time.
                while ((readBytes = documentStream.Read(bytes, 0, bytes.Length)) > 0)
                    memoryStream.Write(bytes, 0, readBytes);

                // Base64 produces 4 characters per 3 bytes, rounded up, so 40,000 bytes give
                // 53,336 characters; the whole document is held in memory as bytes and then as a
                // string.
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Returns whether a document for a job is complete. 
        /// Even if false a document could possibly be retrieved when calling the RetrieveDocument method or variations.
        /// </summary>
        /// <param name="requestID"></param>
        /// The request id of the document to retrieve.
        /// <returns>Whether a document of the given request id is finished or not.</returns>
        public Boolean IsDocumentFinished(string requestID)
        {
            //set up service for getting total document return.
            Service service = Service.IsDocumentFinished;
            service.SetResourceIds(new string[] { requestID });
            service.OutputType = IOType.XML;
            // The status is requested as XML, and the request id is the only resource id.
            service.SetQuery(QueryParameter.GetQueryParameterArrayOutputType(IOType.XML));

            // Scans the reply for the first node named finished and returns its text as a Boolean;
            // leaving the using block closes the response stream.
            using (XmlReader reader = XmlReader.Create(new StreamReader(GetServiceResponseAsStream(service), Constants.Charset), new XmlReaderSettings() { CloseInput = true }))
                while (reader.Read())
                    if (reader.Name.Equals("finished"))
                    {
                        reader.Read();
                        // Convert.ToBoolean accepts "true" or "false" in any letter case; any
                        // other text, including empty text, throws FormatException.
                        return Convert.ToBoolean(reader.Value);
                    }

            // A reply with no finished node counts as not finished.
            return false;
        }

        /// <summary>
        /// Returns the available printers in a JSON string format.
        /// </summary>
        /// <returns>The available printers in a JSON string format.</returns>
        public string GetPrintersAsJSON()
        {
            Service service = Service.GetPrinters;
            service.OutputType = IOType.JSON;
            // Output type and query parameter are both JSON; no input is sent.
            service.SetQuery(QueryParameter.GetQueryParameterArrayOutputType(IOType.JSON));

            string response = GetServiceResponseAsString(service);

            // Unwraps GetPrinterNamesOut, then AvailablePrinters, then Printer; a non-object at
            // either of the first two levels gives "[]".
            JToken getPrinterNamesOutValue = JObject.Parse(response).GetValue("GetPrinterNamesOut");

            // Check the value of the main field.
            if (getPrinterNamesOutValue.Type != JTokenType.Object)
                return new JArray().ToString(); // We cannot work on non-objects.

            JToken availablePrintersValue = (getPrinterNamesOutValue as JObject).GetValue("AvailablePrinters");

            // Check the value of the main field.
            if (availablePrintersValue.Type != JTokenType.Object)
                return new JArray().ToString(); // We cannot work on non-objects.

            JToken printerValue = (availablePrintersValue as JObject).GetValue("Printer");

            // Handle the special case.
            if (printerValue.Type == JTokenType.Object)
            {
                // A single printer arrives as an object; only its Name value goes into a
                // one-element array.
                JToken printerName = (printerValue as JObject).GetValue("Name");
                // Return the modified value as an array.
                JArray modifiedprinterNameValue = new JArray();
                modifiedprinterNameValue.Add(printerName);
                return modifiedprinterNameValue.ToString();
            }

            // Operate on the standard array of printers (multiple printers)
            if (printerValue.Type == JTokenType.Array)
            {
                // Builds a new array holding only the Name values; for example, printers named A
                // and B give ["A","B"] rather than printer objects.
                JArray printers = new JArray();
                JEnumerable<JToken> printerElements = printerValue.Children();
                foreach(JToken printerElement in printerElements)
                {
                    JToken printerName = (printerElement as JObject).GetValue("Name");
                    printers.Add(printerName);
                }
                return printers.ToString();
            }

            // Edge-case: Check that we have an array to work with.
            return new JArray().ToString(); // We cannot work on non-objects.
        }

        /// <summary>
        /// Returns the available printers in an XML string format.
        /// </summary>
        /// <returns>The available printers in an XML string format.</returns>
        public string GetPrintersAsXML()
        {
            //set up service for getting available printers.
            Service service = Service.GetPrinters;
            service.OutputType = IOType.XML;
            service.SetQuery(QueryParameter.GetQueryParameterArrayOutputType(IOType.XML));

            StringBuilder document = new StringBuilder();
            // The reply stream is closed when this reader is disposed.
            using (XmlReader reader = XmlReader.Create(new StreamReader(GetServiceResponseAsStream(service), Constants.Charset), new XmlReaderSettings() { CloseInput = true }))
            using (XmlWriter writer = XmlWriter.Create(document, new XmlWriterSettings() { Indent = Constants.IndentXML, OmitXmlDeclaration = true }))
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            // Only three element names are handled: AvailablePrinters becomes
                            // Printers, Printer keeps its name, and Name adds its text directly to
                            // the enclosing Printer. The outer wrapper and all other elements are
                            // dropped, and with no Text case other text is not copied.
                            switch (reader.Name)
                            {
                                case "AvailablePrinters":
                                    writer.WriteStartElement("Printers");
                                    break;
                                case "Printer":
                                    writer.WriteStartElement("Printer");
                                    break;
                                case "Name":
                                    // Moves onto the text child and writes it inside the open
                                    // Printer; the Name end tag is then ignored by the EndElement
                                    // case.
                                    reader.Read();
                                    writer.WriteString(reader.Value);
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            // Only these two names opened elements, so only their end tags close
                            // one. Example:
                            // <AvailablePrinters><Printer><Name>A</Name></Printer></AvailablePrinters>
                            // becomes <Printers><Printer>A</Printer></Printers>.
                            if (reader.Name == "AvailablePrinters" || reader.Name =="Printer")
                                writer.WriteFullEndElement();
                            break;
                    }
                }
            return document.ToString();
        }

        /// <summary>
        /// Returns a list of names for the available printers.
        /// </summary>
        /// <returns>A list of the available printers.</returns>
        public List<string> GetPrinters()
        {
            // Deserializes into Printers, whose PrinterList holds the names as strings.
            Printers output = XMLSerializer<Printers>.Deserialize(GetPrintersAsXML());
            return output.PrinterList;
        }

        /// <summary>
        /// Returns a JSON string of all the supported languages.
        /// </summary>
        /// <returns>A JSON string of all the supported languages.</returns>
        public string GetLanguagesAsJSON()
        {
            //set up service for getting supported languages.
            Service service = Service.GetLanguages;
            service.OutputType = IOType.JSON;
            // Output type and query parameter are both JSON for the language list.
            service.SetQuery(QueryParameter.GetQueryParameterArrayOutputType(IOType.JSON));

            // We get a scenario where we need to reformat the services data slightly (Replacement of default -> Default).
            string response = GetServiceResponseAsString(service);

            // Unwraps ListSupportedLanguagesReply, then Languages, then SupportedLanguage; a
            // non-object at either of the first two levels gives "[]".
            JToken listSupportedLanguagesReplyValue = JObject.Parse(response).GetValue("ListSupportedLanguagesReply");

            // Check the value of the main field.
            if (listSupportedLanguagesReplyValue.Type != JTokenType.Object)
                return new JArray().ToString(); // We cannot work on non-objects.

            JToken languagesValue = (listSupportedLanguagesReplyValue as JObject).GetValue("Languages");

            // Check the value of the main field.
            if (languagesValue.Type != JTokenType.Object)
                return new JArray().ToString(); // We cannot work on non-objects.

            JToken supportedLanguageValue = (languagesValue as JObject).GetValue("SupportedLanguage");

            // Handle the special case.
            if (supportedLanguageValue.Type == JTokenType.Object)
            {
                // A language object with exactly two properties is taken to lack a default marker
                // and gets Default false; any other property count is taken to include a lowercase
                // default property, which is replaced by Default true whatever its original value
                // was.
                if (supportedLanguageValue.Children().Count() == 2)
                    (supportedLanguageValue as JObject).Add("Default",false);
                else
                    (supportedLanguageValue as JObject).Property("default").Replace(new JProperty("Default", true));

                // Return the modified value as an array.
                JArray modifiedSupportedLanguageValue = new JArray();
                // The single reshaped language is wrapped into a one-element array so callers
                // always receive an array.
                modifiedSupportedLanguageValue.Add(supportedLanguageValue);
                return modifiedSupportedLanguageValue.ToString();
            }

            // Operate on the standard array of supported languages (multiple languages)
            if (supportedLanguageValue.Type == JTokenType.Array)
            {
                // Each array element is changed in place using the same two-property rule, and the
                // modified array is returned.
                foreach (JToken supportedLanguageArrayElement in (supportedLanguageValue as JArray))
                {
                    if (supportedLanguageArrayElement.Children().Count() == 2)
                        (supportedLanguageArrayElement as JObject).Add("Default", false);
                    else
                        (supportedLanguageArrayElement as JObject).Property("default").Replace(new JProperty("Default", true));
                }

                return supportedLanguageValue.ToString();
            }

            // Edge-case: Check that we have an array to work with.
            return new JArray().ToString(); // We cannot work on non-objects.
        }

        /// <summary>
        /// Returns a XML string of all the supported languages.
        /// </summary>
        /// <returns>A XML string of all the supported languages.</returns>
        public string GetLanguagesAsXML()
        {
            //set up service for getting supported languages.
            Service service = Service.GetLanguages;
            service.OutputType = IOType.XML;
            // The XML variant requests XML directly and rewrites it below.
            service.SetQuery(QueryParameter.GetQueryParameterArrayOutputType(IOType.XML));

            StringBuilder document = new StringBuilder();
            using (XmlReader reader = XmlReader.Create(new StreamReader(GetServiceResponseAsStream(service), Constants.Charset), new XmlReaderSettings() { CloseInput = true }))
            using (XmlWriter writer = XmlWriter.Create(document, new XmlWriterSettings() { Indent = Constants.IndentXML, OmitXmlDeclaration = true }))
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (reader.Name)
                            {
                                // ListSupportedLanguagesReply becomes Languages and each
                                // SupportedLanguage becomes Language; other elements are copied
                                // under their own names, without attributes.
                                case "ListSupportedLanguagesReply":
                                    writer.WriteStartElement("Languages");
                                    break;
                                case "SupportedLanguage":
                                    writer.WriteStartElement("Language");
                                    // A Default child is written first in each Language: "true"
                                    // when the SupportedLanguage element has any attribute,
                                    // "false" when it has none. This stands in for the attribute,
                                    // which is not copied.
                                    writer.WriteStartElement("Default");
                                    writer.WriteString((reader.AttributeCount > 0) ? "true" : "false");
                                    writer.WriteFullEndElement();
                                    break;
                                default:
                                    writer.WriteStartElement(reader.Name);
                                    break;
                            }

                            // An empty element has no end tag of its own to close what was started.
                            if (reader.IsEmptyElement)
                                writer.WriteFullEndElement();
                            break;
                        case XmlNodeType.Text:
                            writer.WriteString(reader.Value);
                            break;
                        case XmlNodeType.EndElement:
                            // Every source element left exactly one output element open (the
                            // Default child is closed at once), so each end tag closes one.
                            writer.WriteFullEndElement();
                            break;
                        case XmlNodeType.Attribute:
                            break;
                    }
                }

            return document.ToString();
        }

        /// <summary>
        /// Returns a list of the supported languages.
        /// </summary>
        /// <returns>A list of the supported languages.</returns>
        public List<Language> GetLanguages()
        {
            // Deserializes the rewritten Languages XML into the typed list.
            Languages output = XMLSerializer<Languages>.Deserialize(GetLanguagesAsXML());
            return output.LanguageList;
        }

        /// <summary>
        /// Returns the dynamic fields parameter set for the templateName corresponding to the given name, as a JSON string, 
        /// if the template exists. Else, null is returned.
        /// </summary>
        /// <param name="templateName"></param>
        /// The name of the template to get the parameter set of.
        /// <returns>The dynamic fields for the given template name as a JSON string, if it exists.</returns>
        public string GetTemplateDynamicFieldsAsJSON(string templateName)
        {
            Service service = Service.GetTemplateDynamicFields;
            // The query parameters carry the template name and the JSON type, built by
            // QueryParameter.GetQueryParameterArrayForGetDynamicFields.
            service.SetQuery(QueryParameter.GetQueryParameterArrayForGetDynamicFields(templateName, IOType.JSON));
            service.OutputType = IOType.JSON;

            string response = GetServiceResponseAsString(service);

            // Unwraps ListTemplateMetadataResponse; a non-object value gives "[]".
            JToken listTemplateMetadataResponse = JObject.Parse(response).GetValue("ListTemplateMetadataResponse");

            // Check the value of the main field.
            if (listTemplateMetadataResponse.Type != JTokenType.Object)
                return new JArray().ToString(); // We cannot work on non-objects.

            JToken metadataList = (listTemplateMetadataResponse as JObject).GetValue("metadataList");
            // metadataList is serialized and parsed again as an object to read its ParameterItems,
            // and that token's JSON is returned as it is.
            JToken parameterItems = JObject.Parse(metadataList.ToString()).GetValue("ParameterItems");

            return parameterItems.ToString();
        }

        /// <summary>
        /// Returns the dynamic fields parameter set for the templateName corresponding to the given name, as an XML string, 
        /// if the template exists. Else, null is returned.
        /// </summary>
        /// <param name="templateName"></param>
        /// The name of the template to get the parameter set of.
        /// <returns>The dynamic fields for the given template name as an XML string, if it exists.</returns>
        public string GetTemplateDynamicFieldsAsXML(string templateName)
        {
            //set up service for getting the dynamic fields of the template.
            Service service = Service.GetTemplateDynamicFields;
            // This XML variant also requests JSON from the server and converts the result to XML
            // itself.
            service.SetQuery(QueryParameter.GetQueryParameterArrayForGetDynamicFields(templateName, IOType.JSON));
            service.OutputType = IOType.JSON;

            string response = GetServiceResponseAsString(service);

            JToken listTemplateMetadataResponse = JObject.Parse(response).GetValue("ListTemplateMetadataResponse");

            // Check the value of the main field.
            if (listTemplateMetadataResponse.Type != JTokenType.Object)
                return "<DynamicFields />"; // We cannot work on non-objects.

            JToken metadataList = (listTemplateMetadataResponse as JObject).GetValue("metadataList");
            JToken parameterItems = JObject.Parse(metadataList.ToString()).GetValue("ParameterItems");

            // We have to reformat the jsonobject to feed it to the Json XMLSerializer
            JObject json = new JObject();
            // ParameterItems is placed under a DynamicField key so that
            // JsonConvert.DeserializeXmlNode, given the root name DynamicFields, writes one
            // DynamicField element per array item, or one element for a single object.
            json.Add("DynamicField", parameterItems);

            XmlNode parsedXML = JsonConvert.DeserializeXmlNode(json.ToString(), "DynamicFields");

            // InnerXml of the returned document is the DynamicFields root with its children and no
            // declaration, the same root used by the "<DynamicFields />" fallback above.
            return parsedXML.InnerXml;
        }

        /// <summary>
        /// Returns the dynamic fields parameter set for the templateName corresponding to the given name, 
        /// if the template exists. Else, null is returned.
        /// </summary>
        /// <param name="templateName"></param>
        /// The name of the template to get the parameter set of.
        /// <returns>The dynamic fields for the given template name, if it exists.</returns>
        public List<DynamicField> GetTemplateDynamicFields(string templateName)
        {
            // Both the converted reply and the fallback go through the same DynamicFields
            // deserialization.
            DynamicFields output = XMLSerializer<DynamicFields>.Deserialize(GetTemplateDynamicFieldsAsXML(templateName));
            return output.DynamicFieldList;
        }
    }
}
