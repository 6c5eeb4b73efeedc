/*
 * Array node of the JSON tree, written as a named member in the form "name" : [ ... ] holding each
 * child's own ToJson output.
 */
using System;

namespace NorlaLio.JsonClass
{
    public class JsonArrayClass : JsonListClass
    {
        //---------------------------------------------------------------------
        // CONSTRUCTOR

        public JsonArrayClass(String pstrName, JsonElementClass pParent) :
            base(pstrName, "ARRAY", pParent)
        {
        }

        //---------------------------------------------------------------------
        // CREE LE JSON

        public override String ToJson()
        {
            String strValue = "\"" + strElementName + "\" : [";
            int numOfElement = 0;

            foreach (JsonElementClass element in Elements)
            {
                // Commas go only between children, so an empty array gives "name" : [].
                if (numOfElement > 0) strValue += ",";

                strValue += element.ToJson();

                numOfElement++;
            }

            strValue += "]";

            return strValue;
        }
    }
}
