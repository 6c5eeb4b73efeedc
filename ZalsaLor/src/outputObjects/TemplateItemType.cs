namespace ZalsaLor.outputObjects
{
using System;

/// <summary>
/// <para>Class of static instances for all TemplateItemType values that may exist for an ActiveOne template.</para>
///      Possible values are:
///      <list type="bullet">
/// 	    <item>DocTemplate</item>
///         <item>TemplateArchive</item>
///         <item>DocMergeTemplate</item>
///      </list>
/// </summary>
/// <threadsafety static="true" instance="false" />
public class TemplateItemType
{
    /// <summary>
    /// This represents the ActiveOne 3.0 template item type.
    /// </summary>
    public static readonly TemplateItemType TEMPLATE_ITEM_V3 = new TemplateItemType { Name = "DocTemplate" };

    /// <summary>
    /// This represents the ActiveOne 4.0 template item type.
    /// </summary>
    public static readonly TemplateItemType TEMPLATE_ITEM_V4 = new TemplateItemType { Name = "TemplateArchive" };

    /// <summary>
    /// This represents the multipart template item type.
    /// </summary>
    public static readonly TemplateItemType
        TEMPLATE_ITEM_MULTIPART = new TemplateItemType { Name = "DocMergeTemplate" };


    /// <summary>
    /// Returns the TemplateItemTYpe object for the given String name or <code>null</code>, if the given name does not
    /// correspond to one of the defined TemplateItemTypes.
    /// </summary>
    /// <param name="name">String name to be converted to a TemplateItemType.</param>
    /// <returns>TemplateItemType object if the given name equals one of the TemplateItemTypes defined in this class,
    ///          <code>null</code> otherwise.</returns>
    public static TemplateItemType ConvertNameToTemplateItemType(String name)
    {
        // Old template item type
        // Exact, case-sensitive comparison with the wire names; null matches nothing.
        if (String.Equals(name, TEMPLATE_ITEM_V3.Name))
        {
            // The shared static instance is returned, so reference comparison with the fields
            // above works.
            return TEMPLATE_ITEM_V3;
        }

        // New template item type
        if (String.Equals(name, TEMPLATE_ITEM_V4.Name))
        {
            return TEMPLATE_ITEM_V4;
        }

        // Multipart template item type
        if (String.Equals(name, TEMPLATE_ITEM_MULTIPART.Name))
        {
            return TEMPLATE_ITEM_MULTIPART;
        }

        // An unrecognised name yields null, which the create-document builders send as an empty
        // templateItemType.
        return null;
    }

    /// <summary>
    /// <para>The name with which the TemplateItemType's value is represented as a String in the 
    /// XML layer has been delivered as.</para>
    ///      Possible values are:
    ///      <list type="bullet">
    /// 	    <item>DocTemplate</item>
    ///         <item>TemplateArchive</item>
    ///         <item>DocMergeTemplate</item>
    ///      </list>
    /// </summary>
    public String Name { get; private set; }
}
}
