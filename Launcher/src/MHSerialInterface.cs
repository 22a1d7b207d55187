using System;
using System.IO.Ports;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System.Net.Json;
using Newtonsoft.Json.Linq;

public class MHSerialInterface : Singleton<MHSerialInterface>
{
    public bool bIsConnectSensor = false;
    public bool bIsConnectKeypad = false;

    private ENUM_SERIAL_OPEN m_eStepOpen = ENUM_SERIAL_OPEN.Open;

    private MHSerial m_serial;

    private Queue<SRecvSensor> m_listRecvSensor;
    private Queue<SRecvKeypad> m_listRecvKeypad;
    private Queue<SRecvError> m_listRecvError;
    private Queue<SRecvJson> m_listRecvJson;

    private bool m_bActive;

    private string strSensorName;
    private string strArcadeName;

    public string temperature;

    private float minTemp = 15.0f;

    public bool warningTemper;
    public bool warningTemperOff;
    public bool timerReset;

    public delegate void OnCallbackTouch(float x, float y);
    event OnCallbackTouch CallbackTouchEnded;

    public delegate void OnCallbackKeypad(string keys);
    event OnCallbackKeypad CallbackKeypadBegan;

    public delegate void OnCallbackError(int code);
    event OnCallbackError CallbackErrorEnded;

    public delegate void OnCallbackJson(JsonObject json);
    event OnCallbackJson CallbackJson;

    public delegate void OnCallbackKey(string key);
    event OnCallbackKey CallbackKey;

    public struct SRecvSensor
    {
        public float x;
        public float y;
    }

    public struct SRecvKeypad
    {
        public string keys;
    }

    public struct SRecvError
    {
        public int ErrorCode;
    }

    public struct SRecvJson
    {
        public JsonObject json;
    }

    public void StartA()
    {
        Singleton<NewMath>.Instance.SetMathConfig(SingletonA<Warning>.Instance.m_json);
        m_listRecvSensor = new Queue<SRecvSensor>();
        m_listRecvKeypad = new Queue<SRecvKeypad>();
        m_listRecvError = new Queue<SRecvError>();
        m_listRecvJson = new Queue<SRecvJson>();
        
        m_bActive = true;
        m_eStepOpen = ENUM_SERIAL_OPEN.Open;
        m_serial = new MHSerial();
        m_serial.SetCallbackRecv(OnRecv);
        
        StartCoroutine(CoProcOpen());       
        StartCoroutine(CoProcArcadeCheckSerial());
        StartCoroutine(CoProcSensor());
        StartCoroutine(CoProcKeypad());
        StartCoroutine(CoProcError());
        StartCoroutine(CoProcJson());
        StartCoroutine(SensorBoard_Disconnect_Check());
    }
    
    public void Release()
    {
        m_bActive = false;
        m_eStepOpen = ENUM_SERIAL_OPEN.End;
        StopAllCoroutines();
        if (m_serial != null)
        {
            m_serial.Release();
            m_serial = null;
        }

        if (m_listRecvSensor != null)
        {
            m_listRecvSensor.Clear();
            m_listRecvSensor = null;
        }

        if (m_listRecvKeypad != null)
        {
            m_listRecvKeypad.Clear();
            m_listRecvKeypad = null;
        }

        bIsConnectSensor = false;
        bIsConnectKeypad = false;

    }




    public void SetCallbackTouchEnded(OnCallbackTouch callback)
    {
        CallbackTouchEnded = callback;
    }

    public void SetCallbackKeypadBegan(OnCallbackKeypad callback)
    {
        CallbackKeypadBegan = callback;
    }

    public void SetCallbackErrorCode(OnCallbackError callback)
    {
        CallbackErrorEnded = callback;
    }

    public void SetCallbackJsonData(OnCallbackJson callback)
    {
        CallbackJson = callback;
    }

    public void SetCallbackKeyData(OnCallbackKey callback)
    {
        CallbackKey = callback;
    }


