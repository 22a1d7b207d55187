/// <summary>
/// The launcher's states: which page LauncherMainScript.CoProc drives.
/// </summary>
public enum GAME_STATE
{
    NONE,
    PORTOPEN,
    PRODUCT,
    BOOT,
    WARNING,
    COMMANDPOST,
    ANNOUNCEMENT,
    MASTERCOMMAND,
    SETTING,
    SENSORCHECK,
    PACKAGEMANAGER,
    NOTICE,
    RUNAPP,
    END,
    WAITING
}
