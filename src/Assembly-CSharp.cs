/*
 * Declares types with no executable code: delegate signatures for a completion callback and a
 * path-target callback, enums for graph connections, graph debug display, heuristics, and an SDK's
 * actions, message kinds and views, and an interface for building funnel corridors from node
 * paths.
 */
using UnityEngine;

internal class A_Common_Module_Kakao_1
{
}

public delegate void CompletedDelegate ();



public enum ConnectionType
{
	Connection,
	ModifyNode
}

public delegate	Vector3[] GetNextTargetDelegate ( Pathfinding.Path p, Vector3 currentPosition );


public enum GraphDebugMode
{
	Areas,
	G,
	H,
	F,
	Penalty,
	Connections,
	Tags
}

public enum Heuristic
{
	Manhattan,
	DiagonalManhattan,
	Euclidean,
	None
}

public interface IFunnelGraph
{
	/// <summary>
	/// Returns nothing, so any corridor result has to come back through the caller's left and right
	/// lists.
	/// </summary>
	void	BuildFunnelCorridor ( System.Collections.Generic.List<Pathfinding.Node> path, int sIndex, int eIndex, System.Collections.Generic.List<Vector3> left, System.Collections.Generic.List<Vector3> right );
	void	AddPortal ( Pathfinding.Node n1, Pathfinding.Node n2, System.Collections.Generic.List<Vector3> left, System.Collections.Generic.List<Vector3> right );
}

public enum KakaoAction
{
	/// <summary>
	/// Unknown is value 0, so a default KakaoAction reads as Unknown.
	/// </summary>
	Unknown,
	Init,
	Authorized,
	Login,
	LoginWebview,
	LocalUser,
	Friends,
	SendMessage,
	SendImageMessage,
	SendInviteImageMessage,
	PostToKakaoStory,
	Logout,
	Unregister,
	Token,
	ShowAlertMessage,
	Test,
	LoadGameInfo,
	LoadGameUserInfo,
	UpdateUser,
	UseHeart,
	UpdateResult,
	UpdateMultipleResults,
	LoadLeaderboard,
	BlockMessage,
	SendGameMessage,
	SendInviteGameMessage,
	LoadGameFriends,
	LoadGameMessages,
	AcceptGameMessage,
	AcceptAllGameMessages,
	DeleteUser
}

/*
 *	Some ENUMs for Kakao SDK
 */
public enum KakaoMessageType
{
	Unknown,
	Message,
	ImageMessage,
	GameMessage
}

public enum KakaoViewType
{
	Login,
	Main,
	Friends,
	Leaderboard,
	Messages,
	GameFriends,
	Test
}
