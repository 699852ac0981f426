/*
 * Converts date and time naming choices between two notations: the device's percent-token format,
 * such as "%Y_%m_%d_%H", and the .NET-style masks listed in DateFormats together with flags for
 * hours, minutes and seconds. ParseDeviceDateTimeFormat and GenerateDeviceDateTimeFormat
 * round-trip each other for the five masks in DateFormats. GenerateFileName builds a readable
 * file-name pattern from the same mask and flags.
 */
namespace TelvaVo
{
    using System.Text;

    public static class FileTemplateHelper
    {
        /// <summary>
        /// These are exactly the masks the two converters recognise. Any other mask maps to no
        /// device date token.
        /// </summary>
        public static string[] DateFormats { get; } = { "yyyy_MM_dd", "yy_MM_dd", "MM_dd", "yyyy", "yy"};

        public static string Extension { get; } = ".wmv";

        public static void ParseDeviceDateTimeFormat(string deviceFormat, out string dateMask, out bool bDate, out bool bHours, out bool bMinutes, out bool bSeconds)
        {
            // All outputs start cleared, so a null or empty format yields no date and no time
            // parts.
            dateMask = "";
            bDate = false;
            bHours = false;
            bMinutes = false;
            bSeconds = false;

            if (!string.IsNullOrEmpty(deviceFormat))
            {
                // Token checks are case-sensitive: %m is the month and %M is minutes.
                if (deviceFormat.Contains(@"%Y") || deviceFormat.Contains(@"%y") || deviceFormat.Contains(@"%d") || deviceFormat.Contains(@"%m"))
                {
                    bDate = true;
                }

                if (deviceFormat.Contains(@"%H"))
                {
                    bHours = true;
                }
                if (deviceFormat.Contains(@"%M"))
                {
                    bMinutes = true;
                }
                if (deviceFormat.Contains(@"%S"))
                {
                    bSeconds = true;
                }
                if (bDate)
                {
                    char[] pos = { 'H', 'M', 'S' };
                    // The first uppercase H, M or S marks where the time part begins. Dropping the
                    // two characters before it removes the "_%" in front of that letter. For
                    // "%Y_%m_%d_%H" the 'H' is at index 10, so the cut keeps the first 8
                    // characters, "%Y_%m_%d".
                    int index = deviceFormat.IndexOfAny(pos);
                    string temp;
                    if (index == -1)
                        temp = deviceFormat;
                    else
                        temp = deviceFormat.Substring(0, index - 2);
                    // A date part that matches none of these leaves dateMask empty while bDate
                    // stays true.
                    if (temp == @"%Y_%m_%d")
                        dateMask = "yyyy_MM_dd";
                    else if (temp == @"%y_%m_%d")
                        dateMask = "yy_MM_dd";
                    else if (temp == @"%m_%d")
                        dateMask = "MM_dd";
                    else if (temp == @"%y")
                        dateMask = "yy";
                    else if (temp == @"%Y")
                        dateMask = "yyyy";
                }
            }
        }

        public static string GenerateDeviceDateTimeFormat(string dateMask, bool bDate, bool bHours,
            bool bMinutes, bool bSeconds)
        {
            StringBuilder deviceFormat = new StringBuilder();

            // A mask outside DateFormats adds no date token, even when bDate is set.
            if (bDate)
            {
                if (dateMask == "yyyy_MM_dd")
                {
                    deviceFormat.Append(@"%Y_%m_%d");
                }
                else if (dateMask == "yy_MM_dd")
                {
                    deviceFormat.Append(@"%y_%m_%d");
                }
                else if (dateMask == "MM_dd")
                {
                    deviceFormat.Append(@"%m_%d");
                }
                else if (dateMask == "yyyy")
                {
                    deviceFormat.Append(@"%Y");
                }
                else if (dateMask == "yy")
                {
                    deviceFormat.Append(@"%y");
                }
            }

            if (bHours)
                deviceFormat.Append(@"_%H");
            if (bMinutes)
                deviceFormat.Append(@"_%M");
            if (bSeconds)
                deviceFormat.Append(@"_%S");

            // Trimming drops the leading underscore when no date token was written: hours and
            // minutes alone give "_%H_%M", which is returned as "%H_%M".
            return deviceFormat.ToString().Trim('_', ' ');
        }

        public static string GenerateFileName(string fileName, string dateMask, bool bDate, bool bHours, bool bMinutes, bool bSeconds)
        {
            // The mask text is appended literally, not applied to a date: "rec" with "yy_MM_dd",
            // bDate and bHours gives "rec_yy_MM_dd_hh.wmv".
            StringBuilder name = new StringBuilder(fileName);
            if (bDate)
            {
                name.AppendFormat("_{0}", dateMask);
            }
            if (bHours)
            {
                name.Append("_hh");
            }
            if (bMinutes)
            {
                name.Append("_mm");
            }
            if (bSeconds)
            {
                name.Append("_ss");
            }
            name.Append(Extension);

            return name.ToString();
        }
    }
}
