/*
 * Posts one mission key and value pair to the server, and reports success only when the reply's
 * code is 0.
 */
using System.Collections.Generic;
public class WebProtocol_ToastCloud : WebProtocol
{
    /// <summary>
    /// Both values are sent exactly as set, including empty strings.
    /// </summary>
    public string MissionKey = string.Empty;
    public string MissionValue = string.Empty;

    // Protocol string begin------------------------------------------------
    private static readonly string packet_type_value = "198";
    private static readonly string packet_mission_key = "mission_key";
    private static readonly string packet_mission_value = "mission_value";
    // Protocol string end--------------------------------------------------

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        // If the base Request refuses, no post is made and false is returned.
        if (!base.Request(InOnSucceed, InOnFailed))
        {
            return false;
        }

        List<Parameter> lstParam = new List<Parameter>();
        lstParam.Add(new Parameter("packet_type", packet_type_value));
        lstParam.Add(new Parameter(packet_mission_key, MissionKey));
        lstParam.Add(new Parameter(packet_mission_value, MissionValue));

        StartCoroutine(httpPost(lstParam, AckToastCloud));
        return true;
    }

    void AckToastCloud(bool bError, string result)
    {
        Ack(bError, result);
        // On a nonzero code the method returns without calling Succeed.
        if (ErrorCode != 0) return;

        Succeed(result);
    }

}
