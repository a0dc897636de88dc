/*
 * One instruction entry: a display name, a DLL name and a visibility flag. The shorter
 * constructors set Visible to true, and the parameterless one also uses empty strings.
 */
namespace IXVOTRA.ConfigCenter.Instruction;

public class InstructionConfigItem
{
    public string Name { get; set; }
    public string Dll { get; set; }
    public bool Visible { get; set; } = true;

    public InstructionConfigItem(string name, string dll, bool visible)
    {
        Name = name;
        Dll = dll;
        Visible = visible;
    }

    public InstructionConfigItem(string name, string dll) : this(name, dll, true) { }
    public InstructionConfigItem() : this(string.Empty, string.Empty, true) { }
}
