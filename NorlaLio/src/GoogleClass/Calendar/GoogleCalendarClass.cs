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

            Query.Add("timeMax=" + GoogleRequestClass.ConvertToGoogleUrlDateFormat(pdtEnd).Replace(":", "%3A").Replace("+", "%2B"));
            Query.Add("timeMin=" + GoogleRequestClass.ConvertToGoogleUrlDateFormat(pdtStart).Replace(":", "%3A").Replace("+", "%2B"));

            NorlaLio.JsonClass.JsonDocumentClass jsonDocument = JsonRequest(strGoogleID + "/events", Query, "", "");
            if (jsonDocument == null)
                return null;

            List<JsonElementClass> emails = jsonDocument.GetByElementName("items");
            if (emails == null)
                return null;
            List gcl = new List();
    
            foreach(JsonStructureClass elts in ((JsonListClass)emails[0]).Elements)
            {
                NorlaLio.JsonClass.JsonDocumentClass jDic = new JsonDocumentClass();
                jDic.Load(elts);
		        gcl.AddValue(new GoogleEventClass(jDic));
            }
            return gcl;
        }

        public List GetCalendarList()
        {
            NorlaLio.JsonClass.JsonDocumentClass jDic = JsonRequest(Properties.Settings.Default.GoogleCalendarApiUrl + "users/me/", "calendarList", null, "", "");
            if (jDic != null)
            {
                List actual = new List();
                foreach (JsonElementClass entryy in ((JsonArrayClass)jDic.Elements[3]).Elements)
                {
                    GoogleCalendarClass gle = new GoogleCalendarClass();
                    gle.InitFields((JsonListClass)entryy);
                    actual.AddValue(gle);
                }

                return actual;
            }
            return null;
        }

        public NorlaLio.JsonClass.JsonDocumentClass InsertEvent(GoogleEventClass pEvent)
        {
            JsonDocumentClass ret = null;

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
            return JsonRequest(Properties.Settings.Default.GoogleCalendarApiUrl + "calendars/", strGoogleID + "/events/" + pstrIdEvent, null, "X-HTTP-Method-Override: DELETE", "{}");
        }

        public GoogleEventClass GetEvent(string pstrEventID)
        {
            if (!String.IsNullOrEmpty(strGoogleID))
            {
                NorlaLio.JsonClass.JsonDocumentClass jDic = JsonRequest(strGoogleID + "/events/" + pstrEventID, null, null, null);
                if (jDic != null)
                {
                    GoogleEventClass actual = new GoogleEventClass(jDic);
                    return actual;
                }
            }
            return null;
        }
    }
}
