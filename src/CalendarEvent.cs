/*
 * Builds EventData records from Google Calendar event fields through the static NewEvent. Start
 * and end come from a DateTime when one is given; otherwise a date string is converted with
 * CalendarManager.Calendar.ConvertToDateTime.
 */
using System.Collections.Generic;
using UnityEngine;
using Google.Apis.Calendar.v3.Data;
using System;

public class CalendarEvent : MonoBehaviour
{

    public static EventData NewEvent(
    string id,
    string summary,
    string description,
    string colorid,
    string startDate,
    DateTime? startDateTime,
    string endDate,
    DateTime? endDateTime,
    Event.CreatorData creator,
    DateTime? created,
    string link,
    string discordLink)
    {
        DateTime start;
        DateTime end;

        if (startDateTime == null)
            start = CalendarManager.Calendar.ConvertToDateTime(startDate);
        else
            start = (DateTime)startDateTime;

        if (endDateTime == null)
            end = CalendarManager.Calendar.ConvertToDateTime(endDate);
        else
            end = (DateTime)endDateTime;

        // A missing display name becomes the part of Email before its last @. This writes into the
        // creator object the caller passed in.
        if (creator.DisplayName == null)
            creator.DisplayName = creator.Email.Remove(creator.Email.LastIndexOf("@"));

        // hasTime depends on the start value alone. isDone is not set here and keeps its default
        // of false.
        return new EventData
        {
            id = id,
            summary = summary,
            description = description,
            colorid = colorid,
            start = start,
            end = end,
            creator = creator,
            created = created,
            hasTime = (startDateTime != null),
            link = link,
            discordLink = discordLink
        };
    }

    /// <summary>
    /// This instance field is separate from NewEvent, which is static and never fills it.
    /// </summary>
    public EventData eventData;


}

public class EventData
{
    public string id;
    public string summary;
    public string description;
    public string colorid;
    public DateTime start;
    public DateTime end;
    public Event.CreatorData creator;
    public DateTime? created;
    public bool hasTime;
    public bool isDone;
    public string link;
    public string discordLink;
}
