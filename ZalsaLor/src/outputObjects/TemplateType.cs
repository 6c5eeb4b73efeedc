namespace ZalsaLor.outputObjects
{
using System;

/// <summary>
/// <para>Class of static instances for all TemplateType values that may exist for an ActiveOne template.</para>
///      Values are:
///      <list type="bullet">
/// 	    <item>Body Template</item>
///         <item>Header Template</item>
/// 	    <item>Footer Template</item>
///         <item>Insert Template</item>
///         <item>Multipart Template</item>
///      </list>
/// </summary>
/// <threadsafety static="true" instance="false" />
public class TemplateType
{
    /// <summary>
    /// This is the body template type.
    /// </summary>
    public static readonly TemplateType BODY = new TemplateType { Name = "Body Template" };

    /// <summary>
    /// This is the header template type.
    /// </summary>
    public static readonly TemplateType HEADER = new TemplateType { Name = "Header Template" };

    /// <summary>
    /// This is the footer template type.
    /// </summary>
    public static readonly TemplateType FOOTER = new TemplateType { Name = "Footer Template" };

    /// <summary>
    /// This is the insert template type.
    /// </summary>
    public static readonly TemplateType INSERT = new TemplateType { Name = "Insert Template" };

    /// <summary>
    /// This is the multipart template type.
    /// </summary>
    public static readonly TemplateType MULTIPART = new TemplateType { Name = "Multipart Template" };

    /// <summary>
    /// Returns the TemplateTYpe object for the given String name or <code>null</code>, if the given name does not
    /// correspond to one of the defined TemplateTypes.
    /// </summary>
    /// <param name="name">String name to be converted to a TemplateType.</param>
    /// <returns>TemplateType object if the given name equals one of the TemplateTypes defined in this class,
    ///          <code>null</code> otherwise.</returns>
    public static TemplateType ConvertNameToTemplateType(String name)
    {
        // Body
        // String.Equals is ordinal and case-sensitive, and a null name matches nothing.
        if (String.Equals(name, BODY.Name))
        {
            // The shared static instance is returned, so callers can compare by reference with
            // BODY, HEADER and the others.
            return BODY;
        }

        // Header
        if (String.Equals(name, HEADER.Name))
        {
            return HEADER;
        }

        // Footer
        if (String.Equals(name, FOOTER.Name))
        {
            return FOOTER;
        }

        // Insert
        if (String.Equals(name, INSERT.Name))
        {
            return INSERT;
        }

        // Multipart
        if (String.Equals(name, MULTIPART.Name))
        {
            return MULTIPART;
        }

        // An unknown or null name yields null rather than throwing; Template.TemplateType passes
        // this null on.
        return null;
    }


    /// <summary>
    /// <para>The name with which the TemplateType's value is represented as a String in the 
    /// XML layer has been delivered as.</para>
    ///      Possible values are:
    ///      <list type="bullet">
    /// 	    <item>Body Template</item>
    ///         <item>Header Template</item>
    /// 	    <item>Footer Template</item>
    ///         <item>Insert Template</item>
    ///         <item>Multipart Template</item>
    ///      </list>
    /// </summary>
    public String Name { get; private set; }
}
}
