/*
 * Loads either mentees or mentee applicants, chosen by the public MenteeType field before Request.
 * Request posts packet 150 with mentee_type "0" for Applicant and "1" otherwise, and routes the
 * reply to AckApplicantes or AckMentees. Both handlers clear that kind's entries in AccountInfo,
 * collect user_seq ids when the reply's mentee_type matches, record the refresh time and start
 * RecursiveRequest. RecursiveRequest posts packet 151 for up to RequestBlockSize ids with the same
 * mentee_type. AckApplicantInfo or AckMenteeInfo then add one MenteeInfo per entry and request the
 * next block until the ids run out.
 */
using System.Collections.Generic;
using SimpleJSON;
using Utility;

public class WebProtocol_LoadMenteeFriends : WebProtocol
{	// 150

    private const int RequestBlockSize = 15;
    /// <summary>
    /// MenteeType is read only in Request. After that, the chosen kind is passed explicitly through
    /// RecursiveRequest, so changing this field does not affect a load already running.
    /// </summary>
    public MenteeInfo.MenteeType MenteeType;
    private int iStart;
    private int iEnd;
    /// <summary>
    /// Number of ids collected from the list reply. The windows stop at this count, and Reset sets
    /// it to zero.
    /// </summary>
    private int iMenteeCnt;

    private List<string> UserUIdList = new List<string>();

    public WebProtocol_LoadMenteeFriends()
    {
    }


