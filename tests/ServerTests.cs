using Xunit;

public class ServerTests
{
    [Fact]
    public void IdentityIsDrawnApprovedAndTheUserKept()
    {
        App.Start();
        AccountManager.settings = AccountManager.Settings.Default();
        Assert.False(App.Await(AccountManager.Settings.CreateIdentity()).exceptionOccured);
        string id = AccountManager.settings.identity.id;
        Assert.Matches("^[0-9]{8}$", id);
        Assert.Equal("true<br>false", App.Await(WebManager.ApproveId(id)).content.ToString());

        AccountManager.settings.userdata.username = "Ada";
        Assert.True(App.Await(WebManager.AddUserRequest()).status.requestSuccess);
        Assert.Equal("true<br>true", App.Await(WebManager.ApproveId(id)).content.ToString());
        var (response, user) = App.Await(WebManager.GetUserRequest());
        Assert.True(response.status.requestSuccess);
        Assert.Equal("Ada", user.username);
        Assert.Equal(AccountManager.settings.identity.signedUp, user.signedup);
    }

    [Fact]
    public void UnknownIdFailsWithTheServersErrorWhichIsReported()
    {
        App.Start();
        AccountManager.settings = AccountManager.Settings.Default();
        AccountManager.settings.identity = new AccountManager.Settings.Identity { id = "00000002" };
        HttpRequest request = App.Await(WebManager.ModifyUserRequest(false, false, new ModifyUserRequestParameter(WebManager.ModifyUserRequestParameterName.os, "x")));

        Assert.False(request.status.requestSuccess);
        Assert.True(request.status.httpSuccess);
        Assert.Equal("Unknown user", request.requestException.data.errortitle);
        Assert.Equal("modifyUser", request.requestException.data.function);
        Assert.Contains(App.Server.ErrorReports, r => r.Contains("Unknown user") && r.Contains("No user has the id 00000002"));
    }
}
