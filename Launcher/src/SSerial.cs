using System.IO.Ports;

/// <summary>
/// One open serial port in MHSerial's list: which board it is (nId), whether the board answered
/// (nCheckPort), the port and its line settings, and whether it is being closed. A class, so MHSerial
/// changes list entries in place.
/// </summary>
public class SSerial
{
    public int nId;
    public int nCheckPort;
    public string strPortName;
    public string strRePortName;
    public SerialPort serialPort;
    public int baudRate;
    public Parity parity;
    public int dataBits;
    public StopBits stopBits;
    public bool bClosing;
}
