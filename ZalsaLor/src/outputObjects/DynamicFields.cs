namespace ZalsaLor.outputObjects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Class defining the structure of a <code>DynamicFields</code> XML element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false, ElementName = "DynamicFields")]
    public class DynamicFields
    {
        /// <summary>
        /// List of dynamic fields that are mapped into the XML structure.
        /// </summary>
        [XmlElementAttribute("DynamicField")]
        public List<DynamicField> DynamicFieldList { get; set; }
    }



    /// <summary>
    /// Class defining the structure of a <code>DynamicField</code> XML element.
    /// </summary>
    [XmlTypeAttribute(AnonymousType = true)]
    public class DynamicField
    {
        /// <summary>
        /// Unique ID of the dynamic field.
        /// </summary>
        [XmlElementAttribute(ElementName = "ID")]
        public String ID { get; set; }

        /// <summary>
        /// the name of the dynamic field as configured in the system.
        /// </summary>
        [XmlElementAttribute(ElementName = "Name")]
        public String Name { get; set; }

        /// <summary>
        /// The name of the dynamic field that is shown to the user in the client.
        /// </summary>
        [XmlElementAttribute(ElementName = "PublicName")]
        public String PublicName { get; set; }

        /// <summary>
        /// Returns a String representation of the dynamic field's type as used in the XML structure.
        /// </summary>
        [XmlElementAttribute(ElementName = "Type")]
        public String DynamicFieldTypeString { get; set; }

        /// <summary>
        /// If this dynamic field is a DateTime dynamic field, this returns the concrete subtype of the value.
        /// For other dynamic field types, this field is empty and should simply be ignored.
        /// </summary>
        [XmlElementAttribute(ElementName = "Subtype")]
        public String DynamicFieldSubtypeString { get; set; }

        /// <summary>
        /// Returns the default value(s), if the dynamic field parameter does not allow multiple values.
        /// Otherwise, this is a list with just oen element - use the alternative element for the representation of the default field instead.
        /// </summary>
        [XmlElementAttribute(ElementName = "Default")]
        public List<String> Defaults { get; set; }

        /// <summary>
        /// The default value of this dynamic field. If it allows multiple values, use the Items representation instead.
        /// </summary>
        [XmlIgnore]
        public String Default
        {
            // Throws NullReferenceException when no Default element was deserialized, and
            // ArgumentOutOfRangeException when the list is empty.
            get
            {
                // Only the first entry is returned; with AllowMultiple the remaining defaults are
                // dropped.
                return Defaults.ElementAt(0);
            }
        }
        
        /// <summary>
        /// Returns whether this dynamic field allows multiple values.
        /// </summary>
        [XmlElementAttribute(ElementName = "AllowMultiple")]
        public Boolean AllowMultiple { get; set; }

        /// <summary>
        /// Returns whether it is mandatory for the user to provide what is requested by this dynamic field.
        /// </summary>
        [XmlElementAttribute(ElementName = "Required")]
        public Boolean Required { get; set; }

        /// <summary>
        /// If this dynamic field is of type Number, this returns the minimum value the field is supposed to return.
        /// For other values, this field is 0 and simply should be ignored.
        /// </summary>
        [XmlElementAttribute(ElementName = "Minimum")]
        public Single Minimum { get; set; }

        /// <summary>
        /// If this dynamic field is of type Number, this returns the maximum value the field is supposed to return.
        /// For other values, this field is 0 and should simply be ignored.
        /// </summary>
        [XmlElementAttribute(ElementName = "Maximum")]
        public Single Maximum { get; set; }

        /// <summary>
        /// If this dynamic field is of type Number, this returns the maximum number of decimal points a value is
        /// supposed to have. For other field types, this field is 0 and should just be ignored. 
        /// </summary>
        [XmlElementAttribute(ElementName = "Precision")]
        public Int32 Precision { get; set; }

        /// <summary>
        /// If this dynamic field is of type Options, this list contains all options that can be selected as a value.
        /// </summary>
        [XmlElementAttribute(ElementName = "Values")]
        public List<String> Values { get; set; }


        /// <summary>
        /// Returns an enum representation of the dynamicFieldTypeString.
        /// </summary>
        public DynamicFieldType Type
        {
            get
            {
                // Matching is exact and case-sensitive: "text" or "numeric" fall to the default
                // branch and throw.
                switch (DynamicFieldTypeString)
                {
                    // Plain Text maps to the single-line variant and TextArea to the multi-line
                    // one.
                    case "Text":
                        return DynamicFieldType.SingleLineText;
                    case "TextArea":
                        return DynamicFieldType.MultiLineText;
                    case "Numeric":
                        return DynamicFieldType.Number;
                    case "Enum":
                        return DynamicFieldType.Options;
                    // DateTime is the only type whose result depends on Subtype; the subtype is
                    // ignored for every other type.
                    case "DateTime":
                        switch (DynamicFieldSubtypeString)
                        {
                            case "Date":
                                return DynamicFieldType.Date;
                            case "Time":
                                // "Time" maps to Timestamp, and "DateTime" to DateAndTimestamp.
                                return DynamicFieldType.Timestamp;
                            case "DateTime":
                                return DynamicFieldType.DateAndTimestamp;
                            default:
                                // A DateTime field with a missing or unknown subtype throws here
                                // instead of falling back to Date.
                                throw new ArgumentException("The subtype of this dynamic field is not one of the subtypes the system knows.");
                        }
                    default:
                        // A null Type string also lands here, so reading Type on a partly filled
                        // field throws.
                        throw new ArgumentException("The type of this dynamic field is not one of the types the system knows.");
                }
            }
        }


        /// <summary>
        /// Value that should be used for document generation if all parameter constraints are to be enforced.
        /// (This is not used to stream the final value to the server, but to be consulted by the client itself.)
        /// </summary>
        public String FinalValue { get; set; }
    }
}
