/*
 * Compares a published version string with the running build and then, unless that check fails,
 * downloads an archive and extracts it into a new folder beside the current install. It moves the
 * settings folder across and recreates the desktop and startup shortcuts so they point at the new
 * executable. DownloadUpdates drives this path and reports the result through popups. The new
 * install receives a new.txt holding the old install's folder, which HandleNewVersion, run from
 * the new build, reads in order to delete that folder. Version parses and compares four-part
 * dotted numbers.
 */
using Google.Apis.Calendar.v3;
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

class UpdateManager
{
    public static async Task<(Version.Difference, Version.Elements, Version)> UpdateAvailable()
    {
        // The reply must be the bare version text. The Version constructor trims it, so a trailing
        // newline in the file does no harm.
        var response = await new HttpRequest(QuaroLia.Server("https://downloads.example/SchoolApp/Data/version.txt"), false, true).GetStringAsync();
        if (!response.status.requestSuccess) return (Version.Difference.none, Version.Elements.none, new Version(Application.version));

        Version latestVersion;
        // A reply that is no version counts as a failed request.
        try { latestVersion = new Version(response.content.ToString()); }
        catch (Exception) { return (Version.Difference.none, Version.Elements.none, new Version(Application.version)); }
        // This parse and the one in the early return above sit outside the try, so
        // Application.version itself must have four integer parts or this method throws.
        Version currentVersion = new Version(Application.version);

        var comparedVersion = currentVersion.Compare(latestVersion);
        return (comparedVersion.Item1, comparedVersion.Item2, latestVersion);

    }


