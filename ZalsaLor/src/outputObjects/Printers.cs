namespace ZalsaLor.outputObjects
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Class defining the structure of a <code>Printers</code> XML element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false, ElementName = "Printers")]
    public class Printers
    {
        /// <summary>
        /// List of printers that are mapped into the XML structure.
        /// </summary>
        [XmlElementAttribute("Printer")]
        public List<String> PrinterList { get; set; }
    }
}
