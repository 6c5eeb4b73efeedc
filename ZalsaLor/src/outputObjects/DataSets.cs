namespace ZalsaLor.outputObjects
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Class defining the structure of a <code>DataSets</code> XML element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false, ElementName = "DataSets")]
    public class DataSets
    {
        /// <summary>
        /// List of datasets that are mapped into the XML structure.
        /// </summary>
        [XmlElementAttribute("DataSet")]
        public List<DataSet> DataSetList { get; set; }
    }



    /// <summary>
    /// Class defining the structure of a <code>DataSet</code> XML element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class DataSet
    {
        /// <summary>
        /// Unique name of the dataset.
        /// </summary>
        [XmlElementAttribute(ElementName = "FullDataSetName")]
        public String Path { get; set; }

        /// <summary>
        /// The name of the dataset as configured in the system.
        /// </summary>
        [XmlElementAttribute(ElementName = "DataSetName")]
        public String Name { get; set; }
    }
}
