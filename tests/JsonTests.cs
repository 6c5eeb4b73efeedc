/*
 * Loads JSON text into a tree of documents, structures, arrays and values, finds elements by name,
 * and writes the tree back with ToJson. Load reads text laid out one key per line and infers each
 * value's type from its text. The expected strings fix the exact spacing each kind of element
 * writes, so any change to a separator shows up here.
 */
using System;
using System.Collections.Generic;
using NorlaLio.JsonClass;
using Xunit;

namespace Tests
{
    public class JsonTests
    {
        /// <summary>
        /// Two-space indentation with every key, bracket and brace on its own line, which is the
        /// layout Load reads.
        /// </summary>
        private const string Text = "{\n  \"name\": \"Alice\",\n  \"age\": 42,\n  \"active\": true,\n  \"address\": {\n    \"city\": \"Gent\"\n  },\n"
            + "  \"items\": [\n    {\n      \"id\": \"1\"\n    },\n    {\n      \"id\": \"2\"\n    }\n  ]\n}\n";

        [Fact]
        public void LoadsTextWrittenOneKeyPerLineAndWritesItBack()
        {
            JsonDocumentClass doc = new JsonDocumentClass();
            doc.Load(Text);

            // The document joins its members with ", ", while an array writes a space before its
            // colon and joins its items with a bare comma.
            Assert.Equal("{\"name\": \"Alice\", \"age\": 42, \"active\": true, \"address\": {\"city\": \"Gent\"}, \"items\" : [{\"id\": \"1\"},{\"id\": \"2\"}]}",
                doc.ToJson());
            // Types are inferred at load: an unquoted number is NUMERIC, true is LOGICAL and a
            // quoted string is TEXT.
            Assert.Equal("NUMERIC", ((JsonValueClass)doc.GetFirstElement("age")).strTypeOfValue);
            Assert.Equal("LOGICAL", ((JsonValueClass)doc.GetFirstElement("active")).strTypeOfValue);
            Assert.Equal("TEXT", ((JsonValueClass)doc.GetFirstElement("name")).strTypeOfValue);
        }

        [Fact]
        public void KeepsColonsAndCommasInValuesAndReadsAnEmptyArray()
        {
            JsonDocumentClass doc = new JsonDocumentClass();
            // Colons and a comma inside quoted values stay in the value; only the colon after the
            // key separates the key from its value.
            doc.Load("{\n  \"dateTime\": \"2026-12-14T09:15:00+01:00\",\n  \"note\": \"one, two\",\n  \"items\": []\n}\n");

            Assert.Equal("{\"dateTime\": \"2026-12-14T09:15:00+01:00\", \"note\": \"one, two\", \"items\" : []}", doc.ToJson());
            // "[]" gives an array with no elements.
            Assert.Empty(((JsonArrayClass)doc.GetFirstElement("items")).Elements);
        }

        [Fact]
        public void ALineThatCannotBeReadIsAnError()
        {
            // "note" has nothing after its colon: the caller is told, rather than given the part before it.
            Assert.Throws<FormatException>(() => new JsonDocumentClass().Load("{\n  \"name\": \"Alice\",\n  \"note\":\n}\n"));
        }

        [Fact]
        public void FindsElementsByName()
        {
            JsonDocumentClass doc = new JsonDocumentClass();
            doc.Load(Text);

            // Spaces around the name are ignored. This lookup gives a list, empty when nothing
            // matches, while GetFirstElement gives null.
            List<JsonElementClass> items = doc.GetByElementName(" items ");
            Assert.Single(items);
            Assert.Equal(2, ((JsonArrayClass)items[0]).Elements.Count);
            // A nested value is reached by looking up its structure first and then asking that
            // structure for the child.
            Assert.Equal("Gent", ((JsonValueClass)((JsonStructureClass)doc.GetFirstElement("address")).GetFirstElement("city")).strValue);
            Assert.Null(doc.GetFirstElement("missing"));
            Assert.Empty(doc.GetByElementName("missing"));
        }

        [Fact]
        public void AddElementCopiesDeeply()
        {
            JsonStructureClass source = new JsonStructureClass("s", null);
            JsonArrayClass array = new JsonArrayClass("list", source);
            array.AddElement(new JsonValueClass("v", "1", "NUMERIC", array));
            source.AddElement(array);
            JsonDocumentClass doc = new JsonDocumentClass();
            // The document stores its own copy of every level, so clearing the source below leaves
            // the document unchanged.
            doc.AddElement(source);

            ((JsonArrayClass)source.Elements[0]).Elements.Clear();
            source.Elements.Clear();

            // A named value inside an array keeps its name when written: ["v": 1].
            Assert.Equal("{\"s\": {\"list\" : [\"v\": 1]}}", doc.ToJson());
            // The copy's parent is the document, not the null parent of the source.
            Assert.Same(doc, doc.Elements[0].Parent);
        }

        [Fact]
        public void StructuresAndArraysWriteTheirOwnForm()
        {
            // A structure with no name writes bare braces.
            JsonStructureClass unnamed = new JsonStructureClass(null);
            Assert.Equal("{}", unnamed.ToJson());
            unnamed.AddElement(new JsonValueClass("a", "x", "TEXT", unnamed));
            unnamed.AddElement(new JsonValueClass("b", "false", "LOGICAL", unnamed));
            // Inside a structure, members are joined by a bare comma, unlike the ", " the document
            // uses.
            Assert.Equal("{\"a\": \"x\",\"b\": false}", unnamed.ToJson());

            JsonArrayClass array = new JsonArrayClass("arr", null);
            array.AddElement(unnamed);
            // Adding the same structure twice writes it twice.
            array.AddElement(unnamed);
            Assert.Equal("\"arr\" : [{\"a\": \"x\",\"b\": false},{\"a\": \"x\",\"b\": false}]", array.ToJson());
        }

        [Fact]
        public void ValueTypeFollowsItsText()
        {
            // With no text the value is empty and typed TEXT, and with no type given the type is
            // inferred from the text.
            Assert.Equal("TEXT", new JsonValueClass("a", null, null).strTypeOfValue);
            Assert.Equal("", new JsonValueClass("a", null, null).strValue);
            // "TRUE" in capitals is still LOGICAL.
            Assert.Equal("LOGICAL", new JsonValueClass("a", "TRUE", null).strTypeOfValue);
            Assert.Equal("\"qty\": 3", new JsonValueClass("qty", "3", null).ToJson());
            // Text that already carries quotes is not quoted again.
            Assert.Equal("\"id\": \"A-17\"", new JsonValueClass("id", "\"A-17\"", null).ToJson());
            // Quotes inside TEXT are escaped with a backslash.
            Assert.Equal("\"q\": \"say \\\"hi\\\"\"", new JsonValueClass("q", "say \"hi\"", "TEXT", null).ToJson());

            JsonValueClass value = new JsonValueClass("n", "1", "NUMERIC", null);
            // SetValue replaces both the text and the type, so the number becomes quoted text.
            value.SetValue("yes", "TEXT");
            Assert.Equal("\"n\": \"yes\"", value.ToJson());
        }
    }
}
