using System;
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartShowsTheMapFromTypedCommands()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_DATA", null);
		TextReader input = System.Console.In;
		TextWriter output = System.Console.Out;
		StringWriter printed = new StringWriter();
		try
		{
			System.Console.SetIn(new StringReader("wait 3\nshow\nclick Level13\nstate\nquit\n"));
			System.Console.SetOut(printed);
			Program.Main(new string[0]);
		}
		finally
		{
			System.Console.SetIn(input);
			System.Console.SetOut(output);
		}
		string text = printed.ToString();
		Assert.Contains("Level13", text);
		Assert.Contains("stars sprite=stars_3", text);
		Assert.Contains("cash_label label=\"40\"", text);
		Assert.Contains("level in play 13 mode puzzle", text);
		Assert.DoesNotContain("[error]", text);
		Assert.Empty(UnityEngine.Engine.Errors);
	}
}
