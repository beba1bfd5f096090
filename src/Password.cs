/// <summary>
/// Holds two server URLs passed through QuaroLia.Server and hashes a string with SHA-256: its UTF-8
/// bytes are hashed and each byte is written as two lowercase hex digits, giving 64 characters.
/// </summary>
public class Password
{
    public static readonly string UrlVertretungsplan = QuaroLia.Server("https://schoolapp.example/assets/passwords/vertretungsplan.txt");
    public static readonly string UrlSchoolCalendar = QuaroLia.Server("https://schoolapp.example/assets/passwords/schoolcalendar.txt");

    public static string EncodeSha256(string str)
    {
        var crypt = new System.Security.Cryptography.SHA256Managed();
        var hash = new System.Text.StringBuilder();
        byte[] hashBytes = crypt.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str));
        foreach (var hashByte in hashBytes)
        {
            hash.Append(hashByte.ToString("x2"));
        }
        return hash.ToString();
    }
}
