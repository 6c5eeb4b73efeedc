using System;

namespace NorlaLio.JsonClass {
    // OBJECT JsonValueClass
    public class JsonValueClass : JsonElementClass
    {
        public String strValue;         // Value in Json
        public String strTypeOfValue;   // Type Of Value
        /**
         * Contructor
         * @name : Name of element 
         * @value : Value 
         * @parent : Parent element
         * Determine the type of value 
         */
        public JsonValueClass(String pstrName, 
                            String pstrValue, 
                            JsonElementClass pParent) : base(pstrName, "VALUE", pParent) 
        {
            strValue = pstrValue;
            if (String.IsNullOrEmpty(pstrValue))
            {
                strValue = "";
                strTypeOfValue = "TEXT";
            }
            else if (pstrValue[0] == '"' && pstrValue[pstrValue.Length - 1] == '"')
            {
                strValue = pstrValue.Trim('"');
                strTypeOfValue = "TEXT";
            }
            else if (pstrValue.ToUpper() == "TRUE" || pstrValue.ToUpper() == "FALSE") 
            {
                strValue = pstrValue;
                strTypeOfValue = "LOGICAL";
            }
            else strTypeOfValue = "NUMERIC";
        }

        // Constructor: @strTypeOfValue is manual passed
        public JsonValueClass(String pstrName,
                     String pstrValue,
                     String pstrTypeOfValue,
                     JsonElementClass pParent) : base(pstrName, "VALUE", pParent)
        {
            strValue = pstrValue;
            strTypeOfValue = pstrTypeOfValue;
        }

        // Override : ToJson
        public override String ToJson()
         {
            String lcJson = "\"" + strElementName + "\":";
            switch (strTypeOfValue.ToUpper())
            {
                case "NUMERIC":
                    lcJson += " " + strValue;
                    break;
                case "LOGICAL":
                    lcJson += " " + strValue;
                    break;
                case "TEXT":
                    // A quote in the text is escaped; text read by Load holds none.
                    lcJson += " \"" + strValue.Replace("\"", "\\\"") + "\"";
                    break;
                default: break;
            }

            return lcJson;
        }

        /**
         * Function : SetValue
         * @pstrVal Value to be set
         * @pstrType Type of value to be set
         * Set the value and its type
         */
        public void SetValue(String pstrVal, String pstrType)
        {
            strTypeOfValue = pstrType;
            strValue = pstrVal;
        }
    }
}
