/*
 * Wraps one Google Calendar through the inherited JsonRequest overloads: it loads calendar data,
 * lists, reads, inserts and deletes events, and lists the user's calendars. strGoogleID, set by
 * the constructor or SetCalendarID, selects the calendar that every event call targets. Event JSON
 * is wrapped in GoogleEventClass, and calendar entries go into new instances filled by InitFields.
 */
using System;
using System.Collections.Generic;
using NorlaLio;
using NorlaLio.JsonClass;


namespace NorlaLio.GoogleClass.Calendar
{
    public class GoogleCalendarClass : GoogleJsonRequestClass
    {
        public GoogleCalendarClass()
        {
            strGoogleID = "primary";
            strKind = "calendar#calendar";
            _strApiUrl = Properties.Settings.Default.GoogleCalendarApiUrl + "calendars/";
        }

        public void SetCalendarID(string pstrCalendarID)
        {
            // A null or empty ID falls back to "primary". The calendar is then fetched and its
            // fields are loaded, and a null response throws.
            if (String.IsNullOrEmpty(pstrCalendarID))
                strGoogleID = "primary";
            else
                strGoogleID = pstrCalendarID;

            Json = JsonRequest(strGoogleID, null, "", "");
            if (Json == null)
                throw new Exception("Can't initialize the calendar " + pstrCalendarID);

            this.InitFields(Json);
        }

        public List GetEventList(DateTime pdtStart, DateTime pdtEnd)
        {
            List<string> Query = new List<string>();

            // Only ':' and '+' are percent-encoded, so a fragment like 10:00+01 is sent as
            // 10%3A00%2B01. An unencoded '+' would be read as a space in a query string.
            Query.Add("timeMax=" + GoogleRequestClass.ConvertToGoogleUrlDateFormat(pdtEnd).Replace(":", "%3A").Replace("+", "%2B"));
            Query.Add("timeMin=" + GoogleRequestClass.ConvertToGoogleUrlDateFormat(pdtStart).Replace(":", "%3A").Replace("+", "%2B"));

            NorlaLio.JsonClass.JsonDocumentClass jsonDocument = JsonRequest(strGoogleID + "/events", Query, "", "");
            if (jsonDocument == null)
                return null;

            // Returns null, not an empty list, when the request fails or the response has no items
            // element. Only the first items match is read, and each of its elements must be a
            // structure.
            List<JsonElementClass> items = jsonDocument.GetByElementName("items");
            if (items == null)
                return null;
            List events = new List();
    
            foreach(JsonStructureClass item in ((JsonListClass)items[0]).Elements)
            {
                NorlaLio.JsonClass.JsonDocumentClass jDic = new JsonDocumentClass();
                jDic.Load(item);
		        events.AddValue(new GoogleEventClass(jDic));
            }
            return events;
        }

        public List GetCalendarList()
        {
            NorlaLio.JsonClass.JsonDocumentClass jDic = JsonRequest(Properties.Settings.Default.GoogleCalendarApiUrl + "users/me/", "calendarList", null, "", "");
            if (jDic != null)
            {
                List calendars = new List();
                // The calendar array is taken by position, as the fourth top-level element of the
                // response, and each entry is cast to JsonListClass before InitFields.
                foreach (JsonElementClass entry in ((JsonArrayClass)jDic.Elements[3]).Elements)
                {
                    GoogleCalendarClass calendar = new GoogleCalendarClass();
                    calendar.InitFields((JsonListClass)entry);
                    calendars.AddValue(calendar);
                }

                return calendars;
            }
            return null;
        }

        public NorlaLio.JsonClass.JsonDocumentClass InsertEvent(GoogleEventClass pEvent)
        {
            JsonDocumentClass ret = null;

            // A null event yields null. Otherwise the event's Commit().ToJson() text is passed as
            // the last argument, whether or not the event already has an ID.
            if (pEvent != null)
            {
                if (String.IsNullOrEmpty(pEvent.strGoogleID))
                    ret = JsonRequest(Properties.Settings.Default.GoogleCalendarApiUrl + "calendars/", strGoogleID + "/events", null, "", pEvent.Commit().ToJson());
                else
                    ret = JsonRequest(Properties.Settings.Default.GoogleCalendarApiUrl + "calendars/", strGoogleID + "/events", null, "", pEvent.Commit().ToJson());
            }
            return ret;
        }

        public NorlaLio.JsonClass.JsonDocumentClass DeleteEvent(string pstrIdEvent)
        {
            // The delete is sent with the method-override header string and an empty JSON object
            // as the last argument.
            return JsonRequest(Properties.Settings.Default.GoogleCalendarApiUrl + "calendars/", strGoogleID + "/events/" + pstrIdEvent, null, "X-HTTP-Method-Override: DELETE", "{}");
        }

        public GoogleEventClass GetEvent(string pstrEventID)
        {
            // Returns null when no calendar ID is set or when the request fails.
            if (!String.IsNullOrEmpty(strGoogleID))
            {
                NorlaLio.JsonClass.JsonDocumentClass jDic = JsonRequest(strGoogleID + "/events/" + pstrEventID, null, null, null);
                if (jDic != null)
                {
                    return new GoogleEventClass(jDic);
                }
            }
            return null;
        }
    }
}
