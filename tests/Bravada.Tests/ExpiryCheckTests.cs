using UnityEngine;
using Xunit;

/// <summary>The game's expiry check (HeroHelper, in every battle scene) stays in force from the start.</summary>
public class ExpiryCheckTests
{
	[Fact]
	public void ABattleFromTheStartIsBlockedByTheExpiryCheck()
	{
		if (Fresh.Elsewhere(this)) return;
		Engine.DoNotLoadFromStream();
		Play.Start("Level0", false);
		Play.Frames(5);
		Vector3 hero = Hero.activeHero.transform.position;
		Play.Run("press Forward", System.IO.TextWriter.Null);
		Play.Frames(60);
		Assert.Equal(hero, Hero.activeHero.transform.position);
		Assert.False(Engine.IsControllIsFree());
	}
}