    public bool IsActive(ENUM_SERIAL_TYPE type)
    {
        return m_serial.IsActive((int)type);
    }
    public void SetActive(bool active)
    {
        m_bActive = active;
        if(m_bActive == false)
        {
            m_serial.CloseAll();
        }
    }
    private IEnumerator CoProcOpen()
    {
        int baudRate = 115200;
        float fTimeOutCheckingPort = 0f;
        string strPortName = null;
        while (true)
        {
            yield return null;


            if (ENUM_SERIAL_OPEN.Open == m_eStepOpen)
            {
                if (m_bActive == true)
                {
                    strPortName = null;
                    string[] arrayPorts = SerialPort.GetPortNames();
                    foreach (string port in arrayPorts)
                    {
                        if (port.CompareTo("COM1") == 0) continue;

                        if (-1 == m_serial.Find(port))
                        {
                            strPortName = port;
                            break;
                        }
                    }

                    if (strPortName == null)
                    {
                        yield return new WaitForSeconds(3f);
                    }
                    else
                    {
                        if (m_serial.Open(strPortName, baudRate,Parity.None, 8,StopBits.One) == false)
                        {
                            yield return new WaitForSeconds(1f);
                        }
                        else
                        {
                            m_eStepOpen = ENUM_SERIAL_OPEN.CheckPort;
                        }
                    }
                }
            }
            else if (ENUM_SERIAL_OPEN.CheckPort == m_eStepOpen)
            {
                //센서보드체크
                m_serial.Write(strPortName, "Q\n");
                yield return null;
                //키패드보드 체크
                m_serial.Write(strPortName, "{Q}\n");
                yield return null;

                fTimeOutCheckingPort = Time.time;
                m_eStepOpen = ENUM_SERIAL_OPEN.CheckingPort;

            }
            else if (ENUM_SERIAL_OPEN.CheckingPort == m_eStepOpen)
            {
                int nCheckPort = m_serial.GetCheckPort(strPortName);
                if (-1 == nCheckPort) 
                {
                    m_serial.ClosePort(strPortName);
                    m_eStepOpen = ENUM_SERIAL_OPEN.Open;
                    yield return new WaitForSeconds(1f);
                }
                else if (1 == nCheckPort)
                {
                    m_eStepOpen = ENUM_SERIAL_OPEN.Open;
                    yield return new WaitForSeconds(1f);
                }
                else
                {
                    if ((Time.time - fTimeOutCheckingPort) > 3f)
                    {
                        m_serial.ClosePort(strPortName);
                        m_eStepOpen = ENUM_SERIAL_OPEN.Open;
                        MHUtils.LogError("CheckingPort timeout");
                    }
                }

            }
            else if (ENUM_SERIAL_OPEN.End == m_eStepOpen)
            {
                break;
            }


        }

        m_eStepOpen = ENUM_SERIAL_OPEN.None;

    }
    IEnumerator SensorBoard_Disconnect_Check()
    {
        int non_Response_Cnt = 0;
        while (GAME_STATE.NONE == LauncherMainScript.eGAME_STATE ||
               GAME_STATE.BOOT == LauncherMainScript.eGAME_STATE)
        {
            yield return new WaitForSecondsRealtime(1.0f);
        }
        while (true)
        {
            yield return new WaitForSecondsRealtime(2.0f);
            if (!bIsConnectSensor)
            {
                non_Response_Cnt ++;
                if (non_Response_Cnt > 2)
                    break;
            }
        }
        while (GAME_STATE.NOTICE == LauncherMainScript.eGAME_STATE)
        {
            yield return new WaitForSecondsRealtime(0.5f);
        }
        SensorBoard_Disconnect_Go_SensorCheck();
    }

    public void SensorBoard_Disconnect_Go_SensorCheck()
    {
        Singleton<LauncherUINoticePage>.Instance.b_Go_SensorCheck = true;
        LauncherMainScript.eGAME_STATE = GAME_STATE.SENSORCHECK;
        if (Singleton<LauncherUISettingPage>.Instance.GetActive())
        {
            Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
        }
        Singleton<LauncherUISensorPage>.Instance.StartShow();
    }

