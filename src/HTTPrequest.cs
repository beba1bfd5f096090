/*
 * Wraps one HTTP call made through the shared WebManager.client. Every request method shows the
 * loading screen, checks the connection through ExceptionHandler.InternetAvailability, and then
 * fills status, content, headers and duration on this same instance and returns it. On failure a
 * new HttpRequest(false) is returned instead, holding only a false status. GetResponseAsync and
 * PostRequest read the body as "<br>"-separated parts: the first part "true" means success,
 * "false" means the second part is JSON error data, and any other result is reported through
 * WebManager.PostErrorReport. Callers must await a request method before reading any property.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Use .GetResponseAsync() or .GetStringAsync()
/// </summary>
public class HttpRequest
{
    /// <summary>
    /// Controls whether the loading screen is shown; it is hidden in finally either way.
    /// </summary>
    private bool backgroundprocessVisible;
    /// <summary>
    /// Controls only the connection-failure popup; error reports are sent regardless.
    /// </summary>
    private bool showExceptionScreen;

    public class ResponseContent
    {
        string content;
        public ResponseContent(string _content = "") => content = _content;

        /// <summary>
        /// Empty parts are dropped, so "true&lt;br&gt;&lt;br&gt;5" gives ["true", "5"].
        /// </summary>
        public string[] ToStringArray() => content.Split(new string[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries);
        public override string ToString() => content;
    }

    public class RequestStatus
    {
        public bool requestSuccess { get; set; }
        public bool httpSuccess { get; set; }
        /// <summary>
        /// requestSuccess reflects the server's first body part (or the status code in
        /// GetStringAsync); httpSuccess reflects the HTTP status code.
        /// </summary>
        public RequestStatus(bool requestSuccessful = false, bool httpSuccesful = false)
        {
            requestSuccess = requestSuccessful;
            httpSuccess = httpSuccesful;
        }
    }
    public class RequestExceptionData {
        public string errortitle;
        public string errormessage;
        public string file;
        public string line;
        public string function;
    }
    public class RequestException{
        /// <summary>
        /// Blank or null content leaves data null; otherwise JsonUtility fills the
        /// RequestExceptionData fields whose names match the JSON keys.
        /// </summary>
        public RequestException(string content) => data = (content != null && content.Trim().Length > 0) ? JsonUtility.FromJson<RequestExceptionData>(content) : null;
        public RequestExceptionData data { get; private set; }
        public bool IsNull() => data == null;
    }




    /// <summary>
    /// Values like status or content only get initialized after calling a response request (.GetResponseAsync() or .GetStringAsync())
    /// </summary>
    public RequestStatus status { get; private set; }
    public ResponseContent content { get; private set; }
    public HttpResponseHeaders requestInformation { get; private set; }
    public RequestException requestException { get; private set; }
    public TimeSpan requestDuration { get; private set; }
    public string httpUrl { get; set; }

    public HttpRequest(string url = null, bool visible = true, bool showException = true)
    {
        this.httpUrl = url;
        this.backgroundprocessVisible = visible;
        this.showExceptionScreen = showException;
    }

    /// <summary>
    /// Only status is set, and both flags are false; content, headers and requestException stay
    /// null, so check status before using them.
    /// </summary>
    public HttpRequest(bool successful) => status = new RequestStatus(requestSuccessful: successful);

    async Task HandleResponse(HttpResponseMessage response)
    {
        content = new ResponseContent(await response.Content.ReadAsStringAsync());

        // A blank body is replaced with "empty" so that ToStringArray()[0] below has an element,
        // and so GetResponseAsync knows to retry.
        if (content.ToString().Trim().Length == 0) content = new ResponseContent("empty");

        // The match is exact: "true<br>abc" succeeds, "True" does not.
        status = new RequestStatus(requestSuccessful: content.ToStringArray()[0] == "true", httpSuccesful: response.IsSuccessStatusCode);

        if (content.ToStringArray()[0] != "true")
        {
            Debug.Log(content.ToString());
            if (content.ToStringArray()[0] == "false")
            {
                // The second part is parsed as JSON error data and forwarded to the error report.
                requestException = new RequestException(content: content.ToStringArray()[1]);
                await WebManager.PostErrorReport(data: requestException.data);
            }
            else
            {
                Debug.Log("exe");
                await WebManager.PostErrorReport(data: new ExceptionData(infoTitle: "WebRequest failed", infoMessage: "Server did not return true", exception: null)
                {
                    exceptionMessage = 
                    $"Content: {content}" +
                    $" /n Url: {httpUrl}" +
                    $" /n Username: {AccountManager.settings.userdata.username}" + 
                    $" /n ID: {AccountManager.settings.identity.id}"
                });
            }
        }

        // Headers are stored only after any error report has been awaited.
        requestInformation = response.Headers;
    }

    /// <summary>
    /// Contains content with .ToString()
    /// Always use .ToString() or do not do anything if false
    /// </summary>
    public async Task<HttpRequest> GetResponseAsync()
    {

        DateTime requestStart = DateTime.Now;
        if (backgroundprocessVisible) LoadingHandler.ShowScreen();
        // Passes one callback that repeats this call and one that hides the loading screen; if no
        // connection is found, a failure instance is returned.
        if (!ExceptionHandler.InternetAvailability(() => GetResponseAsync(), () => LoadingHandler.ShowScreen(false))) return new HttpRequest(false);

        try
        {
            // Up to four attempts are made while the body is "empty", and each is followed by a
            // 500 ms wait. For example, three blank bodies and then "true" make four requests with
            // about 2 s of waiting. A body that is literally "empty" also triggers retries.
            int tries = 0;
            do
            {
                HttpResponseMessage response = await WebManager.client.GetAsync(httpUrl);
                await HandleResponse(response);
                response = null;
                await Task.Delay(500);
                tries++;
            } while (content.ToString() == "empty" && tries < 4);

            // The duration includes the retry waits.
            requestDuration = DateTime.Now - requestStart;
            return this;
        }
        catch (Exception e)
        {
            // The popup text is chosen by language through LanguageManager.SetText; the error is
            // then reported and a fresh failure instance is returned instead of this one.
            if (showExceptionScreen) ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("WebRequest fehlgeschalgen", "WebRequest failed"), LanguageManager.SetText("Der Server konnte nicht erreicht werden. Überprüfe deine Internetverbindung und versuche es erneut.", "The server could not be reached. Check your connection to the internet and try again."), PopUpData.Type.red, ""));
            await WebManager.PostErrorReport(new ExceptionData(infoTitle: "WebReuest error", infoMessage: $"GetResponse()" + $"Url: {httpUrl}", exception: e));
            return new HttpRequest(false);
        }
        finally
        {
            LoadingHandler.ShowScreen(false);
        }
    }

    /// <summary>
    /// Contains content with .ToString()
    /// Always use .ToString() or do not do anything if false
    /// </summary>
    public async Task<HttpRequest> GetStringAsync()
    {
        DateTime requestStart = DateTime.Now;
        if (this.backgroundprocessVisible) LoadingHandler.ShowScreen();
        // Unlike GetResponseAsync, this path skips HandleResponse: there is no "true" check, no
        // retry, no error report for a bad body, and success simply mirrors the HTTP status code.
        if (!ExceptionHandler.InternetAvailability(() => GetStringAsync(), () => LoadingHandler.ShowScreen(false))) return new HttpRequest(false);
        try
        {
            HttpResponseMessage response = await WebManager.client.GetAsync(httpUrl);
            content = new ResponseContent(_content: await response.Content.ReadAsStringAsync());
            requestInformation = response.Headers;
            requestDuration = DateTime.Now - requestStart;
            status = new RequestStatus(requestSuccessful: response.IsSuccessStatusCode, httpSuccesful: response.IsSuccessStatusCode);
            return this;
        }
        catch (Exception e)
        {
            if (showExceptionScreen) ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("WebRequest fehlgeschalgen", "WebRequest failed"), LanguageManager.SetText("Der Server konnte nicht erreicht werden. Überprüfe deine Internetverbindung und versuche es erneut.", "The server could not be reached. Check your connection to the internet and try again."), PopUpData.Type.red, ""));
            await WebManager.PostErrorReport(new ExceptionData(infoTitle: "WebReuest error", infoMessage: $"GetString()" + $"Url: {httpUrl}", exception: e));
            return new HttpRequest(false);
        }
        finally
        {
            LoadingHandler.ShowScreen(false);
        }
    }



    /// <summary>
    /// postContent is sent as a UTF-8 JSON body. A null or malformed httpUrl makes the Uri
    /// constructor throw, which goes to the catch below.
    /// </summary>
    public async Task<HttpRequest> PostRequest(string postContent)
    {

        DateTime requestStart = DateTime.Now;
        if (backgroundprocessVisible) LoadingHandler.ShowScreen();
        if (!ExceptionHandler.InternetAvailability(() => PostRequest(postContent), () => LoadingHandler.ShowScreen(false))) return new HttpRequest(false);

        try
        {
            var request = new HttpRequestMessage
            {
                RequestUri = new Uri(httpUrl),
                Method = HttpMethod.Post,
                Content = new StringContent(content: postContent, encoding: Encoding.UTF8, mediaType: "application/json")
            };
            HttpResponseMessage response = await WebManager.client.SendAsync(request);
            await HandleResponse(response);

            if (!status.requestSuccess)
            {
                // A failed request is also sent to the webhook, on top of any report
                // HandleResponse made; the call is async void, so it is not awaited.
                DiscordWebhook.SendErrorReport(data: new ExceptionData(infoTitle: null, infoMessage: null, exception: null) { infoTitle = "WebRequest Error", infoMessage = content.ToString() });
            }

            requestDuration = DateTime.Now - requestStart;

            return this;
        }
        catch (Exception e)
        {
            if (showExceptionScreen) ExceptionHandler.ShowPopUp(new PopUpData(LanguageManager.SetText("WebRequest fehlgeschalgen", "WebRequest failed"), LanguageManager.SetText("Der Server konnte nicht erreicht werden. Überprüfe deine Internetverbindung und versuche es erneut.", "The server could not be reached. Check your connection to the internet and try again."), PopUpData.Type.red, ""));

            // Unlike the GET methods, this catch sends no error report.
            return new HttpRequest(false);
        }
        finally
        {
            LoadingHandler.ShowScreen(false);
        }
    }


}
