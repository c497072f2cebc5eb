using Xunit;

public class TranslationTests
{
	[Fact]
	public void MissingKeyGivesTheKeyItself()
	{
		if (Fresh.Elsewhere(this)) return;
		Assert.Equal("Нет такого ключа", ClientSQL.GetTranslate("Нет такого ключа"));
	}
}
