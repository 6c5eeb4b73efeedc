namespace ZalsaLor.outputObjects
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Class defining the structure of a <code>Marker</code> XML element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Marker
    {
        /// <summary>
        /// Name of the marker.
        /// </summary>
        [XmlElementAttribute(ElementName = "MarkerName")]
        public String MarkerName { get; set; }

        /// <summary>
        /// Names of the marker values that are mapped into the XML structure.
        /// </summary>
        [XmlElementAttribute(ElementName = "MarkerValueName")]
        public List<String> MarkerValueNames { get; set; }
    }
}
