namespace ZalsaLor.outputObjects
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Class defining the structure of a <code>Language</code> XML element.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true)]
    public class Language
    {
        /// <summary>
        /// Code of the language (still to be further evaluated).
        /// </summary>
        [XmlElementAttribute(ElementName = "Code")]
        public String Code { get; set; }

        /// <summary>
        /// Returns whether this language is the default language of the system.
        /// </summary>
        [XmlElementAttribute(ElementName = "Default")]
        public Boolean Default { get; set; }

        /// <summary>
        /// Further language descriptions (currently static, here only en-US for the Type "Code").
        /// </summary>
        [XmlElementAttribute(ElementName = "Description")]
        public String Description { get; set; }
    }
}
