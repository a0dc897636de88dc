/*
 * Persists the last used instruction and serial settings as small JSON files under a Temp folder
 * and reads them back at startup. The writers build the JSON by hand, with every value as a quoted
 * string. The readers parse with case-insensitive names and swallow any read or parse error,
 * returning what was read before the error. Otherwise they return empty strings, or the 115200 8N1
 * defaults, for values not yet read.
 */
using IXVOTRA.Common;
using System.IO.Ports;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace IXVOTRA.Remote
{
    /// <summary>
    /// 用來儲存本次蒐集到的資訊
    /// </summary>
    internal class TempConfigMgr
    {
        private const string TempDir = "Temp";

        /// <summary>
        /// These are relative paths with a backslash separator, so they resolve against the
        /// process's current directory.
        /// </summary>
        private static readonly string LastSerialportCfgFilePath = $@"{TempDir}\Serialport.cfg";
        private static readonly string LastInstructionCfgFilePath = $@"{TempDir}\LastInstruction.cfg";

        /// <summary>
        /// 讀取最後一次指令設定。
        /// </summary>
        /// <returns>Item1：指令名稱；Item2：指令 dll 路徑。</returns>
        public static (string, string) ReadLastInstructionCfg()
        {
            var name = string.Empty;
            var dllPath = string.Empty;
            try
            {
                var str = CommonMethod.ReadFile(LastInstructionCfgFilePath);
                if (!string.IsNullOrEmpty(str))
                {
                    var json = JsonNode.Parse(str, new JsonNodeOptions { PropertyNameCaseInsensitive = true });
                    if (json != null)
                    {
                        // If reading DllPath throws, name keeps the value just read and dllPath
                        // stays empty.
                        name = (string)json["Name"];
                        dllPath = (string)json["DllPath"];
                    }
                }
            }
            catch (Exception)
            { }
            return (name, dllPath);
        }

        /// <summary>
        /// 寫入最後一次指令設定。
        /// </summary>
        /// <param name="name">指令名稱。</param>
        /// <param name="dllPath">指令 dll 路徑。</param>
        public static void WriteLastInstructionCfg(string name, string dllPath)
        {
            try
            {
                var sb = new StringBuilder();
                sb.AppendLine("{");
                // JsonEncodedText.Encode escapes quotes, backslashes and control characters so a
                // path such as C:\dir\x.dll stays valid JSON; null is written as an empty string.
                sb.AppendLine($"\"Name\":\"{JsonEncodedText.Encode(name ?? string.Empty)}\",");
                sb.AppendLine($"\"DllPath\":\"{JsonEncodedText.Encode(dllPath ?? string.Empty)}\"");
                sb.AppendLine("}");

                CommonMethod.WriteFile(LastInstructionCfgFilePath, sb.ToString());
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 讀取最後一次 RS232 設定。
        /// </summary>
        /// <returns></returns>
        public static (int Baudrate, int Databits, StopBits Stopbits, Parity Parity) ReadLastSerialportCfg()
        {
            var baudrate = 115200;
            var databits = 8;
            var stopBits = StopBits.One;
            var parity = Parity.None;

            try
            {
                var str = CommonMethod.ReadFile(LastSerialportCfgFilePath);
                if (!string.IsNullOrEmpty(str))
                {
                    // The writer uses "Baudrate" while the reader looks up "baudrate" via nameof,
                    // so the case-insensitive option is what makes the names match.
                    var json = JsonNode.Parse(str, new JsonNodeOptions { PropertyNameCaseInsensitive = true });
                    if (json != null)
                    {
                        // Values are stored as strings, hence the string casts; enums round-trip
                        // by name, for example StopBits.One is written as "One" and parsed back.
                        int.TryParse((string)json[nameof(baudrate)], out baudrate);
                        int.TryParse((string)json[nameof(databits)], out databits);
                        Enum.TryParse((string)json[nameof(stopBits)], out stopBits);
                        Enum.TryParse((string)json[nameof(parity)], out parity);
                    }
                }
            }
            catch (Exception)
            { }
            return (baudrate, databits, stopBits, parity);
        }

        /// <summary>
        /// 儲存最後一次 RS232 設定。
        /// </summary>
        /// <param name="baudrate">傳輸速度。</param>
        /// <param name="databits">資料位元。</param>
        /// <param name="stopBits">結束位元。</param>
        /// <param name="parity">奇偶位元。</param>
        public static void WriteLastSerialportCfg(int baudrate, int databits, StopBits stopBits, Parity parity)
        {
            try
            {
                var sb = new StringBuilder();
                sb.AppendLine("{");
                // Numbers are quoted so that the reader's string casts can read them back.
                sb.AppendLine($"\"Baudrate\":\"{baudrate}\",");
                sb.AppendLine($"\"Databits\":\"{databits}\",");
                sb.AppendLine($"\"Stopbits\":\"{stopBits}\",");
                sb.AppendLine($"\"Parity\":\"{parity}\"");
                sb.AppendLine("}");

                CommonMethod.WriteFile(LastSerialportCfgFilePath, sb.ToString());
            }
            catch (Exception)
            { }
        }
    }
}
