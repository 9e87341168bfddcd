using System;
using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	public class LanguageTests
	{
		[Theory]
		[InlineData("fr_FR.UTF-8", "Abandonner")]
		[InlineData("it_IT.UTF-8", "Abbandona missione")]
		[InlineData("de_DE.UTF-8", "Mission beenden")]
		[InlineData("es_ES.UTF-8", "Abandonar misi\u00f3n")]
		public void bootsToTheMainMenuInTheSystemsLanguage(string lang, string quit_game)
		{
			Environment.SetEnvironmentVariable("LANG", lang);
			try
			{
				Play.toMainMenu();
				Assert.Equal(quit_game, TranslationMgr.get("quit_game"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("LANG", null);
			}
		}
	}
}
