/// <summary>
/// Steps of MHSerialInterface's port opening loop: open a port, ask the board what it is, wait for
/// the answer, stop.
/// </summary>
public enum ENUM_SERIAL_OPEN
{
    None,
    Open,
    CheckPort,
    CheckingPort,
    End
}
