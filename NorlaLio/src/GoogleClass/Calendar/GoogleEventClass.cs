/*
 * Wraps a calendar event held as a JSON tree in the inherited Json document, with typed getters
 * and setters for start, end, summary, description and location. Reads go through GetFirstField
 * and the base class's date converters; writes edit Json in place and add a field when it is
 * missing. Commit then builds a separate document, only for an event with no Google ID, by copying
 * end, start and the three text fields out of Json.
 */
using System;

using NorlaLio.JsonClass;

namespace NorlaLio.GoogleClass.Calendar
{
    //============================================================================
    // GOOGLE EVENT CLASS
    //
    // Gestion des évenements de l'agenda Google. Permet d'effectuer les recherches
    // en tenant compte des récurences, d'ajouter / supprimer / modifier un ou des
    // évenements dans l'agenda Google.
    //============================================================================

    public class GoogleEventClass : GoogleJsonRequestClass
    {
        public string CalendarID;

        //---------------------------------------------------------------------
        // CONSTRUCTOR

        public GoogleEventClass() :
            base()
        {
            // Request appends the request text straight after this URL, so the path that follows
            // starts after "calendars/".
            strKind = "calendar#event";
            _strApiUrl = Properties.Settings.Default.GoogleCalendarApiUrl + "calendars/";
        }

        /// <summary>
        /// Json becomes pGoogleData itself, not a copy, so the setters change the caller's
        /// document. If several top-level "id" values exist the last one wins; with none,
        /// strGoogleID stays null and Commit treats the event as new.
        /// </summary>
        public GoogleEventClass(JsonDocumentClass pGoogleData) :
            base()
        {
            Json = pGoogleData;

            foreach (JsonElementClass element in pGoogleData.Elements)
            {
                if (element.strElementName == "id")
                    strGoogleID = ((JsonValueClass)element).strValue;
            }
        }

        //---------------------------------------------------------------------
        // GET DATE
        // 
        // Récupère la valeur de la date de début ou de fin 'SATRT' ou 'END'
        //---------------------------------------------------------------------

        private DateTime GetDate(String pstrDateType)
        {
            // Any other type name, or a missing start or end field, gives DateTime's default
            // value.
            if (pstrDateType == "start" || pstrDateType == "end")
            {
                JsonElementClass element = GetFirstField(pstrDateType);

                if (element != null)
                {
                    // The field must be a list node; the date text is read from one of its
                    // children.
                    JsonElementClass dateTimeElement = ((JsonListClass)element).GetFirstElement("dateTime");

                    // An all-day event has a "date" child instead of "dateTime".
                    if (dateTimeElement == null)
                        dateTimeElement = ((JsonListClass)element).GetFirstElement("date");
                    // The offset is dropped rather than applied: a time of "10:30:00+01:00" comes
                    // back as 10:30:00, as written.
                    return ConvertGoogleDateFormatToDateTime(((JsonValueClass)dateTimeElement).strValue);
                }
            }

            return new DateTime();
        }

        //---------------------------------------------------------------------
        // GET SUMMARY
        // 
        // Récupère la valeur de summary
        //---------------------------------------------------------------------

        public string GetSummary()
        {
            // Empty when the event has no summary; GetFirstField compares names with their quotes
            // stripped.
            string strValue = "";

            JsonElementClass summaryElement = GetFirstField("summary");
            if (summaryElement != null)
                strValue = ((JsonValueClass)summaryElement).strValue;

            return strValue;
        }

        //---------------------------------------------------------------------
        // GET END
        // 
        // Récupère la valeur du champs END
        //---------------------------------------------------------------------

        public DateTime GetEnd()
        {
            return GetDate("end");
        }
        //---------------------------------------------------------------------
        // GET START
        // 
        // Récupère la valeur du champs START
        //---------------------------------------------------------------------

        public DateTime GetStart()
        {
            return GetDate("start");
        }
        //---------------------------------------------------------------------
        // SET DATE
        //
        // Défini la valeur de la date de début ou de fin 'SATRT' ou 'END'
        //---------------------------------------------------------------------

