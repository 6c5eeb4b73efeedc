/*
 * Tests the request-building parts of the document client without a server: the query parameter
 * builders, the Service description that turns resource ids and parameters into a URL and query
 * string, XML serialization of request data, and the mapping of server type names to output
 * objects. Builders give their parameters in a fixed order, each encoded as name=value, and reject
 * missing mandatory values with ArgumentException or ArgumentNullException. Service checks each
 * input against the counts it was built with, so a wrong number of ids or parameters fails at the
 * call that sets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalsaLor.inputObjects;
using ZalsaLor.outputObjects;
using ZalsaLor.services;
using ZalsaLor.xmlHelpers;

namespace Tests
{
    public class QueryParameterTests
    {
        private static string[] Texts(QueryParameter[] parameters)
        {
            // Each parameter is compared through its encoded name=value text.
            return parameters.Select(p => p.EncodedQueryParameterString).ToArray();
        }

        [Fact]
        public void DataSetQueryBuilderFillsBlanksAndFallsBackToAll()
        {
            // The arguments follow the output order below: template, item type, query, key,
            // language, variant, save location, save name, suffix, format, mail to, mail subject,
            // printer and copies.
            string[] texts = Texts(QueryParameter.GetQueryParameterArrayForCreateDocumentByDataSetQuery("T.xta", null, " ", null, "", null,
                "/out", "doc", FileNameSuffix.sequence, FileExtension.Tiff, null, "", " ", "0"));
            // Null and blank values become empty, except that a blank query becomes "all" and
            // copies of "0" become 1. Enum values are written by their names.
            Assert.Equal(new[] { "template=T.xta", "templateItemType=", "query=all", "key=", "language=", "variant=", "saveLocation=/out",
                "saveName=doc", "saveNamingMode=sequence", "saveFormat=Tiff", "mailTo=", "mailSubject=", "printPrinter=", "printCopies=1" }, texts);
        }

        [Fact]
        public void PrintCopiesMustBeAPositiveNumber()
        {
            // The XML data builder has no query or key, so printCopies sits at index 11 of its
            // parameters.
            Func<string, string> copies = value => Texts(QueryParameter.GetQueryParameterArrayForCreateDocumentByXMLData("T", null, null, null,
                "/out", "doc", FileNameSuffix.none, FileExtension.Pdf, null, null, null, value))[11];
            Assert.Equal("printCopies=3", copies("3"));
            // Anything but a positive whole number gives 1, whether it is negative, text or null.
            Assert.Equal("printCopies=1", copies("-2"));
            Assert.Equal("printCopies=1", copies("abc"));
            Assert.Equal("printCopies=1", copies(null));
        }

        [Fact]
        public void BuildersRejectMissingMandatoryArguments()
        {
            // A whitespace-only template counts as missing, and so do an empty save location and a
            // null save name.
            Assert.Throws<ArgumentException>(() => QueryParameter.GetQueryParameterArrayForCreateDocumentByDataSetQuery(" ", null, null, null,
                null, null, "/out", "doc", FileNameSuffix.none, FileExtension.Pdf, null, null, null, null));
            Assert.Throws<ArgumentException>(() => QueryParameter.GetQueryParameterArrayForCreateDocumentByDataSetQuery("T", null, null, null,
                null, null, "", "doc", FileNameSuffix.none, FileExtension.Pdf, null, null, null, null));
            Assert.Throws<ArgumentException>(() => QueryParameter.GetQueryParameterArrayForCreateDocumentByXMLData("T", null, null, null,
                "/out", null, FileNameSuffix.none, FileExtension.Pdf, null, null, null, null));
            // A null IOType raises ArgumentNullException, which is kept apart from the
            // ArgumentException thrown for a blank string.
            Assert.Throws<ArgumentException>(() => QueryParameter.GetQueryParameterArrayForGetDynamicFields("", IOType.JSON));
            Assert.Throws<ArgumentNullException>(() => QueryParameter.GetQueryParameterArrayOutputType(null));
        }

        [Fact]
        public void AddResponseTypeAppendsReplyFormat()
        {
            // The preview flag is written with bool's own text, True.
            QueryParameter[] start = QueryParameter.GetQueryParameterArrayForGetTemplates(IOType.XML, true);
            QueryParameter[] added = QueryParameter.AddResponseType(start, IOType.JSON);
            // AddResponseType returns a new, longer array, so the start array keeps its two
            // parameters, and a second replyFormat is simply appended.
            Assert.Equal(new[] { "replyFormat=xml", "includePreview=True", "replyFormat=json" }, Texts(added));
            Assert.Equal(2, start.Length);
            // The template name gets the /Templates/ prefix, and TEXT is written as text.
            Assert.Equal(new[] { "templateName=/Templates/Invoice", "metaData=dynamicfields", "replyFormat=text" },
                Texts(QueryParameter.GetQueryParameterArrayForGetDynamicFields("Invoice", IOType.TEXT)));
            Assert.Throws<ArgumentNullException>(() => QueryParameter.AddResponseType(start, null));
        }
    }

    public class ServiceTests
    {
        [Fact]
        public void BuildsUrlAndQueryStringFromItsCounts()
        {
            // Two resource ids fill {0} and {1}, and the third argument is the number of query
            // parameters the service takes, which the two parameters built below match.
            Service service = new Service("retrieve/{0}/part/{1}", 2, 2, null);
            service.SetResourceIds(new[] { "7", "b" });
            service.SetQuery(QueryParameter.AddResponseType(QueryParameter.GetQueryParameterArrayOutputType(IOType.OCTETSTREAM), IOType.XML));
            Assert.Equal("retrieve/7/part/b", service.GetUrlName());
            // Parameters are joined with & after a leading ?, and OCTETSTREAM is written as octet.
            Assert.Equal("?replyFormat=octet&replyFormat=xml", service.GetQueryString());
            // With no resource ids, the placeholder is left as it is written.
            Assert.Equal("plain/{0}", new Service("plain/{0}", 0, 1, null).GetUrlName());
        }

        [Fact]
        public void RejectsWrongCountsAndInputItDoesNotTake()
        {
            Service service = new Service("s/{0}", 1, 1, null);
            // A wrong count raises ArgumentException, while a setter the service has no slot for
            // at all raises InvalidOperationException.
            Assert.Throws<ArgumentException>(() => service.SetResourceIds(new[] { "1", "2" }));
            Assert.Throws<ArgumentException>(() => service.SetQuery(QueryParameter.GetQueryParameterArrayForGetTemplates(IOType.XML, false)));
            // The query string can be read only after SetQuery.
            Assert.Throws<InvalidOperationException>(() => service.GetQueryString());
            // A service built with no input type takes no input.
            Assert.Throws<InvalidOperationException>(() => service.SetInput("x"));
            Assert.False(service.Consumes);
            Assert.Throws<InvalidOperationException>(() => new Service("s", 0, 0, null).SetResourceIds(new[] { "1" }));
            Assert.Throws<InvalidOperationException>(() => new Service("s", 0, 0, null).SetQuery(new QueryParameter[0]));

            Service consuming = new Service("s", 0, 0, IOType.XML);
            // Input must be set before it is read, and an empty string counts as set.
            Assert.Throws<InvalidOperationException>(() => consuming.GetInput());
            consuming.SetInput("");
            Assert.Equal("", consuming.GetInput());
        }
    }

    public class XmlDataTests
    {
        [Fact]
        public void SerializerRoundTripsAndGivesNullForNoInput()
        {
            SimpleQuery query = new SimpleQuery { Filter = new Filter { FilterOperator = FilterOperator.Or,
                ConditionList = new List<Condition> { new Condition { Field = "Finance", ConditionOperator = ConditionOperator.GreaterEqual, Value = "B" } } } };
            // Enum fields are written as attributes named operator and field.
            string xml = XMLSerializer<SimpleQuery>.Serialize(query);
            Assert.Contains("<Filter operator=\"Or\">", xml);
            Assert.Contains("<Condition operator=\"GreaterEqual\" field=\"Finance\">", xml);
            // A leading byte-order mark is trimmed before the text is read back.
            SimpleQuery back = XMLSerializer<SimpleQuery>.Deserialize(xml.TrimStart('\uFEFF'));
            Assert.Equal("B", back.Filter.ConditionList.Single().Value);
            // Whitespace-only text gives null rather than an error. A different root element
            // throws InvalidOperationException, the serializer's usual error for an unexpected
            // root.
            Assert.Null(XMLSerializer<SimpleQuery>.Deserialize(" "));
            Assert.Throws<InvalidOperationException>(() => XMLSerializer<SimpleQuery>.Deserialize("<Other/>"));
        }

        [Fact]
        public void CreateDocumentDataBuildsTheRequestXml()
        {
            // The requester is escaped as XML text, so < and > become entities.
            CreateDocumentData data = new CreateDocumentData("bob <b>");
            // The data set element takes the file name without its last extension, matched in any
            // case: Orders.v2.XSD gives Orders.v2.
            data.setInputData("Orders.v2.XSD", "<Order><Id>5</Id></Order>");
            // Null data leaves an empty element for its data set.
            data.setInputData("Static.xsd", null);
            data.setDynamicFieldData(new List<DynamicField> { new DynamicField { Name = "Ref", FinalValue = "R&1" } });
            string xml = data.GetFinalXML();
            Assert.StartsWith("<GenerateDocRequest xmlns=\"http://www.fentatra.com/schemas/renralin/GenerateDocRequest.xsd\">", xml);
            Assert.Contains("<Requester>bob &lt;b&gt;</Requester>", xml);
            // Each dynamic field becomes an element named after the field, holding its escaped
            // final value.
            Assert.Contains("<Ref>R&amp;1</Ref>", xml);
            Assert.Contains("<Orders.v2>", xml);
            Assert.Contains("<Id>5</Id>", xml);
            Assert.Contains("<Static />", xml);
            // Dynamic fields are written before the data sources.
            Assert.True(xml.IndexOf("<DynamicFields>") < xml.IndexOf("<Datasources>"));
        }

        [Fact]
        public void CreateDocumentDataRejectsBadNamesDataAndFields()
        {
            CreateDocumentData data = new CreateDocumentData("bob");
            // The name must end in .xsd, so a name with no extension or with another extension is
            // refused.
            Assert.Throws<ArgumentException>(() => data.setInputData("Invoice", "<a/>"));
            Assert.Throws<ArgumentException>(() => data.setInputData("Invoice.xml", "<a/>"));
            // Blank data is refused, and data that is not well-formed XML fails with XmlException.
            Assert.Throws<ArgumentException>(() => data.setInputData("Invoice.xsd", " "));
            Assert.Throws<System.Xml.XmlException>(() => data.setInputData("Invoice.xsd", "<a>"));
            // A field needs both a name and a final value.
            Assert.Throws<ArgumentException>(() => data.setDynamicFieldData(new List<DynamicField> { new DynamicField { Name = "Ref" } }));
            Assert.Throws<ArgumentException>(() => data.setDynamicFieldData(new List<DynamicField> { new DynamicField { FinalValue = "x" } }));
        }
    }

    public class OutputObjectTests
    {
        [Fact]
        public void TemplateTypesAreFoundByTheirNames()
        {
            // Names match exactly and give shared instances, so Assert.Same holds, and a name in a
            // different case gives null.
            Assert.Same(TemplateItemType.TEMPLATE_ITEM_MULTIPART, TemplateItemType.ConvertNameToTemplateItemType("DocMergeTemplate"));
            // Setting the type string on a Template makes its typed property map through the same
            // lookup.
            Assert.Same(TemplateItemType.TEMPLATE_ITEM_V3, new Template { TemplateItemTypeString = "DocTemplate" }.TemplateItemType);
            Assert.Null(TemplateItemType.ConvertNameToTemplateItemType("doctemplate"));
            // Template type names are display names with spaces, and null gives null.
            Assert.Same(TemplateType.FOOTER, TemplateType.ConvertNameToTemplateType("Footer Template"));
            Assert.Same(TemplateType.INSERT, new Template { TemplateTypeString = "Insert Template" }.TemplateType);
            Assert.Null(TemplateType.ConvertNameToTemplateType(null));
        }

        [Fact]
        public void DynamicFieldTypeFollowsTypeAndDateSubtype()
        {
            Func<string, string, DynamicFieldType> type = (t, sub) => new DynamicField { DynamicFieldTypeString = t, DynamicFieldSubtypeString = sub }.Type;
            // TextArea gives MultiLineText whatever the subtype; only DateTime depends on the
            // subtype.
            Assert.Equal(DynamicFieldType.MultiLineText, type("TextArea", "Date"));
            Assert.Equal(DynamicFieldType.Timestamp, type("DateTime", "Time"));
            Assert.Equal(DynamicFieldType.DateAndTimestamp, type("DateTime", "DateTime"));
            // DateTime without a subtype throws ArgumentException, and so does an unknown or
            // lower-case type name.
            Assert.Throws<ArgumentException>(() => type("DateTime", null));
            Assert.Throws<ArgumentException>(() => type("text", null));
        }

        [Fact]
        public void CredentialsAreBase64OfUserColonPassword()
        {
            // The non-ASCII user name pins down which text encoding is applied before base64.
            Assert.Equal("YTpi", new ClientCredentials("a", "b").Base64Authentication);
            Assert.Equal("w6k6eA==", new ClientCredentials("\u00e9", "x").Base64Authentication);
        }
    }
}
