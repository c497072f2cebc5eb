using Xunit;

public class TranslationTests
{
	[Fact]
	public void MissingKeyGivesTheKeyItself()
	{
		Assert.Equal("Нет такого ключа", ClientSQL.GetTranslate("Нет такого ключа"));
	}
}
