/*
 * Holds plain data carriers for user-related server calls. ModifyUserRequestParameter turns an
 * enum name and a value into one URL-escaped "name=value" pair, exposed through parameter.
 * ErrorReport copies either an ExceptionData or a server-side RequestExceptionData into flat
 * public fields, together with the current user and time, and serializes them with JsonUtility.
 */
using System;
using UnityEngine;

public class RequestedUserData
{
    public string username;
    public int permission;
    public string signedup;
    public string lastonline;
    public string os;
}

public class ModifyUserRequestParameter
{
    public string name;
    public string value;
    public ModifyUserRequestParameter(WebManager.ModifyUserRequestParameterName _name, string _value = null)
    {
        name = _name.ToString();
        value = _value;
        // Null or empty values become "%uninstantiated%", so an empty value gives
        // "name=%25uninstantiated%25" (escaped) and never a bare "name=".
        if (value == null || value == "") value = "%uninstantiated%";
        // The value is escaped but the name is not; a value of "a b&c" becomes "a%20b%26c".
        parameter = name + "=" + Uri.EscapeDataString(value);
    }
    public string parameter { get; private set; }
}

public class ErrorReport
{
    public string infotitle = "No title provided";
    public string infomessage = "No message provided";
    public string exceptionmessage = "No exception provided";
    public string exceptionstacktrace = "No stacktrace provided";
    public string username = "unspecified";
    public string id = "unspecified";
    public string date = "unspecified";
    public ErrorReport(ExceptionData e, AccountManager.Settings user)
    {
        // These copies replace the defaults even when the source fields are null.
        infotitle = e.infoTitle;
        infomessage = e.infoMessage;
        exceptionmessage = e.exceptionMessage;
        exceptionstacktrace = e.exceptionStackTrace;
        // If settings or any part of the chain is null, the "unspecified" default is kept.
        username = user?.userdata?.username ?? username;
        id = user?.identity?.id ?? id;
        // Colons are replaced, so a culture string such as "12:30:05" becomes "12_30_05".
        date = DateTime.Now.ToString().Replace(':', '_');
    }
    public ErrorReport(HttpRequest.RequestExceptionData e, AccountManager.Settings user)
    {
        infotitle = "WebResponse Error";
        infomessage = e.errortitle;
        exceptionmessage = e.errormessage;
        exceptionstacktrace = $"{e.file}: {e.function} l.{e.line}";
        username = user?.userdata?.username ?? username;
        id = user?.identity?.id ?? id;
        date = DateTime.Now.ToString().Replace(':', '_');
    }

    public string ToJson() => JsonUtility.ToJson(this);
}
