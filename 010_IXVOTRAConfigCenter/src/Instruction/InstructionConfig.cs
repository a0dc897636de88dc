/*
 * Converts a list of instruction entries to and from one text line, in the form
 * "Name,Dll,Visible;" repeated for each item.
 */
using System.Text;

namespace IXVOTRA.ConfigCenter.Instruction;

public class InstructionConfig
{
    public List<InstructionConfigItem> Items { get; set; } = new();

    /// <summary>
    /// Splits on ';' and then ',' and keeps only pieces with exactly three parts whose third part
    /// parses as a bool. For example "A,A.dll,true;B,B.dll;" yields only A. Empty pieces are
    /// dropped before counting.
    /// </summary>
    public static List<InstructionConfigItem> ParaseItemsFromText(string text)
    {

        var list = new List<InstructionConfigItem>();
        foreach (var line in text.Split(";", StringSplitOptions.RemoveEmptyEntries))
        {
            var ot = line.Split(",", StringSplitOptions.RemoveEmptyEntries);
            if (ot.Length == 3 && bool.TryParse(ot[2], out var visible))
            {
                list.Add(new InstructionConfigItem(ot[0].ToString(), ot[1].ToString(), visible));
            }
        }
        return list;
    }

    public static string GetText(List<InstructionConfigItem> items)
    {
        var sb = new StringBuilder();
        foreach (var item in items)
        {
            // bool prints as "True"/"False", which bool.TryParse reads back, so the text
            // round-trips as long as Name and Dll contain no ',' or ';'.
            sb.Append($"{item.Name},{item.Dll},{item.Visible};");
        }
        return sb.ToString();
    }
}
