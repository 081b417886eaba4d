using GalbeLor.Tools.Localization;
using Xunit;

// The string tables that LocalizationTool loads from Resources, in the two languages the game reaches.
public class LocalizationTests
{
    [Theory]
    [InlineData(Language.English, "New Game")]
    [InlineData(Language.Portuguese, "Novo Jogo")]
    public void EachTableLoadsAndGivesTheTextOfAnId(Language language, string newGame)
    {
        LocalizationTool.InitWithLanguage(language);

        Assert.Equal(language, LocalizationTool.CurrentLanguage);
        Assert.Equal(System.Enum.GetValues(typeof(LocalizedTextID)).Length, LocalizationTool.Count);
        Assert.Equal(newGame, LocalizationTool.GetText(LocalizedTextID.IDS_MENU_NEW_GAME));
    }
}
