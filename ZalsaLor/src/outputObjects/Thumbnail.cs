namespace ZalsaLor.outputObjects
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Class defining the structure of a <code>Thumbnail</code> XML element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Thumbnail
    {
        /// <summary>
        /// Language of the thumbnail's content.
        /// </summary>
        [XmlElementAttribute(ElementName = "Language")]
        public String Language { get; set; }

        /// <summary>
        /// Language variant of the thumbnail's content.
        /// </summary>
        [XmlElementAttribute(ElementName = "Variant")]
        public String Variant { get; set; }

        /// <summary>
        /// Content of the thumbnail as a base64 String.
        /// </summary>
        [XmlElementAttribute(ElementName = "Base64")]
        public String Base64 { get; set; }
    }
}
