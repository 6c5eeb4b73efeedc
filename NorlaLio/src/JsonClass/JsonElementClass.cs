/*
 * Base nodes of an in-memory JSON tree: each node has a trimmed name, a type tag and a parent
 * link, and list nodes hold ordered children. Lookups match names either exactly (GetFirstElement)
 * or with both sides trimmed (GetByElementName). AddElement stores deep copies and re-parents each
 * copied node to the list that receives it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorlaLio.JsonClass
{
    public class JsonElementClass
    {
        public string strElementName;
        /// <summary>
        /// Type tag such as "ROOT", "ARRAY" or "VALUE"; other code branches on these strings.
        /// </summary>
        public string strTypeOfElement;

        public JsonElementClass Parent;

        //---------------------------------------------------------------------
        // CONSTRUCTOR

        public JsonElementClass(string pstrElementName, string pstrType, JsonElementClass pParent)
        {
            Parent = pParent;
            // After trimming, a name given with surrounding spaces matches its trimmed form; a
            // null name throws here.
            strElementName = pstrElementName.Trim();
            strTypeOfElement = pstrType;
        }

        //---------------------------------------------------------------------

        public virtual string ToJson()
        {
            // Base nodes write nothing; subclasses override this.
            return "";
        }
    }

    //============================================================================
    // LIST CLASS

    public class JsonListClass : JsonElementClass
    {
        public List<JsonElementClass> Elements; // Liste des éléments de la liste

        //---------------------------------------------------------------------
        // CONSTRUCTOR

        public JsonListClass(string pstrElementName, string pstrType, JsonElementClass pParent) :
            base(pstrElementName, pstrType, pParent)
        {
            Elements = new List<JsonElementClass>();
        }

        //---------------------------------------------------------------------

        public List<JsonElementClass> GetByElementName(string pstrElementName)
        {
            List<JsonElementClass> matches = new List<JsonElementClass>();

            foreach (JsonElementClass element in Elements)
            {
                // Both sides are trimmed, unlike GetFirstElement, which needs an exact match.
                if (element.strElementName.Trim() == pstrElementName.Trim())
                    matches.Add(element);
            }

            return matches;
        }
        /// <summary>
        /// Returns the first child whose name is exactly this string, or null; quotes are not
        /// stripped.
        /// </summary>
        public JsonElementClass GetFirstElement(string pstrElementName)
        {
            JsonElementClass firstElement = null;
            int iElements = 0;
            bool bExist = false;

            while (iElements < Elements.Count() && bExist == false)
            {
                if (pstrElementName == Elements[iElements].strElementName)
                {
                    firstElement = Elements[iElements];
                    bExist = true;
                }

                iElements++;
            }

            return firstElement;
        }

        //---------------------------------------------------------------------
        // AJOUTE UN ELEMENT

        public void AddElement(JsonElementClass pElement) // Rajouter dans la liste le nouvel élément pElement
        {
            // Copies rather than links: a value gets a new node with this list as its parent, and
            // arrays and structures are rebuilt child by child through this same method, so the
            // copy shares no nodes with pElement. An element of none of these types, such as a
            // JsonDocumentClass, is not added.
            if (pElement is JsonValueClass)
                Elements.Add(new JsonValueClass(pElement.strElementName, ((JsonValueClass)pElement).strValue, ((JsonValueClass)pElement).strTypeOfValue, this));

            if (pElement is JsonArrayClass)
            {
                JsonArrayClass listClass = new JsonArrayClass(pElement.strElementName, this);
                foreach (JsonElementClass element in ((JsonArrayClass)pElement).Elements) // copie les éléments de la liste proprement dit
                {
                    listClass.AddElement(element);
                }

                Elements.Add(listClass);
            }

            if (pElement is JsonStructureClass)
            {
                JsonStructureClass jsonElement = new JsonStructureClass(pElement.strElementName, this);
                foreach (JsonElementClass element in ((JsonStructureClass)pElement).Elements) // copie les éléments de la liste proprement dit
                {
                    jsonElement.AddElement(element);
                }

                Elements.Add(jsonElement);
            }
        }

    }

}
