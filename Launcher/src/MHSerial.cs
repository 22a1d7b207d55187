using UnityEngine;
using System;
using System.IO.Ports;
using System.Threading;
using System.Text;
using System.Net.Json;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MHSerial {

    // delegate
    public delegate void OnCallbackRecv(string msg, SSerial serial);
    public delegate void OnCallbackSerial(int nByte);
    // delegate(event)
    event OnCallbackRecv CallbackRecv;
    Thread m_thread;
    
    object _lock = new object();

    bool m_bRunThread = true;

    BetterList<SSerial> m_listSerial = new BetterList<SSerial>();


    /// <summary>
    /// 생성자
    /// </summary>
    public MHSerial()
    {
        m_bRunThread = true;
        m_thread = new Thread(Run);
        m_thread.Start();
    }

    public void Release()
    {
        m_bRunThread = false;
        m_thread.Join();
    }



    public void SetCallbackRecv(OnCallbackRecv callback)
    {
        CallbackRecv = callback;
    }



    public void Log()
    {
        int nSize = m_listSerial.size;
        SSerial serial;
        while (0 <= --nSize)
        {
            serial = m_listSerial[nSize];
            MHUtils.LogError("nid : " + serial.nId +", portname : " + serial.strPortName);
        }
        MHUtils.LogError("-------------------------------------------------------------");
    }


    public void SetCheckPort(int nId, int nCheckPort)
    {
        int nSize = m_listSerial.size;
        SSerial serial;
        while (0 <= --nSize)
        {
            serial = m_listSerial[nSize];
            if (serial.nId == nId)
            {
                serial.nCheckPort = nCheckPort;
                return;
            }

        }

    }

    public int GetCheckPort(int nId)
    {
        int nSize = m_listSerial.size;
        SSerial serial;
        while (0 <= --nSize)
        {
            serial = m_listSerial[nSize];
            if (serial.nId == nId)
            {
                return serial.nCheckPort;
            }

        }
        return -1;
    }

    public int GetCheckPort(string portName)
    {
        lock(_lock)
        {
            int nSize = m_listSerial.size;
            SSerial serial;
            while (0 <= --nSize)
            {
                serial = m_listSerial[nSize];
                if(serial.strPortName.CompareTo(portName) == 0)
                {
                    return serial.nCheckPort;
                }

            }
        }
        return -1;
    }


    public bool IsActive(int nId)
    {        
        int nSize = m_listSerial.size;
        SSerial serial;
        while (0 <= --nSize)
        {
            serial = m_listSerial[nSize];
            if (serial.nId != nId) continue;
            if (serial.bClosing) break;
            if (1 != serial.nCheckPort) break;
            return true;
        }
        return false;
    }

    public int Find(int nId)
    {
        int nSize = m_listSerial.size;
        while(0 <= --nSize)
        {
            if (m_listSerial[nSize].nId == nId)
            {
                return nSize;
            }
        }
        return -1;
    }


    public int Find(string strPortName)
    {
        lock(_lock)
        {
            int nSize = m_listSerial.size;
            SSerial serial;
            while (0 <= --nSize)
            {
                serial = m_listSerial[nSize];
                if (serial.strPortName.CompareTo(strPortName) == 0)            
                    return nSize;           
            }
        }
        return -1;
    }

    public void Close(int i)
    {
        m_listSerial[i].bClosing = true;
    }

    public void CloseAll()
    {
        int nSize = m_listSerial.size;
        while (0 <= --nSize)
        {
            Close(nSize);
        }
    }

    public void ClosePort(string portName)
    {
        lock(_lock)
        {
            int i = Find(portName);
            if (i < 0)
                return;
            Close(i);
        }
    }

    public bool Open(string strPortName,int baudRate, Parity parity = Parity.None, int dataBits = 8, StopBits stopBits = StopBits.One)
    {        
        if (strPortName == null)
        {
            return false;
        }

        int i = Find(strPortName);
        if(i >= 0)
        {
            return false;
        }

        SSerial serial;

        bool bComp = false;
        try
        {
            serial = new SSerial();            
            serial.nId = -1;
            serial.nCheckPort = 0;
            serial.strPortName = strPortName;
            serial.strRePortName = string.Format(@"\\.\{0}", strPortName);            

            serial.serialPort = new SerialPort(serial.strRePortName, baudRate, parity, dataBits, stopBits);
            serial.serialPort.Open();
            
            
            serial.baudRate = baudRate;
            serial.parity = parity;
            serial.dataBits = dataBits;
            serial.stopBits = stopBits;

            lock(_lock)
            {
                m_listSerial.Add(serial);
            }

            return true;
        }
        catch (Exception e)
        {
            #if !PUBLISH
            MHUtils.LogError(e.ToString());
            #endif
        }

        return false;
    }

    public void Write(string portName, string cmd)
    {
        if (cmd == null)
        {
            return;
        }
        SSerial serial;
        lock(_lock)
        {
            int i = Find(portName);
            if (i < 0)
                return;
            serial = m_listSerial[i];
        }
        if (serial.bClosing == true)
            return;
        if (serial.serialPort.IsOpen == false)
        {
            return;
        }
        serial.serialPort.Write(cmd);
        
    }

    void Run()
    {

        int nSize = 0;
        int nByte = 0;
        JsonTextParser parser = new JsonTextParser();
        SSerial serial;
        StringBuilder strBuilder = new StringBuilder();
        while (m_bRunThread)
        {
            lock(_lock)
            {
                nSize = m_listSerial.size;
            }

            while (0 <= --nSize)
            {
                serial = m_listSerial[nSize];
                try
                {

                    if (serial.bClosing == true)
                    {
                        if (serial.serialPort != null)
                        {
                            serial.serialPort.Close();
                            serial.serialPort.Dispose();
                            serial.serialPort = null;
                        }
                        lock(_lock)
                        {
                            m_listSerial.RemoveAt(nSize);
                        }
                        continue;
                    }

                    
                    if (serial.serialPort.IsOpen == false)
                        continue;

                    if (serial.serialPort.BytesToRead <= 0)
                        continue;

                    // The port's waiting bytes are read together, so another port's bytes never
                    // fall between them in the shared buffer.
                    do
                    {
                        nByte = serial.serialPort.ReadByte();

                        strBuilder.Append(Char.ConvertFromUtf32(nByte));
                    } while (serial.serialPort.BytesToRead > 0);

                    if (serial.serialPort.BytesToRead <= 0)
                    {
                        if (CallbackRecv != null)
                        {                                                      
                            string strTemp = strBuilder.ToString();
                            strTemp = strTemp.Replace("\t", "");
                            strTemp = strTemp.Replace("\r", "");
                            strTemp = strTemp.Replace("\n", "");  

                            CallbackRecv(strTemp, serial);
                           
                            
                        }
                        strBuilder.Length = 0;

                    }

                }
                catch(Exception e)
                {
                    Singleton<MHSerialInterface>.Instance.DisconnectCheck(serial.strPortName);
                    serial.bClosing = true;
                    Debug.LogError(e);
                }
            }
        }

        strBuilder = null;

        nSize = m_listSerial.size;
        while (0 <= --nSize)
        {
            serial = m_listSerial[nSize];
            if (serial.serialPort != null)
            {
                serial.serialPort.Close();
                serial.serialPort.Dispose();
                serial.serialPort = null;
            }
        }
        m_listSerial.Clear();
        m_thread = null;
    }

}
