using Xmas12.Core;

namespace Xmas12.Business
{
    public enum ModuleStatus
    {
        NONE = 0,
        OffCommunication = 0,
        ONLINE = 1,
        OnCommunication = 1,
    }

    public enum AutoRangeType
    {
        Manual,
        Auto,
    }

    /// <summary>Prompts a module plays: over-range alarm start/stop (the online, offline and two spare ones are taken, not played).</summary>
    public class BusinessSounds
    {
        public BusinessSounds(Action startOverRangeAlarm, Action stopOverRangeAlarm, Action onlinePrompt, Action offlinePrompt,
            Action startAlarm = null, Action stopAlarm = null)
        {
            StartOverRangeAlarm = startOverRangeAlarm;
            StopOverRangeAlarm = stopOverRangeAlarm;
        }

        public Action StartOverRangeAlarm { get; }
        public Action StopOverRangeAlarm { get; }
    }

    public interface IModule
    {
        bool IsOnline { get; }
    }

    /// <summary>A device module: identity, versions and communication status.</summary>
    public abstract class BaseModule : IModule
    {
        private static int s_NextId;

        protected BaseModule(string name)
        {
            Id = Interlocked.Increment(ref s_NextId).ToString();
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
        /// <summary>Kind of module (its position name: IPMH, IPML, EPM, ATM ...); with SN it keys the module's stored settings.</summary>
        public string ModuleCategory => Name;
        public string SN { get; protected set; } = string.Empty;
        public XVersion SWVersion { get; protected set; } = XVersion.Default;
        public ModuleStatus Status { get; private set; } = ModuleStatus.NONE;
        public bool IsOnline => Status == ModuleStatus.ONLINE;
        public BusinessSounds Sounds { get; set; }

        public void SetModuleStatus(ModuleStatus status)
        {
            Status = status;
        }

        /// <summary>Reads the module's identity and configuration; true when it answered.</summary>
        public abstract bool Initialize();

        public virtual void UnInitialize()
        {
            SetModuleStatus(ModuleStatus.NONE);
        }
    }
}
