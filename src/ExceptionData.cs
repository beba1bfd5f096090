/*
 * Carries error details for pop-ups and error reports: a title, a message, the exception text and
 * its stack trace, each with placeholder text by default. The constructors fill it from separate
 * parts, from an exception, or from an ErrorReport. ExceptionHandledData pairs these details with
 * an error flag and extra values.
 */
using UnityEngine;

using TMPro;

using System;

public class ExceptionData
{
    public string infoTitle = "No Title provided";
    public string infoMessage = "No Description provided";
    public string exceptionMessage = "No Message provided";
    public string exceptionStackTrace = "No Stacktrace provided";

    public ExceptionData(string infoTitle = null, string infoMessage = null, Exception exception = null)
    {
        if (infoTitle != null) this.infoTitle = infoTitle;
        if (infoMessage != null) this.infoMessage = infoMessage;
        if (exception != null)
        {
            exceptionMessage = exception.Message;
            exceptionStackTrace = exception.StackTrace;
        }
    }

    /// <summary>
    /// Unlike the first constructor, a non-null exception makes title and message be taken as
    /// given, so null replaces their placeholders; a null exception leaves all four placeholders.
    /// </summary>
    public ExceptionData(Exception e, string title = null, string message = null)
    {
        if (e != null)
        {
            exceptionMessage = e.Message;
            exceptionStackTrace = e.StackTrace;
            infoTitle = title;
            infoMessage = message;
        }
    }

    public ExceptionData(ErrorReport e)
    {
        if (e != null)
        {
            exceptionMessage = e.exceptionmessage;
            exceptionStackTrace = e.exceptionstacktrace;
            infoTitle = e.infotitle;
            infoMessage = e.infomessage;
        }
    }
}

public class ExceptionHandledData
{
    public bool exceptionOccured = false;
    public ExceptionData e = null;
    public object[] args = new object[] { };

    public ExceptionHandledData(bool exception = false, Exception e = null, params object[] args)
    {
        exceptionOccured = exception;
        // An Exception argument selects the constructor taking the exception first, so the title
        // and message become null whenever e is not null.
        this.e = new ExceptionData(e);
        this.args = args;
    }
}
