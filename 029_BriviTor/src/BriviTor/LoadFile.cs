using System;
using System.Dynamic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Newtonsoft.Json;

namespace BriviTor
{
    public class LoadFile
    {
        /// <summary>
        /// Name of the boolean settings property that DoUpgrade reads and clears; if the settings
        /// class lacks it, the lookup throws SettingsPropertyNotFoundException.
        /// </summary>
        const string UpgradeFlag = "UpgradeRequired";

        /// <summary>
        /// Returns true on a completed download, with msg left as ""; on any exception it returns
        /// false and puts the exception message in msg instead of throwing.
        /// </summary>
        public static Boolean GetFile(string URI, string DestinationPath, string login, string password, out string msg)
        {
            Boolean result = false;
            msg = "";
            using (WebClient myWebClient = new WebClient())
            {
                if (URI.StartsWith("file:///"))
                {
                    // Применяем учверения для локальногоего компьютера

                    myWebClient.Credentials = CredentialCache.DefaultCredentials;
                }
                else
                {
                    myWebClient.Credentials = new NetworkCredential(login, password);
                }
                try
                {

                    myWebClient.DownloadFile(URI, DestinationPath);
                    result = true;
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the whole response decoded as UTF-8, or "" on any failure, so an empty resource
        /// and a failed request look the same to callers.
        /// </summary>
        public static string GetString(string URI, string login, string password)
        {
            using (WebClient myWebClient = new WebClient())
            {
                if (URI.StartsWith("file:///", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Применяем учетные данные для локального компьютера
                    myWebClient.Credentials = CredentialCache.DefaultCredentials;
                }
                else
                {
                    // Получение логина и пароля для удаленного ресурса
                    myWebClient.Credentials = new NetworkCredential(login, password);
                }
                try
                {
                    byte[] myDataBuffer = myWebClient.DownloadData(URI);
                    return Encoding.UTF8.GetString(myDataBuffer);
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public static string[] GetDump(string URI, string login, string password)
        {
            // CR characters are removed before splitting on LF, so "a\r\nb\n" gives ["a", "b",
            // ""], and a failed download gives the one-element array [""].
            return GetString(URI, login, password).Replace("\r", "").Split('\n');
        }

        public static string[] GetTournaments(string URI, string login, string password)
        {
            using (WebClient myWebClient = new WebClient())
            {
                if (URI.StartsWith("file:///"))
                {
                    // Применяем учверения для локальногоего компьютера
                    myWebClient.Credentials = CredentialCache.DefaultCredentials;
                }
                else
                {
                    // Получение логина и пароля для удаленного ресурса
                    myWebClient.Credentials = new NetworkCredential(login, password);
                }
                try
                {
                    // The inline options are: ignore case, capture only named groups, and ignore
                    // pattern whitespace. The quote character is captured as q, and \k<q> requires
                    // the same quote to close the href value.
                    string pat = @"(?inx)
                       <a \s [^>]* href \s* = 
                          \s* (?<q> ['""] ) 
                             (?<url> [^""]+ ) 
                          \k<q> 
                       [^>]* >";

                    byte[] myDataBuffer = myWebClient.DownloadData(URI);
                    string s = Encoding.UTF8.GetString(myDataBuffer);
                    MatchCollection mc1 = Regex.Matches(s, pat);
                    // Sized for every match, then shrunk by Array.Resize to the number of names
                    // actually kept.
                    string[] result = new string[mc1.Count];
                    int tId = 0;
                    foreach (Match m1 in mc1)
                    {
                        // The trailing slash is trimmed so a directory link such as "123/" is
                        // tested as "123".
                        string url = m1.Groups["url"].ToString().TrimEnd('/');
                        try
                        {
                            // Conversion is used only as a test; names that aren't numbers throw
                            // FormatException, values outside int range throw OverflowException,
                            // and both are skipped, so "123/" is kept as "123" while "../" is
                            // dropped.
                            Convert.ToInt32(url);
                            result[tId++] = url;
                        }
                        catch
                        {
                        }
                    }
                    Array.Resize(ref result, tId);
                    return result;
                }
                catch
                {
                    // Any download or regex failure yields an empty array rather than an
                    // exception.
                    return new string[0];
                }
            }
        }
        /// <summary>
        /// Loads "&lt;base&gt;/&lt;tournament&gt;/players-&lt;tournament&gt;.xml"; for tournament
        /// "42" that is "base/42/players-42.xml". On failure the error is shown in a message box
        /// and an empty XmlDocument, with no root element, is returned.
        /// </summary>
        public static XmlDocument GetXml(string URI, string login, string password, string tournament)
        {
            XmlDocument result = new XmlDocument();
            using (WebClient myWebClient = new WebClient())
            {
                if (URI.StartsWith("file:///"))
                {
                    // Применяем учверения для локальногоего компьютера

                    myWebClient.Credentials = CredentialCache.DefaultCredentials;
                }
                else
                {
                    myWebClient.Credentials = new NetworkCredential(login, password);
                }
                try
                {
                    // Only the local copy of URI is changed; TrimEnd avoids a doubled slash when
                    // the base already ends with "/".
                    URI = URI.TrimEnd('/') + "/" + tournament + "/players-" + tournament + ".xml";
                    byte[] myDataBuffer = myWebClient.DownloadData(URI);
                    string s = Encoding.UTF8.GetString(myDataBuffer);
                    result.LoadXml(s);

                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
            return result;
        }

        // Загружает список игр с сервера из папки json
        public static string[] GetGames(string URI, string login, string password, string tournament, int lang)
        {
            using (WebClient myWebClient = new WebClient())
            {
                if (URI.StartsWith("file:///"))
                {
                    // Применяем учверения для локальногоего компьютера

                    myWebClient.Credentials = CredentialCache.DefaultCredentials;
                }
                else
                {
                    myWebClient.Credentials = new NetworkCredential(login, password);
                }
                try
                {
                    // Language 1 selects the "json_en" folder and any other value selects "json",
                    // so tournament "42" with lang 1 lists "base/42/json_en/".
                    URI = URI.TrimEnd('/') + "/" + tournament + "/json" + (lang == 1 ? "_en/" : "/");
                    string pat = @"(?inx)
                       <a \s [^>]* href \s* = 
                          \s* (?<q> ['""] ) 
                             (?<url> [^""]+ ) 
                          \k<q> 
                       [^>]* >";

                    byte[] myDataBuffer = myWebClient.DownloadData(URI);
                    string s = Encoding.UTF8.GetString(myDataBuffer);
                    MatchCollection mc1 = Regex.Matches(s, pat);
                    string[] result = new string[mc1.Count];
                    int tId = 0;
                    foreach (Match m1 in mc1)
                    {
                        string url = m1.Groups["url"].ToString().TrimEnd('/');
                        // Only hrefs ending in ".json" (any case) are kept, and they are returned
                        // without directory or extension, so "x/game1.json" becomes "game1".
                        if (url.EndsWith(".json", StringComparison.CurrentCultureIgnoreCase))
                        {
                            result[tId++] = Path.GetFileNameWithoutExtension(url);
                        }
                    }
                    Array.Resize(ref result, tId);
                    return result;
                }
                catch
                {
                    return new string[0];
                }
            }
        }

        // Сохраняет в настройках путь к архиву протоколов и логин/пароль для доступа к архиву
        public static void Encode(string path, string login, string password, string photofolder)
        {
            // Fields are joined by "\n", and a password is stored only when a login is present, so
            // a password given with an empty login is dropped; a newline inside the path would
            // shift the fields Decode reads back.
            string tmp = path;
            if (!string.IsNullOrEmpty(login))
            {
                tmp += "\n" + login;
                if (!string.IsNullOrEmpty(password))
                {
                    tmp += "\n" + password;
                }
            }
            // UTF-16 bytes here must match the Encoding.Unicode decoding in Decode.
            byte[] pathBytes = Encoding.Unicode.GetBytes(tmp);
            try
            {
                // The same key string is used by all four storage methods; changing it in one
                // makes values already saved by the other unreadable, and the readers then fall
                // back to empty fields.
                Simple3Des tdes = new Simple3Des("ENCRYPTION_KEY_PLACEHOLDER");
                // Base64 is used because the settings value is a string; Save persists it and
                // Reload rereads it. Any exception here is swallowed, so callers get no failure
                // signal.
                Properties.Settings.Default.PathToLog = Convert.ToBase64String(tdes.EncryptData(pathBytes));
                Properties.Settings.Default.PhotoFolder = photofolder;
                Properties.Settings.Default.Save();
                Properties.Settings.Default.Reload();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same layout and key as Encode, but written to PathToStat and without a photo folder.
        /// </summary>
        public static void SaveStatPath(string path, string login, string password)
        {
            string tmp = path;
            if (!string.IsNullOrEmpty(login))
            {
                tmp += "\n" + login;
                if (!string.IsNullOrEmpty(password))
                {
                    tmp += "\n" + password;
                }
            }
            byte[] pathBytes = Encoding.Unicode.GetBytes(tmp);
            try
            {
                Simple3Des tdes = new Simple3Des("ENCRYPTION_KEY_PLACEHOLDER");
                Properties.Settings.Default.PathToStat = Convert.ToBase64String(tdes.EncryptData(pathBytes));
                Properties.Settings.Default.Save();
                Properties.Settings.Default.Reload();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns [path, login, password, photo folder]. The photo folder defaults to "players"
        /// and is filled in even when PathToLog is empty.
        /// </summary>
        public static string[] Decode()
        {
            string[] result = { "", "", "", string.IsNullOrEmpty(Properties.Settings.Default.PhotoFolder) ? "players" : Properties.Settings.Default.PhotoFolder };

            if (string.IsNullOrEmpty(Properties.Settings.Default.PathToLog))
            {
                return result;
            }
            // This conversion runs outside the try, so a stored value that isn't valid Base64
            // throws to the caller, while decryption errors below are swallowed.
            byte[] pathBytes = Convert.FromBase64String(Properties.Settings.Default.PathToLog);
            try
            {
                Simple3Des tdes = new Simple3Des("ENCRYPTION_KEY_PLACEHOLDER");
                string[] tmps = Encoding.Unicode.GetString(tdes.DecryptData(pathBytes)).Split('\n');
                // Fields missing from the stored text stay "": "path\nuser" gives [path, user, "",
                // folder]; anything after the third field is ignored.
                if (tmps.Length > 0)
                {
                    result[0] = tmps[0];
                }

                if (tmps.Length > 1)
                {
                    result[1] = tmps[1];
                }

                if (tmps.Length > 2)
                {
                    result[2] = tmps[2];
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Reads PathToStat as written by SaveStatPath and returns [path, login, password], with ""
        /// for any field that is missing or unreadable.
        /// </summary>
        public static string[] LoadStatPath()
        {
            string[] result = { "", "", "" };

            if (string.IsNullOrEmpty(Properties.Settings.Default.PathToStat))
            {
                return result;
            }
            byte[] pathBytes = Convert.FromBase64String(Properties.Settings.Default.PathToStat);
            try
            {
                Simple3Des tdes = new Simple3Des("ENCRYPTION_KEY_PLACEHOLDER");
                string[] tmps = Encoding.Unicode.GetString(tdes.DecryptData(pathBytes)).Split('\n');
                if (tmps.Length > 0)
                {
                    result[0] = tmps[0];
                }

                if (tmps.Length > 1)
                {
                    result[1] = tmps[1];
                }

                if (tmps.Length > 2)
                {
                    result[2] = tmps[2];
                }
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Makes PathToFile relative only when Root is a drive path. For example, Root "C:\Data\"
        /// trims to "C:\Data", and "C:\Data\x\a.jpg" becomes "x\a.jpg". "C:\Database\a" fails the
        /// separator check and is returned unchanged. Root "C:\" trims to "C:", which is shorter
        /// than 3, so nothing under a bare drive root is shortened.
        /// </summary>
        public static string RelativePath(string Root, string PathToFile)
        {
            string rtrim = Root.TrimEnd(new char[] { Path.DirectorySeparatorChar, ' ', '\t', '.' });
            if (rtrim.Length < 3
                   || rtrim.Substring(1, 2) != @":\"
                   || PathToFile.Length <= rtrim.Length
                   || !PathToFile.StartsWith(rtrim, StringComparison.CurrentCultureIgnoreCase)
                   || Path.DirectorySeparatorChar != PathToFile[rtrim.Length])
            {
                return PathToFile;
            }
            return PathToFile.Substring(rtrim.Length + 1);
        }


        /// <summary>
        /// When the stored flag is true, the values from the previous version's settings are copied
        /// in, then the flag is cleared and saved, so later starts skip the copy. Every exception,
        /// including a missing flag property, reaches the caller.
        /// </summary>
        public static void DoUpgrade(System.Configuration.ApplicationSettingsBase settings)
        {
            // Need to upgrade?    
            try
            {
                if ((bool)settings[UpgradeFlag] == true)
                {
                    // Copy saved settings from previous version.    
                    settings.Upgrade();

                    // Clear flag (we don't want to do this again.    
                    settings[UpgradeFlag] = false;

                    // Save setting.    
                    settings.Save();
                }
            }
            catch (System.Configuration.SettingsPropertyNotFoundException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Triple DES helper. The key is SHA-256 of the ASCII key string cut to KeySize/8 bytes,
        /// and the IV is SHA-256 of an empty string cut to BlockSize/8 bytes, so the same key
        /// string always decrypts what it encrypted.
        /// </summary>
        sealed class Simple3Des
        {
            TripleDESCryptoServiceProvider TripleDes = new TripleDESCryptoServiceProvider();

            /// <summary>
            /// SHA-256 yields 32 bytes, and Array.Resize keeps the first length bytes (24 for the
            /// default 192-bit key, 8 for the 64-bit block). Non-ASCII characters in key become
            /// '?', so keys that differ only there give the same hash.
            /// </summary>
            byte[] TruncateHash(string key, int length)
            {
                SHA256Managed Sha256 = new SHA256Managed();

                byte[] keyBytes = Encoding.ASCII.GetBytes(key);
                byte[] hash = Sha256.ComputeHash(keyBytes);

                Array.Resize(ref hash, length);
                return hash;
            }

            public Simple3Des(string key)
            {
                TripleDes.Key = TruncateHash(key, TripleDes.KeySize / 8);
                TripleDes.IV = TruncateHash("", TripleDes.BlockSize / 8);
            }

            /// <summary>
            /// Output is the input padded up to the next multiple of 8 bytes, so 10 bytes encrypt
            /// to 16 and 16 bytes to 24; FlushFinalBlock must run before ToArray or the last block
            /// is missing.
            /// </summary>
            public byte[] EncryptData(byte[] plain)
            {
                MemoryStream m = new MemoryStream();
                CryptoStream encStream = new CryptoStream(m, TripleDes.CreateEncryptor(), CryptoStreamMode.Write);
                encStream.Write(plain, 0, plain.Length);
                encStream.FlushFinalBlock();
                return (m.ToArray());
            }

            /// <summary>
            /// FlushFinalBlock checks and strips the padding; a wrong key or damaged data usually
            /// makes it throw CryptographicException, which Decode and LoadStatPath swallow.
            /// </summary>
            public byte[] DecryptData(byte[] encrypted)
            {
                MemoryStream m = new MemoryStream();
                CryptoStream encStream = new CryptoStream(m, TripleDes.CreateDecryptor(), CryptoStreamMode.Write);
                encStream.Write(encrypted, 0, encrypted.Length);
                encStream.FlushFinalBlock();
                return (m.ToArray());
            }
        }
    }
}
