/*
 * Sends one board action (packet 234) chosen by ReqeustType. On success, View stores max_page and
 * passes each returned post to the community popup, and Recommend stores the new like count.
 * Register and Delete only report success.
 */
using System.Collections.Generic;
using SimpleJSON;

//---------------------------------------------------------------------//
// 커뮤니티 게시판 (영웅 게시판: BoardType 1, 길드 게시판: 2)
// 보기/글쓰기/삭제/추천. 보기는 받은 글을 PopupUI_CommunitUI 에 넣는다.
//---------------------------------------------------------------------//
public class WebProtocol_CommunityBoard : WebProtocol
{
	public enum ERequestType
	{
		View = 0,
		Register,
		Delete,
		Recommend,
	}

	public byte BoardType;
	public ERequestType ReqeustType = ERequestType.View;
	public int RequestPageNum;				// 보기: 페이지 번호, 삭제/추천: 글 번호
	public string RequestGroupIndex = string.Empty;	// 영웅 번호 또는 길드 번호
	public string PostBody = string.Empty;

	public int MaxPageNum;
	public int LikeCount;

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("board_type", BoardType.ToString()));
		parameters.Add(new Parameter("request_type", ((int)ReqeustType).ToString()));
		parameters.Add(new Parameter("group_index", RequestGroupIndex));
		parameters.Add(new Parameter("page", RequestPageNum.ToString()));
		// The body is sent only for Register; other actions send an empty body even if PostBody is
		// set.
		parameters.Add(new Parameter("body", ReqeustType == ERequestType.Register ? PostBody : string.Empty));
		parameters.Add(new Parameter("packet_type", "234"));

		StartCoroutine(httpPost(parameters, Ack_CommunityBoard));
		return true;
	}

	void Ack_CommunityBoard(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
			return;

		switch (ReqeustType)
		{
		case ERequestType.View:
			MaxPageNum = JsonData_Ack["max_page"].AsInt;

			JSONNode posts = JsonData_Ack["posts"];
			// Posts are added to the popup on every View; an empty list adds none, and nothing
			// here clears earlier posts.
			for (int i = 0; i < posts.Count; ++i)
			{
				JSONNode post = posts[i];

				SPostInfo info = new SPostInfo();
				info.PostID = post["post_seq"].AsInt;
				info.UserSeq = post["user_seq"].Value;
				info.UserName = post["nickname"].Value;
				info.UserLevel = post["level"].AsInt;
				info.UserGrade = post["guild_grade"].AsInt;
				info.HeroIndex = post["hero_index"].AsInt;
				info.PostMessage = post["body"].Value;
				info.LikeCount = post["like_count"].AsInt;
				// Any nonzero is_best counts as a best post.
				info.IsBest = post["is_best"].AsInt != 0;
				Singleton_PrefabUI<PopupUI_CommunitUI>.instance.AddPostInfo(info);
			}
			break;
		case ERequestType.Recommend:
			// The total count returned by the server, not an increment.
			LikeCount = JsonData_Ack["like_count"].AsInt;
			break;
		}

		Succeed(result);
	}
}
