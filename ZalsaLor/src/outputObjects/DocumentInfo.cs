namespace ZalsaLor.outputObjects
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Class defining the structure of a <code>DocumentInfo</code> XML element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false, ElementName = "DocumentInfo")]
    public class DocumentInfo
    {
        /// <summary>
        /// Request id for this document generation which is used to evaluate the download location of the created file.
        /// </summary>
        [XmlElementAttribute("RequestId")]
        public String RequestId { get; set; }

        /// <summary>
        /// Returns whether this document has been finished already.
        /// </summary>
        [XmlElementAttribute("IsFinished")]
        public Boolean IsFinished { get; set; }

        /// <summary>
        /// URL from where the file can be downloaded.
        /// </summary>
        [XmlElementAttribute("FileLocation")]
        public String FileLocation { get; set; }

        /// <summary>
        /// File extension of the file that has been generated.
        /// </summary>
        [XmlElementAttribute("FileExtension")]
        public String FileExtension { get; set; }
    }
}
