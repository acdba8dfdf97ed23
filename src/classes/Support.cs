/*
 * Static helpers that build the word dictionaries from four text files and parse the length and
 * ending settings. They also map click points to grid cells and read a screenshot of the 5 × 5
 * letter board with Emgu CV template matching. A few system utilities cover a disk serial, a
 * SHA-256 hex digest, NTP time and session logging. On the screen path, GetField cuts the board
 * out of a screenshot first; its result then goes to GetLettersFromScreen and
 * GetMultiplicesFromScreen, which both branch on whether the board is 652 pixels wide.
 * LoadDictionary relies on the length lists that LengthToList has already parsed into Settings.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace WordSearchAssistant.classes
{
    public static class Support
    {
        /// <summary>
        /// Возвращает (Dictionary + _, где _ = Dictionary2, Dictionary3 или Dictionary4) из dictionary.csv и personal_dictionary.csv 
        /// </summary>
        /// <param name="settings"></param>
        public static (Dictionary<string, HashSet<string>> KZ, Dictionary<string, HashSet<string>> LK, Dictionary<string, HashSet<string>> Tour, Dictionary<string, HashSet<string>> Graal)
                                            LoadDictionary(Settings settings, string sessionLog)
        {
            Dictionary<string, HashSet<string>> dict = new();
            Dictionary<string, HashSet<string>> dict2 = new();
            Dictionary<string, HashSet<string>> dict3 = new();
            Dictionary<string, HashSet<string>> dict4 = new();
            HashSet<string> words = new();
            HashSet<string> words1 = new();
            HashSet<string> wordsDel = new();
            HashSet<string> wordsDel1 = new();
            // Code page 1251 is not available on .NET Core unless this provider is registered, and
            // registration must come before the GetEncoding(1251) calls below.
            System.Text.Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            //загрузка основного словаря
            try
            {
                if (File.Exists(Const.Dictionary))
                {
                    // Reads Windows-1251 unless a byte order mark says otherwise. Each line is one
                    // word, and duplicates collapse in the set.
                    using (StreamReader reader = new StreamReader(Const.Dictionary, System.Text.Encoding.GetEncoding(1251), true))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            words.Add(line);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the set keeps the lines read before the error, and the remaining
                // files are still loaded.
                MessageBox.Show("Не удалось загрузить основной словарь слов!");
                Log(sessionLog, "Не удалось загрузить основной словарь слов", e);
            }
            //загрузка словаря персональных слов
            try
            {
                if (File.Exists(Const.PersonalDictionary))
                {
                    using (StreamReader reader = new StreamReader(Const.PersonalDictionary, System.Text.Encoding.GetEncoding(1251), true))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            words1.Add(line);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Не удалось загрузить персональный словарь слов!");
                Log(sessionLog, "Не удалось загрузить персональный словарь слов", e);
            }
            //загрузка словаря удалённых слов
            try
            {
                if (File.Exists(Const.DictionaryDel))
                {
                    using (StreamReader reader = new StreamReader(Const.DictionaryDel, System.Text.Encoding.GetEncoding(1251), true))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            wordsDel.Add(line);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Не удалось загрузить словарь удаленных слов!");
                Log(sessionLog, "Не удалось загрузить словарь удаленных слов", e);
            }
            //загрузка словаря персональных удалённых слов
            try
            {
                if (File.Exists(Const.PersonalDictionaryDel))
                {
                    using (StreamReader reader = new StreamReader(Const.PersonalDictionaryDel, System.Text.Encoding.GetEncoding(1251), true))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            wordsDel1.Add(line);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Не удалось загрузить персональный словарь удаленных слов!");
                Log(sessionLog, "Не удалось загрузить персональный словарь удаленных слов", e);
            }
            //обработка словарей
            words.ExceptWith(wordsDel);
            words.UnionWith(words1);
            words.ExceptWith(wordsDel1);
            // Each surviving word goes into every mode dictionary whose length list contains its
            // length, keyed by its first two characters, so one word can appear in several
            // dictionaries.
            foreach (string line in words)
            {
                if (settings.LengthKzList.Contains(line.Length))
                    if (dict.ContainsKey(line.Substring(0, 2)))
                        dict[line.Substring(0, 2)].Add(line);
                    else
                        dict.Add(line.Substring(0, 2), new HashSet<string>() { line });
                if (settings.LengthLkList.Contains(line.Length))
                    if (dict2.ContainsKey(line.Substring(0, 2)))
                        dict2[line.Substring(0, 2)].Add(line);
                    else
                        dict2.Add(line.Substring(0, 2), new HashSet<string>() { line });
                if (settings.LengthTourList.Contains(line.Length))
                    if (dict3.ContainsKey(line.Substring(0, 2)))
                        dict3[line.Substring(0, 2)].Add(line);
                    else
                        dict3.Add(line.Substring(0, 2), new HashSet<string>() { line });
                // An empty endings text means no filter; otherwise the word must end with one of
                // the listed endings.
                if ((settings.EndsGraal == "" || settings.EndsGraalList.Any(ending => line.EndsWith(ending))) && settings.LengthGraalList.Contains(line.Length))
                {
                    // Graal words are stored reversed, so a word's key is its last two letters in
                    // reverse order.
                    string first = new string(line.Reverse().ToArray());
                    if (dict4.ContainsKey(first.Substring(0, 2)))
                        dict4[first.Substring(0, 2)].Add(first);
                    else
                        dict4.Add(first.Substring(0, 2), new HashSet<string>() { first });
                }
            }
            return (dict, dict2, dict3, dict4);
        }

        /// <summary>
        /// Преобразует string в List длины слов
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static List<int> LengthToList(string length)
        {
            List<int> lengthList = new List<int>();
            // Empty text means all lengths and returns the Const.AllLengths list itself.
            if (length == "")
                return Const.AllLengths;
            // Spaces are stripped, then each comma-separated part is either a number or a range
            // a-b. Example: "3, 5-7" yields [3, 5, 6, 7]. Duplicates are kept, so "3,3-4" gives
            // [3, 3, 4].
            length = length.Replace(" ", "");
            string[] parts = length.Split(',');
            try
            {
                foreach (var part in parts)
                {
                    var itemLength = part.Split("-");
                    if (part.Contains("-"))
                    {
                        // A range needs exactly two non-empty bounds, so "-5", "5-" and "1-2-3"
                        // are rejected.
                        if (itemLength.Length != 2 || itemLength[0] == "" || itemLength[1] == "")
                            throw new Exception("Некорректная запись");
                        int begin = int.Parse(itemLength[0]);
                        int end = int.Parse(itemLength[1]);
                        // Begin must be strictly smaller, so "5-5" is rejected. The end of a range
                        // is capped at 25; single numbers are not capped.
                        if (begin >= end)
                            throw new Exception("Некорректная запись");
                        if (end > 25)
                            end = 25;
                        for (int i = begin; i < end + 1; i++)
                            lengthList.Add(i);
                    }
                    else
                    {
                        int x = int.Parse(part);
                        lengthList.Add(x);
                    }
                }
                return lengthList;
            }
            catch (Exception e)
            {
                // Any parse error, including the empty part left by a trailing comma, discards
                // everything parsed so far; the empty result is what UpdateSettings reports as
                // invalid.
                Console.WriteLine(e.Message);
                return new List<int>();
            }
        }

        /// <summary>
        /// Формирует строку окончаний из списка
        /// </summary>
        /// <param name="endList"></param>
        /// <returns></returns>
        public static string GetEndsGraal(List<string> endsGraalList)
        {
            // Joins the endings with Environment.NewLine. An empty list gives an empty string,
            // which LoadDictionary treats as no filter.
            string endsGraal;
            if (endsGraalList.Count == 0)
            {
                endsGraal = "";
            }
            else
            {
                endsGraal = endsGraalList[0];
                if (endsGraalList.Count > 1)
                    for (int i = 1; i < endsGraalList.Count; i++)
                        endsGraal += $"{Environment.NewLine}" + endsGraalList[i];
            }
            return endsGraal;
        }

        /// <summary>
        /// Преобразует строку окончаний в список
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static List<string> EndsToList(string endsGraal)
        {
            // Reverses GetEndsGraal by splitting on CRLF. Blank or whitespace-only lines are
            // dropped, but the remaining entries are not trimmed.
            return endsGraal.Split("\r\n").Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
        }
        /// <summary>
        /// Определяет индекс буквы по координатам нажатия
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static int IndexLetterDefine(Point point)
        {
            // Checks cells in index order against squares of side Const.CellBorderWidth placed at
            // the top-left corners in Const.Cells. Bounds are inclusive, so a point on a shared
            // edge goes to the lower index; -1 means no cell was hit.
            for (int i = 0; i < 25; i++)
            {
                if (point.X >= Const.Cells[i, 0] && point.X <= Const.Cells[i, 0] + Const.CellBorderWidth &&
                    point.Y >= Const.Cells[i, 1] && point.Y <= Const.Cells[i, 1] + Const.CellBorderWidth)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Определяет индекс коэффициента по координатам нажатия
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static int IndexCxDefine(Point point)
        {
            // Same hit test over the four squares in Const.Cxs.
            for (int i = 0; i < 4; i++)
            {
                if (point.X >= Const.Cxs[i, 0] && point.X <= Const.Cxs[i, 0] + Const.CxBorderWidth &&
                    point.Y >= Const.Cxs[i, 1] && point.Y <= Const.Cxs[i, 1] + Const.CxBorderWidth)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Определяет индекс слоя по координатам нажатия
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static int IndexLayerDefine(Point point)
        {
            // Same test over five rectangles that have separate width and height.
            for (int i = 0; i < 5; i++)
            {
                if (point.X >= Const.Layers[i, 0] && point.X <= Const.Layers[i, 0] + Const.LayerBorderWidth &&
                    point.Y >= Const.Layers[i, 1] && point.Y <= Const.Layers[i, 1] + Const.LayerBorderHeight)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Загружает шаблон из ресурсов; поток и картинка освобождаются сразу
        /// </summary>
        private static Image<Gray, byte> LoadTemplate(string path)
        {
            using var stream = Application.GetResourceStream(new Uri(path, UriKind.Relative)).Stream;
            using var bitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(stream);
            return bitmap.ToImage<Gray, byte>();
        }

        /// <summary>
        /// Ищет таблицу Словоискателя на скриншоте экрана смартфона
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        public static Image<Gray, byte> GetField(string imagePath)
        {
            using Image<Gray, byte> image = new Image<Gray, byte>(imagePath);
            using Image<Gray, byte> temp = LoadTemplate("images/templates/right.jpg");

            using Image<Gray, byte> image2 = image.Resize(720, 720 * image.Height / image.Width, Inter.Linear);
            // The screenshot was scaled to 720 pixels wide keeping its aspect ratio, so 1080 ×
            // 2340 becomes 720 × 1560. The template is searched only in a 50-pixel strip at the
            // right edge, from y 200 down to half the height.
            image2.ROI = new System.Drawing.Rectangle(670, 200, 50, image2.Height / 2);
            using Image<Gray, byte> image2Roi = image2.Copy();
            using var match = image2Roi.MatchTemplate(temp, TemplateMatchingType.CcoeffNormed);
            match.MinMax(out _, out double[] max, out _, out System.Drawing.Point[] max_loc);
            // Match coordinates are relative to the strip, so 200 is added back; the board top is
            // taken 48 pixels below the match.
            int y1 = max_loc[0].Y + 48 + 200;
            // The match's X within the strip picks either a 664-wide crop from x 18 or a 652-wide
            // crop from x 30. Later helpers use this width to tell the two layouts apart.
            if (max_loc[0].X > 10)
            {
                image2.ROI = new System.Drawing.Rectangle(18, y1, 664, 684);
            }
            else
            {
                image2.ROI = new System.Drawing.Rectangle(30, y1, 652, 684);
            }
            // The crop is returned only when the best normalized correlation exceeds 0.8;
            // otherwise the method returns null. The returned copy is a new image the caller owns,
            // while image2 is disposed on exit.
            if (max[0] > 0.8)
                return image2.Copy();
            else
                return null;
        }
        /// <summary>
        /// Считывает буквы с изображения экрана смартфона
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static string[] GetLettersFromScreen(Image<Gray, byte> field)
        {
            string[] result = new string[25];

            using Image<Gray, byte> alphabet = LoadTemplate("images/templates/alphabet.jpg");

            int n;
            // The column step is 130 for the 652-wide crop (652 / 5 in integer division) and 136
            // otherwise. The row step is 136 in both layouts.
            if (field.Size.Width == 652)
            {
                n = 652 / 5;
            }
            else 
            {
                n = 136;
            }
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    // Each cell is a 96 × 96 square set 20 pixels into its slot. For example, row
                    // 1, column 2 on the 136 layout starts at (292, 156).
                    field.ROI = new System.Drawing.Rectangle(20 + j * n, 20 + i * 136, 96, 96);
                    using Image<Gray, byte> temp = field.Copy();
                    // The cell is the template and the alphabet image is the search area, so the
                    // best X shows which glyph matched.
                    using var match = alphabet.MatchTemplate(temp, TemplateMatchingType.CcoeffNormed);
                    match.MinMax(out _, out _, out _, out System.Drawing.Point[] max_loc_s);
                    // Adding 20 and dividing by 96 turns the X into an index into Const.Alphabet;
                    // an X of 180 gives 200 / 96 = 2.
                    int bukva = (max_loc_s[0].X + 20) / 96;
                    result[i * 5 + j] = Const.Alphabet[bukva];
                }
            }
            // The ROI was changed on the caller's image, so it is reset to leave the field whole
            // for later calls.
            field.ROI = System.Drawing.Rectangle.Empty;
            return result;
        }

        /// <summary>
        /// Определяет множители на скриншоте экрана смартфона
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public static (int c3, int c2, int x3, int x2) GetMultiplicesFromScreen(Image<Gray, byte> field)
        {
            // k is the column width used to turn an X into a column; the 652-wide layout also has
            // its own template images.
            int k;
            string c3Path, c2Path, x3Path, x2Path;
            System.Drawing.Point[] max_loc;

            if (field.Size.Width == 652)
            {
                k = 130;
                c3Path = "images/templates/c3_iPhone13.jpg";
                c2Path = "images/templates/c2_iPhone13.jpg";
                x3Path = "images/templates/x3_iPhone13.jpg";
                x2Path = "images/templates/x2_iPhone13.jpg";
            }
            else 
            {
                k = 136;
                c3Path = "images/templates/c3.jpg";
                c2Path = "images/templates/c2.jpg";
                x3Path = "images/templates/x3.jpg";
                x2Path = "images/templates/x2.jpg";
            }
            //word x3
            using Image<Gray, byte> c3Template = LoadTemplate(c3Path);
            // The whole field is searched and the single best match is taken with no score
            // threshold, so each of the four results is always some cell index.
            using var c3Match = field.MatchTemplate(c3Template, TemplateMatchingType.CcoeffNormed);
            c3Match.MinMax(out _, out _, out _, out max_loc);
            // Converts the match to the row-major cell index 5 * row + column. With k 136, a match
            // at (300, 330) gives row (330 - 50) / 136 = 2 and column 350 / 136 = 2, so cell 12.
            int c3 = (5 * ((max_loc[0].Y - 50) / 136) + ((max_loc[0].X + 50) / k));

            //word x2
            using Image<Gray, byte> c2Template = LoadTemplate(c2Path);
            using var c2Match = field.MatchTemplate(c2Template, TemplateMatchingType.CcoeffNormed);
            c2Match.MinMax(out _, out _, out _, out max_loc);
            int c2 = (5 * ((max_loc[0].Y - 50) / 136) + ((max_loc[0].X + 50) / k));

            //letter x3
            using Image<Gray, byte> x3Template = LoadTemplate(x3Path);
            using var x3Match = field.MatchTemplate(x3Template, TemplateMatchingType.CcoeffNormed);
            x3Match.MinMax(out _, out _, out _, out max_loc);
            // Letter markers add 50 to Y where word markers subtract it. At Y 250 a letter marker
            // falls in row 300 / 136 = 2, while a word marker falls in row 200 / 136 = 1.
            int x3 = (5 * ((max_loc[0].Y + 50) / 136) + ((max_loc[0].X + 50) / k));

            //letter x2
            using Image<Gray, byte> x2Template = LoadTemplate(x2Path);
            using var x2Match = field.MatchTemplate(x2Template, TemplateMatchingType.CcoeffNormed);
            x2Match.MinMax(out _, out _, out _, out max_loc);
            int x2 = (5 * ((max_loc[0].Y + 50) / 136) + ((max_loc[0].X + 50) / k));

            return (c3, c2, x3, x2);
        }


        public static string GetHddSerial()
        {
            // Queries WMI for physical media and returns the first SerialNumber that is not null,
            // as text, or an empty string if there is none. WMI exists only on Windows.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"SELECT * FROM Win32_PhysicalMedia");
            foreach (ManagementObject wmi_HD in searcher.Get())
            {
                if (wmi_HD["SerialNumber"] != null)
                    return wmi_HD["SerialNumber"].ToString();
            }
            return string.Empty;
        }

        public static string sha256_hash(string value)
        {
            StringBuilder Sb = new StringBuilder();

            using (SHA256 hash = SHA256.Create())
            {
                Encoding enc = Encoding.UTF8;
                // Hashes the UTF-8 bytes and writes each of the 32 digest bytes as two lowercase
                // hex digits, giving 64 characters.
                Byte[] result = hash.ComputeHash(enc.GetBytes(value));

                foreach (Byte b in result)
                    Sb.Append(b.ToString("x2"));
            }
            return Sb.ToString();
        }

        public static DateTime GetNetworkTime()
        {
            // Only the first resolved address is used, and a failed lookup throws to the caller.
            IPAddress[] addresses = Dns.GetHostEntry("pool.ntp.org").AddressList;
            //NTP message size - 16 bytes of the digest (RFC 2030)
            var ntpData = new byte[48];

            //Setting the Leap Indicator, Version Number and Mode values
            ntpData[0] = 0x1B; //LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)
            // Port 123 is the NTP port.
            IPEndPoint ipEndPoint = new IPEndPoint(addresses[0], 123);
            using (Socket soc = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                soc.Connect(ipEndPoint);
                // Receive waits at most 3 seconds; a timeout throws a SocketException, which is
                // not caught here.
                soc.ReceiveTimeout = 3000;
                soc.Send(ntpData);
                soc.Receive(ntpData);
                soc.Close();
            }
            //Offset to get to the "Transmit Timestamp" field (time at which the reply 
            //departed the server for the client, in 64-bit timestamp format."
            const byte serverReplyTime = 40;

            //Get the seconds part
            ulong intPart = BitConverter.ToUInt32(ntpData, serverReplyTime);

            //Get the seconds fraction
            ulong fractPart = BitConverter.ToUInt32(ntpData, serverReplyTime + 4);

            //Convert From big-endian to little-endian
            intPart = SwapEndianness(intPart);
            fractPart = SwapEndianness(fractPart);

            // Seconds become milliseconds, and the 32-bit fraction is scaled by 1000 / 2^32, so a
            // fraction of 0x80000000 adds 500 ms. The ulong type keeps intPart * 1000 from
            // overflowing.
            var milliseconds = intPart * 1000 + fractPart * 1000 / 0x100000000L;

            //**UTC** time
            var networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);

            // The value is an offset from the NTP epoch in UTC and is converted to the local time
            // zone.
            return networkDateTime.ToLocalTime();
        }

        /// <summary>
        /// Reverses the byte order of the low 32 bits, so 0x11223344 becomes 0x44332211; higher
        /// bits are ignored, and the inputs come from 32-bit reads.
        /// </summary>
        private static uint SwapEndianness(ulong x)
        {
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }

        public static void Log(string sessionLog, string text, Exception e = null)
        {
            // FileMode.Append creates the file if it is missing and writes at its end. The file is
            // reopened and closed on every call.
            using(FileStream file = new FileStream(sessionLog, FileMode.Append))
            {
                // Each entry starts with the local time in the sortable yyyy-MM-ddTHH:mm:ss form.
                // A given exception follows on its own line as its ToString text, stack trace
                // included.
                text = DateTime.Now.ToString("s") + " " + text;
                if (e != null)
                    text += "\n" + e;
                text += "\n";
                // Bytes are written in Encoding.Default, which depends on the runtime, and lines
                // end with a bare \n.
                byte[] input = System.Text.Encoding.Default.GetBytes(text);
                file.Write(input, 0, input.Length);
            }
        }
    }
}
