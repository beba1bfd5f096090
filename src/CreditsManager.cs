/*
 * Shows the credits screen: on start it downloads a text from the website, turns its short custom
 * tags into TextMeshPro rich-text tags and displays it, then puts the app version into each
 * replacement text. The other public methods open external pages or Discord addresses through
 * Process.Start.
 */
using UnityEngine;
using System.Diagnostics;

using TMPro;

public class CreditsManager : MonoBehaviour
{
    public TextMeshProUGUI txt_credits;
    public TextMeshProUGUI[] txt_Credits_Replacements;

    async void Start()
    {
        // If the download fails, the method returns here, so the version placeholders below are
        // left unreplaced as well.
        var (request, result) = await WebManager.GetString(QuaroLia.websiteUrl + "assets/texts/privacypolicy.txt");
        if (!request.status.requestSuccess) return;
        // Each custom tag maps to TextMeshPro tags, for example "<sm>Name</sm>" becomes
        // "<smallcaps>Name</smallcaps>".
        txt_credits.text = result.Replace("<sm>", "<smallcaps>").Replace("</sm>", "</smallcaps>").Replace("<uc>", "<uppercase>").Replace("</uc>", "</uppercase>").Replace("<title>", "<b><smallcaps><size=50>").Replace("</title>", "</b></smallcaps></size>").Replace("<sub:>", "<b><cspace=-2><size=28>").Replace("</sub:>", "</b></cspace></size>");

        foreach(TextMeshProUGUI txt in txt_Credits_Replacements)
            txt.text = txt.text.Replace("{version}", "v" + Application.version);
    }

    public void OpenCreditsUnity() => Process.Start("https://unity.com/");
    public void OpenCreditsBlender() => Process.Start("https://www.blender.org/");
    public void OpenCreditsCanva() => Process.Start("https://www.canva.com");
    public void OpenCreditsDiscord() => Process.Start("https://discord.com/");
    public void OpenCreditsWebsite() => Process.Start(QuaroLia.websiteUrl);

    public void OpenLink(string url)
    {
        Process.Start(url);
    }

    public void ContactDeveloper(string name)
    {
        // The name must match a developer's username exactly, including case.
        QuaroLia.DiscordMinisterium.OpenDeveloper(QuaroLia.DiscordMinisterium.GetDeveloper(name));
    }

    public void ContactDiscordMinisterium()
    {
        QuaroLia.DiscordMinisterium.OpenDiscordMinisterium();
    }

    public void JoinQuaroLia()
    {
        QuaroLia.OpenInvitation();
    }
}
