/*
 * Posts messages to a Discord webhook by building embed JSON by hand and sending it through
 * SendEmbed. SendErrorReport cleans the text of an ExceptionData and the account name, id, app
 * version and platform taken from AccountManager and Application, then sends them without handing
 * a task back to the caller. SendLogMessage fills an embed from its arguments and returns the
 * outcome. Both end in SendEmbed, which catches every exception in its body, logs it through
 * ExceptionHandler.ThrowLogError and reports it as exceptionOccured = true.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using UnityEngine;

public class DiscordWebhook
{

    /// <summary>
    /// Every text field of data must be non-null, because Trim is called on each one before
    /// anything is sent.
    /// </summary>
    public static async void SendErrorReport(ExceptionData data)
    {
        // Line breaks, the two-character text "/n" and double quotes become spaces, and
        // backslashes become forward slashes, because each value ends up between the quotes of a
        // hand-built JSON string.
        string infoMess = data.infoMessage.Trim().Replace("/n", " ").Replace("\n", " ").Replace("\r", " ").Replace("\"", " ").Replace("\\", "/");
        string infoTitle = data.infoTitle.Trim().Replace("/n", " ").Replace("\n", " ").Replace("\r", " ").Replace("\"", " ").Replace("\\", "/");
        string errorMess = data.exceptionMessage.Trim().Replace("/n", " ").Replace("\n", " ").Replace("\r", " ").Replace("\"", " ").Replace("\\", "/");
        string stackTrace = data.exceptionStackTrace.Trim().Replace("/n", " ").Replace("\n", " ").Replace("\r", " ").Replace("\"", " ").Replace("\\", "/");
        // Longer stack traces keep only their first 1019 characters: 1500 characters become 1019,
        // while exactly 1020 is left as it is.
        if (stackTrace.Length > 1020) stackTrace = stackTrace.Remove(1019);
        // The username is cleaned like the fields above; the outer Replace turns any remaining
        // double quotes, which can only come from the id, version or platform, into apostrophes.
        string userdata = ($"{AccountManager.settings.userdata.username.Trim().Replace("/n", " ").Replace("\n", " ").Replace("\r", " ").Replace("\"", " ").Replace("\\", "/")} #{AccountManager.settings.identity.id} |" +
            $"  v{Application.version}" +
            $"  {Application.platform}").Replace("\"", "'").Replace("\n", " ").Replace("\\", "/");

        // The footer takes the local date and time in the current culture's long formats and is
        // not cleaned.
        string mess = "{" +
            "\"username\": \"SchoolApp\"," +
            "\"embeds\": [{" +

            "\"title\": \"Automated Error Report\"," +
            "\"color\": 16711680," +
            "\"fields\": [" +
            $"{{\"name\": \"{infoTitle}\",\"value\": \"{infoMess}\",\"inline\": false}}," +
            $"{{\"name\": \"Exception\",\"value\": \"{errorMess}\",\"inline\": false}}," +
            $"{{\"name\": \"StackTrace\",\"value\": \"{stackTrace}\"}}," +
            $"{{\"name\": \"User\",\"value\": \"{userdata}\"}}]," +

            $"\"footer\":{{\"text\": \"{DateTime.Today.ToLongDateString()} - {DateTime.Now.ToLongTimeString()}\"}} " +
            "} ]}";

        // Because this method is async void, callers cannot await it or see a failure; SendEmbed
        // logs its own failures.
        await SendEmbed(escapedjson: mess);

    }

    /// <summary>
    /// Empty or null text arguments become the word "null". Color is written without quotes, so it
    /// must already be a JSON number. The other values go into the JSON as they are, so they must
    /// not contain double quotes or line breaks.
    /// </summary>
    public static async Task<ExceptionHandledData> SendLogMessage(string title, string username, string id, string platform, string color)
    {

        if (title == null || title.Length < 1) title = "null";
        if (username == null || username.Length < 1) username = "null";
        if (id == null || id.Length < 1) id = "null";
        if (platform == null || platform.Length < 1) platform = "null";

        string mess = "{" +
            "\"username\": \"SchoolApp\"," +
            "\"embeds\": [{" +

            $"\"title\": \"{title}\"," +
            $"\"color\": {color}," +
            "\"fields\": [" +
            $"{{\"name\": \"Username\",\"value\": \"{username}\",\"inline\": \"true\"}}," +
            $"{{\"name\": \"ID\",\"value\": \"{id}\",\"inline\": \"true\"}}," +
            $"{{\"name\": \"Betriebssystem\",\"value\": \"{platform}\",\"inline\": \"true\" }}]," +

            $"\"footer\":{{\"text\": \"{DateTime.Today.ToLongDateString()} - {DateTime.Now.ToLongTimeString()}\"}} " +
            "} ]}";

        return await SendEmbed(escapedjson: mess, necessary: true);
    }

    private static async Task<ExceptionHandledData> SendEmbed(string escapedjson, bool necessary = false)
    {

        // Awaiting a 1 ms delay makes the caller get an unfinished task back before the blocking
        // WebRequest calls run.
        await Task.Delay(1);

        try
        {
            // Throwing here sends the no-network case down the same catch path as a failed
            // request.
            if (!NetworkInterface.GetIsNetworkAvailable() || Application.internetReachability == NetworkReachability.NotReachable) throw new Exception();

            WebRequest wr = WebRequest.Create(QuaroLia.Server("https://discord.com/api/webhooks/WEBHOOK_ID/WEBHOOK_TOKEN"));
            wr.ContentType = "application/json";
            wr.Method = "POST";
            using (StreamWriter sw = new StreamWriter(wr.GetRequestStream()))
            {
                sw.Write(escapedjson);
            }
            // GetResponse throws a WebException for error status codes, so reaching the return
            // means the post was accepted; the response body is never read.
            wr.GetResponse().Dispose();
            return new ExceptionHandledData() { exceptionOccured = false };
        }

        catch (Exception e)
        {
            // The ExceptionData is created with nulls, and the initializer then fills in the title
            // and the caught exception's message and stack trace.
            ExceptionHandler.ThrowLogError(new ExceptionData(infoTitle: null, infoMessage: null, exception: null) { infoTitle = "Sending Webhook failed", exceptionMessage = e.Message, exceptionStackTrace = e.StackTrace });

            return new ExceptionHandledData() { exceptionOccured = true };
        }
    }
}
