/*
 * Writes a structure node as a JSON object: the name, when set, as a quoted key, then each child's
 * ToJson joined by commas inside braces. For a structure named s whose children render as A and B,
 * the result is "s": {A,B}; an unnamed one gives {A,B}.
 */
namespace NorlaLio.JsonClass
{
    public class JsonStructureClass : JsonListClass 
    {

        public JsonStructureClass(string pElementName, JsonElementClass pParent)
            : base(pElementName, "STRUCTURE", pParent)
        {
           
        }

        public JsonStructureClass(JsonElementClass pParent)
            : base("", "STRUCTURE", pParent)
        {

        }

        public override string ToJson()
        {
            string strJson = "";

            if (!string.IsNullOrEmpty(this.strElementName))
            {
                strJson += "\"" + this.strElementName + "\": ";
            }

            strJson += "{";

            int i = 0;
            foreach (JsonElementClass element in this.Elements)
            {
                if (i > 0)
                {
                    strJson += ",";
                }
                strJson += element.ToJson();
                i++;
            }

            strJson += "}";

            return strJson;

        }
    }
}