    public static async Task DownloadUpdates()
    {
        // Requires a MainManager in the scene. Its update screen stays visible until the finally
        // block hides it, whatever the outcome.
        MainManager manager = UnityEngine.Object.FindObjectOfType<MainManager>();
        manager.autoUpdateScreen.SetActive(true);

        //check connection
        if (!ExceptionHandler.InternetAvailability())
        {
            // With no connection the screen is hidden and the method returns quietly, without
            // showing any popup.
            manager.autoUpdateScreen.SetActive(false);
            return;
        }
        try
        {
            var check = await UpdateAvailable();
            // A failed or unreadable version request gives none, which ends in the failure popup
            // instead of reinstalling the running version.
            if (check.Item1 == Version.Difference.none) throw new WebException("The published version could not be read");

            // Only none aborts: an equal or later published version still goes through the whole
            // install.
            string latestVersion = check.Item3.ToString();

            manager.txt_updateState.text = LanguageManager.SetText("Installiere Updates", "Installing Updates");

            // Next's upper bound is exclusive, giving a suffix from 1000 to 9999. This keeps the
            // temporary zip and extraction folder names apart from leftovers of earlier runs.
            int randomNumber = new System.Random().Next(1000, 10000);
            // Application.dataPath is the _Data folder inside the install, so this is the install
            // folder itself. It is later written into new.txt so that the new build can remove it.
            string currentApplicationPath = Path.GetDirectoryName(Application.dataPath);
            string sourcePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), $"SchoolAppBuild-{ latestVersion }-zip{ randomNumber}.zip");
            string copyPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), $"SchoolAppBuild-{latestVersion }-folder{ randomNumber }");
            string destinationOriginPath = Path.Combine(Directory.GetParent(Path.GetDirectoryName(Application.dataPath)).FullName, "SchoolApp-" + latestVersion);
            string destinationPath = destinationOriginPath;

            await DeleteFile(sourcePath);

            //download files from github
            using (var client = new WebClient())
            {
                // The download is awaited inside the using block, so the WebClient is disposed
                // only after the file is fully written.
                await client.DownloadFileTaskAsync(QuaroLia.githubUrl + "SchoolApp/archive/refs/heads/Data.zip", sourcePath);
            }

            //move files from .zip to application folder
            await DeleteDirectory(copyPath);
            // ExtractToDirectory throws if a file it writes already exists, which is why copyPath
            // was cleared first.
            System.IO.Compression.ZipFile.ExtractToDirectory(sourcePath, copyPath);
            await DeleteFile(sourcePath);

            // Appends (2), (3) and so on until a free name is found. Trace: the loop stops once
            // counter reaches 100, and the last candidate is "(99)", which is used even if it
            // exists. In that case Directory.Move throws, and the catch shows the failure popup.
            int counter = 2;
            while (Directory.Exists(destinationPath) && counter < 100)
            {
                destinationPath = $"{destinationOriginPath} ({counter})";
                counter++;
            }

            // The archive must contain a top-level SchoolApp-Data folder. Otherwise Move throws
            // and the update fails.
            Directory.Move(Path.Combine(copyPath, "SchoolApp-Data"), destinationPath);

            await DeleteDirectory(copyPath);

            manager.txt_updateState.text = LanguageManager.SetText("Kopiere Daten", "Copying files");

            // new.txt sits in the root of the new install. HandleNewVersion looks for it beside
            // its own _Data folder, which is this same root.
            string txtFile_New = Path.Combine(destinationPath, "new.txt");
            await DeleteFile(txtFile_New);
            File.Create(txtFile_New).Close();
            File.WriteAllText(txtFile_New, currentApplicationPath);

            // Any Settings folder shipped in the archive is removed first, because Directory.Move
            // fails when the target exists. The folder from AccountManager.FpSettings() is then
            // moved, not copied, so it leaves the old install.
            await DeleteDirectory(Path.Combine(destinationPath, "SchoolApp_Data", "Settings"));
            if (Directory.Exists(AccountManager.FpSettings())) Directory.Move(AccountManager.FpSettings(), Path.Combine(destinationPath, "SchoolApp_Data", "Settings"));

            // Any existing desktop SchoolApp.lnk is deleted and rebuilt through the Windows Script
            // Host COM shortcut API, pointing at the new executable, icon and working folder.
            string desktopShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "SchoolApp.lnk");
            await DeleteFile(desktopShortcutPath);
            IWshRuntimeLibrary.WshShell wshShellDesktop = new IWshRuntimeLibrary.WshShell();
            IWshRuntimeLibrary.IWshShortcut desktopShortcut = (IWshRuntimeLibrary.IWshShortcut)wshShellDesktop.CreateShortcut(desktopShortcutPath);

            desktopShortcut.TargetPath = Path.Combine(destinationPath, "SchoolApp.exe");
            desktopShortcut.Description = "Quick link to SchoolApp to safe you some clicks";
            desktopShortcut.IconLocation = Path.Combine(destinationPath, "SchoolApp_Data", "ApplicationLogo.ico");
            desktopShortcut.WorkingDirectory = destinationPath;
            desktopShortcut.Save();

            // The startup shortcut is always deleted and is recreated only when autoStart is set,
            // so with that option off the shortcut is gone after the update.
            string autostartShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "SchoolApp.lnk");
            await DeleteFile(autostartShortcutPath);
            if (AccountManager.settings.userdata.autoStart)
            {
                IWshRuntimeLibrary.WshShell wshShellAutoStart = new IWshRuntimeLibrary.WshShell();
                IWshRuntimeLibrary.IWshShortcut shortcutAutostart = (IWshRuntimeLibrary.IWshShortcut)wshShellAutoStart.CreateShortcut(autostartShortcutPath);

                shortcutAutostart.TargetPath = Path.Combine(destinationPath, "SchoolApp.exe");
                shortcutAutostart.Description = "Automatically launches SchoolApp when you start your computer to save you some clicks";
                shortcutAutostart.IconLocation = Path.Combine(destinationPath, "SchoolApp_Data", "ApplicationLogo.ico");
                shortcutAutostart.WorkingDirectory = destinationPath;
                shortcutAutostart.Save();
            }

            // The first button quits this build. The second calls StartNewVersion, which launches
            // the new executable and then quits.
            ExceptionHandler.ShowPopUp(new PopUpData(
                LanguageManager.SetText("Update erfolgreich installiert", "Updated successfully"),
                LanguageManager.SetText($"Die neue Version von SchoolApp v{latestVersion} ist auf deinem Computer unter <i>{destinationPath}</i> gespeichert." +
                $"/nAlle deine Einstellungen und Daten wurden übertragen und du kannst unsere neuesten Funktionen sofort nutzen.", $"The new version of the SchoolApp v{latestVersion} is stored on your computer at <i>{destinationPath}</i>." +
                $"/nAll your settings and data has been transfered and your ready to start using our latest features."),
                PopUpData.Type.green,
                LanguageManager.SetText("Verlassen", "Quit"), () => Application.Quit(), true,
                LanguageManager.SetText("Starten", "Start"), async () => await UpdateManager.StartNewVersion(destinationPath)));
        }
        catch (Exception e) 
        {
            // Any exception from the version check through to shortcut creation lands here. It is
            // logged, then shown in a popup whose retry button calls manager.CheckForUpdates.
            ExceptionHandler.ThrowLogError(new ExceptionData { exceptionMessage = e.Message, exceptionStackTrace = e.StackTrace });

            ExceptionHandler.ShowPopUp(new PopUpData(
                LanguageManager.SetText("Update fehlgeschlagen", "Updating failed"),
                LanguageManager.SetText("Beim Updaten ist etwas schiefgelaufen. Überprüfe deine Internetverbindung und versuche es erneut./n" +
                $"/nInformiere dich auf unserer Website, woran das Problem liegen könnte und informiere gegebenenfalls die Developer über den Fehler./n" +
                 $"Wenn das Updaten nicht funktioniert, deinstalliere SchoolApp und installiere sie von unsere Website neu./n" +
                $"/nWir entschuldigen uns für die Umstände und arbeiten an einer Lösung!",
                "Something went wrong while updating. Check your connetion to the internet and try again./n" +
                $"/nVisit our Website for more information on what might have caused this error and contact developers to report the issue./n" +
                $"If updating won't work for you, deinstall Schoolapp and download it again from our Website./n" +
                $"/nWe are sincerly apoligizing for the inconvenience and trying to fixthe problem!"),

                PopUpData.Type.red,
                LanguageManager.SetText("Erneut versuchen", "Try again"), () => manager.CheckForUpdates(), true,
                LanguageManager.SetText("Beenden", "Quit"), () => manager.Quit()));

            // The stack trace is also written to test.txt on the desktop, replacing any earlier
            // copy.
            File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "test.txt"), e.StackTrace);
        }
        finally
        {
            // Runs on success, failure and exceptions alike, so the update screen is always hidden
            // after the try/catch.
            manager.autoUpdateScreen.SetActive(false);
        }
        
    }


    /// <summary>
    /// Returns true when new.txt exists beside this build's _Data folder, meaning this build was
    /// installed by DownloadUpdates. In that case the old install named in new.txt is deleted
    /// first, then new.txt itself.
    /// </summary>
    public static async Task<bool> HandleNewVersion()
    {
        string filePathNewTxt = Path.Combine(Directory.GetParent(Application.dataPath).FullName, "new.txt");
        if (File.Exists(filePathNewTxt))
        {
            string path = File.ReadAllText(filePathNewTxt);
            // DeleteFilesInDirectory reports its own errors and does not rethrow, so true is
            // returned even if the old folder was only partly removed.
            await DeleteFilesInDirectory(path);
            await DeleteFile(filePathNewTxt);
            Debug.Log("esxe");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing when the file is missing, so callers can use it to clear a path before writing
    /// to it.
    /// </summary>
    async static Task DeleteFile(string path)
    {
        if (File.Exists(path))
        {
            Debug.Log("delfiels");
            File.Delete(path);
            await Task.Delay(1);
        }
    }

    /// <summary>
    /// DeleteFilesInDirectory normally removes the folder itself. The second Exists check guards
    /// the recursive Directory.Delete, which only runs if something was left behind.
    /// </summary>
    async static Task DeleteDirectory(string path)
    {
        if (Directory.Exists(path))
        {
            await DeleteFilesInDirectory(path);
            if (Directory.Exists(path)) Directory.Delete(path, true);
        }
    }

    /// <summary>
    /// Deletes the top-level files, then each subfolder, then the folder itself with a
    /// non-recursive Delete. The subfolder calls are not awaited, but each one does all its
    /// deleting synchronously before its first await. As a result, subfolders are gone, or have
    /// already reported a failure, before this folder's Delete runs.
    /// </summary>
    async static Task DeleteFilesInDirectory(string folderPath)
    {
        try
        {
            foreach (string file in Directory.GetFiles(folderPath))
                File.Delete(file);

            foreach (string dir in Directory.GetDirectories(folderPath))
                DeleteFilesInDirectory(dir);

            Directory.Delete(folderPath);
        }
        catch (Exception e)
        {
            // The error is shown and also saved to Documents as popupN.txt, with N from 1 to 9999.
            // It is not rethrown, so callers carry on.
            ExceptionHandler.ShowPopUp(new PopUpData("Error", "test", PopUpData.Type.red, ""), new ExceptionData(e));
            File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), $"popup{ new System.Random().Next(1, 10000)}.txt"), e.Message + e.StackTrace);
        }

        await Task.Delay(1);
    }

    /// <summary>
    /// Starts the new executable with its own folder as the working directory, then quits this
    /// build. If the start throws, the exception is only logged and this build keeps running.
    /// </summary>
    public async static Task StartNewVersion(string path)
    {
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Path.Combine(path, "SchoolApp.exe")) { WorkingDirectory = path });
            await Task.Delay(1);
            Application.Quit();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        
    }

    /// <summary>
    /// A four-part dotted version. The constructor throws on fewer than four parts or on a
    /// non-integer part, and it ignores any parts after the fourth; for example, "1.2.3" throws.
    /// </summary>
    public struct Version 
    {
        int major;
        int minor;
        int build;
        int revision;
        /// <summary>
        /// Compare never produces Difference.none; that value only marks a failed check in
        /// UpdateAvailable. Compare returns Elements.none only for equal versions.
        /// </summary>
        public enum Difference { none, equal, older, later }
        public enum Elements { major, minor, build, revision, none }

        public Version(string version)
        {
            var versionArray = version.Trim().Split('.');
            major = int.Parse(versionArray[0]);
            minor = int.Parse(versionArray[1]);
            build = int.Parse(versionArray[2]);
            revision = int.Parse(versionArray[3]);
        }

        public override string ToString()
        {
            return $"{major}.{minor}.{build}.{revision}";
        }

        public (Difference, Elements) Compare(Version latest)
        {
            if (major < latest.major) return (Difference.older, Elements.major);
            else if (major > latest.major) return (Difference.later, Elements.major);
            else if (minor < latest.minor) return (Difference.older, Elements.minor);
            else if (minor > latest.minor) return (Difference.later, Elements.minor);
            else if (build < latest.build) return (Difference.older, Elements.build);
            else if (build > latest.build) return (Difference.later, Elements.build);
            else if (revision < latest.revision) return (Difference.older, Elements.revision);
            else if (revision > latest.revision) return (Difference.later, Elements.revision);
            else return (Difference.equal, Elements.none);
        }

    }
}
