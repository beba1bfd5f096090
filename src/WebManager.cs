/*
 * Static helpers that send requests to the app's website and error-report endpoint through
 * HttpRequest, reading the user's identity and data from AccountManager.settings. User requests
 * build GET query strings by concatenation on ModifyUser.php. News handling compares the server's
 * list with the stored opened list, shows a pop-up for each new item and saves the result. Most
 * helpers show the loading screen first and never hide it themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Windows;

public class WebManager : MonoBehaviour
{
    //HTTP

    #region User Modification

    public static HttpClient client = new HttpClient();

    /// <summary>
    /// Member names become the query keys, since enum values are concatenated into the URL by their
    /// names.
    /// </summary>
    public enum ModifyUserRequestParameterName
    {
        username,
        lastonline,
        permission,
        os
    }

    #region Token

    /// <summary>
    /// Hashes the account id joined with a constant suffix through Password.EncodeSha256. The same
    /// id always yields the same token.
    /// </summary>
    public static string GenerateToken()
    {
        return Password.EncodeSha256(AccountManager.settings.identity.id + "<TOKEN_SALT>");
    }

    #endregion

    #region Requests
    public static async Task<HttpRequest> AddUserRequest()
    {
        LoadingHandler.ShowScreen(true);
        AccountManager.Settings user = AccountManager.settings;
        // The username is escaped, so a name with "&" or "#" reaches the server whole.
        return await new HttpRequest(QuaroLia.websiteUrl + "Request/ModifyUser.php?method=addUser&id=" + user.identity.id + "&signedup=" + user.identity.signedUp + "&" + ModifyUserRequestParameterName.lastonline + "=" + FormatDatetime() + "&" + ModifyUserRequestParameterName.username + "=" + Uri.EscapeDataString(user.userdata.username) + "&" + ModifyUserRequestParameterName.permission + "=" + (int)user.userdata.permissionState + "&" + ModifyUserRequestParameterName.os + "=" + SettingsManager.GetOperatingSystem(), true, true).GetResponseAsync();
    }
    /// <summary>
    /// Each argument's parameter text is appended after an "&amp;" exactly as given, following the
    /// method and id.
    /// </summary>
    public static async Task<HttpRequest> ModifyUserRequest(bool visible, bool showException, params ModifyUserRequestParameter[] args)
    {
        LoadingHandler.ShowScreen(true);
        string requestedUrl = QuaroLia.websiteUrl + "Request/ModifyUser.php?method=modifyUser&id=" + AccountManager.settings.identity.id;
        foreach (ModifyUserRequestParameter arg in args)
        {
            requestedUrl += "&" + arg.parameter;
        }

        return await new HttpRequest(requestedUrl, visible, showException).GetResponseAsync();
    }

    public static async Task<(HttpRequest response, RequestedUserData json)> GetUserRequest()
    {
        LoadingHandler.ShowScreen(true);
        HttpRequest response = await new HttpRequest(QuaroLia.websiteUrl + "Request/ModifyUser.php?method=getUserByID&id=" + AccountManager.settings.identity.id, true, true).GetResponseAsync();
        // On failure, returns a failed request and a null json. Callers must check the status
        // before using the data.
        if (!response.status.requestSuccess) return (new(false), null);
        // The JSON object is taken from the second entry of the response's string array.
        RequestedUserData json = JsonUtility.FromJson<RequestedUserData>(response.content.ToStringArray()[1]);
        return (response, json);
    }
    #endregion
    #endregion

    #region ExceptionReport
    /// <summary>
    /// Both overloads post the same ErrorReport JSON built from the data and the current settings.
    /// They differ only in the kind of exception data.
    /// </summary>
    public static async Task<HttpRequest> PostErrorReport(ExceptionData data)
    {
        LoadingHandler.ShowScreen(true);
        return await new HttpRequest(QuaroLia.Server("https://errorreports.example/Request/ExceptionHandler.php"), false, false).PostRequest(new ErrorReport(data, AccountManager.settings).ToJson());
    }
    public static async Task<HttpRequest> PostErrorReport(HttpRequest.RequestExceptionData data)
    {
        LoadingHandler.ShowScreen(true);
        return await new HttpRequest(QuaroLia.Server("https://errorreports.example/Request/ExceptionHandler.php"), false, false).PostRequest(new ErrorReport(data, AccountManager.settings).ToJson());
    }
    #endregion

    public static async Task<(HttpRequest request, string returnedString)> GetString(string url)
    {
        // Without a connection, returns a failed request and an empty string. No retry or cancel
        // action is passed.
        if (!ExceptionHandler.InternetAvailability(null, null)) return (new HttpRequest(false), "");

        HttpRequest response = await new HttpRequest(url, true, true).GetStringAsync();
        // A failed request also yields an empty string, so callers cannot tell an empty page from
        // a failure by the text alone.
        return (response, response.status.requestSuccess ? response.content.ToString() : "");
    }

    public static async Task<HttpRequest> HandleNews()
    {
        LoadingHandler.ShowScreen(true);
        HttpRequest response = await new HttpRequest(QuaroLia.websiteUrl + "Request/GetNews.php", false, false).GetResponseAsync();

        if (!response.status.requestSuccess) return new HttpRequest(false);
        string[] files = response.content.ToStringArray();

        List<string> news = new List<string>();
        List<string> old = AccountManager.settings.userdata.openedNews.ToList();

        news = files.ToList();
        // The first entry of the returned array is dropped; only the remaining entries are news
        // names.
        news.RemoveAt(0);

        // Opened ids that the server no longer lists are pruned, so the saved list only keeps
        // current news.
        old = old.Where(x => news.Contains(x)).ToList();

        foreach (string file in news)
        {
            if (!old.Contains(file))
            {
                HttpRequest newsRequest = await new HttpRequest(QuaroLia.websiteUrl + "assets/news/" + file + ".txt", true, true).GetStringAsync();
                // A news text that could not be fetched stays unopened, so it is offered again.
                if (!newsRequest.status.requestSuccess) continue;
                // The name is marked opened only after its text arrived, then shown in a black
                // pop-up.
                old.Add(file);
                ExceptionHandler.ShowPopUp(new(LanguageManager.SetText("Hey, es gibt Neuigkeiten für dich!", "Hey, there are some news for you!"), newsRequest.content.ToString(), PopUpData.Type.black, ""));
            }
        }

        AccountManager.settings.userdata.openedNews = old.ToArray();
        // The updated opened list is saved even when no new news was shown.
        AccountManager.Settings.Save(AccountManager.Settings.Type.userdata, false);

        return response;
    }
    #region NICE
    public static async Task<HttpRequest> ApproveId(string id)
    {
        LoadingHandler.ShowScreen(true);
        return await new HttpRequest(QuaroLia.websiteUrl + "Request/GetUserData.php?method=approveID&id=" + id, true, true).GetResponseAsync();
    }
    #endregion
    #region Time
    public static string FormatDatetime()
    {
        DateTime dt = DateTime.Now;
        // Zero-padded and underscore-separated, year first. For example, 9:05:03 ends in
        // "09_05_03".
        return string.Format("{0:0000}_{1:00}_{2:00}_{3:00}_{4:00}_{5:00}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
    }
    #endregion
}