    protected override void Reset()
    {
        base.Reset();
        iStart = 0;
        iEnd = 0;
        iMenteeCnt = 0;
        UserUIdList.Clear();
    }


    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (base.Request(InOnSucceed, InOnFailed) == false)
            return false;

        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("packet_type",
            "150"));

        if (MenteeType == MenteeInfo.MenteeType.Applicant)
        {
            parameters.Add(new Parameter("mentee_type",
                "0"));
            StartCoroutine(httpPost(parameters, AckApplicantes));
        }
        else
        {
            parameters.Add(new Parameter("mentee_type",
                "1"));
            StartCoroutine(httpPost(parameters, AckMentees));
        }

        return true;
    } // Request

    protected override void Completed(bool bError, string result)
    {
        // bIsRequesting is cleared before the base completion runs.
        bIsRequesting = false;
        base.Completed(bError, result);
    }

    private void AckMentees(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
            return;

        Singleton<AccountInfo>.instance.ClearMentees(MenteeInfo.MenteeType.Mentee);

        UserUIdList.Clear();

        JSONNode node = JsonData_Ack["mentee_type"];
        // int.Parse on the node's string throws if mentee_type is not an integer. Ids are
        // collected only when the value names the mentee list; otherwise UserUIdList stays empty.
        if (node != null && int.Parse(node) == (int)MenteeInfo.MenteeType.Mentee)
        {
            JSONNode menteeArray = JsonData_Ack["mentee_list"];
            iMenteeCnt = menteeArray.Count;
            for (int i = 0; i < menteeArray.Count; i++)
            {
                JSONNode data = menteeArray[i];
                UserUIdList.Add(data["user_seq"].Value);
            }
        }

        // The refresh time is recorded even when the reply held no matching list.
        Singleton<AccountInfo>.instance.RefreshMenteeTime = System.DateTime.Now;

        if (!RecursiveRequest(MenteeInfo.MenteeType.Mentee))
        {
            Succeed(result);
        }

    }

    private void AckApplicantes(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
            return;

        JSONNode node = JsonData_Ack["mentee_type"];

        // Applicants are cleared before the type check, so a reply of another type leaves the
        // applicant list empty.
        Singleton<AccountInfo>.instance.ClearMentees(MenteeInfo.MenteeType.Applicant);

        UserUIdList.Clear();

        if (node != null && int.Parse(node) == (int)MenteeInfo.MenteeType.Applicant)
        {
            JSONNode applicantArray = JsonData_Ack["applicant_list"];
            iMenteeCnt = applicantArray.Count;
            for (int i = 0; i < applicantArray.Count; i++)
            {
                JSONNode data = applicantArray[i];
                UserUIdList.Add(data["user_seq"].Value);
            }
        }

        Singleton<AccountInfo>.instance.RefreshApplicantTime = System.DateTime.Now;

        if (!RecursiveRequest(MenteeInfo.MenteeType.Applicant))
            Succeed(result);
    }

    private bool RecursiveRequest(MenteeInfo.MenteeType type)
    {
        // Example with 32 ids: the blocks are [0,15), [15,30) and [30,32). The next call sees
        // iStart at 32 and returns false, so the last reply's handler succeeds.
        iStart = iEnd;
        iEnd = iStart + RequestBlockSize;

        if (iStart >= iMenteeCnt)
            return false;

        if (iEnd > iMenteeCnt)
            iEnd = iMenteeCnt;

        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("packet_type", "151"));

        int j = 1;
        for (int i = iStart; i < iEnd; ++i)
        {
            // Keys restart at mentee1 in every block.
            string key = "mentee" + j;
            j++;

            parameters.Add(new Parameter(key, UserUIdList[i]));
        }

        // The info request repeats mentee_type, so each reply can be checked against the expected
        // kind.
        if (type == MenteeInfo.MenteeType.Applicant)
        {
            parameters.Add(new Parameter("mentee_type", "0"));
            StartCoroutine(httpPost(parameters, AckApplicantInfo));
        }
        else
        {
            parameters.Add(new Parameter("mentee_type", "1"));
            StartCoroutine(httpPost(parameters, AckMenteeInfo));
        }

        return true;
    }

    private void AckMenteeInfo(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
            return;

        JSONNode node = JsonData_Ack["mentee_type"];
        if (node != null && int.Parse(node) == (int)MenteeInfo.MenteeType.Mentee)
        {
            JSONNode jsonArray = JsonData_Ack["mentee_info"];

            for (int i = 0; i < jsonArray.Count; i++)
            {
                JSONNode data = jsonArray[i];
                MenteeInfo mInfo = new MenteeInfo();
                if (mInfo != null)
                {
                    mInfo.UID = data["user_seq"].Value;
                    mInfo.NickName = data["nickname"].Value;
                    // Level and hero index use int.Parse, so an empty or non-numeric value throws
                    // instead of defaulting to zero.
                    mInfo.Level = int.Parse(data["level"].Value);
                    mInfo.LastLoginTime = data["last_login_date"].Value;
                    mInfo.HeroResIdx = int.Parse(data["hero_index"].Value);
                    mInfo.Type = MenteeInfo.MenteeType.Mentee;
                    // Only mentees get a heart time, taken from recv_cool_time. Applicant entries
                    // leave it unset.
                    mInfo.LastHeartGiveTime = data["recv_cool_time"].Value;

                    Singleton<AccountInfo>.instance.AddMentee(mInfo);
                }
            }
        }

        // A reply of another mentee_type adds nothing but still moves on to the next block.
        if (!RecursiveRequest(MenteeInfo.MenteeType.Mentee))
            Succeed(result);

    }

    private void AckApplicantInfo(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
            return;

        JSONNode node = JsonData_Ack["mentee_type"];

        if (node != null && int.Parse(node) == (int)MenteeInfo.MenteeType.Applicant)
        {
            JSONNode jsonArray = JsonData_Ack["mentee_info"];

            for (int i = 0; i < jsonArray.Count; i++)
            {
                JSONNode data = jsonArray[i];
                MenteeInfo mInfo = new MenteeInfo();
                if (mInfo != null)
                {

                    mInfo.UID = data["user_seq"].Value;
                    mInfo.NickName = data["nickname"].Value;
                    mInfo.Level = int.Parse(data["level"].Value);
                    mInfo.LastLoginTime = data["last_login_date"].Value;
                    mInfo.HeroResIdx = int.Parse(data["hero_index"].Value);
                    mInfo.Type = MenteeInfo.MenteeType.Applicant;

                    Singleton<AccountInfo>.instance.AddMentee(mInfo);	
                }
            }
        }

        if (!RecursiveRequest(MenteeInfo.MenteeType.Applicant))
            Succeed(result);

    }

} // WebProtocol_LoadMenteeFriends
