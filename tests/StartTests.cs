using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstRunShowsWelcomeAndCreatedAccountShowsMainMenu()
    {
        App.Start();
        Assert.True(App.Find("welcomeScreen") != null);
        Assert.Null(App.Find("mainMenuScreen"));

        App.Do("type IF_Username Tom", "click bt_create");

        Assert.Null(App.Find("welcomeScreen"));
        Assert.True(App.Find("mainMenuScreen") != null);
        Assert.True(AccountManager.Settings.Exist());
        Assert.Equal("Tom", AccountManager.settings.userdata.username);
    }
}
