namespace ZalsaLor.outputObjects
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Class defining the structure of a <code>Template</code> XML element.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true)]
    public class Template
    {
        /// <summary>
        /// Name of the template as used internally by ActiveOne.
        /// </summary>
        [XmlElementAttribute(ElementName = "TemplateName")]
        public String Name { get; set; }

        /// <summary>
        /// Complete unique identification of the template within the ActiveOne system.
        /// </summary>
        [XmlElementAttribute(ElementName = "FullTemplateName")]
        public String Path { get; set; }

        /// <summary>
        /// Name of the template as visible in the client user interfaces of ActiveOne.
        /// </summary>
        [XmlElementAttribute(ElementName = "DisplayName")]
        public String DisplayName { get; set; }

        /// <summary>
        /// Description for this template as configured.
        /// </summary>
        [XmlElementAttribute(ElementName = "DocumentDescription")]
        public String Description { get; set; }

        /// <summary>
        /// Unique name of the dataset that is used by this template.
        /// </summary>
        [XmlElementAttribute(ElementName = "FullDataSetName")]
        public String DataSetPath { get; set; }

        /// <summary>
        /// The internal name of the dataset that is used by this template.
        /// </summary>
        [XmlElementAttribute(ElementName = "DataSetName")]
        public String DataSetName { get; set; }

        /// <summary>
        /// Returns a String representation of the template item's type as used in the XML structure.
        /// </summary>
        [XmlElementAttribute(ElementName = "TemplateItemType")]
        public String TemplateItemTypeString { get; set; }

        /// <summary>
        /// Returns a String representation of the template's type as used in the XML structure.
        /// </summary>
        [XmlElementAttribute(ElementName = "TemplateType")]
        public String TemplateTypeString { get; set; }

        /// <summary>
        /// To be ignored for this implementation of the client. Only used in Administration Client.
        /// </summary>
        [XmlElementAttribute(ElementName = "Global")]
        public Boolean IsGlobal { get; set; }

        /// <summary>
        /// Returns whether this template is currently active or whether it should not be used for document generation.
        /// </summary>
        [XmlElementAttribute(ElementName = "Active")]
        public Boolean IsActive { get; set; }

        /// <summary>
        /// Returns an enum representation of the templateItemTypeString.
        /// </summary>
        [XmlIgnore]
        public TemplateItemType TemplateItemType
        {
            // Computed on every read from the deserialized string; returns null if the server
            // sends an unknown item type.
            get { return TemplateItemType.ConvertNameToTemplateItemType(TemplateItemTypeString); }
        }

        /// <summary>
        /// Returns an enum representation of the templateTypeString.
        /// </summary>
        [XmlIgnore]
        public TemplateType TemplateType
        {
            // Computed on every read; returns null, not an exception, for an unknown template
            // type, unlike DynamicField.Type.
            get { return TemplateType.ConvertNameToTemplateType(TemplateTypeString); }
        }

        /// <summary>
        /// The contained thumbnails that are mapped into the XML structure in all existing languages.
        /// </summary>
        [XmlArray("Thumbnails")]
        [XmlArrayItem("Thumbnail")]
        public List<Thumbnail> Thumbnails { get; set; }

        /// <summary>
        /// The contained markers that are mapped into the XML structure
        /// </summary>
        [XmlArray("Markers")]
        [XmlArrayItem("Marker")]
        public List<Marker> Markers { get; set; }
    }
}