        private void SetDate(String pstrDateType, DateTime pDate)
        {
            if (pstrDateType == "start" || pstrDateType == "end")
            {
                JsonElementClass element = GetFirstField(pstrDateType);
                JsonElementClass atomicElement = null;

                // Only dateTime is looked for here, so an all-day field holding just "date" falls
                // through to the add branch below.
                if (element != null)
                    atomicElement = ((JsonListClass)element).GetFirstElement("dateTime");

                // An existing dateTime is overwritten in place with text carrying the local offset
                // for that date.
                if (atomicElement != null)
                {
                    ((JsonValueClass)atomicElement).SetValue(ConvertToGoogleUrlDateFormat(pDate), "TEXT");
                    return;
                }

                // The new dateTime is added beside any "date" child; GetDate reads dateTime first,
                // so the new value is the one returned.
                if (element != null)
                    ((JsonStructureClass)element).AddElement(new JsonValueClass("dateTime", ConvertToGoogleUrlDateFormat(pDate), "TEXT", element));
                else
                {
                    // AddElement stores a copy of newElement, so later changes go through
                    // GetFirstField, not this object.
                    JsonStructureClass newElement = new JsonStructureClass(pstrDateType, Json);
                    newElement.AddElement(new JsonValueClass("dateTime", ConvertToGoogleUrlDateFormat(pDate), "TEXT", newElement));
                    Json.AddElement(newElement);
                }
            }
        }
        //---------------------------------------------------------------------
        // SET START
        //
        // Défini la valeur du champs START
        //---------------------------------------------------------------------

        public void SetStart(DateTime pDate)
        {
            SetDate("start", pDate);
        }
        //---------------------------------------------------------------------
        // SET END
        //
        // Défini la valeur du champs END
        //---------------------------------------------------------------------

        public void SetEnd(DateTime pDate)
        {
            SetDate("end", pDate);
        }
        //---------------------------------------------------------------------
        // SET SUMMARY
        //
        // Défini la valeur du champs SUMMARY
        //---------------------------------------------------------------------

        public void SetSummary(String pValue)
        {
            // SetField adds the field when missing and overwrites it only when it is a plain
            // value; a nested field with that name is left unchanged.
            SetField("summary", pValue, "TEXT");
        }
        //---------------------------------------------------------------------
        // SET DESCRIPTION
        //
        // Défini la valeur du champs DESCRIPTION
        //---------------------------------------------------------------------

        public void SetDescription(String pValue)
        {
            SetField("description", pValue, "TEXT");
        }
        //---------------------------------------------------------------------
        // SET LOCATION
        //
        // Défini la valeur du champs LOCATION
        //---------------------------------------------------------------------

        public void SetLocation(String pValue)
        {
            SetField("location", pValue, "TEXT");
        }
        //---------------------------------------------------------------------
        // COMMIT
        //
        // construit le json proprement dit
        //--------------------------------------------------------------------- 

        public JsonDocumentClass Commit()
        {
            JsonDocumentClass eventJson = null;

            // An event that has an ID gets no document, and null is returned.
            if (String.IsNullOrEmpty(strGoogleID))
            {
                eventJson = new JsonDocumentClass();

                // End is written before start. Each date is re-read through GetEnd or GetStart, so
                // an all-day "date" becomes a midnight dateTime, and an unset date becomes
                // DateTime's default value with the local offset.
                JsonStructureClass end = new JsonStructureClass("end", eventJson);
                // The parent given here is replaced, because AddElement copies the value under the
                // structure.
                end.AddElement(new JsonValueClass("dateTime", ConvertToGoogleUrlDateFormat(GetEnd()), "TEXT", eventJson));
                eventJson.AddElement(end);

                JsonStructureClass start = new JsonStructureClass("start", eventJson);
                start.AddElement(new JsonValueClass("dateTime", ConvertToGoogleUrlDateFormat(GetStart()), "TEXT", eventJson));
                eventJson.AddElement(start);

                // Each text field is copied only when present; no other field of Json is carried
                // over.
                JsonElementClass jsonElement = GetFirstField("summary");
                if (jsonElement != null) eventJson.AddElement(jsonElement);

                jsonElement = GetFirstField("location");
                if (jsonElement != null) eventJson.AddElement(jsonElement);

                jsonElement = GetFirstField("description");
                if (jsonElement != null) eventJson.AddElement(jsonElement);
            }

            return eventJson;
        }
    }
}