    public void OnRecv(string msg,SSerial serial)
    {
        if (0 == serial.nCheckPort)
        {
            if (msg.Contains("DEV"))
            {
                serial.nCheckPort = 1;
                serial.nId = (int)ENUM_SERIAL_TYPE.SENSOR;
                strSensorName = serial.strPortName;

                bIsConnectSensor = true;
                MHSerialMsgSensor.IsDev(MHSerialMsgSensor.Validate(msg));

                Debug.LogError("OnRecv sensor");
            }
            else if (msg.Contains("ARCADE"))
            {
                serial.nCheckPort = 1;
                serial.nId = (int)ENUM_SERIAL_TYPE.KEYPAD;
                strArcadeName = serial.strPortName;

                bIsConnectKeypad = true;

                Debug.LogError("OnRecv keypad");
            }
            else
            {
                serial.nCheckPort = -1;
                Debug.LogError("OnRecv fail : " + msg);
            }
        }
        else if (serial.nId == (int)ENUM_SERIAL_TYPE.SENSOR)
        {

            JsonObject jsonTemp = MHSerialMsgSensor.Validate(msg);
            if (jsonTemp == null)
            {
                return;
            }

            if (MHSerialMsgSensor.IsDev(jsonTemp))
            {
                bIsConnectSensor = true;
                return;
            }

            

            if (MHSerialMsgSensor.IsE1(jsonTemp))
            {
                SRecvError error = new SRecvError();
                error.ErrorCode = MHSerialMsgSensor.nSensorErrorCode;
                m_listRecvError.Enqueue(error);
                if(424>MHSerialMsgSensor.nDevVer)
                {
                    MHLogManager.AddError();
                }
            }
            else if (MHSerialMsgSensor.IsERR(jsonTemp))
            {
                SRecvJson recv = new SRecvJson();
                recv.json = jsonTemp;
                m_listRecvJson.Enqueue(recv);
            }
            else if (MHSerialMsgSensor.IsKey(jsonTemp))
            {
                SRecvJson recv = new SRecvJson();
                recv.json = jsonTemp;
                m_listRecvJson.Enqueue(recv);
            }
            else if (MHSerialMsgSensor.IsResetCode(jsonTemp))
            {
                SRecvJson recv = new SRecvJson();
                recv.json = jsonTemp;
                m_listRecvJson.Enqueue(recv);

            }
            else if (MHSerialMsgSensor.IsHitCount(jsonTemp))
            {
                SRecvJson recv = new SRecvJson();
                recv.json = jsonTemp;
                m_listRecvJson.Enqueue(recv);
            }
            else if (MHSerialMsgSensor.IsGetTemper(jsonTemp))
            {
                JObject jsonObject = JObject.Parse(jsonTemp.ToString());
                temperature = string.Format("{0:0}", jsonObject["TEMPER"]);
                if (float.Parse(temperature) < minTemp)
                {
                    warningTemper = true;
                }
                else
                {
                    warningTemper = false;
                }
            }
            else
            {
                temperature = MHSerialMsgSensor.GetTemp(jsonTemp).ToString().Split('.')[0];
                if (float.Parse(temperature) < minTemp)
                {
                    warningTemper = true;
                }
                else
                {
                    warningTemper = false;
                }

                timerReset = true;

                double[] xy = MHSerialMsgSensor.ToPosition(jsonTemp);
                if (xy == null)
                {
                    return;
                }

                SRecvSensor recv = new SRecvSensor();

                recv.x = (float)xy[0];
                recv.y = (float)xy[1];
                m_listRecvSensor.Enqueue(recv);
                if(424>MHSerialMsgSensor.nDevVer)
                {
                    MHLogManager.AddDetection();
                }

                MHLogManager.AddLog(msg);
            }
        }
        else if (serial.nId == (int)ENUM_SERIAL_TYPE.KEYPAD)
        {
            #if !PUBLISH
            MHUtils.LogError("recv " + msg);
            #endif

            msg = MHSerialMsgKeypad.Validate(msg);

            if (msg == null)
                return;

            if (msg.Contains("ARCADE"))
            {
                bIsConnectKeypad = true;
                return;
            }

            SRecvKeypad recv = new SRecvKeypad();
            recv.keys = msg;
            m_listRecvKeypad.Enqueue(recv);
        }

    }


    #region TEST_FUNCTION

