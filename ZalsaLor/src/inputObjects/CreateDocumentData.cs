namespace ZalsaLor.inputObjects
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml;
    using ZalsaLor.outputObjects;
    using ZalsaLor.services;

    /// <summary>
    /// Provides a mechanism to set input data for the creation of a document via REST services.
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    public class CreateDocumentData
    {
        /// <summary>
        /// Data set name used if no input document data is to be submitted as provided by this class.
        /// </summary>
        private const String NoDataset = "Static.xsd";

        /// <summary>
        /// Namespace used for all xml elements handled by this class.
        /// </summary>
        private const String NamespaceUri = "http://www.fentatra.com/schemas/renralin/GenerateDocRequest.xsd";

        /// <summary>
        /// Name passed to the constructor; it is also written as the first child of DynamicFields,
        /// so the request always carries a Requester element.
        /// </summary>
        private String Requester { get; set; }
        /// <summary>
        /// Owns the whole request tree; every element added by the setters must be created from
        /// this document so it can be appended without importing.
        /// </summary>
        private XmlDocument GenDocRequestDocument { get; set; }
        /// <summary>
        /// Kept so later dynamic fields are appended after Requester, in the order
        /// setDynamicFieldData receives them.
        /// </summary>
        private XmlElement DynamicFieldsElement { get; set; }
        /// <summary>
        /// Kept so each call to setInputData adds one more child here; calling it twice with the
        /// same name adds two sibling elements.
        /// </summary>
        private XmlElement DatasourcesElement { get; set; }


        /// <summary>
        /// Constructs a new instance of this class.
        /// </summary>
        /// <param name="requester">Name of the user which should be set as requester for the document</param>
        public CreateDocumentData(String requester)
        {
            Requester = requester;

            // Initialize the document generation request structure and add common elements.
            GenDocRequestDocument = new XmlDocument();
            // All elements use the same namespace, so the serialized request has a single default
            // namespace declaration on the root.
            XmlElement genDocRequestElement = GenDocRequestDocument.CreateElement("GenerateDocRequest", NamespaceUri);
            GenDocRequestDocument.AppendChild(genDocRequestElement);
            // Resulting shape: GenerateDocRequest / Data / (DynamicFields, Datasources), with
            // DynamicFields written before Datasources.
            XmlElement dataElement = GenDocRequestDocument.CreateElement("Data", NamespaceUri);
            genDocRequestElement.AppendChild(dataElement);
            DynamicFieldsElement = GenDocRequestDocument.CreateElement("DynamicFields", NamespaceUri);
            dataElement.AppendChild(DynamicFieldsElement);
            XmlElement requesterElement = GenDocRequestDocument.CreateElement("Requester", NamespaceUri);
            // A text node is used so characters such as '<' or '&' in the requester name are
            // escaped on output rather than parsed as markup.
            requesterElement.AppendChild(GenDocRequestDocument.CreateTextNode(requester));
            DynamicFieldsElement.AppendChild(requesterElement);
            DatasourcesElement = GenDocRequestDocument.CreateElement("Datasources", NamespaceUri);
            dataElement.AppendChild(DatasourcesElement);
        }


        /// <summary>
        /// Adds filter information for the request to this structure that can later be converted to XML.
        /// </summary>
        /// <param name="dataSetName">Name of the dataset, consisting of the dataset name and the usual suffix</param>
        /// <param name="inputData">Data that should be put into the dataset</param>
        public void setInputData(String dataSetName, String inputData)
        {
            // Validation runs before anything is appended, so a rejected name leaves the request
            // tree unchanged.
            if (String.IsNullOrWhiteSpace(dataSetName))
            {
                throw new ArgumentException("The given data set name cannot be null, empty, or only whitespace.");
            }
            // LastIndexOf takes only the final suffix: "Orders.v2.xsd" yields the element name
            // "Orders.v2".
            Int32 fileEndingIndex = dataSetName.LastIndexOf('.');
            if (fileEndingIndex == -1)
            {
                throw new ArgumentException("The given data set name does not have the proper file extension '.xsd'");
            }
            String fileEnding = dataSetName.Substring(fileEndingIndex);
            // Case-insensitive, so "Data.XSD" is accepted and yields the element name "Data".
            if (!fileEnding.Equals(".xsd", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new ArgumentException("The given data set name does not have the proper file extension '.xsd'");
            }
            // The stripped name becomes an XML element name; a name that is not a valid XML name
            // makes CreateElement throw.
            String datasetNameWithoutEnding = dataSetName.Substring(0, fileEndingIndex);
            XmlElement setSpecificElement = GenDocRequestDocument.CreateElement(datasetNameWithoutEnding, NamespaceUri);
            // The dataset element is appended before the input data is checked, so a later
            // exception still leaves an empty element in the request.
            DatasourcesElement.AppendChild(setSpecificElement);

            // If we just want to send static data (the dataset xsd name would just be Static.xsd in such
            // a case), there is no submitted XML given, so we are already done and can just return.
            if (datasetNameWithoutEnding.Equals("Static"))
            {
                return;
            }

            // Next, we check that some data to map into the structure has been given.
            if (String.IsNullOrWhiteSpace(inputData))
            {
                // Reached only for non-static datasets; for "Static.xsd" inputData may be null.
                throw new ArgumentException("The given input data cannot be null, empty, or only whitespace.");
            }

            // Check if we have been given xml data. -> If this check ever gets changed, the client
            // explanations have to be updated, too.
            XmlDocument otherDocument = new XmlDocument();
            // Disables resolution of external DTDs and entities while parsing caller-supplied
            // text.
            otherDocument.XmlResolver = null;
            using (StringReader tempReader = new StringReader(inputData))
            {
                // Malformed input makes Load throw an XmlException; the dataset element added
                // above stays in the tree.
                otherDocument.Load(tempReader);
            }
            // The parsed document belongs to a different XmlDocument, so its root must be imported
            // (deep copy) before it can be appended.
            setSpecificElement.AppendChild(GenDocRequestDocument.ImportNode(otherDocument.DocumentElement, true));
        }


        /// <summary>
        /// Adds dynamic fields contents to the GenerateDocRequest XML structure.
        /// </summary>
        /// <param name="dynamicFields">The dynamic fields that the system returns for a certain template</param>
        public void setDynamicFieldData(List<DynamicField> dynamicFields)
        {
            // A null list throws NullReferenceException; an empty list adds nothing and leaves
            // only Requester.
            foreach (DynamicField dynamicField in dynamicFields)
            {
                // Fields are checked one at a time, so an invalid field aborts the loop after
                // earlier fields were already appended.
                if (String.IsNullOrWhiteSpace(dynamicField.Name))
                {
                    throw new ArgumentException("One of the given dynamic fields has no name.");
                }
                // Only FinalValue is sent; Default and Defaults are never consulted here, so the
                // caller must copy a default into FinalValue.
                if (String.IsNullOrWhiteSpace(dynamicField.FinalValue))
                {
                    throw new ArgumentException("The dynamic field with name " + dynamicField.Name
                        + " has no final value set.");
                }
                // The field's Name is used as the element name, so it must be a valid XML name or
                // CreateElement throws.
                XmlElement currentDynamicFieldElement = GenDocRequestDocument.CreateElement(dynamicField.Name, NamespaceUri);
                // A text node escapes markup characters in the value.
                currentDynamicFieldElement.AppendChild(GenDocRequestDocument.CreateTextNode(dynamicField.FinalValue));
                DynamicFieldsElement.AppendChild(currentDynamicFieldElement);
            }
        }

        /// <summary>
        /// Compiles the final XML structure for GenerateDocRequest, given the data as
        /// given to the class before.
        /// </summary>
        /// <returns>XML that can be send to the REST GenerateDocRequest method</returns>
        internal String GetFinalXML()
        {
            StringBuilder xmlBuilder = new StringBuilder();
            // The declaration is omitted because a StringBuilder-backed writer would report UTF-16
            // in it, which would disagree with the UTF-8 bytes actually sent.
            using (XmlWriter xmlWriter = XmlWriter.Create(xmlBuilder,
                new XmlWriterSettings { Indent = Constants.IndentXML, OmitXmlDeclaration = true }))
            {
                GenDocRequestDocument.WriteTo(xmlWriter);
                // Flush must come before ToString, otherwise buffered output may be missing from
                // the returned string.
                xmlWriter.Flush();
                // Can be called repeatedly; each call serializes the current tree without changing
                // it.
                return xmlBuilder.ToString();
            }
        }
    }


    /// <summary>
    /// Class defining the structure of an ActiveOne <code>SimpleQuery</code> XML data structure.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class SimpleQuery
    {
        /// <summary>
        /// The filter that is part of the overall query.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Filter")]
        public Filter Filter { get; set; }
    }



    /// <summary>
    /// Class defining the structure of an ActiveOne <code>Filter</code> XML data structure.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Filter
    {
        /// <summary>
        /// Operator to apply to the conditions and filters below here.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "operator")]
        public FilterOperator FilterOperator { get; set; }

        /// <summary>
        /// List of subfilters of this filter that are mapped into the XML structure.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Filter")]
        public List<Filter> FilterList { get; set; }

        /// <summary>
        /// List of conditions of this filter that are mapped into the XML structure.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Condition")]
        public List<Condition> ConditionList { get; set; }
    }



    /// <summary>
    /// Class defining the structure of an ActiveOne <code>Condition</code> XML data structure.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Condition
    {
        /// <summary>
        /// Operator to apply between the field and the value of this condition.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "operator")]
        public ConditionOperator ConditionOperator { get; set; }

        /// <summary>
        /// Data source field prefix and name that this condition applies to.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "field")]
        public String Field { get; set; }

        /// <summary>
        /// The value that the data source's field is supposed to be compared to.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Value")]
        public String Value { get; set; }
    }
}
