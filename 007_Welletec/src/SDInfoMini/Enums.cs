using System.ComponentModel;

namespace SDInfoMini
{
    /// <summary>
    /// Win32_OperatingSystem.DataExecutionPrevention_SupportPolicy.
    /// </summary>
    public enum DepPolicy
    {
        [Description("Always Off")]
        AlwaysOff = 0,
        [Description("Always On")]
        AlwaysOn = 1,
        [Description("Opt In")]
        OptIn = 2,
        [Description("Opt Out")]
        OptOut = 3
    }

    /// <summary>
    /// Win32_ComputerSystem.DomainRole.
    /// </summary>
    public enum SystemConfiguration
    {
        [Description("Standalone Workstation")]
        StandaloneWorkstation = 0,
        [Description("Member Workstation")]
        MemberWorkstation = 1,
        [Description("Standalone Server")]
        StandaloneServer = 2,
        [Description("Member Server")]
        MemberServer = 3,
        [Description("Backup Domain Controller")]
        BackupDomainController = 4,
        [Description("Primary Domain Controller")]
        PrimaryDomainController = 5
    }

    /// <summary>
    /// Win32_VideoController.Availability.
    /// </summary>
    public enum VideoAvailability
    {
        [Description("Other")]
        Other = 1,
        [Description("Unknown")]
        Unknown = 2,
        [Description("Running/Full Power")]
        RunningFullPower = 3,
        [Description("Warning")]
        Warning = 4,
        [Description("In Test")]
        InTest = 5,
        [Description("Not Applicable")]
        NotApplicable = 6,
        [Description("Power Off")]
        PowerOff = 7,
        [Description("Off Line")]
        OffLine = 8,
        [Description("Off Duty")]
        OffDuty = 9,
        [Description("Degraded")]
        Degraded = 10,
        [Description("Not Installed")]
        NotInstalled = 11,
        [Description("Install Error")]
        InstallError = 12,
        [Description("Power Save - Unknown")]
        PowerSaveUnknown = 13,
        [Description("Power Save - Low Power Mode")]
        PowerSaveLowPowerMode = 14,
        [Description("Power Save - Standby")]
        PowerSaveStandby = 15,
        [Description("Power Cycle")]
        PowerCycle = 16,
        [Description("Power Save - Warning")]
        PowerSaveWarning = 17,
        [Description("Paused")]
        Paused = 18,
        [Description("Not Ready")]
        NotReady = 19,
        [Description("Not Configured")]
        NotConfigured = 20,
        [Description("Quiesced")]
        Quiesced = 21
    }
}
