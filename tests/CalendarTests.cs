using System;
using System.Linq;
using NorlaLio;
using NorlaLio.GoogleClass;
using NorlaLio.GoogleClass.Calendar;
using Xunit;

namespace Tests
{
    /// <summary>The calendar client against the stand-in calendar API; the caller hands in its token and key.</summary>
    public class CalendarTests
    {
        private readonly GoogleCalendarClass calendar;

        public CalendarTests()
        {
            NorlaLio.Properties.Settings.Default["GoogleCalendarApiUrl"] = "http://127.0.0.1:" + Servers.CalendarPort + "/calendar/v3/";
            calendar = new GoogleCalendarClass();
            calendar.SetApiKey(Servers.CalendarKey);
            calendar.SetToken(Servers.CalendarToken);
        }

        /// <summary>
        /// Builds a local time in December 2026, the month the seeded events fall in; Day(14, 0) is
        /// 14 December at midnight.
        /// </summary>
        private static DateTime Day(int day, int hour)
        {
            return new DateTime(2026, 12, day, hour, 0, 0);
        }

        [Fact]
        public void OpensACalendarAndListsEventsInARange()
        {
            // An empty ID still opens a calendar, the one whose summary the server gives as Alice
            // Peeters; GetFirstField returns a JSON node that must be cast before its strValue can
            // be read.
            calendar.SetCalendarID("");
            Assert.Equal("Alice Peeters", ((NorlaLio.JsonClass.JsonValueClass)calendar.GetFirstField("summary")).strValue);

            // The range's times are sent with the local offset (tests/run.sh sets Europe/Brussels), as the seeded events are.
            List events = calendar.GetEventList(Day(14, 0), Day(17, 0));
            // Only the events inside 14 to 17 December come back, Standup then Review; each list
            // entry is a GoogleEventClass behind an untyped GetValue.
            Assert.Equal(new[] { "Standup", "Review" }, Enumerable.Range(0, events.Size()).Select(i => ((GoogleEventClass)events.GetValue(i)).GetSummary()));
            Assert.Equal("standup1214", ((GoogleEventClass)events.GetValue(0)).strGoogleID);
            Assert.Equal(new DateTime(2026, 12, 14, 9, 15, 0), ((GoogleEventClass)events.GetValue(0)).GetEnd());
            // An all-day event has a date and no time: it starts at midnight.
            Assert.Equal(Day(24, 0), calendar.GetEvent("holiday1224").GetStart());
            // Assert.Throws checks the exact type, so SetCalendarID must throw a plain Exception
            // for an ID the server does not know, not a subclass.
            Assert.Throws<Exception>(() => calendar.SetCalendarID("unknown@example.org"));
        }

        [Fact]
        public void ListsTheCalendars()
        {
            List calendars = calendar.GetCalendarList();
            Assert.Equal(new[] { "Alice Peeters", "Team" }, Enumerable.Range(0, calendars.Size())
                .Select(i => ((NorlaLio.JsonClass.JsonValueClass)((GoogleCalendarClass)calendars.GetValue(i)).GetFirstField("summary")).strValue));
        }

        [Fact]
        public void InsertsGetsAndDeletesAnEvent()
        {
            calendar.SetCalendarID("team@example.org");
            GoogleEventClass meeting = new GoogleEventClass();
            meeting.SetStart(Day(18, 10).AddMinutes(30));
            meeting.SetEnd(Day(18, 11));
            meeting.SetSummary("Réunion 2027");
            // InsertEvent's answer is wrapped in a new GoogleEventClass only to read the ID the
            // server gave the event.
            string id = new GoogleEventClass(calendar.InsertEvent(meeting)).strGoogleID;

            GoogleEventClass found = calendar.GetEvent(id);
            Assert.Equal("Réunion 2027", found.GetSummary());
            Assert.Equal(Day(18, 10).AddMinutes(30), found.GetStart());
            Assert.Equal(1, calendar.GetEventList(Day(18, 0), Day(19, 0)).Size());

            // DeleteEvent returns null when it works, so RequestError is what tells success from
            // failure; after the delete the same ID gives null with the flag set, and the day's
            // list is empty again.
            Assert.Null(calendar.DeleteEvent(id));
            Assert.False(calendar.RequestError);
            Assert.Null(calendar.GetEvent(id));
            Assert.True(calendar.RequestError);
            Assert.Equal(0, calendar.GetEventList(Day(18, 0), Day(19, 0)).Size());
        }

