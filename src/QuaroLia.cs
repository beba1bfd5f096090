/*
 * Keeps the team's link constants and opens them with Process.Start, which passes the address to
 * the system's default handler. The website and GitHub addresses go through Server once, when the
 * type is first used. DiscordMinisterium keeps a fixed list of developers, finds one by username
 * or id, and opens their Discord profile or the team channel.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class QuaroLia
{
    public static readonly string invitationLink = "https://discord.gg/exampleinvite";
    public static readonly string ServerLink = "discord://discord.com/channels/100000000000000000";
    /// <summary>
    /// Static readonly fields are computed once, so a later change to SCHOOLAPP_SERVER has no
    /// effect.
    /// </summary>
    public static readonly string websiteUrl = Server("https://team.example/");
    public static readonly string githubUrl = Server("https://github.com/example-team/");

    /// <summary>
    /// Where the setting SCHOOLAPP_SERVER is set (for example http://127.0.0.1:5080/), the address
    /// keeps its path and takes the setting's scheme, host and port; elsewhere it stays as it is.
    /// </summary>
    public static string Server(string url)
    {
        string setting = System.Environment.GetEnvironmentVariable("SCHOOLAPP_SERVER");
        if (string.IsNullOrEmpty(setting)) return url;
        // A setting that is not an absolute URI makes this constructor throw; during static field
        // setup that surfaces as a TypeInitializationException.
        System.Uri server = new System.Uri(setting);
        return new System.UriBuilder(url) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.ToString();
    }

    public static void OpenQuaroLia() => Process.Start(ServerLink);
    public static void OpenInvitation() => Process.Start(invitationLink);

    public class DiscordMinisterium
    {
        public static readonly string channelID = "discord://discord.com/channels/100000000000000000/100000000000000001/100000000000000002";
        public static readonly string userUrl = "discord://discord.com/users/";

        public static readonly Developer dev_ElviLix = new Developer
        {
            username = "DevAlpha",
            discriminator = "0001",
            id = "200000000000000001"
        };

        public static readonly Developer dev_DorvaVo = new Developer
        {
            username = "DevBeta",
            discriminator = "0002",
            id = "200000000000000002"
        };

        public static readonly Developer dev_Evmevan = new Developer
        {
            username = "DevGamma",
            discriminator = "0003",
            id = "200000000000000003"
        };

        public static readonly Developer dev_BockWurst = new Developer
        {
            username = "DevDelta",
            discriminator = "0004",
            id = "200000000000000004"
        };

        /// <summary>
        /// The lookups below scan this list in order, so with duplicate usernames or ids the first
        /// entry wins.
        /// </summary>
        public static List<Developer> developers = new List<Developer>()
        {
            dev_ElviLix,
            dev_DorvaVo,
            dev_Evmevan,
            dev_BockWurst
        };

        public class Developer
        {
            public string username;
            public string discriminator;
            public string id;
        }

        /// <summary>
        /// Comparison is exact and case-sensitive; null is returned when nobody matches.
        /// </summary>
        public static Developer GetDeveloper(string name)
        {
            foreach (Developer developer in developers)
                if (developer.username == name) return developer;
            return null;
        }

        public static Developer GetDeveloperById(string id)
        {
            foreach (Developer developer in developers)
                if (developer.id == id) return developer;
            return null;
        }

        public static void OpenDeveloper(Developer dev) => Process.Start(userUrl + dev.id);
        public static void OpenDiscordMinisterium() => Process.Start(channelID);
    }
}
