/// <summary>
/// The launcher's time component. LauncherMainScript starts it with the pages; nothing reads from
/// it.
/// </summary>
public class MHTime : Singleton<MHTime>
{
    public void StartA()
    {
    }
}