    public void OnRecv(string msg, int serial)
    {
        if (serial == (int)ENUM_SERIAL_TYPE.SENSOR)
        {

            JsonObject jsonTemp = MHSerialMsgSensor.Validate(msg);
            if (jsonTemp == null)
            {
                return;
            }

            if (MHSerialMsgSensor.IsDev(jsonTemp))
            {
                bIsConnectSensor = true;
                return;
            }

            if (MHSerialMsgSensor.IsE1(jsonTemp))
            {
                SRecvError error = new SRecvError();
                error.ErrorCode = MHSerialMsgSensor.nSensorErrorCode;
                m_listRecvError.Enqueue(error);
                if (424 > MHSerialMsgSensor.nDevVer)
                {
                    MHLogManager.AddError();
                }
            }
            else if (MHSerialMsgSensor.IsERR(jsonTemp))
            {
                SRecvJson recv = new SRecvJson();
                recv.json = jsonTemp;
                m_listRecvJson.Enqueue(recv);
            }
            else if (MHSerialMsgSensor.IsKey(jsonTemp))
            {
                SRecvJson recv = new SRecvJson();
                recv.json = jsonTemp;
                m_listRecvJson.Enqueue(recv);
            }
            else if (MHSerialMsgSensor.IsResetCode(jsonTemp))
            {
                SRecvJson recv = new SRecvJson();
                recv.json = jsonTemp;
                m_listRecvJson.Enqueue(recv);
            }
            else if (MHSerialMsgSensor.IsHitCount(jsonTemp))
            {
                SRecvJson recv = new SRecvJson();
                recv.json = jsonTemp;
                m_listRecvJson.Enqueue(recv);
            }
            else if (MHSerialMsgSensor.IsGetTemper(jsonTemp))
            {
                JObject jsonObject = JObject.Parse(jsonTemp.ToString());
                temperature = string.Format("{0:0}", jsonObject["TEMPER"]);
                if(float.Parse(temperature)<minTemp)
                {
                    warningTemper = true;
                }
                else
                {
                    warningTemper = false;
                }
            }
            else
            {
                temperature = MHSerialMsgSensor.GetTemp(jsonTemp).ToString().Split('.')[0];
                if(float.Parse(temperature)<minTemp)
                {
                    warningTemper = true;
                }
                else
                {
                    warningTemper = false;
                }

                timerReset = true;

                double[] xy = MHSerialMsgSensor.ToPosition(jsonTemp);
                if (xy == null)
                {
                    return;
                }

                SRecvSensor recv = new SRecvSensor();

                recv.x = (float)xy[0];
                recv.y = (float)xy[1];
                m_listRecvSensor.Enqueue(recv);
                if (424 > MHSerialMsgSensor.nDevVer)
                {
                    MHLogManager.AddDetection();
                }

                MHLogManager.AddLog(msg);
            }

        }
        else if (serial == (int)ENUM_SERIAL_TYPE.KEYPAD)
        {
            msg = MHSerialMsgKeypad.Validate(msg);

            if (msg == null)
                return;

            if (msg.Contains("ARCADE"))
            {
                bIsConnectKeypad = true;
                return;
            }

            SRecvKeypad recv = new SRecvKeypad();
            recv.keys = msg;
            m_listRecvKeypad.Enqueue(recv);
        }

    }
    #endregion

    private IEnumerator CoProcSensor()
    {
        while (true)
        {
            yield return null;

            if (m_listRecvSensor.Count == 0)
            {
                continue;
            }

            SRecvSensor recvSensor = m_listRecvSensor.Dequeue();

            if (CallbackTouchEnded != null)
            {
                CallbackTouchEnded(recvSensor.x, recvSensor.y);
            }

        }
    }

    private IEnumerator CoProcKeypad()
    {
        while (true)
        {
            yield return null;

            if (m_listRecvKeypad.Count == 0)
            {
                continue;
            }

            SRecvKeypad recvKeypad = m_listRecvKeypad.Dequeue();

            if (CallbackKeypadBegan != null)
            {
                CallbackKeypadBegan(recvKeypad.keys);
            }

        }
    }

    private IEnumerator CoProcError()
    {
        while (true)
        {
            yield return null;

            if (m_listRecvError.Count == 0)
            {
                continue;
            }

            SRecvError recvError = m_listRecvError.Dequeue();

            if (CallbackErrorEnded != null)
            {
                CallbackErrorEnded(recvError.ErrorCode);
            }

        }
    }

    private IEnumerator CoProcJson()
    {
        while (true)
        {
            yield return null;

            if (m_listRecvJson.Count == 0)
            {
                continue;
            }

            SRecvJson recvJson = m_listRecvJson.Dequeue();

            if (CallbackJson != null)
            {
                CallbackJson(recvJson.json);
            }

        }
    }

    public void SendData(int nId,string data)
    {
        if ((int)ENUM_SERIAL_TYPE.SENSOR == nId)
        {
            m_serial.Write(strSensorName, data);
        }
        else if ((int)ENUM_SERIAL_TYPE.KEYPAD == nId)
        {
            m_serial.Write(strArcadeName, data);
        }
    }


    private IEnumerator CoProcArcadeCheckSerial()
    {
        WaitForSeconds wait = new WaitForSeconds(2.0f);
        while(true)
        {
            if (strArcadeName != null)
            {
                SendData((int)ENUM_SERIAL_TYPE.KEYPAD, "{Q}\n");
            }
            yield return wait;
        }
    }

    public void DisconnectCheck(string port)
    {
        if (strSensorName != null && strSensorName.Equals(port))
        {
            UnityEngine.Debug.Log("sensor error");
            bIsConnectSensor = false;
            return;
        }
        if (strArcadeName != null && strArcadeName.Equals(port))
        {
            UnityEngine.Debug.Log("arcade error");
            bIsConnectKeypad = false;

        }
    }
}
