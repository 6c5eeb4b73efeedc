namespace ZalsaLor.services
{
    using System;
    using System.Text;

    /// <summary>
    /// Class containing constant literals for all services invocation related classes
    /// in this package.
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    public class Constants
    {
        /// <summary>
        /// Character set to be used for transferring exchange data.
        /// </summary>
        public static readonly Encoding Charset = Encoding.UTF8;

        /// <summary>
        /// Should the XML be indented in the code generation.
        /// </summary>
        public static readonly Boolean IndentXML = true;

        /// <summary>
        /// File extension to use if this is not explicitly given to createDocument*.
        /// </summary>
        public static readonly FileExtension DefaultFileExtension = FileExtension.Pdf;

        /// <summary>
        /// The data set query name that should be used if no explicit name is given.
        /// </summary>
        public static readonly String QueryNameAllData = "all";
    }


    /// <summary>
    /// <para>This class exposes the possible IO types that can be used for the input and output to and from the REST services.</para>
    /// <para>Following IO types are supported:</para>
    /// <list type="bullet">
    /// 	<item>XML - eXtensible Markup Language</item>
    /// 	<item>TEXT - Text (MIME type text/plain)</item>
    /// 	<item>JSON - JavaScript Object Notation</item>
    /// 	<item>OCTETSTREAM - Octet-Stream (MIME type application/octet-stream)</item>
    /// </list>
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    public abstract class IOType
    {
        /// <summary>
        /// Each subtype only fixes a MIME type and a name; the name is what goes into the
        /// replyFormat query parameter.
        /// </summary>
        private class TextType : IOType
        {
            public override String GetMimeType() { return "text/plain"; }


            /// <summary>
            /// "text" is the replyFormat value sent to the server; the MIME type is separate.
            /// </summary>
            public override String GetName() { return "text"; }
        }



        private class XMLType : IOType
        {
            public override String GetMimeType() { return "application/xml"; }
            public override String GetName() { return "xml"; }
        }

        private class JSONType : IOType
        {
            public override String GetMimeType() { return "application/json"; }
            public override String GetName() { return "json"; }
        }


        private class OCTETType : IOType
        {
            public override String GetMimeType() { return "application/octet-stream"; }
            public override String GetName() { return "octet"; }
        }

        /// <summary>
        /// Returns the IOType for text (MIME type text/plain).
        /// </summary>
        public static IOType TEXT
        {
            // Each access creates a new instance, so two reads of TEXT are not reference-equal;
            // compare using GetName().
            get { return new TextType(); }
        }

        /// <summary>
        /// Returns the IOType for XML.
        /// </summary>
        public static IOType XML
        {
            // New instance on every access, as with the other IO types.
            get { return new XMLType(); }
        }



        /// <summary>
        /// Returns the IOType for JSON.
        /// </summary>
        public static IOType JSON
        {
            get { return new JSONType(); }
        }

        /// <summary>
        /// Returns the IOType for Octet-Stream (MIME type application/octet-stream).
        /// </summary>
        public static IOType OCTETSTREAM
        {
            get { return new OCTETType(); }
        }

        /// <summary>
        /// Returns the MIME type that this type of convenience instance will use for data transfer (in request and response to/from
        /// the server).
        /// </summary>
        /// <returns>MIME type that is used when data with this IOType is streamed.</returns>
        public abstract String GetMimeType();

        /// <summary>
        /// Returns the name of the IOType that this type of convenience instance represents.
        /// </summary>
        /// <returns>Name of the IO type that this type of convenience instance represents.</returns>
        public abstract String GetName();
    }
}
