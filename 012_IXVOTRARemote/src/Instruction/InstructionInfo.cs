/*
 * Pairs an instruction set with its name and dll path, and loads one by reflection.
 * LoadInstruction resolves the path against the application's base directory and creates the first
 * concrete IInstruction type that has a public parameterless constructor; any failure is logged
 * and gives null.
 */
using System.IO;
using System.Reflection;
using Xmas12.Log;

namespace IXVOTRA.Remote.Instruction
{
    /// <summary>
    /// 指令資訊：名稱、dll 路徑與載入的指令集。
    /// </summary>
    public class InstructionInfo
    {
        public InstructionInfo(string name, string dllPath, IInstruction instruction)
        {
            Name = name;
            DllPath = dllPath;
            Instruction = instruction;
        }

        public string Name { get; }

        public string DllPath { get; }

        public IInstruction Instruction { get; }

        /// <summary>
        /// 從協議 dll 載入指令集：第一個可建立的 IInstruction 類別。
        /// 沒有 dll 路徑或載入失敗時回傳 null，由呼叫端改用內建 SCPI。
        /// </summary>
        public static IInstruction? LoadInstruction(string name, string dllPath)
        {
            if (string.IsNullOrEmpty(dllPath))
                return null;
            try
            {
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dllPath);
                // GetTypes throws when a type in the dll cannot be loaded; the catch below logs
                // that and returns null. A rooted dllPath is used as it is, since Path.Combine
                // then ignores the base directory.
                var type = Assembly.LoadFrom(path).GetTypes()
                    .FirstOrDefault(t => typeof(IInstruction).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
                if (type != null)
                    return (IInstruction)Activator.CreateInstance(type);
                LogHelper.Error($"Instruction {name}: no IInstruction in {dllPath}");
            }
            catch (Exception ex)
            {
                LogHelper.Error($"Instruction {name}: {ex.Message}");
            }
            return null;
        }
    }
}
