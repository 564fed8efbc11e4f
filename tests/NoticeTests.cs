using Xunit;

public class NoticeTests
{
	[Fact]
	public void Scratch()
	{
		Session.ToLobby(s => { });
		System.IO.File.WriteAllText("/tmp/lobby/d1.txt", Session.Do("dump"));
	}
}
