// The scene Credits: the studio's credits (ComicsCreditsNew with its pages, fade and Skip), leading to Preorder.
using UnityEngine;

public static partial class Scenes
{
	public static void Credits()
	{
		MainCamera(new Vector3(0, 1, -10), Vector3.zero).AddComponent<GUI3D>();
		ComicsCreditsNew credits = new GameObject("Credits").AddComponent<ComicsCreditsNew>();
		credits.logo = Prefabs.Tex("calvilioLogo");
		credits.logoSelected = Prefabs.Tex("calvilioLogoActive");
		credits.site = Prefabs.Tex("site");
		credits.siteSelected = Prefabs.Tex("siteSelected");
		credits.music = Prefabs.Sound("creditsMusic");
		credits.credits = new[] { CreditsPage("Bravada", "Calvilio"), CreditsPage("Thanks for playing!", "") };
	}

	/// <summary>A page of the credits: its title, then its lines.</summary>
	static ComicsCreditsNew.CreditsText CreditsPage(string title, params string[] lines)
	{
		ComicsCreditsNew.Text[] names = new ComicsCreditsNew.Text[lines.Length + 1];
		names[0] = new ComicsCreditsNew.Text { type = ComicsCreditsNew.TextTypes.Title, name = title };
		for (int i = 0; i < lines.Length; i++) names[i + 1] = new ComicsCreditsNew.Text { name = lines[i] };
		return new ComicsCreditsNew.CreditsText { creditNames = names };
	}
}
