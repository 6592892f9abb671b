/*
 * Feeds Program.Main newline-separated typed commands through TestScenes.Run, then checks the
 * printed text, Engine.Errors and the objects left in the scene.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartShowsTheMapFromTypedCommands()
	{
		string text = TestScenes.Run("wait 3\nshow\nclick Level13\nstate\nquit\n");
		Assert.Contains("Level13", text);
		Assert.Contains("stars sprite=stars_3", text);
		Assert.Contains("cash_label label=\"40\"", text);
		Assert.Contains("level in play 13 mode puzzle", text);
		Assert.DoesNotContain("[error]", text);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LevelChosenOnTheMapIsTheOneTheTablePlays()
	{
		// ZoomToPoint given 512 prints a message saying it cannot be passed as a Vector3 instead
		// of stopping the run. The blitz table then picks key card ids 11 and 7.
		string text = TestScenes.Run("wait 3\nsend Map ZoomToPoint 512\nclick Level5\nscene blitz A,2,3,4,5,6,7,8,9,10,J,Q\nwait 3\nsend Card0 CureAllWood\nstate\nquit\n");
		Assert.Contains("SendMessage cannot pass 512 as Vector3", text);
		Assert.Contains("level in play 5 mode blitz", text);
		TableCardsContainerBlitz cards = GameObject.Find("table_cards_container").GetComponent<TableCardsContainerBlitz>();
		Assert.Equal(new[] { 11, 7 }, cards.key_cards.ConvertAll(card => card.id));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PressAndReleaseShowThenRemoveAHeldBoostersTip()
	{
		// Holding the joker booster for a second shows its tip with title, price, info and coin
		// icon, and releasing it removes the tip.
		string text = TestScenes.Run("wait 1\nclick Level13\npress booster_extra_joker\nwait 1\nshow booster_extra_joker/tip\nrelease booster_extra_joker\nshow booster_extra_joker/tip\nquit\n");
		Assert.Contains("title_txt label=\"Extra joker\"\n  price_txt label=\"15\"\n  info_txt label=\"Adds a joker to your deck.\"\n  icon sprite=coin", text);
		Assert.Contains("no active object named booster_extra_joker/tip", text);
	}
}