        [Fact]
        public void AWrongTokenIsARequestError()
        {
            // The server refuses the bad token with HTTP 401; the client returns null, sets
            // RequestError and keeps the status in Error.Message.
            calendar.SetToken("wrong");
            Assert.Null(calendar.GetEvent("standup1214"));
            Assert.True(calendar.RequestError);
            Assert.Contains("401", calendar.Error.Message);
        }
    }

    public class CalendarEventTests
    {
        [Fact]
        public void SetsFieldsAndCommitsThemAsJson()
        {
            // Each setter replaces the earlier value, so the second SetEnd and SetSummary win; the
            // expected Commit text pins the key order, the seconds in 09:05:03 and the +01:00
            // offset of a December date in Brussels.
            GoogleEventClass meeting = new GoogleEventClass();
            meeting.SetStart(new DateTime(2026, 12, 18, 9, 5, 3));
            meeting.SetEnd(new DateTime(2026, 12, 18, 10, 0, 0));
            meeting.SetEnd(new DateTime(2026, 12, 18, 11, 30, 0));
            meeting.SetSummary("Planning");
            meeting.SetDescription("Next year");
            meeting.SetLocation("Gent");
            meeting.SetSummary("Planning 2027");

            Assert.Equal(new DateTime(2026, 12, 18, 9, 5, 3), meeting.GetStart());
            Assert.Equal(new DateTime(2026, 12, 18, 11, 30, 0), meeting.GetEnd());
            Assert.Equal("Planning 2027", meeting.GetSummary());
            Assert.Equal("{\"end\": {\"dateTime\": \"2026-12-18T11:30:00+01:00\"}, \"start\": {\"dateTime\": \"2026-12-18T09:05:03+01:00\"}, "
                + "\"summary\": \"Planning 2027\", \"location\": \"Gent\", \"description\": \"Next year\"}", meeting.Commit().ToJson());
            Assert.Equal(new DateTime(1, 1, 1), new GoogleEventClass().GetStart());
        }

        [Fact]
        public void ConvertsDatesToAndFromTheApiFormat()
        {
            // The local offset on that date: winter and summer time in Brussels.
            Assert.Equal("2026-01-02T03:04:05+01:00", GoogleRequestClass.ConvertToGoogleUrlDateFormat(new DateTime(2026, 1, 2, 3, 4, 5)));
            Assert.Equal("2026-07-12T13:14:15+02:00", GoogleRequestClass.ConvertToGoogleUrlDateFormat(new DateTime(2026, 7, 12, 13, 14, 15)));
            // Reading back keeps the wall-clock part and drops the offset, so +01:00, Z and -05:00
            // all give 03:04:05.
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), GoogleRequestClass.ConvertGoogleDateFormatToDateTime("2026-01-02T03:04:05+01:00"));
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), GoogleRequestClass.ConvertGoogleDateFormatToDateTime("2026-01-02T03:04:05Z"));
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), GoogleRequestClass.ConvertGoogleDateFormatToDateTime("2026-01-02T03:04:05-05:00"));
            // Missing seconds, or missing minutes and seconds, are taken as zero.
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 0), GoogleRequestClass.ConvertGoogleDateFormatToDateTime("2026-01-02T03:04"));
            Assert.Equal(new DateTime(2026, 1, 2, 3, 0, 0), GoogleRequestClass.ConvertGoogleDateFormatToDateTime("2026-01-02T03"));
        }
    }
}
