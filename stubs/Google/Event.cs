// Stand-in for the Google Calendar API's event data type (Google.Apis.Calendar.v3.Data.Event),
// which no package registry here serves: only the creator data that SchoolApp's scripts use.
namespace Google.Apis.Calendar.v3.Data
{
    public class Event
    {
        public class CreatorData
        {
            public string DisplayName { get; set; }
            public string Email { get; set; }
        }
    }
}
