/// <summary>
/// The boards on the serial ports, as the nId of their SSerial entry.
/// </summary>
public enum ENUM_SERIAL_TYPE
{
    SENSOR = 1,
    KEYPAD = 2
}
