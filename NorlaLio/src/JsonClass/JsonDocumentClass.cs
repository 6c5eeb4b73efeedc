using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorlaLio.JsonClass
{
    /// <summary>
    /// Root of a JSON tree, tagged "ROOT"; InitFields uses that tag to tell it from other list
    /// nodes.
    /// </summary>
    public class JsonDocumentClass : JsonListClass
    {
        //---------------------------------------------------------------------
        // CONSTRUCTOR

        public JsonDocumentClass() :
            base("", "ROOT", null)
        {
        }

        //---------------------------------------------------------------------
        // CREE LE JSON
        // GENERE UN JSON A PARTIR DE LA STRUCTURE JSON STOCKE EN MEMOIRE

        public String ToJson()
        {
            StringBuilder jsonDocument = new StringBuilder();

            jsonDocument.Append("{");

            // Children are joined with ", " inside braces; an empty document gives "{}".
            for (int i = 0; i < Elements.Count; i++)
            {
                if (i == 0) jsonDocument.Append(Elements[i].ToJson());
                else jsonDocument.Append(", " + Elements[i].ToJson());
            }

            jsonDocument.Append("}");

            return jsonDocument.ToString();
        }

        //---------------------------------------------------------------------
        // CONSTRUIT LE CLASS A PARTIR D UN JSON

        public void Load(JsonStructureClass pList)
        {
            // Clears first, so the structure's copied children replace the old content instead of
            // adding to it.
            Elements.Clear();

            foreach (JsonElementClass element in pList.Elements)
            {
                AddElement(element);
            }
        }
        //---------------------------------------------------------------------
        // PARSE UNE CHAINE DE CARACTERE POUR TRANSFORMER EN JSON

        public void Load(String pstrJson)
        {
            // Token parser: the text is split on commas and newlines only, so it expects one key
            // or brace per line. A comma inside a string value splits it; the value branch joins
            // those pieces back and stores the joined value.
            String[] tokens = pstrJson.Split(new char[] { ',', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            Elements.Clear();

            // Skips the first and last tokens, taken as the outer braces. The recursive call
            // returns the index of the last token it used, and the loop then steps past it.
            for (int index = 1; index < tokens.Length - 1; index++)
            {
                index = ParseElement(tokens, index, Elements, this);
            }
        }

        /// <summary>
        /// Parses the node that starts at piIndex into pList and returns the index of its last
        /// token. A line it can't read, with no colon or nothing after it, throws a
        /// FormatException naming that line.
        /// </summary>
        private int ParseElement(String[] pTokens, int piIndex, List<JsonElementClass> pList, JsonElementClass pParent)
        {
            try
            {
                if (pTokens[piIndex].Trim() == "{")
                {
                    JsonStructureClass jsonElement = new JsonStructureClass(pParent);

                    piIndex++; //déplace sur l'élément suivant
                    for (; piIndex < pTokens.Length - 1 && pTokens[piIndex].Trim() != "}"; piIndex++)
                        piIndex = ParseElement(pTokens, piIndex, jsonElement.Elements, jsonElement);

                    pList.Add(jsonElement);
                }
                else
                {
                    // Splits at the first colon only, so a value that holds a colon, such as a
                    // time, stays whole.
                    String[] strElement = pTokens[piIndex].Split(new char[] { ':' }, 2);

                    if (piIndex < pTokens.Length - 1 && (strElement[1].Trim() == "[" || strElement[1].Trim() == "[]"))
                    {
                        JsonArrayClass listClass = new JsonArrayClass(strElement[0].Replace("\"", ""), pParent);

                        // "[]" on one line is an empty array, with no tokens of its own after it.
                        if (strElement[1].Trim() == "[")
                        {
                            piIndex++; //déplace sur l'élément suivant
                            for (; piIndex < pTokens.Length - 1 && pTokens[piIndex].Trim() != "]"; piIndex++)
                                piIndex = ParseElement(pTokens, piIndex, listClass.Elements, listClass);
                        }

                        pList.Add(listClass);
                    }
                    else
                    {
                        if (strElement[1].Trim() == "{")
                        {
                            JsonStructureClass jsonElement = new JsonStructureClass(strElement[0].Trim().Replace("\"", ""), pParent);

                            piIndex++; //déplace sur l'élément suivant
                            for (; piIndex < pTokens.Length - 1 && pTokens[piIndex].Trim() != "}"; piIndex++)
                                piIndex = ParseElement(pTokens, piIndex, jsonElement.Elements, jsonElement);

                            pList.Add(jsonElement);
                        }
                        else
                        {
                            String line = strElement[1].Trim();

                            // Joins the following tokens while they are neither a new key nor a
                            // closing bracket. For example "a, b" is rebuilt as "a, b", with the
                            // comma put back.
                            while (piIndex + 1 < pTokens.Length - 1 && !pTokens[piIndex + 1].Contains("\":") && pTokens[piIndex + 1].Trim() != "}" && pTokens[piIndex + 1].Trim() != "]")
                            {
                                piIndex++;
                                line += ',' + pTokens[piIndex];
                            }

                            String strType;
                            // The type comes from the joined line: quoted means TEXT, true/false
                            // means LOGICAL, anything else NUMERIC. The joined line is stored, with
                            // quotes removed.
                            if (line[0] == '"' && line[line.Length - 1] == '"') strType = "TEXT";
                            else
                            {
                                if (line.ToLower() == "true" || line.ToLower() == "false") strType = "LOGICAL";
                                else strType = "NUMERIC";
                            }

                            JsonValueClass classValue = new JsonValueClass(strElement[0].Trim().Replace("\"", ""), line.Replace("\"", ""), strType, pParent);

                            pList.Add(classValue);
                        }
                    }
                }

                return piIndex;
            }
            catch (IndexOutOfRangeException e)
            {
                throw new FormatException("The JSON line can't be read: " + pTokens[piIndex].Trim(), e);
            }
        }
    }
}
